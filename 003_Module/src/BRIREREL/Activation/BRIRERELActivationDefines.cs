/*
 * Shared types for robot activation: the request and result pair cached per serial number, robot
 * status codes read as integers from native events, the error codes of the foreground flow, and
 * the progress stages of the background flow.
 */
namespace BRIREREL.Activation
{
    public class BRIRERELActivationMessage
    {
        public string request;
        public string result;
    }	

    /// <summary>
    /// Explicit values start at 1 because the handler casts a raw 32-bit int from the robot to this
    /// enum. RequestForegroundActivate starts the foreground flow, and the other values end a robot
    /// activation step.
    /// </summary>
    public enum RMActivationStatus
    {
        RequestForegroundActivate = 1,
        RobotActivateSucceeded = 2,
        ActivateTargetChanged = 3,
        RobotActivateFailed = 4,       
        ActivationDataInvalid = 5,       
    }

    public enum RMActivationErrorCode
    {
        None,
        Unknown,
        ActivationRequestNotExist,
        ActivationResultNotExist,
        ServerNotReachable,
        ServerActivateFailed,
        ServerRequestParamError,
        ServerResponseDataError,
        ServerUnknownError,
        RobotActivating,
        ServerActivating,
        RobotChanged,
        RobotActivateDataError,
        RobotActivateTimeout,
        RobotActivateFailed
    }

    public enum BRIRERELOfflineActivateStatus
    {
        OfflineActivateNone,
        OfflineActivateRecvRequest,
        OfflineActivateSendRequest,
        OfflineActivateRecvResult,
        OfflineActivateSendResult,
        OfflineActivateSuccess,
        OfflineActivateFailed,
    }
}
