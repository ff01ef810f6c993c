using System.Collections.Generic;
using System.Threading;

namespace Check.R.Crawlers.Fix.Readers
{
    /// <summary>
    /// Reads one level of a tree of paths. Both methods throw OperationCanceledException once ct is
    /// cancelled.
    /// </summary>
    public interface IReader<T>
    {
        /// <summary>
        /// The direct children of path only.
        /// </summary>
        IEnumerable<string> GetSubpaths(string path, CancellationToken ct);

        IEnumerable<T> GetValues(string path, string searchPattern, CancellationToken ct);
    }
}
