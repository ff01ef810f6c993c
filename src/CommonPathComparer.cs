/*
 * Compares path strings ordinally, with or without case, and also counts a path as matching any
 * path that lies beneath it by whole segments. Equals is therefore directional: it is true when y
 * equals x or sits below x.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Check.R.Crawlers.Fix
{
    /// <summary>
    /// High performance "string" path-comparer.
    /// </summary>
    internal class CommonPathComparer : IEqualityComparer<string>
    {
        private readonly bool _ignoreCase;

        public CommonPathComparer(bool ignoreCase)
        {
            _ignoreCase = ignoreCase;
        }

        public bool Equals(string x, string y)
        {
            if (x == null || y == null)
            {
                throw new ArgumentNullException();
            }

            var stringComparison = _ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;

            if (string.Equals(x, y, stringComparison))
            {
                return true;
            }

            // Paths of equal depth that are not string-equal cannot contain each other, so the
            // prefix test is skipped; "C:\a\b" against "C:\a\c" gives 3 and 3, so the result is
            // false.
            if (Depth(x) == Depth(y))
            {
                return false;
            }

            // Whole segments only: "C:\a" holds "C:\a\b" but not "C:\ab\c".
            return (y + Path.DirectorySeparatorChar).StartsWith(x.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, stringComparison);
        }

        public int GetHashCode(string obj)
        {
            // Every string hashes to 0, so a hashed collection puts all keys in one bucket and
            // relies on Equals for each pair.
            return 0;
        }

        private static int Depth(string path)
        {
            // Trailing separators are ignored before counting segments, so "C:\a\b\" gives 3, and
            // null gives 0.
            return path?.TrimEnd(Path.DirectorySeparatorChar).Split(Path.DirectorySeparatorChar).Length ?? 0;
        }
    }
}
