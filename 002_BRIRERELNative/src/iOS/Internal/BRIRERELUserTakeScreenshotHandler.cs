/*
 * Raises Handler with no arguments on each native screenshot notification, discarding the status
 * and message.
 */
using System;
using AOT;

namespace BRIREREL.Native.iOS.Internal
{
    public static class BRIRERELUserTakeScreenshotHandler
    {
        public static Action Handler;
        [MonoPInvokeCallback(typeof(DJIiOSNativeCallback))]
        public static void OnUserScreenshot(int status, string msg)
        {
            Handler?.Invoke();
        }
    }
}
