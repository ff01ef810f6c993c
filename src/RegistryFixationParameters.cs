/*
 * Settings for registry fixation. The include and exclude key lists start empty and are filled
 * through the get-only IList properties; the search option defaults to top-level keys only.
 */
using System.Collections.Generic;
using System.IO;

namespace Check.R.Crawlers.Fix
{
    public class RegistryFixationParameters
    {
        public RegistryFixationParameters()
        {
            IncludeRegistryKeys = new List<string>(0);
            ExcludeRegistryKeys = new List<string>(0);
            RegistrySearchOption = SearchOption.TopDirectoryOnly;
        }

        public IList<string> IncludeRegistryKeys { get; }

        public IList<string> ExcludeRegistryKeys { get; }

        public SearchOption RegistrySearchOption { get; set; }
    }
}
