/*
 * One assembly-internal setting event id, ShowTutorialPanel, valued 0.
 */
namespace Module.Setting
{
    enum SettingEventID
    {
        //显示系统消息
        ShowTutorialPanel = 0      //显示内置Setting界面

    }
}
