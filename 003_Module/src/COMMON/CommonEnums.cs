using UnityEngine;
using LOGIC;

namespace COMMON
{
    public enum OpenFPVToolType
    {
        EReticleSettingView,  // 准星自定义页面
        EOther,               // 默认类型
        FPVToolFire,          // the blaster's own page
    }

    /// <summary>
    /// Sucess is 0 here, while ToastIconType puts None at 0 and Sucess at 1. Casting one enum to
    /// the other by value therefore gives the wrong member.
    /// </summary>
    public enum ToastSheme
    {
        // 成功
        Sucess,
        // 警告
        Warning,
        // 错误
        Error,
        // 普通
        Normal,
    };
    
    public enum ToastIconType
    {
        None,
        Sucess,
        Warning,
        Error,
    }

    public enum ToastEvent
    {
        ClearResidentToast,                 // 清除常驻Toast
        HideResidentToast,                  // 隐藏常驻Toast
    }
}
