/*
 * Reads values for many paths through an IReader, with one call for each path and pattern pair,
 * and merges the results without duplicates. Failures other than cancellation become empty results
 * for that path, so one bad path does not stop the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Threading;
using Check.R.Crawlers.Fix.Readers;
using NLog;

namespace Check.R.Crawlers.Fix
{
    internal class ValueEnumerator<T>
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IReader<T> _reader;

        public ValueEnumerator(IReader<T> reader)
        {
            _reader = reader;
        }

        public bool EnableDetailedLogging { get; set; }

        /// <summary>
        /// Enumerates values in the specified paths using the specified search patterns.
        /// </summary>
        /// <param name="paths">The paths.</param>
        /// <param name="ct">The cancellation token used to stop enumeration.</param>
        /// <param name="searchPatterns">The search patterns to filter the enumeration.</param>
        public List<T> EnumerateValues(ICollection<string> paths, CancellationToken ct, params string[] searchPatterns)
        {
            // Null or empty patterns become a single *. A * mixed with others, as in *.dll plus *,
            // collapses to just *, so each path is read once; *.dll plus *.exe is kept and read
            // twice per path.
            if (searchPatterns == null || searchPatterns.Length == 0)
                searchPatterns = new[] { "*" };

            if (searchPatterns.Length > 1 && searchPatterns.Contains("*"))
                searchPatterns = new[] { "*" };

            // The set uses T's own equality: ordinal and case-sensitive for strings,
            // case-insensitive for RegistryEntry.
            var values = new HashSet<T>();
            foreach (var path in paths)
            {
                foreach (var searchPattern in searchPatterns)
                {
                    EnumerateValues(path, ct, searchPattern).ForEach(x => values.Add(x));
                }
            }

            return values.ToList();
        }

        private List<T> EnumerateValues(string path, CancellationToken ct, string searchPattern)
        {
            try
            {
                // ToList forces the reader's sequence inside the try, so errors raised during lazy
                // enumeration are caught here too.
                return _reader.GetValues(path, searchPattern, ct).ToList();
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown so it reaches the collector's caller instead of
                // becoming an empty result.
                throw;
            }
            catch (UnauthorizedAccessException e)
            {
                // Access denials are logged only when detailed logging is on; any other failure is
                // always logged as an error.
                if (EnableDetailedLogging)
                    Logger.Warn(e.Message);

                return new List<T>();
            }
            catch (SecurityException e)
            {
                if (EnableDetailedLogging)
                    Logger.Warn(e.Message);

                return new List<T>();
            }
            catch (Exception e)
            {
                Logger.Error(e.Message);
                return new List<T>();
            }
        }
    }
}
