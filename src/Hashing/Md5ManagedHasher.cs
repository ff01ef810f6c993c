/*
 * Computes MD5 file digests for the base hasher. VerifyHasher creates and disposes an MD5 instance
 * so that a platform unable to provide one fails when the hasher is constructed.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Check.R.Crawlers.Fix.Hashing
{
    public class Md5ManagedHasher : ManagedHasherBase
    {
        public Md5ManagedHasher(RedirectionHelper redirectionHelper) : base(redirectionHelper)
        {
        }

        public override FixationHashType Type => FixationHashType.Md5;

        protected override void VerifyHasher()
        {
            using (MD5.Create())
            {
            }
        }

        protected override byte[] GetHashBytes(string filePath)
        {
            using (MD5 md5 = MD5.Create())
            {
                // FileShare.ReadWrite lets files that other processes have open for writing still
                // be read. The read buffer is 1,200,000 bytes.
                using (var bs = new BufferedStream(new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite), 1200000))
                {
                    return md5.ComputeHash(bs);
                }
            }
        }
    }
}
