/*
 * Passes the native save-dialog status, cast to BRIRERELNativeResult, to the callbacks waiting at
 * that moment; the message argument is unused.
 */
using System;
using AOT;

namespace BRIREREL.Native.Windows.Internal
{
    public static class BRIRERELSaveFileResultHandler
    {
        public static Action<BRIRERELNativeResult> Handler;
        [MonoPInvokeCallback(typeof(BRIRERELWindowsNativeCallback))]
        public static void OnSaveFileCompletion(int status, string msg)
        {
            Action<BRIRERELNativeResult> current = Handler;
            if (current != null)
            {
                // Subscribers are removed before the call, so each save request gets exactly one
                // result.
                foreach (Action<BRIRERELNativeResult> handler in current.GetInvocationList())
                {
                    Handler -= handler;
                }
            }
            // Invoking the snapshot rather than Handler still reaches every subscriber that was
            // just removed.
            current?.Invoke((BRIRERELNativeResult) status);
        }
    }
}
