/*
 * Small JNI lookup helpers shared by the Android native layer. Each call builds fresh
 * AndroidJavaClass or AndroidJavaObject handles rather than caching them, so every lookup goes
 * through JNI again. Two activity sources are used: Unity's UnityPlayer.currentActivity for
 * standard Android calls, and the package's own player activity singleton, which hands out the
 * custom file and Wi-Fi managers.
 */
using UnityEngine;

namespace BRIREREL.Native.Android.Internal
{
    public static class BRIRERELAndroidHelper
    {
        public static AndroidJavaObject GetApplicationContext()
        {
            return GetCurrentActivity().Call<AndroidJavaObject>("getApplicationContext");
        }

        public static AndroidJavaObject GetCurrentActivity()
        {
            var unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            return unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
        }

        public static AndroidJavaObject GetUntityPlayerActivity()
        {
            var unityPlayerClass = new AndroidJavaClass("com.brirerel.androidnative.UnityPlayerActivity");
            return unityPlayerClass.CallStatic<AndroidJavaObject>("getInstance");
        }

        /// <summary>
        /// T must match the Java field's type, for example string for TELEPHONY_SERVICE or
        /// WIFI_SERVICE.
        /// </summary>
        public static T GetContextStaticValue<T>(string name)
        {
            var contextClass = new AndroidJavaClass("android.content.Context");
            return contextClass.GetStatic<T>(name);
        }

        public static T GetPackManagerStaticValue<T>(string name)
        {
            var packManagerClass = new AndroidJavaClass("android.content.pm.PackageManager");
            return packManagerClass.GetStatic<T>(name);
        }

        /// <summary>
        /// The name must be a field of android.Manifest.permission; RECORD_AUDIO, for example,
        /// gives android.permission.RECORD_AUDIO.
        /// </summary>
        public static string GetPermissionString(string name)
        {
            var permissionClass = new AndroidJavaClass("android.Manifest$permission");
            return permissionClass.GetStatic<string>(name);
        }

        public static AndroidJavaObject GetFileManager()
        {
            return GetUntityPlayerActivity().Call<AndroidJavaObject>("getFileManager");
        }

        public static AndroidJavaObject GetWiFiManager()
        {
            return GetUntityPlayerActivity().Call<AndroidJavaObject>("getWiFiManager");
        }

        public static AndroidJavaObject GetPushManager()
        {
            var pushManagerClass = new AndroidJavaClass("com.brirerel.androidnative.BRIRERELPushManager");
            return pushManagerClass.CallStatic<AndroidJavaObject>("getInstance");
        }

        /// <summary>
        /// Build.VERSION.SDK_INT, which callers compare against API levels such as 21 and 23.
        /// </summary>
        public static int GetSDKVersion()
        {
            AndroidJavaObject versionCls = new AndroidJavaObject("android.os.Build$VERSION");
            return versionCls.GetStatic<int>("SDK_INT");
        }
    }
}
