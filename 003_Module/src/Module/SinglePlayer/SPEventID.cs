
/*
 * Single-player event ids running 1 to 23 with no gaps or repeats. Scene states come first, then
 * UI and robot notifications, then UI-to-robot requests and custom-skill results. The explicit
 * values 3, 4, 14, 15 and 20 each equal what counting on would give.
 */
namespace Module.SinglePlayer
{
    public enum SPEventID
    {
        //场景
        Event_StateReady = 1,
        Event_StatePlay,
        //UI
        Event_UIControl = 3,            //操作文字
        Event_UIVisionDistance = 4,     //视距文字
        Event_UIEnd,                    //结束说明
        Event_RobotRevied,              //哨兵复活
        Event_RobotUpdateCustomSkill,     //机器人更新自定义技能刷新技能界面
        Event_RobotPickUpTrackingTargetFaile, //抓取跟随目标失败
        Event_BloodEnable,              //游戏内无敌功能开关
        Event_AssistedDrivingEnable,    //辅助驾驶开关
        Event_RobotAutoFollowStateChange, //发送跟随状态改变
        Event_RobotBuff,        //接受buff点buff信息
        
        Event_CloseAutoFollow,//关闭辅助目标跟踪

        /// <summary>
        /// Fixed at 14, so a member added above it would give two members the same value, which C#
        /// accepts silently.
        /// </summary>
        Event_UI2RobotCameraMode=14, //上位机发送摄像头模式

        Event_UI2RobotCustomSkill = 15,

        Event_UI2RobotCameraDigitalZoom,    //摄像头上位机数字变焦

        Event_UI2ManualSafety,               //手动的安全操作

        Event_UI2AutoFollow,     //上位机发送自动跟随

        Event_UI2Pause,          //游戏暂停

        Event_StartCustomSkillReturn = 20,    //接收逻辑侧返回自定义技能创建结果

        Event_UIStopCustomSkill,           //通知终止自定义操作

        Event_CustomSkillState,            //运行状态上报

        Event_UI2RobotControlClaw,        //操作抓取机构

        
    }
}
