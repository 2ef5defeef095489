/*
 * Activation error codes, grouped as server, robot, then missing-data failures, with None at 0.
 * Values after None are implicit and run 1 to 14 in declaration order, so inserting a member
 * renumbers every later one; Unknown, for example, is 14 only while all members above it stay in
 * place.
 */
namespace BRIREREL
{
    public enum RMActivationErrorCode
    {
        None = 0,                       // 无

        ServerActivateFailed,           // 服务器激活失败
        ServerNotReachable,             // 服务器不可达
        ServerRequestParamError,        // 服务器请求参数错误
        ServerResponseDataError,        // 服务器响应数据错误
        ServerUnknownError,             // 服务器未知错误
        ServerActivating,               // 服务器正在激活

        RobotActivateFailed,            // 车载激活返回激活失败
        RobotActivateDataError,         // 车载激活返回数据错误
        RobotChanged,                   // 车载被切换
        RobotActivating,                // 车载正在激活
        RobotActivateTimeout,           // 车载激活超时

        ActivationResultNotExist,       // 激活结果没生成
        ActivationRequestNotExist,      // 激活请求没生成

        Unknown,                        // 未知错误
    }
}
