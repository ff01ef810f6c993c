/*
 * Maps paths between the System32 directory and its Sysnative alias, which a 32-bit process on
 * 64-bit Windows uses to reach the real 64-bit system directory.
 */
using System;
using System.IO;

namespace Check.R.Crawlers.Fix
{
    public class RedirectionHelper
    {
        private readonly string _system32directory;
        private readonly string _sysnativeDirectory;
        /// <summary>
        /// True only for a 32-bit process on a 64-bit OS. The property is virtual so derived
        /// helpers can decide differently.
        /// </summary>
        public virtual bool IsRedirectionRequired { get; } = Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess;

        public RedirectionHelper()
        {
            // The case-sensitive Replace turns an upper-case WINDOWS\system32 spelling into
            // Windows\System32, which is the form UnSysnativatePath returns. Example:
            // C:\Windows\System32 has its last separator at index 10, which gives
            // C:\Windows\Sysnative.
            _system32directory = Environment.SystemDirectory.Replace("WINDOWS\\system32", "Windows\\System32").TrimEnd(Path.DirectorySeparatorChar);
            _sysnativeDirectory = _system32directory.Substring(0, _system32directory.LastIndexOf(Path.DirectorySeparatorChar) + 1) + "Sysnative";
        }
        
        public bool CheckSysnativateNeed(string path)
        {
            return IsRedirectionRequired && path.StartsWith(_system32directory, StringComparison.OrdinalIgnoreCase);
        }

        public string SysnativatePath(string path)
        {
            // Unlike CheckSysnativateNeed, this ignores IsRedirectionRequired, so callers test
            // that flag first. Example: C:\Windows\System32\drivers\a.sys becomes
            // C:\Windows\Sysnative\drivers\a.sys.
            if (path.StartsWith(_system32directory, StringComparison.OrdinalIgnoreCase))
                return _sysnativeDirectory + path.Remove(0, _system32directory.Length);

            return path;
        }

        public string UnSysnativatePath(string path)
        {
            if (path.StartsWith(_sysnativeDirectory, StringComparison.OrdinalIgnoreCase))
                return _system32directory + path.Remove(0, _sysnativeDirectory.Length);

            return path;
        }
    }
}
