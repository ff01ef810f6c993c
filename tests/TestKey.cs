/*
 * A throwaway registry key for the registry tests. It is created with known values and subkeys,
 * builds a registry-only job that includes the key and excludes its Skip subkey, and is deleted
 * again on dispose.
 */
using Microsoft.Win32;
using System;
using System.IO;

namespace Check.R.Crawlers.Fix.Tests
{
    /// <summary>
    /// HKEY_CURRENT_USER\Software\&lt;own name&gt; with a string, a DWORD, a multi-string and a binary
    /// value, a subkey "Sub" and a subkey "Skip"; removed on dispose.
    /// </summary>
    public sealed class TestKey : IDisposable
    {
        /// <summary>
        /// A GUID in the name keeps each instance on its own key.
        /// </summary>
        private readonly string _subkeyName = "Software\\FixationTests" + Guid.NewGuid().ToString("N");

        public TestKey()
        {
            using (var key = Registry.CurrentUser.CreateSubKey(_subkeyName))
            {
                key.SetValue("Str", "te\u0001xt");
                key.SetValue("Num", 42, RegistryValueKind.DWord);
                key.SetValue("Multi", new[] { "a", "b" }, RegistryValueKind.MultiString);
                key.SetValue("Bin", new byte[] { 0x0A, 0xFF }, RegistryValueKind.Binary);
                using (var sub = key.CreateSubKey("Sub"))
                    sub.SetValue("Inner", "in");
                using (var skip = key.CreateSubKey("Skip"))
                    skip.SetValue("Hidden", "out");
            }
        }

        /// <summary>
        /// The HKCU short form is one of the hive names RegistryReader accepts.
        /// </summary>
        public string Path => "HKCU\\" + _subkeyName;

        /// <summary>
        /// Excluding Skip means its value Hidden must never appear in results.
        /// </summary>
        public string Excluded => Path + "\\Skip";

        public FixationParameters Job(SearchOption searchOption)
        {
            var registry = new RegistryFixationParameters { RegistrySearchOption = searchOption };
            registry.IncludeRegistryKeys.Add(Path);
            registry.ExcludeRegistryKeys.Add(Excluded);
            return new FixationParameters { FixationType = FixationType.Registry, Registry = registry };
        }

        public void Dispose()
        {
            // DeleteSubKeyTree also removes the Sub and Skip subkeys.
            Registry.CurrentUser.DeleteSubKeyTree(_subkeyName);
        }
    }
}
