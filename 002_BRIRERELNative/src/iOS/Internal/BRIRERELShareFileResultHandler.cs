/*
 * Delivers the native share result and message to every pending share callback exactly once, with
 * the status cast to BRIRERELNativeResult.
 */
using System;
using AOT;

namespace BRIREREL.Native.iOS.Internal
{
    public static class BRIRERELShareFileResultHandler
    {
        public static Action<BRIRERELNativeResult, string> Handler;
        [MonoPInvokeCallback(typeof(DJIiOSNativeCallback))]
        public static void OnShareCompletedWithResult(int status, string msg)
        {
            Action<BRIRERELNativeResult, string> completed = Handler;
            
            // Removal from a snapshot before the call means callbacks added during the invocation stay.
            if (Handler != null)
            {
                foreach (Action<BRIRERELNativeResult, string> handler in Handler.GetInvocationList())
                {
                    Handler -= handler;
                }
            }
            // The snapshot is invoked, so the subscribers just removed still receive this result.
            completed?.Invoke((BRIRERELNativeResult) status, msg);
        }
    }
}
