/*
 * Two status enums: device exception severity rising from Prompt at 1 to Error at 3, with no
 * member at 0, and offline activation steps numbered 0 to 6.
 */
namespace BRIREREL
{
    // 错误类型
    public enum BRIRERELDeviceExceptionType
    {
        Prompt = 1,
        Warning = 2,
        Error = 3
    }

    public enum BRIRERELOfflineActivateStatus
    {
        OfflineActivateNone = 0,
        OfflineActivateSendResult = 1,
        OfflineActivateRecvRequest = 2,
        OfflineActivateSendRequest = 3,
        OfflineActivateRecvResult = 4,
        OfflineActivateSuccess = 5,
        OfflineActivateFailed = 6
    }
}
