using COMMON;

namespace COMMON
{
    /// <summary>
    /// CT_Touchscreen is 0 and is the default controller.
    /// </summary>
    public enum ControllerType
    {
        CT_Touchscreen,         // 触控
        CT_BluetoothJoystick,   // 蓝牙摇杆
        CT_MouseKeyboard,       // 鼠标键盘
        CT_GamepPad,            // GamePad
    }

    public enum BRIRERELLanguageType
    {
        /// <summary>
        /// Member order fixes the values: zh is 0 and ru is 8. zhHant has no hyphen, so these names
        /// do not match culture tags as written.
        /// </summary>
        zh,                     // 中文简体
        en,                     // 英语
        ja,                     // 日语
        zhHant,                 // 中文繁体
        de,                     // 德语
        es,                     // 西班牙语
        ko,                     // 韩语
        fr,                     // 法语
        ru,                     // 俄语
    };
}
