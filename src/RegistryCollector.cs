/*
 * Collects registry entries under a set of keys by reusing the generic path collector and value
 * enumerator with a registry reader. Collect announces the GetKeys stage and resolves the keys,
 * including subkeys for SearchOption.AllDirectories. It then announces GetKeyValues and returns
 * the enumerated entries.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Check.R.Crawlers.Fix.Readers;

namespace Check.R.Crawlers.Fix
{
    public class RegistryCollector
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly PathEnumerator<RegistryEntry> _pathEnumerator;
        private readonly ValueEnumerator<RegistryEntry> _valueEnumerator;
        private readonly PathCollector<RegistryEntry> _pathCollector;
        private readonly List<string> _keys;
        private readonly List<string> _excludeKeys;
        private bool _enableDetailedLogging;

        public event EventHandler<RegistryCollectEventArgs> RegistryCollecting;

        private void OnRegistryCollecting(RegistryCollectEventArgs e)
        {
            RegistryCollecting?.Invoke(this, e);
        }

        public RegistryCollector(List<string> keys, List<string> excludeKeys)
        {
            if (keys == null)
                throw new ArgumentNullException(nameof(keys));
            // Keys are normalised here but, unlike file-system roots, not de-duplicated.
            _keys = keys.Select(FormatRegistryKey).ToList();

            if (excludeKeys == null)
                throw new ArgumentNullException(nameof(excludeKeys));
            _excludeKeys = excludeKeys.Select(FormatRegistryKey).ToList();

            var reader = new RegistryReader();
            _pathEnumerator = new PathEnumerator<RegistryEntry>(reader);
            _valueEnumerator = new ValueEnumerator<RegistryEntry>(reader);
            _pathCollector = new PathCollector<RegistryEntry>(_pathEnumerator);
        }

        public bool EnableDetailedLogging
        {
            get { return _enableDetailedLogging && _pathEnumerator.EnableDetailedLogging && _valueEnumerator.EnableDetailedLogging; }
            set
            {
                _enableDetailedLogging = value;
                _pathEnumerator.EnableDetailedLogging = value;
                _valueEnumerator.EnableDetailedLogging = value;
            }
        }

        public List<RegistryEntry> Collect(SearchOption searchOption, CancellationToken ct)
        {
            OnRegistryCollecting(new RegistryCollectEventArgs(RegistryCollectEventArgs.CollectingStage.GetKeys));
            // PathCollector matches excludes on Path.DirectorySeparatorChar, which on Windows is
            // the backslash that also separates registry keys.
            var keys = _pathCollector.Collect(_keys, _excludeKeys, searchOption == SearchOption.AllDirectories, ct);
            OnRegistryCollecting(new RegistryCollectEventArgs(RegistryCollectEventArgs.CollectingStage.GetKeyValues));
            // ValueEnumerator turns the null pattern array into a single * pattern, so every value
            // of each key is read. Duplicate entries are dropped by RegistryEntry equality.
            return _valueEnumerator.EnumerateValues(keys, ct, null);
        }

        private static string FormatRegistryKey(string key)
        {
            if (String.IsNullOrEmpty(key))
                return key;

            // Example: HKLM\\Software\X\ splits into HKLM, Software and X and is rejoined as
            // HKLM\Software\X, which removes doubled and trailing backslashes.
            var tokens = key.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries)
                .Select((x) => x.Trim('\\'));
            return String.Join("\\", tokens);
        }
    }
}
