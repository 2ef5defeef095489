/*
 * Carries out the Android native calls by driving Java objects through Unity's AndroidJavaObject
 * and AndroidJavaClass. Standard platform data comes from framework classes reached through the
 * current activity or the application context. Wi-Fi, file, permission, file-dialog, notch and
 * push features go to the package's own Java singletons. Calls that report back later wrap the C#
 * delegate in a proxy from BRIRERELAndroidJavaProxy and hand it to Java; the rest are synchronous
 * JNI calls that return the Java result directly.
 */
using System;
using UnityEngine;

namespace BRIREREL.Native.Android.Internal
{
    public static class BRIRERELAndroidNativeImpl
    {
        public static string GetCountryCode()
        {
            var applicationContext = BRIRERELAndroidHelper.GetApplicationContext();
            var TELEPHONY_SERVICE = BRIRERELAndroidHelper.GetContextStaticValue<string>("TELEPHONY_SERVICE");
            var TelephonyMgr = applicationContext.Call<AndroidJavaObject>("getSystemService", TELEPHONY_SERVICE);
            // A device without telephony may give no manager; in that case, or when the SIM
            // reports no country, the result falls back to an empty string.
            if (TelephonyMgr != null)
            {
                var simCountry = TelephonyMgr.Call<string>("getSimCountryIso");
                if (simCountry != null)
                {
                    // getSimCountryIso returns a lowercase ISO code, so "us" becomes "US".
                    return simCountry.ToUpper();
                }
            }
            
            return "";
        }

        public static string GetBuildVersion()
        {
            var activity = BRIRERELAndroidHelper.GetCurrentActivity();
            var pManager = activity.Call<AndroidJavaObject>("getPackageManager");
            var pName = activity.Call<AndroidJavaObject>("getPackageName");
            // Flags 0 asks for basic package info; versionCode is the integer build number
            // returned as text, so 42 gives "42".
            var pInfo = pManager.Call<AndroidJavaObject>("getPackageInfo", pName, 0);
            return pInfo.Get<int>("versionCode").ToString();
        }

        /// <summary>
        /// Unlike GetCountryCode, this reads the device's default locale rather than the SIM, and
        /// returns a localized display name rather than a code.
        /// </summary>
        public static string GetCountryName()
        {
            var localeClass = new AndroidJavaClass("java.util.Locale");
            AndroidJavaObject defaultLocale = localeClass.CallStatic<AndroidJavaObject>("getDefault");
            return defaultLocale.Call<string>("getDisplayCountry");
        }

        public static string GetBrand()
        {
            var buildClass = new AndroidJavaObject("android.os.Build");
            return buildClass.GetStatic<string>("BRAND");
        }

        /// <summary>
        /// The notch height comes from the package's own DisplayCutoutManager singleton.
        /// </summary>
        public static int GetNotchHeight()
        {
            var displayCutoutManagerClass = new AndroidJavaClass("com.brirerel.androidnative.notch.DisplayCutoutManager");
            AndroidJavaObject displayCutoutManager = displayCutoutManagerClass.CallStatic<AndroidJavaObject>("getInstance");
            return displayCutoutManager.Call<int>("getNotchHeight");
        }
        
        public static int GetBrightness()
        {
            var activity = BRIRERELAndroidHelper.GetCurrentActivity();
            float brightness = activity.Call<AndroidJavaObject>("getWindow")
                                       .Call<AndroidJavaObject>("getAttributes")
                                       .Get<float>("screenBrightness");
            // screenBrightness is 0 to 1 when the window sets its own value, so 0.5 gives 50 and
            // 0.567 truncates to 56; the no-override value of -1 gives -100.
            return (int)(brightness * 100);
        }

        public static void SetBrightness(int brightness)
        {
            var activity = BRIRERELAndroidHelper.GetCurrentActivity();
            // Window attributes are changed on the activity's UI thread, so the update lands after
            // this method has returned.
            activity.Call("runOnUiThread", new AndroidJavaRunnable(() => {
                
                AndroidJavaObject window = activity.Call<AndroidJavaObject>("getWindow");
                AndroidJavaObject layoutParams = window.Call<AndroidJavaObject>("getAttributes");
                // Percent is mapped back to the 0 to 1 float, so 50 becomes 0.5; setAttributes
                // then applies the changed parameters to the window.
                layoutParams.Set<float>("screenBrightness", brightness * 0.01f);
                window.Call("setAttributes", layoutParams);
            }));
        }

