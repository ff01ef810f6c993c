using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;

namespace Check.R.Crawlers.Fix.Readers
{
    /// <summary>
    /// Reads registry keys given as a hive and its subkeys, for example "HKLM\Software". Subpaths are
    /// a key's direct subkeys; values are the key's values with their data as text.
    /// </summary>
    public class RegistryReader : IReader<RegistryEntry>
    {
        private static readonly Dictionary<string, RegistryKey> Hives = new Dictionary<string, RegistryKey>(StringComparer.OrdinalIgnoreCase)
        {
            ["HKEY_LOCAL_MACHINE"] = Registry.LocalMachine,
            ["HKLM"] = Registry.LocalMachine,
            ["HKEY_CURRENT_USER"] = Registry.CurrentUser,
            ["HKCU"] = Registry.CurrentUser,
            ["HKEY_CLASSES_ROOT"] = Registry.ClassesRoot,
            ["HKCR"] = Registry.ClassesRoot,
            ["HKEY_USERS"] = Registry.Users,
            ["HKU"] = Registry.Users,
            ["HKEY_CURRENT_CONFIG"] = Registry.CurrentConfig,
            ["HKCC"] = Registry.CurrentConfig
        };

        public IEnumerable<string> GetSubpaths(string path, CancellationToken ct)
        {
            using (var key = OpenKey(path, ct))
            {
                return key.GetSubKeyNames().Select(name => path + "\\" + name).ToList();
            }
        }

        /// <summary>
        /// Every value of the key; only "*" arrives as the pattern, so it is not matched.
        /// </summary>
        public IEnumerable<RegistryEntry> GetValues(string path, string searchPattern, CancellationToken ct)
        {
            using (var key = OpenKey(path, ct))
            {
                return key.GetValueNames()
                    .Select(name => new RegistryEntry(path, name, key.GetValueKind(name),
                        ToText(key.GetValue(name, null, RegistryValueOptions.DoNotExpandEnvironmentNames))))
                    .ToList();
            }
        }

        private static RegistryKey OpenKey(string path, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();

            var separatorIndex = path.IndexOf('\\');
            var hiveName = separatorIndex < 0 ? path : path.Substring(0, separatorIndex);
            if (!Hives.TryGetValue(hiveName, out var hive))
                throw new ArgumentException($"Registry key \"{path}\" has no known hive.");

            // An empty subkey name opens the hive itself as a key of its own, which is safe to
            // dispose.
            return hive.OpenSubKey(separatorIndex < 0 ? string.Empty : path.Substring(separatorIndex + 1))
                   ?? throw new IOException($"Registry key \"{path}\" can't be opened.");
        }

        /// <summary>
        /// Numbers in invariant decimal, a multi-string's lines joined by a newline, binary data as
        /// upper-case hex. Characters that XML can't carry are dropped.
        /// </summary>
        private static string ToText(object data)
        {
            var text = data is byte[] bytes ? BitConverter.ToString(bytes).Replace("-", "")
                : data is string[] lines ? string.Join("\n", lines)
                : Convert.ToString(data, CultureInfo.InvariantCulture);

            var builder = new StringBuilder(text.Length);
            for (var i = 0; i < text.Length; i++)
            {
                if (XmlConvert.IsXmlChar(text[i]))
                    builder.Append(text[i]);
                else if (i + 1 < text.Length && XmlConvert.IsXmlSurrogatePair(text[i + 1], text[i]))
                    builder.Append(text, i++, 2);
            }

            return builder.ToString();
        }
    }
}
