/*
 * Converts the native open-dialog completion into a file list and hands it once to each pending
 * callback. For status 0 a trailing '|' is dropped and the rest is split on '|', so "C:\a.txt|"
 * yields one path; any other status passes null. Callbacks added during the invocation stay for
 * the next completion.
 */
using System;
using AOT;
using UnityEngine;

namespace BRIREREL.Native.Windows.Internal
{
    public static class BRIRERELOpenFileResultHandler
    {
        public static Action<BRIRERELNativeResult, string[]> Handler;
        [MonoPInvokeCallback(typeof(BRIRERELWindowsNativeCallback))]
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
            Action<BRIRERELNativeResult, string[]> pending = Handler;
            if (pending != null)
            {
                foreach (Action<BRIRERELNativeResult, string[]> handler in pending.GetInvocationList())
                {
                    Handler -= handler;
                }
            }
            pending?.Invoke((BRIRERELNativeResult) status, filelist);
        }
    }
}
