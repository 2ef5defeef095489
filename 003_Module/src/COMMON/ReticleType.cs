namespace COMMON
{
    /// <summary>
    /// RT_Round is 0 and is the default reticle.
    /// </summary>
    public enum ReticleType
    {
        RT_Round,
        RT_Cross,
    }
}
