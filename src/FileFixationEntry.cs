using System.Collections.Generic;

namespace Check.R.Crawlers.Fix
{
    /// <summary>
    /// One file path with its hash string. It converts to and from a KeyValuePair keyed by path.
    /// </summary>
    public class FileFixationEntry
    {
        public FileFixationEntry(string path, string hash)
        {
            Path = path;
            Hash = hash;
        }

        public string Path { get; }
        public string Hash { get; }

        /// <summary>
        /// Syntactic sugar: Allows conversion like: var pair = (KeyValuePair)FileFixationEntry;
        /// </summary>
        public static implicit operator KeyValuePair<string, string>(FileFixationEntry fileFixationEntry)
        {
            return new KeyValuePair<string, string>(fileFixationEntry.Path, fileFixationEntry.Hash);
        }

        /// <summary>
        /// Syntactic sugar: Allows conversion like: var fileFixationEntry = (FileFixationEntry)KeyValuePair;
        /// </summary>
        public static explicit operator FileFixationEntry(KeyValuePair<string, string> pair)
        {
            return new FileFixationEntry(pair.Key, pair.Value);
        }
    }
}
