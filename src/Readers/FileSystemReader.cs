using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Check.R.Crawlers.Fix.Readers
{
    /// <summary>
    /// Subpaths are a folder's direct subfolders; values are the files directly in it.
    /// </summary>
    public class FileSystemReader : IReader<string>
    {
        public IEnumerable<string> GetSubpaths(string path, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            return Directory.GetDirectories(path);
        }

        public IEnumerable<string> GetValues(string path, string searchPattern, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            return Directory.GetFiles(path, searchPattern, SearchOption.TopDirectoryOnly);
        }
    }
}
