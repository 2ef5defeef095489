/*
 * Exposes the connected network's SSID and BSSID, read fresh from Java on every property get, and
 * turns the Java Wi-Fi change callback, registered in the constructor, into OnWiFiChanged carrying
 * the new SSID.
 */
using System;

using BRIREREL.Native.Android.Internal;

namespace BRIREREL.Native.Android
{
    public class BRIRERELAndroidWiFiManager : IDisposable
    {
        public event Action<string> OnWiFiChanged;
        
        public string SSID
        {
            get { return BRIRERELAndroidNativeImpl.GetSSID(); }
        }

        public string BSSID
        {
            get { return BRIRERELAndroidNativeImpl.GetBSSID(); }
        }
        
        public BRIRERELAndroidWiFiManager()
        {
            // Send native callbacks to OnWiFiChanged event
            BRIRERELAndroidNativeImpl.SetWiFiChangedHandler((ssid) => {
                OnWiFiChanged?.Invoke(ssid);
            });
        }

        public void Dispose()
        {
        }
    }
}
