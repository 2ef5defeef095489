/*
 * Forwards each native iOS Wi-Fi change message to Handler unchanged; the status is ignored.
 */
using System;
using AOT;

namespace BRIREREL.Native.iOS.Internal
{
    public static class BRIRERELWiFiChangedHandler
    {
        public static Action<string> Handler;
        [MonoPInvokeCallback(typeof(DJIiOSNativeCallback))]
        public static void OnWiFiChanged(int status, string msg)
        {
            Handler?.Invoke(msg);
        }
    }
}
