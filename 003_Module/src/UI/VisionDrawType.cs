
namespace UI
{
    public enum VisionDrawType
    {
        /// <summary>
        /// None is 0 and shows the head-and-shoulder view, as HeadAndShoulder at 1 does.
        /// </summary>
        None = 0, //默认显示头肩识别
        HeadAndShoulder = 1, //显示头肩识别
        Follow_1 = 2,  //右侧进度条
        Follow_2 = 3,  //框速度
        Aimbot_1 = 4,  //自瞄识别门
        Aimbot_2 = 5,  //自瞄识别车
        Marker = 6 //Marker自瞄识别门
    };
}
