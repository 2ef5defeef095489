/*
 * Menu event ids start at 1, so none has the default 0.
 */
namespace Module.Menu
{
    public enum MenuEventID
    {
        Event_PressEnterButton = 1,     //点击进入按钮
        Event_UpdateVersion = 2,        //更新版本信息
        Event_UpdateFirmVersion = 3     //更新固件版本信息
    }
}
