/*
 * Holds six static IDs, numbered 0 to 5, that tests use to start, stop and play back sound and
 * video recordings.
 */
using UnityEngine;
namespace BRIREREL
{
/// <summary>
/// test用到的id。
/// 现在用于音频测试。
/// </summary>
    public sealed class BRIRERELCommonTestID
    {
        public static long StartRecordSound = 0;
        public static long StopRecordSound = 1; 
        public static long PlayRecordSound = 2;
        public static long StartRecordVideo = 3; 
        public static long StopRecordVideo = 4; 
        public static long PlayRecordVideo = 5; 
    }
}
