/*
 * Expands a set of starting paths into all paths below them. It reads one level at a time through
 * an IReader and collects the results of every start into one case-insensitive set. A read that
 * fails with anything but cancellation counts as having no children and is logged only when
 * detailed logging is on, so one unreadable branch does not stop the rest.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Threading;
using Check.R.Crawlers.Fix.Readers;

namespace Check.R.Crawlers.Fix
{
    internal class PathEnumerator<T>
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IReader<T> _reader;

        public PathEnumerator(IReader<T> reader)
        {
            _reader = reader;
        }

        public bool EnableDetailedLogging { get; set; }

        public List<string> EnumerateSubpaths(ICollection<string> paths, CancellationToken ct)
        {
            // Paths that differ only in case count once. The set has no defined order, so the
            // returned list's order is not fixed.
            var outputSet = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var path in paths)
            {
                EnumerateSubpaths(path, ct).ForEach(x => outputSet.Add(x));
            }

            return outputSet.ToList();
        }

        private List<string> EnumerateSubpaths(string path, CancellationToken ct)
        {
            var paths = EnumerateSubpathsInternal(path, ct);

            // Count is read again on each pass, so children appended to the list are expanded too.
            // From [a, b], a's child a1 is added at i = 0 and read at i = 2, and this goes on
            // until no read adds more.
            for (var i = 0; i < paths.Count; i++)
            {
                paths.AddRange(EnumerateSubpathsInternal(paths[i], ct));
            }

            return paths;
        }

        private List<string> EnumerateSubpathsInternal(string path, CancellationToken ct)
        {
            try
            {
                return _reader.GetSubpaths(path, ct).ToList();
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (UnauthorizedAccessException ex)
            {
                if (EnableDetailedLogging)
                {
                    Logger.Warn(ex.Message);
                }
                return new List<string>();
            }
            catch (SecurityException ex)
            {
                if (EnableDetailedLogging)
                {
                    Logger.Warn(ex.Message);
                }
                return new List<string>();
            }
            catch (Exception ex)
            {
                if (EnableDetailedLogging)
                {
                    Logger.Error(ex.Message);
                }
                return new List<string>();
            }
        }
    }
}
