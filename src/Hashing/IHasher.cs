/*
 * Hashers that turn a file's content into a checksum string.
 */
namespace Check.R.Crawlers.Fix.Hashing
{
    public interface IHasher
    {
        FixationHashType Type { get; }

        string GetHashString(string filePath);
    }
}
