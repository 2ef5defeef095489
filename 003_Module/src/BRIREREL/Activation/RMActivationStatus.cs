/*
 * Activation states: background and foreground requests (0, 1), robot activation success and
 * failure (2, 3), then invalid data and target change (4, 5).
 */
namespace BRIREREL.Activation
{
    public enum RMActivationStatus
    {
        RequestBackgroundActivate = 0,  // 请求后台激活
        RequestForegroundActivate = 1,  // 请求前台激活
        RobotActivateSucceeded = 2,     // Robot激活成功
        RobotActivateFailed = 3,        // Robot激活失败
        ActivationDataInvalid = 4,      // 激活数据不合法(demo不用做处理)
        ActivateTargetChanged = 5,      // 激活目标改变(demo不用做处理)
    }
}
