/*
 * Parses every incoming push payload into a notification message, even when no handler is set,
 * then passes it to Handler; the status code is ignored.
 */
using System;
using AOT;
using UnityEngine;

namespace BRIREREL.Native.iOS.Internal
{
    public static class BRIRERELPushNotificationMessageHandler
    {
        public static Action<DJIiOSNotificationMessage> Handler;
        [MonoPInvokeCallback(typeof(DJIiOSNativeCallback))]
        public static void OnRecvNotificationMessage(int status, string msg)
        {
            DJIiOSNotificationMessage message = new DJIiOSNotificationMessage(msg);
            Handler?.Invoke(message);
        }
    }
}
