
/*
 * An image-view event id, 0, and two click kinds: key down 0 and right mouse down 1.
 */
namespace UI
{
    public enum VisionDetectionEvent
    {
        VDEvent_ShowImage = 0,   //图像界面呼出
    }

    public enum ClickType
    {
        EKeyDown = 0,            //按键摁下
        EMouseButtonRightDown = 1     //鼠标右键摁下
    }
}