        public static bool Get5GHzBandSupported()
        {
            AndroidJavaObject versionCodeCls = new AndroidJavaObject("android.os.Build$VERSION_CODES");
            var LOLLIPOP = versionCodeCls.GetStatic<int>("LOLLIPOP");

            // is5GHzBandSupported exists from Lollipop (API 21); older systems report false
            // without asking.
            if (BRIRERELAndroidHelper.GetSDKVersion() >= LOLLIPOP)
            {
                var applicationContext = BRIRERELAndroidHelper.GetApplicationContext();
                var WIFI_SERVICE = BRIRERELAndroidHelper.GetContextStaticValue<string>("WIFI_SERVICE");
                AndroidJavaObject wifiManager = applicationContext.Call<AndroidJavaObject>("getSystemService", WIFI_SERVICE);
                return wifiManager.Call<bool>("is5GHzBandSupported");
            }
            
            return false;
        }
        
        public static string GetSSID()
        {
            // SSID and BSSID come from the package's own Wi-Fi manager on the player activity, not
            // from the system WifiManager.
            var wifiManager = BRIRERELAndroidHelper.GetWiFiManager();
            return wifiManager.Call<string>("getSSID");
        }

        public static string GetBSSID()
        {
            var wifiManager = BRIRERELAndroidHelper.GetWiFiManager();
            return wifiManager.Call<string>("getBSSID");
        }

        public static void SetWiFiChangedHandler(Action<string> handler)
        {
            var wifiManager = BRIRERELAndroidHelper.GetWiFiManager();
            // Each call hands the Java Wi-Fi manager a new proxy wrapping the given handler.
            wifiManager.Call("setWiFiChangedCallback", new BRIRERELWiFiChangedHandler(handler));
        }

        public static void SetAppStatusChangedHandler(Action<AppStatus> handler)
        {
            var activity = BRIRERELAndroidHelper.GetCurrentActivity();
            activity.Call("setAppStatusChangedCallback", new BRIRERELAppStatusChangedHandler(handler));
        }

        public static void OpenWiFiSettingsView()
        {
            AndroidJavaObject versionCodeCls = new AndroidJavaObject("android.provider.Settings");
            var ACTION_WIFI_SETTINGS = versionCodeCls.GetStatic<string>("ACTION_WIFI_SETTINGS");
            
            AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent", ACTION_WIFI_SETTINGS);
            var activity = BRIRERELAndroidHelper.GetCurrentActivity();
            // Opens the system Wi-Fi settings screen through the current activity.
            activity.Call("startActivity", intent);
        }

        public static void OpenAppSettingsView()
        {
            var activity = BRIRERELAndroidHelper.GetCurrentActivity();
            var packageName = activity.Call<string>("getPackageName");

            var settingsCls = new AndroidJavaObject("android.provider.Settings");
            var ACTION_APPLICATION_DETAILS_SETTINGS = settingsCls.GetStatic<string>("ACTION_APPLICATION_DETAILS_SETTINGS");

            var uriCls = new AndroidJavaClass("android.net.Uri");
            // Builds a package:<name> URI for this app, so the details-settings screen opens on
            // this app rather than a list.
            var uri = uriCls.CallStatic<AndroidJavaObject>("fromParts", "package", packageName, null);
            
            AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent", ACTION_APPLICATION_DETAILS_SETTINGS);
            intent.Call<AndroidJavaObject>("setData", uri);
            
            activity.Call ("startActivity", intent);
        }
        
        public static void OpenFileDialog(Action<BRIRERELNativeResult, string> callback)
        {
            var activity = BRIRERELAndroidHelper.GetUntityPlayerActivity();
            activity.Call("openFileDialog", new BRIRERELOpenFileResultHandler(callback));
        }

