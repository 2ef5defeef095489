/*
 * Wraps the macOS native panels and the Wi-Fi manager behind instance methods. The open and save
 * methods first subscribe the caller's callback to a static result handler, then start the native
 * panel with that handler's static completion method. When the panel finishes, the handler removes
 * every subscriber and calls each of them once. Dispose releases only the Wi-Fi manager.
 */
using System;
using BRIREREL.Native.MacOS.Internal;
using UnityEngine;

namespace BRIREREL.Native.MacOS
{
    public class BRIRERELMacNative : IDisposable
    {
        
        public BRIRERELMacWiFiManager WiFi { get; internal set; }

        public BRIRERELMacNative()
        {
            WiFi = new BRIRERELMacWiFiManager();
        }

        public void ShowNetworkPanel()
        {
            BRIRERELMacNativeImpl.ShowNetworkPanel();
        }

        public void ShowOpenFilePanel(string fileType, Action<BRIRERELNativeResult, string[]> callback)
        {
            BRIRERELOpenFileResultHandler.Handler += (result, filelist) =>
            {
                callback?.Invoke(result, filelist);
            };
            BRIRERELMacNativeImpl.ShowOpenFilePanel(fileType, BRIRERELOpenFileResultHandler.OnOpenFileCompletion);
        }

        public void ShowSaveFilePanel(string filePath, Action<BRIRERELNativeResult> callback)
        {
            BRIRERELSaveFileResultHandler.Handler += (result) =>
            {
                callback?.Invoke(result);
            };
            BRIRERELMacNativeImpl.ShowSaveFilePanel(filePath, BRIRERELSaveFileResultHandler.OnSaveFileCompletion);
        }

        public void Dispose()
        {
            WiFi.Dispose();
        }
    }
}
