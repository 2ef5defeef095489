/*
 * Provides the push-notification calls held by the iOS native object. The constructor, every
 * setter and Dispose have empty bodies, so calls return without reaching native code and keep no
 * state.
 */
using System;
using BRIREREL.Native.iOS.Internal;
using Newtonsoft.Json;
using UnityEngine;

namespace BRIREREL.Native.iOS
{
    public class DJIiOSPushNotification : IDisposable
    {
        public DJIiOSPushNotification()
        {
        }

        public void SetNotificationCallback(Action<DJIiOSNotificationMessage> callback)
        {
        }

        public void SetPushParams(string language, string country, string token)
        {
        }
        
        public void SetUserLoginWithToken(string token)
        {
        }
        
        public void SetUserLogoutWithToken(string token)
        {
        }

        public void Dispose()
        {
        }
    }
}
