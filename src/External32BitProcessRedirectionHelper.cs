using System;

namespace Check.R.Crawlers.Fix
{
    /// <summary>
    /// This class helps with Wow6432Node redirection.
    /// By default, x64 OS returns Software\... registry keys for 32-Bit (x86) processes.
    /// This class helps with accessing proper registry keys from processes.
    /// </summary>
    public class External32BitProcessRedirectionHelper : RedirectionHelper
    {
        /// <summary>
        /// Redirection is needed exactly when the OS is 64-bit; the bitness of the current process
        /// is not considered.
        /// </summary>
        public External32BitProcessRedirectionHelper()
        {
            IsRedirectionRequired = Environment.Is64BitOperatingSystem;
        }

        public override bool IsRedirectionRequired { get; }
    }
}
