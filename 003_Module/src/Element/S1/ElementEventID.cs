/*
 * Element event IDs 0 to 3 in declaration order: joystick data, right and left touches, and
 * safe-mode unlock.
 */
using UnityEngine;

namespace Element.S1 {
    public enum ElementEventID
    {
        Event_JoystickValue,                    // 手柄摇杆数据
        Event_RightJoystickTouch,               // 右摇杆触碰
        Event_LeftJoystickTouch,                // 左摇杆触碰
        Event_SafeModeLock,                     // 安全模式解锁一次
    }
}
