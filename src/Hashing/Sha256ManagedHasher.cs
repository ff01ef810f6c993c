/*
 * Computes SHA-256 file digests for the base hasher. The availability check builds and disposes a
 * throwaway SHA256 instance during construction.
 */
using System.IO;
using System.Security.Cryptography;

namespace Check.R.Crawlers.Fix.Hashing
{
    public class Sha256ManagedHasher : ManagedHasherBase
    {
        public Sha256ManagedHasher(RedirectionHelper redirectionHelper) : base(redirectionHelper)
        {
        }

        public override FixationHashType Type => FixationHashType.Sha256;

        protected override void VerifyHasher()
        {
            using (SHA256.Create())
            {
            }
        }

        protected override byte[] GetHashBytes(string filePath)
        {
            using (SHA256 sha256 = SHA256.Create())
            {
                // The file opens read-only while still allowing other readers and writers.
                // Disposing the BufferedStream also closes the FileStream it wraps.
                using (var bs = new BufferedStream(new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite), 1200000))
                {
                    return sha256.ComputeHash(bs);
                }
            }
        }
    }
}
