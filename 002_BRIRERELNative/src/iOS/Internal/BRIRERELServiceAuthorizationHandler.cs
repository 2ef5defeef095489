/*
 * Completes authorization requests once: the pending callbacks are snapshotted and removed from
 * Handler, then all are called with the native status cast to ServiceAuthorizationStatus, so 3
 * becomes Denied. The message text is ignored.
 */
using System;
using AOT;

namespace BRIREREL.Native.iOS.Internal
{
    public static class BRIRERELServiceAuthorizationHandler
    {
        public static Action<ServiceAuthorizationStatus> Handler;
        [MonoPInvokeCallback(typeof(DJIiOSNativeCallback))]
        public static void OnServiceAuthorization(int status, string msg)
        {
            Action<ServiceAuthorizationStatus> completed = Handler;
            if (Handler != null)
            {
                foreach (Action<ServiceAuthorizationStatus> handler in Handler.GetInvocationList())
                {
                    Handler -= handler;
                }
            }
            completed?.Invoke((ServiceAuthorizationStatus) status);
        }
    }
}
