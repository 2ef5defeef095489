using System;
using AOT;

namespace BRIREREL.Native.iOS.Internal
{
    /// <summary>
    /// One-shot shared completion: every pending share subscriber gets this one result and is then
    /// removed.
    /// </summary>
    public static class BRIRERELShareFileResultHandler
    {
        public static Action<BRIRERELNativeResult, string> Handler;
        [MonoPInvokeCallback(typeof(DJIiOSNativeCallback))]
        public static void OnShareCompletedWithResult(int status, string msg)
        {
            Handler?.Invoke((BRIRERELNativeResult) status, msg);
            
            // Removal from a snapshot means callbacks added during the invocation are removed too.
            if (Handler != null)
            {
                foreach (Action<BRIRERELNativeResult, string> handler in Handler.GetInvocationList())
                {
                    Handler -= handler;
                }
            }
        }
    }
}
