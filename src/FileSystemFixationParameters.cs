/*
 * Holds a file system job's settings. The lists start empty and are get-only, so callers add to
 * them rather than replace them, and scanning defaults to the top directory only.
 */
using System.Collections.Generic;
using System.IO;

namespace Check.R.Crawlers.Fix
{
    public class FileSystemFixationParameters
    {
        public FileSystemFixationParameters()
        {
            IncludeDirectories = new List<string>(0);
            ExcludeDirectories = new List<string>(0);
            FileSearchPatterns = new List<string>(0);
            FileSearchOption = SearchOption.TopDirectoryOnly;
        }

        public FixationHashType FixationHashType { get; set; }
        public IList<string> IncludeDirectories { get; }
        public IList<string> ExcludeDirectories { get; }
        public IList<string> FileSearchPatterns { get; }
        public SearchOption FileSearchOption { get; set; }
    }
}
