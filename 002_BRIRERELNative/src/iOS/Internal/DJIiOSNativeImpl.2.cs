/*
 * Declares the iOS native entry points for much the same features as the Android layer. They are
 * bound with DllImport("__Internal"), which resolves symbols statically linked into the app
 * binary, as iOS requires for plugins. Results that arrive later come back through the two
 * callback delegates, and under IL2CPP the methods passed for them must be static and marked with
 * MonoPInvokeCallback.
 */
using System.Runtime.InteropServices;

namespace BRIREREL.Native.iOS.Internal
{
    /// <summary>
    /// Status and message pair used by every callback below except accelerometer updates.
    /// </summary>
    public delegate void DJIiOSNativeCallback(int status, string msg);
    public delegate void DJIiOSNativeAccelerometerUpdateCallback(float x, float y, float z);

    public static class DJIiOSNativeImpl
    {
        [DllImport("__Internal")]
        public static extern void Init();

        [DllImport("__Internal")]
        public static extern void Uninit();

        [DllImport("__Internal")]
        public static extern bool GetLocationServiceEnabled();

        /// <summary>
        /// Service and status cross the boundary as plain ints, so any enum used for them must keep
        /// the numbering the native side uses.
        /// </summary>
        [DllImport("__Internal")]
        public static extern int GetServiceAuthorizationStatus(int service);

        [DllImport("__Internal")]
        public static extern void RequestServiceAuthorization(int service, DJIiOSNativeCallback completionCallback);

        /// <summary>
        /// The marshaller frees a returned string after copying it, so the native side must return
        /// heap-allocated memory.
        /// </summary>
        [DllImport("__Internal")]
        public static extern string GetWiFiSSID();
        
        [DllImport("__Internal")]
        public static extern string GetWiFiBSSID();

        [DllImport("__Internal")]
        public static extern void SetWiFiChangedCallback(DJIiOSNativeCallback callback);

        [DllImport("__Internal")]
        public static extern void SetAppStatusChangedCallback(DJIiOSNativeCallback callback);
        
        [DllImport("__Internal")]
        public static extern void SetRecvDSPCallback(DJIiOSNativeCallback callback);
        
        [DllImport("__Internal")]
        public static extern void SetScreenshotCallback(DJIiOSNativeCallback callback);

        /// <summary>
        /// Delivers x, y and z readings repeatedly until StopAccelerometerUpdates is called.
        /// </summary>
        [DllImport("__Internal")]
        public static extern void StartAccelerometerUpdates(DJIiOSNativeAccelerometerUpdateCallback updateCallback);

        [DllImport("__Internal")]
        public static extern void StopAccelerometerUpdates();

        /// <summary>
        /// Completion is reported through the callback rather than a return value, unlike the
        /// Android ShareFile.
        /// </summary>
        [DllImport("__Internal")]
        public static extern void ShareFile(string filePath, DJIiOSNativeCallback callback);
        
        /// <summary>
        /// Takes a sound id, such as a DJIiOSSystemSound value cast to int.
        /// </summary>
        [DllImport("__Internal")]
        public static extern void PlaySystemSound(int soundid);

        [DllImport("__Internal")]
        public static extern void OpenSettingsView();
        
        [DllImport("__Internal")]
        public static extern string GetBuildVersion();        
        
        [DllImport("__Internal")]
        public static extern string GetCountryCode();        
        
        [DllImport("__Internal")]
        public static extern string GetCountryName();
        
        [DllImport("__Internal")]
        public static extern string GetBrand();

        [DllImport("__Internal")]
        public static extern int GetNotchHeight();

        [DllImport("__Internal")]
        public static extern int GetBrightness();

        [DllImport("__Internal")]
        public static extern void SetBrightness(int brightness);

        [DllImport("__Internal")]
        public static extern void SetPushNotificationCallback(DJIiOSNativeCallback callback);

        [DllImport("__Internal")]
        public static extern void SetPushForUserLogin(string token);

        [DllImport("__Internal")]
        public static extern void SetPushForUserLogout(string token);

        [DllImport("__Internal")]
        public static extern void SetPushReportParams(string language, string country, string token);
    }
}
