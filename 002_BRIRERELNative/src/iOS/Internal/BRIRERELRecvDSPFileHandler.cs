/*
 * Forwards the native message, a received file path, to Handler; the status is unused.
 */
using System;
using AOT;
using UnityEngine;

namespace BRIREREL.Native.iOS.Internal
{
    public static class BRIRERELRecvDSPFileHandler
    {
        public static Action<string> Handler;
        
        [MonoPInvokeCallback(typeof(DJIiOSNativeCallback))]
        public static void OnRecvDSPFile(int status, string msg)
        {
            Handler?.Invoke(msg);
        }
    }
}
