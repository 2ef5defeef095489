/*
 * Turns the native open-panel completion into a one-shot managed callback. When the status is 0,
 * the message is a '|'-separated path list with an optional trailing '|', so "a.png|b.png|"
 * becomes ["a.png","b.png"]; any other status gives a null list. Every subscriber pending at
 * completion is removed, then invoked with the same result.
 */
using System;
using AOT;

namespace BRIREREL.Native.MacOS.Internal
{
    public static class BRIRERELOpenFileResultHandler
    {
        public static Action<BRIRERELNativeResult, string[]> Handler;
        [MonoPInvokeCallback(typeof(BRIRERELMacNativeCallback))]
        public static void OnOpenFileCompletion(int status, string msg)
        {
            string[] filelist = null;
            if (status == 0)
            {
                if (msg.EndsWith("|", StringComparison.Ordinal))
                {
                    msg = msg.Remove(msg.Length - 1);
                }
                filelist = msg.Split('|');
            }
            Action<BRIRERELNativeResult, string[]> callback = Handler;
            if (Handler != null)
            {
                foreach (Action<BRIRERELNativeResult, string[]> handler in Handler.GetInvocationList())
                {
                    Handler -= handler;
                }
            }
            callback?.Invoke((BRIRERELNativeResult) status, filelist);
        }
    }
}
