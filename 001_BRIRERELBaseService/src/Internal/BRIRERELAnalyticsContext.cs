/*
 * Wraps a native analytics library. The constructor records device facts into a common-info
 * record, Initialize creates the on-disk store and pushes that record to the library, and
 * AddAnalytics queues named events as hand-built JSON. One initialized flag orders the calls:
 * before Initialize, events and log dumps are dropped, while language and country changes are only
 * stored and then sent when Initialize runs. Uninitialize clears the flag again. StartUpload and
 * StopUpload drive the library's periodic upload and do not consult that flag.
 */
using BRIREREL.Native;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;

namespace BRIREREL.Base.Service.Internal
{
    public enum BRIRERELAnalyticsUploadStatus
    {
        SessionInitStarted = 0,
        SessionInitSucceeded = 1,
        SessionInitFailed = 2,
        ItemsUploadStarted = 3,
        ItemsUploadSucceeded = 4,
        ItemsUploadFailed = 5
    };

    public enum BRIRERELAnalyticsType
    {
        Statistics,
        CrashReport,
        FirmwareLog
    };

    public class BRIRERELAnalyticsContext
    {
        /// <summary>
        /// Passed as the seconds argument of the timed upload together with
        /// kAnalyticsUploadMaxCount, so the library is asked to upload every 20 seconds with a
        /// count of 50.
        /// </summary>
        const int kAnalyticsUploadInterval = 20;
        const int kAnalyticsUploadMaxCount = 50;
        /// <summary>
        /// Set by Initialize and cleared by Uninitialize, which makes both idempotent. It also
        /// gates AddAnalytics, PrintCommonInfo and the native calls inside SetLanguage and
        /// SetCountryCode.
        /// </summary>
        bool mInitializd = false;

        readonly string mAppId;
        readonly string mSecretKey;

        const string AnalyticsLibName = "djianalytics";

        [DllImport(AnalyticsLibName, EntryPoint = "AnalyticsInitialize")]
        static private extern void AnalyticsInitialize(string dbPath, string appId, string secretKey);

        [DllImport(AnalyticsLibName, EntryPoint = "AnalyticsUninitialize")]
        static private extern void AnalyticsUninitialize();

        [DllImport(AnalyticsLibName, EntryPoint = "AnalyticsSetDebugEnabled")]
        static private extern void AnalyticsSetDebugEnabled(bool debug);

        [DllImport(AnalyticsLibName, EntryPoint = "AnalyticsSetFlavor")]
        static private extern void AnalyticsSetFlavor(string flavor);

        [DllImport(AnalyticsLibName, EntryPoint = "AnalyticsSetUUID")]
        static private extern void AnalyticsSetUUID(string uuid);

        [DllImport(AnalyticsLibName, EntryPoint = "AnalyticsSetDeviceInfo")]
        static private extern void AnalyticsSetDeviceInfo(string brand, string model, string size, string ostype, string osversion);

        [DllImport(AnalyticsLibName, EntryPoint = "AnalyticsSetAppVersion")]
        static private extern void AnalyticsSetAppVersion(string version);

        [DllImport(AnalyticsLibName, EntryPoint = "AnalyticsSetAppLanguage")]
        static private extern void AnalyticsSetAppLanguage(string language);

        [DllImport(AnalyticsLibName, EntryPoint = "AnalyticsSetUserToken")]
        static private extern void AnalyticsSetUserToken(string token);

        [DllImport(AnalyticsLibName, EntryPoint = "AnalyticsSetCountryInfo")]
        static private extern void AnalyticsSetCountryInfo(string countryName, string countryCode);

        [DllImport(AnalyticsLibName, EntryPoint = "AnalyticsSetAppChannel")]
        static private extern void AnalyticsSetAppChannel(string channel);

        delegate void AnalyticsUploadStatusCallback(int status, string message, IntPtr usrObj);

        [DllImport(AnalyticsLibName, EntryPoint = "AnalyticsSetUploadStatusCallback")]
        static private extern void AnalyticsSetUploadStatusCallback(AnalyticsUploadStatusCallback callback, IntPtr usrObj);


        [DllImport(AnalyticsLibName, EntryPoint = "AnalyticsStartUploadWithTimeInterval")]
        static private extern void AnalyticsStartUploadWithTimeInterval(int seconds, int maxCount);


        [DllImport(AnalyticsLibName, EntryPoint = "AnalyticsStopUpload")]
        static private extern void AnalyticsStopUpload();


