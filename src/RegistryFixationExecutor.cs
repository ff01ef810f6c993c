/*
 * Runs a registry fixation. It checks that the parameters request registry fixation and carry
 * registry settings, builds a RegistryCollector from them, collects entries, and wraps them with
 * timing in a FixationResult.
 */
using System;
using System.Linq;
using System.Threading;

namespace Check.R.Crawlers.Fix
{
    public class RegistryFixationExecutor : IFixationExecutor
    {
        public FixationResult Fixate(FixationParameters fixationParameters, CancellationToken ct = default(CancellationToken))
        {
            // A missing Registry flag or null registry settings throws InvalidOperationException
            // before any work starts.
            if (!fixationParameters.FixationType.HasFlag(FixationType.Registry) || fixationParameters.Registry == null)
                throw new InvalidOperationException("Parameters are not defined for registry fixation.");

            // The start time is taken before the collector is built, and the finish time right
            // after collection. A cancellation thrown by Collect leaves this method without a
            // result.
            var startTime = DateTimeOffset.Now;
            var collector = new RegistryCollector(fixationParameters.Registry.IncludeRegistryKeys.ToList(),
                fixationParameters.Registry.ExcludeRegistryKeys.ToList())
            { EnableDetailedLogging = fixationParameters.EnableDetailedLogging };

            var values = collector.Collect(fixationParameters.Registry.RegistrySearchOption, ct);
            var fixation = new RegistryFixation(fixationParameters.Registry, values, startTime, DateTimeOffset.Now);

            return FixationResult.New(fixation);
        }
    }
}
