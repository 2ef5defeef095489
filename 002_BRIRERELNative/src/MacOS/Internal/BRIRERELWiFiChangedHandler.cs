/*
 * Forwards each native Wi-Fi change message to the static Handler, ignoring the status code.
 */
using System;
using AOT;

namespace BRIREREL.Native.MacOS.Internal
{
    public static class BRIRERELWiFiChangedHandler
    {
        public static Action<string> Handler;
        [MonoPInvokeCallback(typeof(BRIRERELMacNativeCallback))]
        public static void OnWiFiChanged(int status, string msg)
        {
            Handler?.Invoke(msg);
        }
    }
}