        [DllImport(AnalyticsLibName, EntryPoint = "AnalyticsAdd")]
        static private extern void AnalyticsAdd(string name, string info, int type);

        /// <summary>
        /// Holds the values later sent to the library. The setters update it even before
        /// Initialize, so Initialize always forwards the latest values.
        /// </summary>
        readonly BRIRERELAnalyticsCommonInfo mCommonInfo = new BRIRERELAnalyticsCommonInfo();

        public BRIRERELAnalyticsContext(string appId ,string secretKey)
        {
            mAppId = appId;
            mSecretKey = secretKey;
            mCommonInfo.UUID = SystemInfo.deviceUniqueIdentifier;
            mCommonInfo.Brand = GetBrand();
            mCommonInfo.Model = SystemInfo.deviceModel;
            // Produces text such as "1920 x 1080" from the screen size at construction time; later
            // resolution changes are not reflected here.
            mCommonInfo.Size = Screen.width + " x " + Screen.height;
            mCommonInfo.OSVersion = SystemInfo.operatingSystem;
            // The language is a placeholder until SetLanguage replaces it, and nothing in this
            // class changes the "anonymous" token.
            mCommonInfo.Language = "Unknown";
            mCommonInfo.Version = Application.version;
            mCommonInfo.Token = "anonymous";
        }

        public void Initialize()
        {
            if (mInitializd)
                return;
            mInitializd = true;

            // The store lives in a "data" folder under persistentDataPath. The folder is created
            // first because its path is handed to the native initializer as the database location.
            string path = Path.Combine(Application.persistentDataPath, "data");
            var dir = new DirectoryInfo(path);

            Debug.Log("Analytics: Database Path: " + path);

            if (!dir.Exists)
            {
                dir.Create();
            }
            // The library is initialized before the setters below configure it. Null device and
            // app fields fall back to "Unknown", and the UUID falls back to an empty string.
            AnalyticsInitialize(path, mAppId, mSecretKey);
            AnalyticsSetDebugEnabled(false);
            AnalyticsSetFlavor("Release");
            AnalyticsSetUUID(GetNonnull(SystemInfo.deviceUniqueIdentifier));
            string brand = GetNonnull(mCommonInfo.Brand, "Unknown");
            string model = GetNonnull(mCommonInfo.Model, "Unknown");
            string size = GetNonnull(mCommonInfo.Size, "Unknown");
            string ostype = GetNonnull(mCommonInfo.OSType, "Unknown");
            string osVersion = GetNonnull(mCommonInfo.OSVersion, "Unknown");
            AnalyticsSetDeviceInfo(brand, model, size, ostype, osVersion);
            AnalyticsSetAppVersion(GetNonnull(mCommonInfo.Version, "Unknown"));
            AnalyticsSetAppChannel(GetNonnull(mCommonInfo.Channel, "Unknown"));
            AnalyticsSetUserToken(GetNonnull(mCommonInfo.Token,"Unknown"));
            AnalyticsSetAppLanguage(GetNonnull(mCommonInfo.Language, "Unknown"));
            // Country info is sent only once a code is known; a missing country name then goes out
            // as an empty string.
            if (mCommonInfo.CountryCode != null)
                AnalyticsSetCountryInfo(GetNonnull(mCommonInfo.Country), mCommonInfo.CountryCode);

            PrintCommonInfo();
        }

        public void Uninitialize()
        {
            if (!mInitializd)
                return;
            mInitializd = false;

            AnalyticsUninitialize();
        }

        public void PrintCommonInfo()
        {
            if (!mInitializd)
                return;

            Debug.Log("[RDK] CommonInfo: ******************************** ");
            Debug.Log("[RDK] CommonInfo: UUID: " + mCommonInfo.UUID);
            Debug.Log("[RDK] CommonInfo: Brand: " + mCommonInfo.Brand);
            Debug.Log("[RDK] CommonInfo: Model: " + mCommonInfo.Model);
            Debug.Log("[RDK] CommonInfo: Size: " + mCommonInfo.Size);
            Debug.Log("[RDK] CommonInfo: OSType: " + mCommonInfo.OSType);
            Debug.Log("[RDK] CommonInfo: OSVersion: " + mCommonInfo.OSVersion);
            Debug.Log("[RDK] CommonInfo: Version: " + mCommonInfo.Version);
            Debug.Log("[RDK] CommonInfo: Language: " + mCommonInfo.Language);
            Debug.Log("[RDK] CommonInfo: Token: " + mCommonInfo.Token);
            Debug.Log("[RDK] CommonInfo: Country: " + mCommonInfo.Country);
            Debug.Log("[RDK] CommonInfo: CountryCode: " + mCommonInfo.CountryCode);
            Debug.Log("[RDK] CommonInfo: Channel: " + mCommonInfo.Channel);
            Debug.Log("[RDK] CommonInfo: ******************************** ");
        }

