/*
 * Extension helpers over path lists. One removes duplicates under a shared path comparer. The
 * other drops every directory that equals or lies below an entry of an exclude list, and can
 * report which exclude entry matched.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Check.R.Crawlers.Fix
{
    public static class DirectoryExtensions
    {
        public static List<string> GetUniquePaths(this IEnumerable<string> paths)
        {
            var set = new HashSet<string>(new CommonPathComparer(true));

            // Paths are added in sorted order, and HashSet.Add never replaces an existing element,
            // so among paths the comparer treats as equal the one that sorts first is kept.
            foreach (var path in paths.OrderBy(p => p))
                set.Add(path);

            return set.ToList();
        }

        public static List<string> ExcludeDirectoriesUsing(this ICollection<string> directories, ICollection<string> directoriesToExclude, Action<string> actionOnEqual = null)
        {
            var res = new List<string>();
            foreach (var directory in directories)
            {
                var found = false;
                foreach (var item in directoriesToExclude)
                {
                    // A separator is appended to both sides so the prefix test matches whole path
                    // components: excluding C:\Data removes C:\Data and C:\Data\Sub but keeps
                    // C:\Data2. The test ignores case, and only the first matching exclude entry
                    // is passed to the callback.
                    if ((directory + Path.DirectorySeparatorChar)
                        .StartsWith(item + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                    {
                        if (actionOnEqual != null)
                            actionOnEqual(item);
                        found = true;
                        break;
                    }
                }

                if (!found)
                    res.Add(directory);
            }

            return res;
        }
    }
}
