/*
 * Gradient directions: horizontal 0, vertical 1, then two bank directions at 2 and 3.
 */
namespace UnityEngine.UI
{
    public enum GradientType
    {
        Horizontal = 0,
        Vertical = 1,
        LeftBank = 2,
        RightBank = 3
    }
}
