/*
 * Gives game code one object for the Android side of the native layer, with each method forwarding
 * to the static BRIRERELAndroidNativeImpl, which reaches Java through Unity's JNI bridge. The
 * constructor builds the Wi-Fi and push-notification helpers and registers two Java callbacks
 * whose proxies raise OnAppStatusChanged and OnRecvDSPFile. Because the constructor calls into
 * Java at once, it must run inside the Unity player on Android, where both the current activity
 * and the package's own player activity already exist. Events fire on the Java thread that
 * delivers them, which may not be Unity's main thread.
 */
using System;
using BRIREREL.Native.Android.Internal;

namespace BRIREREL.Native.Android
{
    public class BRIRERELAndroidNative : IDisposable
    {
        public event Action<AppStatus> OnAppStatusChanged;

        public event Action<string> OnRecvDSPFile;
        
        public BRIRERELAndroidPushNotification PushNotification { get; internal set; } = null;

        public BRIRERELAndroidWiFiManager WiFi { get; internal set; } = null;

        public string DSPFilePath { get; internal set; }

        public BRIRERELAndroidNative()
        {
            PushNotification = new BRIRERELAndroidPushNotification();
            WiFi = new BRIRERELAndroidWiFiManager();
            
            // Send native callbacks to OnAppStatusChanged event
            BRIRERELAndroidNativeImpl.SetAppStatusChangedHandler((status) => { OnAppStatusChanged?.Invoke(status); });

            BRIRERELAndroidNativeImpl.SetRecvDSPFileCallback((filepath) => {
                // The path is stored before the event fires, so subscribers reading DSPFilePath
                // inside their handler already see the new file.
                DSPFilePath = filepath;
                OnRecvDSPFile?.Invoke(filepath);
            });
        }

        public string GetBuildVersion()
        {
            return BRIRERELAndroidNativeImpl.GetBuildVersion();
        }

        public string GetCountryCode()
        {
            return BRIRERELAndroidNativeImpl.GetCountryCode();
        }

        public string GetCountryName()
        {
            return BRIRERELAndroidNativeImpl.GetCountryName();
        }
        
        public string GetBrand()
        {
            return BRIRERELAndroidNativeImpl.GetBrand();
        }

        public int GetNotchHeight()
        {
            return BRIRERELAndroidNativeImpl.GetNotchHeight();
        }
        
        /// <summary>
        /// Returns the window brightness in percent, truncated; see
        /// BRIRERELAndroidNativeImpl.GetBrightness for what a window without its own brightness
        /// gives.
        /// </summary>
        public int GetBrightness()
        {
            return BRIRERELAndroidNativeImpl.GetBrightness();
        }

        /// <summary>
        /// The change is applied later on the UI thread, so a GetBrightness call right after this
        /// may still report the old value.
        /// </summary>
        public void SetBrightness(int brightness)
        {
            BRIRERELAndroidNativeImpl.SetBrightness(brightness);
        }
        
        public bool Get5GHzBandSupported()
        {
            return BRIRERELAndroidNativeImpl.Get5GHzBandSupported();
        }

        public void OpenWiFiSettingsView()
        {
            BRIRERELAndroidNativeImpl.OpenWiFiSettingsView();
        }
        
        public void OpenAppSettingsView()
        {
            BRIRERELAndroidNativeImpl.OpenAppSettingsView();
        }

        /// <summary>
        /// Below API 23 this is true for every permission, because permissions are granted at
        /// install there.
        /// </summary>
        public bool HasPermission(Permission permission)
        {
            return BRIRERELAndroidNativeImpl.HasPermission(permission);
        }

        /// <summary>
        /// The callback receives only the grant flag from Java; the request code sent along is the
        /// Permission ordinal.
        /// </summary>
        public void RequestPermission(Permission permission, Action<bool> callback)
        {
            BRIRERELAndroidNativeImpl.RequestPermission(permission, callback);
        }

        public void OpenFileDialog(Action<BRIRERELNativeResult, string> callback)
        {
            BRIRERELAndroidNativeImpl.OpenFileDialog(callback);
        }

        public bool ShareFile(string filepath)
        {
            return BRIRERELAndroidNativeImpl.ShareFile(filepath);
        }

        public bool SaveMediaToLocalAlbum(string filepath, string albumname)
        {
            return BRIRERELAndroidNativeImpl.SaveMediaToLocalAlbum(filepath, albumname);
        }
                
        public bool CreateThumbnail(string videoPath, string thumbnailPath)
        {
            return BRIRERELAndroidNativeImpl.CreateThumbnail(videoPath, thumbnailPath);
        }

        public void Dispose()
        {
            PushNotification.Dispose();
            WiFi.Dispose();
        }
    }
}