        /// <summary>
        /// A null dictionary sends null content; otherwise ToJson serializes it. The type's enum
        /// value is passed as the int: 0 for Statistics, 1 for CrashReport and 2 for FirmwareLog.
        /// </summary>
        public void AddAnalytics(string name, Dictionary<string, string> info, BRIRERELAnalyticsType type = BRIRERELAnalyticsType.Statistics)
        {
            if (!mInitializd)
                return;
            string content = null;
            if (info != null)
            {
                content = ToJson(info);
            }
            AnalyticsAdd(name, content, (int)type);
            Debug.Log(string.Format("[RDK] Add Analytics, Name = {0},jvalue:{1}" , name,content) );
        }

        /// <summary>
        /// An interface for updating the sdk language settings to anlaytics library
        /// </summary>
        /// <param name="language">The new language</param>
        public void SetLanguage(string language)
        {
            // Null or empty input is ignored and the previous language stays in place.
            if (string.IsNullOrEmpty(language)) return;
            mCommonInfo.Language = language;
            // Before Initialize the value is only stored; Initialize later sends it from
            // mCommonInfo.
            if (mInitializd)
                AnalyticsSetAppLanguage(GetNonnull(language));
            PrintCommonInfo();

        }

        public void SetCountryCode(string countryCode)
        {
            if (string.IsNullOrEmpty(countryCode)) return;

            string name;
            // RegionInfo throws for names it does not recognize. For example, "US" yields a
            // display name such as "United States", while an unrecognized code stores "Unknown" as
            // the country name. The code itself is stored exactly as given.
            try
            {
                RegionInfo infos = new RegionInfo(countryCode);
                name = infos.DisplayName;
            }
            catch (Exception)
            {
                name = "Unknown";
            }

            mCommonInfo.CountryCode = countryCode;
            mCommonInfo.Country = name;
            if (mInitializd)
                AnalyticsSetCountryInfo(GetNonnull(name), GetNonnull(countryCode));
            PrintCommonInfo();
        }

        public void StartUpload()
        {
            Debug.Log("[RDK] Start Post Analytics... " );
            AnalyticsStartUploadWithTimeInterval(kAnalyticsUploadInterval, kAnalyticsUploadMaxCount);
        }
        public void StopUpload()
        {
            Debug.Log("[RDK] Stop Post Analytics...  ");
            AnalyticsStopUpload();
        }
        /// <summary>
        /// Returns the device model, so Brand and Model carry the same value.
        /// </summary>
        private string GetBrand()
        {
            return SystemInfo.deviceModel;
        }


        /// <summary>
        /// Substitutes defValue only for null; an empty string is returned unchanged.
        /// </summary>
        private string GetNonnull(string val , string defValue="")
        {
            return val ?? defValue;
        }

        /// <summary>
        /// Emits a flat JSON object of string pairs. The builder starts as "{" with length 1, so a
        /// comma goes before every pair except the first. For example, keys a and b with values "1"
        /// and null become {"a":"1","b":null}, and an empty dictionary gives {}.
        /// </summary>
        private static string ToJson(Dictionary<string, string> info)
        {
            var builder = new StringBuilder("{");
            foreach (var pair in info)
            {
                if (builder.Length > 1)
                    builder.Append(',');
                builder.Append(ToJsonString(pair.Key)).Append(':').Append(ToJsonString(pair.Value));
            }
            return builder.Append('}').ToString();
        }

        /// <summary>
        /// Wraps the value in quotes and escapes only quote, backslash and control characters; a
        /// null value becomes the bare literal null.
        /// </summary>
        private static string ToJsonString(string value)
        {
            if (value == null)
                return "null";
            var builder = new StringBuilder("\"");
            foreach (char c in value)
            {
                switch (c)
                {
                    case '"': builder.Append("\\\""); break;
                    case '\\': builder.Append("\\\\"); break;
                    default:
                        if (c < 0x20)
                            builder.AppendFormat("\\u{0:x4}", (int)c);
                        else
                            builder.Append(c);
                        break;
                }
            }
            return builder.Append('"').ToString();
        }
    }
}
