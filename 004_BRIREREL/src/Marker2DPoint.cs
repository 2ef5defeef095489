/*
 * Holds an integer x/y pair in a mutable value type with public fields.
 */
namespace BRIREREL
{
    /// <summary>
    /// 识别到的标记2D坐标结构
    /// </summary>
    public struct Marker2DPoint
    {
        public int x;
        public int y;

        /// <summary>
        /// Stores both values unchanged, with no range checks.
        /// </summary>
        public Marker2DPoint(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }
}
