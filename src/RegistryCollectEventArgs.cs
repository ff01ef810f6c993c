/*
 * Event data for registry collection progress. The stage constructor sets HasStageChange; the
 * entry-name constructor leaves Stage at None. ObjectsCount is set after construction.
 */
using System;

namespace Check.R.Crawlers.Fix
{
    public class RegistryCollectEventArgs : EventArgs
    {
        public enum CollectingStage
        {
            None,
            GetKeys,
            GetKeyValues
        }

        public RegistryCollectEventArgs(string registryEntryName)
        {
            RegistryEntryName = registryEntryName;
        }

        public RegistryCollectEventArgs(CollectingStage stage)
        {
            HasStageChange = true;
            Stage = stage;
        }

        public bool HasStageChange { get; }

        public CollectingStage Stage { get; }

        public string RegistryEntryName { get; }

        public int ObjectsCount { get; set; }
    }
}
