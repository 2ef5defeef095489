/*
 * Delivers the native save-panel status as a one-shot callback: the current subscribers are
 * snapshotted and removed from the static field, then invoked with the status cast to
 * BRIRERELNativeResult. The message text is ignored.
 */
using System;
using AOT;

namespace BRIREREL.Native.MacOS.Internal
{
    public static class BRIRERELSaveFileResultHandler
    {
        public static Action<BRIRERELNativeResult> Handler;
        [MonoPInvokeCallback(typeof(BRIRERELMacNativeCallback))]
        public static void OnSaveFileCompletion(int status, string msg)
        {
            Action<BRIRERELNativeResult> completed = Handler;
            if (Handler != null)
            {
                foreach (Action<BRIRERELNativeResult> handler in Handler.GetInvocationList())
                {
                    Handler -= handler;
                }
            }
            completed?.Invoke((BRIRERELNativeResult) status);
        }
    }
}
