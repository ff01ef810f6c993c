/*
 * Gathers file hashes for a set of root directories. The constructor normalises and de-duplicates
 * the include and exclude paths, then wires one file-system reader into a path enumerator, a value
 * enumerator and a path collector. Collect runs three stages in order and announces each through
 * FileSystemCollecting: it resolves directories, lists the matching files, and hashes each file
 * into a path-to-hash dictionary. A per-file event follows each hashed file. The caller supplies
 * the hasher, and it is used for every file.
 */
using Check.R.Crawlers.Fix.Hashing;
using Check.R.Crawlers.Fix.Readers;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace Check.R.Crawlers.Fix
{
    public class FileSystemCollector
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IHasher _hasher;
        private readonly PathEnumerator<string> _pathEnumerator;
        private readonly ValueEnumerator<string> _valueEnumerator;
        private readonly PathCollector<string> _pathCollector;
        private readonly List<string> _directoryPaths;
        private readonly List<string> _excludePaths;
        private bool _enableDetailedLogging;

        public event EventHandler<FileSystemCollectEventArgs> FileSystemCollecting;

        private void OnFileSystemCollecting(FileSystemCollectEventArgs e)
        {
            FileSystemCollecting?.Invoke(this, e);
        }

        public FileSystemCollector(IHasher hasher, List<string> directoryPaths, List<string> excludePaths)
        {
            _hasher = hasher ?? throw new ArgumentNullException(nameof(hasher));
            if (directoryPaths == null)
                throw new ArgumentNullException(nameof(directoryPaths));

            // Trailing separators are stripped first, so C:\Data and C:\Data\ become the same
            // string before de-duplication.
            _directoryPaths = directoryPaths.Select(HandleSeparators).GetUniquePaths();

            if (excludePaths == null)
                throw new ArgumentNullException(nameof(excludePaths));

            _excludePaths = excludePaths.Select(HandleSeparators).GetUniquePaths();

            var reader = new FileSystemReader();
            _pathEnumerator = new PathEnumerator<string>(reader);
            _valueEnumerator = new ValueEnumerator<string>(reader);
            _pathCollector = new PathCollector<string>(_pathEnumerator);
        }

        public bool EnableDetailedLogging
        {
            // Returns true only when this collector and both enumerators have detailed logging on;
            // the setter keeps all three in step.
            get { return _enableDetailedLogging && _pathEnumerator.EnableDetailedLogging && _valueEnumerator.EnableDetailedLogging; }
            set
            {
                _enableDetailedLogging = value;
                _pathEnumerator.EnableDetailedLogging = value;
                _valueEnumerator.EnableDetailedLogging = value;
            }
        }

        public Dictionary<string, string> Collect(SearchOption searchOption, CancellationToken ct, params string[] searchPatterns)
        {
            OnFileSystemCollecting(new FileSystemCollectEventArgs(FileSystemCollectEventArgs.CollectingStage.GetDirectories));
            // Subdirectories are walked only for SearchOption.AllDirectories; otherwise only the
            // top-level roots that survive the exclude list are used.
            var dirs = _pathCollector.Collect(_directoryPaths, _excludePaths, searchOption == SearchOption.AllDirectories, ct);
            OnFileSystemCollecting(new FileSystemCollectEventArgs(FileSystemCollectEventArgs.CollectingStage.GetFiles));
            var files = _valueEnumerator.EnumerateValues(dirs, ct, searchPatterns);

            OnFileSystemCollecting(new FileSystemCollectEventArgs(FileSystemCollectEventArgs.CollectingStage.GetHashes));
            var hashes = new Dictionary<string, string>();
            foreach (var item in files)
            {
                ct.ThrowIfCancellationRequested();
                var hashText = string.Empty;
                try
                {
                    hashText = _hasher.GetHashString(item);
                }
                catch (Exception e)
                {
                    // A failed hash is logged with the hasher type and any inner exception
                    // message. The file is still recorded, with an empty hash string.
                    Logger.Error(_hasher.GetType() + ": " + e.Message +  " " + (e.InnerException?.Message ?? String.Empty));
                }

                // A duplicate path keeps its first hash and only produces a warning.
                if (hashes.ContainsKey(item))
                    Logger.Warn($"Path \"{item}\" already exists in resulting collection.");
                else
                    hashes.Add(item, hashText);

                // ObjectsCount is the total number of files found, not the number processed so
                // far.
                OnFileSystemCollecting(new FileSystemCollectEventArgs(item) { ObjectsCount = files.Count });
            }
            
            return hashes;
        }

        private static string HandleSeparators(string path)
        {
            if (String.IsNullOrEmpty(path))
                return path;

            // Example: D:\Data\\ trims to D:\Data, and C:\ trims to C:, which the volume check
            // below turns back into C:\. Null or empty input is returned unchanged.
            var pathTrimmed = path.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            if (pathTrimmed.EndsWith(":")) // Volume root. Need to add separator because the Directory.GetFile method expects a separator after volume.
                pathTrimmed += Path.DirectorySeparatorChar;

            return pathTrimmed;
        }
    }
}
