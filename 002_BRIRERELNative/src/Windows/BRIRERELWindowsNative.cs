/*
 * Exposes Windows window control, file dialogs, inbound-rule updates and a Wi-Fi manager as
 * instance methods over the native interop class. Each asynchronous method adds a wrapper around
 * the caller's callback to a static handler, then starts the native operation and passes it that
 * handler's static completion method. The handler drops all subscribers before invoking them, so
 * each callback fires at most once. Callbacks queued by overlapping calls all receive the first
 * result that completes.
 */
using System;
using BRIREREL.Native.Windows.Internal;
using UnityEngine;

namespace BRIREREL.Native.Windows
{
    public class BRIRERELWindowsNative : IDisposable
    {
        public BRIRERELWindowsWiFiManager WiFi { get; internal set; }

        public BRIRERELWindowsNative()
        {
            WiFi = new BRIRERELWindowsWiFiManager();
        }

        public void Dispose()
        {
            WiFi.Dispose();
        }

        public void ShowWindow()
        {
            BRIRERELWindowsNativeImpl.ShowAppWindow();
        }

        public void HideWindow()
        {
            BRIRERELWindowsNativeImpl.HideAppWindows();
        }

        public void ShowOpenFileDialog(string filetype, Action<BRIRERELNativeResult, string[]> callback)
        {
            BRIRERELOpenFileResultHandler.Handler += (result, filelist) =>
            {
                callback?.Invoke(result, filelist);
            };
            BRIRERELWindowsNativeImpl.ShowOpenFileDialog(filetype, BRIRERELOpenFileResultHandler.OnOpenFileCompletion);
        }

        public void ShowSaveFileDialog(string filepath, Action<BRIRERELNativeResult> callback)
        {
            BRIRERELSaveFileResultHandler.Handler += (result) =>
            {
                callback?.Invoke(result);
            };
            BRIRERELWindowsNativeImpl.ShowSaveFileDialog(filepath, BRIRERELSaveFileResultHandler.OnSaveFileCompletion);
        }

        /// <summary>
        /// The callback gets the native status as a BRIRERELNativeResult together with the native
        /// message text, which may be empty.
        /// </summary>
        public void UpdateInBoundRules(string rulesName, string appPath, Action<BRIRERELNativeResult, string> callback)
        {
            // The wrapper is subscribed before the native call, so a result delivered during that
            // call still finds it.
            BRIRERELUpdateInBoundRulesHandler.Handler += (result, errorMessage) =>
            {
                callback?.Invoke(result, errorMessage);
            };
            BRIRERELWindowsNativeImpl.UpdateInBoundRules(rulesName, appPath, BRIRERELUpdateInBoundRulesHandler.OnUpdateInBoundRulesCompletion);
        }
    }
}
