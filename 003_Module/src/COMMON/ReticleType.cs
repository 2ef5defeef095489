namespace COMMON
{
    /// <summary>
    /// RT_Round is 0 and is the default reticle.
    /// </summary>
    public enum ReticleType
    {
        RT_Round,
        RT_Cross,
        // The names the reticle gives the two: the round sight and the crosshairs.
        Sight = RT_Round,
        Crosshairs = RT_Cross,
    }
}
