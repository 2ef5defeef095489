/*
 * Scales degrees by one million, truncating toward zero: 22.5 gives 22500000.
 */
namespace BRIREREL.Base.Service.Internal
{
    public class DJIACUtil
    {
        public static int transGPS(float invalue)
        {
            return (int)(invalue * 1000000);
        }
    }
}
