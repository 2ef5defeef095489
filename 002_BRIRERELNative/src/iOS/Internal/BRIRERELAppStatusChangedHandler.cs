/*
 * Casts the native status int to AppStatus (0 Active, 1 InActive, 2 Background) and forwards it;
 * the message is ignored.
 */
using System;
using AOT;
using UnityEngine;

namespace BRIREREL.Native.iOS.Internal
{
    public static class BRIRERELAppStatusChangedHandler
    {
        public static Action<AppStatus> Handler;
        
        [MonoPInvokeCallback(typeof(DJIiOSNativeCallback))]
        public static void OnAppStatusChanged(int status, string msg)
        {
            Handler?.Invoke((AppStatus) status);
        }
    }
}
