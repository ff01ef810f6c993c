// Stand-in for the maker's GOST hashing library, which no registry serves. It hashes in this
// process with BouncyCastle's GOST R 34.11-94 (CryptoPro parameter set). The real library hashes in
// an external 32-bit program, for which Windows resolves the Sysnative alias that GostHasher puts
// into paths; this stand-in resolves that alias itself.
using Org.BouncyCastle.Crypto.Digests;
using System;
using System.IO;

namespace RedCheck.Hashing.Cpverify
{
    public class Hasher
    {
        /// <summary>
        /// Upper-case hex without separators. GOST R 34.11-94 is the only algorithm.
        /// </summary>
        public string GetHashString(string filePath, HashAlgorithm algorithm)
        {
            var digest = new Gost3411Digest();
            using (var stream = new FileStream(UnSysnativatePath(filePath), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                var buffer = new byte[81920];
                int read;
                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                    digest.BlockUpdate(buffer, 0, read);
            }

            var hash = new byte[digest.GetDigestSize()];
            digest.DoFinal(hash, 0);
            return BitConverter.ToString(hash).Replace("-", "");
        }

        /// <summary>
        /// "C:\Windows\Sysnative\x" becomes "C:\Windows\System32\x". Under Mono the system folder
        /// is empty, so "Sysnative/tmp/x" becomes "/tmp/x".
        /// </summary>
        private static string UnSysnativatePath(string path)
        {
            var system32Directory = Environment.SystemDirectory.TrimEnd(Path.DirectorySeparatorChar);
            var sysnativeDirectory = system32Directory.Substring(0, system32Directory.LastIndexOf(Path.DirectorySeparatorChar) + 1) + "Sysnative";
            return path.StartsWith(sysnativeDirectory, StringComparison.OrdinalIgnoreCase)
                ? system32Directory + path.Substring(sysnativeDirectory.Length)
                : path;
        }
    }
}
