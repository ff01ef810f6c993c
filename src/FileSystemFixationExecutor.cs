/*
 * Hashes the files a file system job selects and returns them as a FixationResult holding only the
 * file system part. It checks the parameters, picks a hasher by the hash type's enum name, lets
 * FileSystemCollector walk the included directories minus the excluded ones with the given
 * patterns and depth, and stamps the run with start and finish times.
 */
using Check.R.Crawlers.Fix.Hashing;
using Check.R.Rsx;
using Check.R.Rsx.Properties;
using System;
using System.Linq;
using System.Threading;

namespace Check.R.Crawlers.Fix
{
    public class FileSystemFixationExecutor : IFixationExecutor
    {
        public FixationResult Fixate(FixationParameters fixationParameters, CancellationToken ct)
        {
            // Both the FileSystem flag and its settings object must be present, or the call throws
            // before any work starts.
            if (!fixationParameters.FixationType.HasFlag(FixationType.FileSystem) || fixationParameters.FileSystem == null) {
                throw new InvalidOperationException("Parameters are not defined for file system fixation.");
            }

            var startTime = DateTimeOffset.Now;

            // HasherFactory is looked up by the enum member's name. A null hasher means that type
            // is unsupported, and the message names the type, with an extra suffix for Level3.
            var hasher = HasherFactory.Create(fixationParameters.FileSystem.FixationHashType.ToString());
            if (hasher == null) {
                var hashType = fixationParameters.FileSystem.FixationHashType != FixationHashType.Level3
                    ? ResourceEnumConverter.ConvertToString(fixationParameters.FileSystem.FixationHashType)
                    : $"{ResourceEnumConverter.ConvertToString(fixationParameters.FileSystem.FixationHashType)} (Cbichsm3dll)";
                throw new NotSupportedException(string.Format(Resources.ChecksumMethodNotSupported, hashType));
            }

            var fileCollector = new FileSystemCollector(
                hasher,
                fixationParameters.FileSystem.IncludeDirectories.ToList(),
                fixationParameters.FileSystem.ExcludeDirectories.ToList())
            {
                EnableDetailedLogging = fixationParameters.EnableDetailedLogging
            };

            var result = fileCollector.Collect(fixationParameters.FileSystem.FileSearchOption, ct, 
                fixationParameters.FileSystem.FileSearchPatterns.ToArray());
            
            // Each collected key and value becomes a path and hash entry. The finish time is taken
            // only after collection ends.
            return FixationResult.New(new FileSystemFixation(fixationParameters.FileSystem, result.Select(e => new FileFixationEntry(e.Key, e.Value)).ToList(), startTime, DateTimeOffset.Now));
        }
    }
}
