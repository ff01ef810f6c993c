/*
 * Hashes a file with the Gost algorithm of the imported Hasher type. When the redirection helper
 * reports that redirection is required, a System32 path is first rewritten to its Sysnative form.
 * Each GostHasher creates one Hasher instance and reuses it for every call.
 */
using RedCheck.Hashing.Cpverify;
using System;

#pragma warning disable 618

namespace Check.R.Crawlers.Fix.Hashing
{
    public class GostHasher : IHasher
    {
        private readonly RedirectionHelper _redirectionHelper;
        private readonly Hasher _hasher;
        public GostHasher(RedirectionHelper redirectionHelper)
        {
            _redirectionHelper = redirectionHelper;
            _hasher = new Hasher();
        }

        public FixationHashType Type => FixationHashType.Gost;

        public string GetHashString(string filePath)
        {
            if (_redirectionHelper.IsRedirectionRequired)
                filePath = _redirectionHelper.SysnativatePath(filePath);

            return _hasher.GetHashString(filePath, HashAlgorithm.CPHashAlgorithmGost);
        }
    }
}
