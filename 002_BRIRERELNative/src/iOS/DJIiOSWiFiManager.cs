/*
 * Supplies the iOS Wi-Fi SSID and BSSID straight from native calls on each read, and raises
 * OnWiFiChanged from the native change callback through a shared static handler. Dispose nulls
 * that handler, removing the subscribers of every instance, and unregisters the native callback.
 */
using System;
using BRIREREL.Native.iOS.Internal;
using UnityEngine;

namespace BRIREREL.Native.iOS
{
    public class DJIiOSWiFiManager : IDisposable
    {
        public string SSID => DJIiOSNativeImpl.GetWiFiSSID();

        public string BSSID => DJIiOSNativeImpl.GetWiFiBSSID();
        
        public event Action<string> OnWiFiChanged;

        public DJIiOSWiFiManager()
        {
            BRIRERELWiFiChangedHandler.Handler += ssid =>
            {
                OnWiFiChanged?.Invoke(ssid);
            };
            DJIiOSNativeImpl.SetWiFiChangedCallback(BRIRERELWiFiChangedHandler.OnWiFiChanged);
        }

        public void Dispose()
        {
            BRIRERELWiFiChangedHandler.Handler = null;
            DJIiOSNativeImpl.SetWiFiChangedCallback(null);
        }
    }
}
