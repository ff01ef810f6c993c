/*
 * Executors that turn fixation parameters into a fixation result.
 */
using System.Threading;

namespace Check.R.Crawlers.Fix
{
    public interface IFixationExecutor
    {
        FixationResult Fixate(FixationParameters fixationParameters, CancellationToken ct = default(CancellationToken));
    }
}
