/*
 * Result record of one registry fixation run: the parameters used, the collected entries, and the
 * start and finish times, all set once in the constructor.
 */
using System;
using System.Collections.Generic;

namespace Check.R.Crawlers.Fix
{
    public class RegistryFixation
    {
        public RegistryFixation(RegistryFixationParameters fixationParameters, IList<RegistryEntry> registryEntries, DateTimeOffset startTime, DateTimeOffset finishTime)
        {
            FixationParameters = fixationParameters;
            // The entries list is stored as passed, so consumers see the caller's own list
            // instance.
            RegistryEntries = registryEntries;
            StartTime = startTime;
            FinishTime = finishTime;
        }

        public RegistryFixationParameters FixationParameters { get; }

        /// <summary>
        /// Analyzed registry entries.
        /// </summary>
        public IList<RegistryEntry> RegistryEntries { get; }

        /// <summary>
        /// Start time
        /// </summary>
        public DateTimeOffset StartTime { get; }

        /// <summary>
        /// Finish time.
        /// </summary>
        public DateTimeOffset FinishTime { get; }
    }
}
