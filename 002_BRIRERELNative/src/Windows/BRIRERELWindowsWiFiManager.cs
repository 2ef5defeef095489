/*
 * Reads the Windows Wi-Fi SSID and BSSID through helpers that copy and free the native strings on
 * each access. OnWiFiChanged is raised from native change callbacks through a shared static
 * handler. Dispose sets that handler to null, dropping every subscriber, and unregisters the
 * native callback.
 */
using System;
using BRIREREL.Native.Windows.Internal;

namespace BRIREREL.Native.Windows
{
    public class BRIRERELWindowsWiFiManager : IDisposable
    {
        public string SSID => BRIRERELWindowsNativeImpl.GetSSID();

        public string BSSID => BRIRERELWindowsNativeImpl.GetBSSID();
        
        public event Action<string> OnWiFiChanged;

        public BRIRERELWindowsWiFiManager()
        {
            BRIRERELWiFiChangedHandler.Handler += ssid =>
            {
                OnWiFiChanged?.Invoke(ssid);
            };
            BRIRERELWindowsNativeImpl.SetWiFiChangedCallback(BRIRERELWiFiChangedHandler.OnWiFiChanged);
        }

        public void Dispose()
        {
            BRIRERELWiFiChangedHandler.Handler = null;
            BRIRERELWindowsNativeImpl.SetWiFiChangedCallback(null);
        }
    }
}
