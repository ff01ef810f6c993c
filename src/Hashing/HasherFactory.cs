/*
 * Maps hash type names to constructors of IHasher implementations and builds a new hasher on each
 * Create call.
 */
using System;
using System.Collections.Generic;

namespace Check.R.Crawlers.Fix.Hashing
{
    public static class HasherFactory
    {
        private static readonly Dictionary<string, Func<IHasher>> Hashers;

        static HasherFactory()
        {
            // Lookup ignores case, so SHA256 and sha256 both yield a Sha256ManagedHasher. Each
            // hasher gets its own new redirection helper, and gost is given an
            // External32BitProcessRedirectionHelper.
            Hashers = new Dictionary<string, Func<IHasher>>(StringComparer.OrdinalIgnoreCase);
            Hashers["md5"] = () => new Md5ManagedHasher(new RedirectionHelper());
            Hashers["sha1"] = () => new Sha1ManagedHasher(new RedirectionHelper());
            Hashers["sha256"] = () => new Sha256ManagedHasher(new RedirectionHelper());
            Hashers["sha512"] = () => new Sha512ManagedHasher(new RedirectionHelper());
            Hashers["gost"] = () => new GostHasher(new External32BitProcessRedirectionHelper());
        }

        public static IHasher Create(string type)
        {
            // A null, empty or unknown name returns null instead of throwing.
            if (String.IsNullOrEmpty(type))
                return null;

            Func<IHasher> factoryMethod;
            if (!Hashers.TryGetValue(type, out factoryMethod))
                return null;

            return factoryMethod();
        }
    }
}
