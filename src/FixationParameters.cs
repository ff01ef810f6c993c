/*
 * One fixation job: which parts run, their settings, and the detailed-logging switch.
 */
namespace Check.R.Crawlers.Fix
{
    public class FixationParameters
    {
        public FixationType FixationType { get; set; }
        public FileSystemFixationParameters FileSystem { get; set; }
        public RegistryFixationParameters Registry { get; set; }
        public bool EnableDetailedLogging { get; set; }
    }
}