        public static bool HasPermission(Permission permission)
        {
            // Runtime permissions start at API 23; below it, permissions are granted at install,
            // so the check is skipped and true is returned.
            if (BRIRERELAndroidHelper.GetSDKVersion() >= 23)
            {
                var permissionCls = new AndroidJavaObject("android.Manifest$permission");
                // The enum member's name is used as the Manifest.permission field name, so
                // RECORD_AUDIO reads android.permission.RECORD_AUDIO and renaming a member breaks
                // the lookup.
                var PERMISSON_NAME = permissionCls.GetStatic<string>(permission.ToString());

                var activity = BRIRERELAndroidHelper.GetCurrentActivity();
                int permissionCheck = activity.Call<int>("checkSelfPermission", PERMISSON_NAME);
                int PERMISSION_GRANTED = BRIRERELAndroidHelper.GetPackManagerStaticValue<int>("PERMISSION_GRANTED");
                if (permissionCheck != PERMISSION_GRANTED)
                {
                    return false;
                }
            }

            return true;
        }

        public static void RequestPermission(Permission permission, Action<bool> callback)
        {
            // The enum ordinal doubles as the request code, from READ_EXTERNAL_STORAGE 0 to
            // ACCESS_FINE_LOCATION 4, so reordering the enum changes the codes.
            var requestCode = (int)permission;
            var permissionCls = new AndroidJavaObject("android.Manifest$permission");
            var PERMISSON_NAME = permissionCls.GetStatic<string>(permission.ToString());
            var activity = BRIRERELAndroidHelper.GetUntityPlayerActivity();
            // The request goes to the package's player activity, which reports the grant back
            // through the proxy.
            activity.Call("requestPermission", PERMISSON_NAME, new BRIRERELRequestPermissionResultHandler(requestCode, callback));
        }

        public static bool ShareFile(string filepath)
        {
            var fileManager = BRIRERELAndroidHelper.GetFileManager();
            return fileManager.Call<bool>("shareFile", filepath);
        }

        public static bool SaveMediaToLocalAlbum(string filepath, string albumname)
        {
            var fileManager = BRIRERELAndroidHelper.GetFileManager();
            return fileManager.Call<bool>("saveMediaToLocalAlbum", filepath, albumname);
        }

        public static void SetRecvDSPFileCallback(Action<string> callback)
        {
            var fileManager = BRIRERELAndroidHelper.GetFileManager();
            // The BRIRERELAndroidNative constructor registers this, and each received file path
            // reaches its callback.
            fileManager.Call("setRecvDSPFileCallback", new BRIRERELRecvDSPFileHandler(callback));
        }

        public static bool CreateThumbnail(string videoPath, string thumbnailPath)
        {
            // Attaches the calling thread to the JVM so thumbnails can be made from a worker
            // thread, since JNI calls from a thread that is not attached fail.
            AndroidJNI.AttachCurrentThread();
            var fileManager = BRIRERELAndroidHelper.GetFileManager();
            return fileManager.Call<bool>("createVideoThumbnail", videoPath, thumbnailPath);
        }

        public static void RegisterPushNotification(string pushServer, string pushSecret, bool isDebug)
        {
            // Push calls go to the package's BRIRERELPushManager singleton.
            var pushManager = BRIRERELAndroidHelper.GetPushManager();
            pushManager.Call("register", pushServer, pushSecret, isDebug);
        }

        public static void SetPushMessageCallback(Action<BRIRERELAndroidNotificationMessage> callback)
        {
            var pushManager = BRIRERELAndroidHelper.GetPushManager();
            if (callback != null)
            {
                // The proxy parses each incoming payload into a BRIRERELAndroidNotificationMessage
                // before the callback sees it.
                pushManager.Call("setMessageHandler", new BRIRERELPushMessageHandler(callback));
            }
            else
            {
                pushManager.Call("setMessageHandler", (object[])null);
            }
            
        }

        public static void SetUserLogin(string token)
        {
            var pushManager = BRIRERELAndroidHelper.GetPushManager();
            pushManager.Call("setUserLogin", token);
        }

        public static void SetUserLogout(string token)
        {
            var pushManager = BRIRERELAndroidHelper.GetPushManager();
            pushManager.Call("setUserLogout", token);
        }

        /// <summary>
        /// Parameter order is country then language, the reverse of
        /// BRIRERELAndroidPushNotification.SetPushParams and the iOS SetPushReportParams.
        /// </summary>
        public static void SetCountryAndLanguage(string country, string language, string token)
        {
            var pushManager = BRIRERELAndroidHelper.GetPushManager();
            pushManager.Call("setCountryAndLanguage", country, language, token);
        }
    }
}
