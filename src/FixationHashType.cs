namespace Check.R.Crawlers.Fix
{
    /// <summary>
    /// Checksum methods. HasherFactory finds a hasher by the member's name, so the names must stay
    /// as they are; Level3 has none.
    /// </summary>
    public enum FixationHashType
    {
        Md5,
        Sha1,
        Sha256,
        Sha512,
        Gost,
        Level3
    }
}
