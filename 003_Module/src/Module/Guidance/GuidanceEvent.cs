/*
 * Guidance event ids, implicitly 0 to 3, for step updates, failure, the activate click and a state
 * query, and an ordered step enum running from none 0 to Finish 5.
 */
namespace Module.Guidance
{
    public enum GuidanceEventID
    {
        //与逻辑交互
        EventID_GuidanceStartStep=0,        //通知UI刷新激活步骤
        EventID_GuidanceFailure,            //通知激活失败

        //与UI交互
        EventID_UI2GuidanceActive,          //UI点击开始激活按钮
        EventID_UI2GuidanceState, //获取激活状态
    }
    public enum state
    {
        none = 0,
        start=1,
        DeviceActivation = 2,
        MotorAddress = 3,
        AmorAddress=4,
        Finish=5,
        /// <summary>
        /// Implicitly 6, one past Finish.
        /// </summary>
        end
    }
}
