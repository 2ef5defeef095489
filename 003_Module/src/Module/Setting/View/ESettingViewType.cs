/*
 * Setting view tabs, implicitly numbered from 0 (Device) through 5 (Modules).
 */
namespace Module.Setting.View
{
    public enum ESettingViewType
    {
        SettingView_Device,
        SettingView_Connect,
        SettingView_Display,
        SettingView_Control,
        SettingView_System,
        SettingView_Modules,
    }
}
