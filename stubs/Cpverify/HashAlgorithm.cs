// Part of the stand-in for the maker's GOST hashing library; see Hasher.cs.
namespace RedCheck.Hashing.Cpverify
{
    public enum HashAlgorithm
    {
        CPHashAlgorithmGost
    }
}
