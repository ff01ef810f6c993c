/*
 * Base for hashers built on managed algorithms. Derived classes supply the digest bytes and an
 * availability check; the base applies System32 redirection and formats the digest as hex.
 */
using System;

namespace Check.R.Crawlers.Fix.Hashing
{
    public abstract class ManagedHasherBase : IHasher
    {
        private readonly RedirectionHelper _redirectionHelper;

        public abstract FixationHashType Type { get; }

        protected abstract void VerifyHasher();
        protected abstract byte[] GetHashBytes(string filePath);

        public string GetHashString(string filePath)
        {
            if (_redirectionHelper.IsRedirectionRequired)
                filePath = _redirectionHelper.SysnativatePath(filePath);

            // BitConverter produces uppercase byte pairs joined by dashes, so bytes 0x0A, 0xFF
            // become 0A-FF and then 0AFF.
            return BitConverter.ToString(GetHashBytes(filePath)).Replace("-", "");
        }

        protected ManagedHasherBase(RedirectionHelper redirectionHelper)
        {
            _redirectionHelper = redirectionHelper;
            // VerifyHasher runs here, before any derived constructor body, so overrides must not
            // depend on state that a derived constructor sets.
            VerifyHasher();
        }
    }
}
