/*
 * Reports the macOS Wi-Fi SSID and BSSID by querying native code on every property read, and turns
 * native Wi-Fi change callbacks into the OnWiFiChanged event. The constructor links this instance
 * to the shared static handler; Dispose clears that handler entirely and unregisters the native
 * callback.
 */
using System;
using BRIREREL.Native.MacOS.Internal;
using UnityEngine;

namespace BRIREREL.Native.MacOS
{
    public class BRIRERELMacWiFiManager : IDisposable
    {
        public string SSID => BRIRERELMacNativeImpl.GetWiFiSSID();

        public string BSSID => BRIRERELMacNativeImpl.GetWiFiBSSID();
        
        public event Action<string> OnWiFiChanged;

        public BRIRERELMacWiFiManager()
        {
            BRIRERELWiFiChangedHandler.Handler += ssid =>
            {
                OnWiFiChanged?.Invoke(ssid);
            };
            BRIRERELMacNativeImpl.SetWiFiChangedCallback(BRIRERELWiFiChangedHandler.OnWiFiChanged);
        }

        public void Dispose()
        {
            BRIRERELWiFiChangedHandler.Handler = null;
            BRIRERELMacNativeImpl.SetWiFiChangedCallback(null);
        }
    }
}
