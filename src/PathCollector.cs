/*
 * Resolves the final list of paths to enumerate from include and exclude roots, expanding subpaths
 * through the shared PathEnumerator when asked.
 */
using NLog;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Check.R.Crawlers.Fix
{
    internal class PathCollector<T>
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly PathEnumerator<T> _pathEnumerator;

        public PathCollector(PathEnumerator<T> pathEnumerator)
        {
            _pathEnumerator = pathEnumerator;
        }

        public List<string> Collect(List<string> paths, List<string> excludePaths, bool includeSubpaths, CancellationToken ct)
        {
            var excludedDirectories = new List<string>();
            // Top-level includes that equal or lie under an exclude entry are dropped. The exclude
            // entries that caused a drop are collected and then removed from the exclude list;
            // Except also de-duplicates what remains.
            var includeDirs = paths.ExcludeDirectoriesUsing(excludePaths, excludedDirectories.Add);
            var excludeDirs = excludePaths.Except(excludedDirectories).ToList();

            if (includeDirs.Count == 0)
            {
                Logger.Info("There are no directories for enumerating (after applying exclude list).");
                return new List<string>();
            }
            else
            {
                Logger.Info("Top-level directories for enumerating (after applying exclude list): " + string.Join(", ", includeDirs.Select(x => $"\"{x}\"")));
            }

            // Without subpaths, an exclude nested below an include has no effect. Example with
            // subpaths: include C:\A and exclude C:\A\B, with subpaths C:\A\B, C:\A\B\C and
            // C:\A\D, give the result C:\A and C:\A\D.
            if (includeSubpaths)
            {
                var subdirs = _pathEnumerator.EnumerateSubpaths(includeDirs, ct);
                includeDirs = includeDirs.Concat(subdirs).ToList();

                var subExcludeDirs = _pathEnumerator.EnumerateSubpaths(excludeDirs, ct);
                excludeDirs = excludeDirs.Concat(subExcludeDirs).GetUniquePaths();

                includeDirs = includeDirs.ExcludeDirectoriesUsing(excludeDirs);
            }

            return includeDirs;
        }
    }
}
