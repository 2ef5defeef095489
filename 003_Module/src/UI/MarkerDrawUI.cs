/*
 * Marker recognition states None to Lost (0 to 3), and three style positions (0 to 2).
 */
using UnityEngine;



namespace UI
{
    public enum Marker_Status
    {
        None, //无识别
        Detected, //检测到
        Mirage, //假象
        Lost //丢失
    }

    public enum StyleType
    {
        Bottom,
        RightBottom,
        RightBottomOut
    }
}
