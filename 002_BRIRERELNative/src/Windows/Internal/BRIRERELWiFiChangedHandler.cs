/*
 * Relays each native Wi-Fi change to the static Handler, passing the message text on unchanged;
 * the status is ignored.
 */
using System;
using AOT;

namespace BRIREREL.Native.Windows.Internal
{
    public static class BRIRERELWiFiChangedHandler
    {
        public static Action<string> Handler;
        [MonoPInvokeCallback(typeof(BRIRERELWindowsNativeCallback))]
        public static void OnWiFiChanged(int status, string msg)
        {
            Handler?.Invoke(msg);
        }
    }
}
