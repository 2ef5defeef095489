/*
 * Resolution modes None, PerSegment and PerLine, valued 0 to 2.
 */
namespace UnityEngine.UI.Extensions
{
    public enum ResolutionMode
    {
        None = 0,
        PerSegment = 1,
        PerLine = 2
    }
}
