/*
 * A throwaway folder tree for the file-system tests. It builds a ready-made job that includes the
 * root, excludes one folder and matches "*.txt".
 */
using System;
using System.IO;

namespace Check.R.Crawlers.Fix.Tests
{
    /// <summary>
    /// A temp folder holding a.txt ("abc"), skip.log, sub/b.txt and excluded/c.txt.
    /// </summary>
    public sealed class TempTree : IDisposable
    {
        public TempTree()
        {
            // A GUID in the name keeps each instance in its own folder, so tests don't share
            // files.
            Root = Path.Combine(Path.GetTempPath(), "fixation-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Root, "sub"));
            Directory.CreateDirectory(Path.Combine(Root, "excluded"));
            // The content "abc" is what the expected digests in the tests are computed from.
            File.WriteAllText(Path.Combine(Root, "a.txt"), "abc");
            File.WriteAllText(Path.Combine(Root, "skip.log"), "log");
            File.WriteAllText(Path.Combine(Root, "sub", "b.txt"), "b");
            File.WriteAllText(Path.Combine(Root, "excluded", "c.txt"), "c");
        }

        public string Root { get; }

        public string Excluded => Path.Combine(Root, "excluded");

        /// <summary>
        /// The job uses the "*.txt" pattern, so skip.log never matches.
        /// </summary>
        public FixationParameters Job(FixationHashType hashType, SearchOption searchOption)
        {
            var fileSystem = new FileSystemFixationParameters { FixationHashType = hashType, FileSearchOption = searchOption };
            fileSystem.IncludeDirectories.Add(Root);
            fileSystem.ExcludeDirectories.Add(Excluded);
            fileSystem.FileSearchPatterns.Add("*.txt");
            return new FixationParameters { FixationType = FixationType.FileSystem, FileSystem = fileSystem };
        }

        public void Dispose()
        {
            // The recursive delete removes the subfolders and files along with the root.
            Directory.Delete(Root, true);
        }
    }
}
