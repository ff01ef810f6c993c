using System;

namespace Check.R.Crawlers.Fix
{
    /// <summary>
    /// Which parts a fixation job holds: files, registry values or both.
    /// </summary>
    [Flags]
    public enum FixationType
    {
        None = 0,
        FileSystem = 1,
        Registry = 2
    }
}
