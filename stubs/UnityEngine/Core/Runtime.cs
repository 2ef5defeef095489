// Stand-in for the Unity engine (not Unity's code): the application, its folders, time, logs,
// prefs, screen and input. The app is the Windows desktop build.
// Environment: UNITY_DATA_PATH (the app's data folder, holding Resources/ and StreamingAssets/;
// default BRIREREL_Data beside the program), UNITY_PERSISTENT_DATA_PATH (the writable folder),
// UNITY_APP_VERSION (Application.version).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { Chinese = 6, English = 10, French = 14, German = 15, Japanese = 22, Korean = 23, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42 }
    public enum LogType { Error, Assert, Warning, Log, Exception }
    public enum ThreadPriority { Low, BelowNormal, Normal, High = 4 }

    public static class Application
    {
        private static string sDataPath, sPersistentPath;
        internal static bool QuitRequested;

        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Action quitting;

        /// <summary>
        /// Platform, language, reachability and focus are fixed values here, whereas Unity reports
        /// the real device state.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.WindowsPlayer; } }
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isFocused { get { return true; } }
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static ThreadPriority backgroundLoadingPriority { get; set; }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static string version { get { return Environment.GetEnvironmentVariable("UNITY_APP_VERSION") ?? "1.0.0"; } }
        public static string unityVersion { get { return "2018.4.0f1"; } }
        public static string productName { get { return "BRIREREL"; } }
        public static string companyName { get { return "BRIREREL"; } }
        public static string identifier { get { return "com.brirerel.app"; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static string lastOpenedURL { get; private set; }

        public static string dataPath
        {
            get
            {
                return sDataPath ?? (sDataPath = Environment.GetEnvironmentVariable("UNITY_DATA_PATH")
                    ?? Path.Combine(AppContext.BaseDirectory, "BRIREREL_Data"));
            }
        }
        public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }
        public static string persistentDataPath
        {
            get
            {
                if (sPersistentPath == null)
                {
                    sPersistentPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")
                        ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "BRIREREL");
                    Directory.CreateDirectory(sPersistentPath);
                }
                return sPersistentPath;
            }
        }
        public static string temporaryCachePath { get { var p = Path.Combine(persistentDataPath, "cache"); Directory.CreateDirectory(p); return p; } }

        /// <summary>Points the folders somewhere else (the host's tests use temporary ones).</summary>
        internal static void ResetPaths() { sDataPath = null; sPersistentPath = null; }

        /// <summary>
        /// Only records the request; Unity closes the player.
        /// </summary>
        public static void Quit() { QuitRequested = true; }
        /// <summary>The player is exiting: quitting is raised once, before the objects go.</summary>
        internal static void RaiseQuitting() { var q = quitting; quitting = null; q?.Invoke(); }
        /// <summary>
        /// Records and logs the URL instead of opening it as Unity does.
        /// </summary>
        public static void OpenURL(string url) { lastOpenedURL = url; Debug.Log("OpenURL: " + url); }

        internal static void RaiseLog(string message, string stack, LogType type)
        {
            logMessageReceived?.Invoke(message, stack, type);
            logMessageReceivedThreaded?.Invoke(message, stack, type);
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Always true here; in Unity it is true only in development builds.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }
        /// <summary>Set UNITY_LOG=0 to keep the app's own log lines off standard error.</summary>
        private static readonly bool sQuiet = Environment.GetEnvironmentVariable("UNITY_LOG") == "0";

        private static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            if (!sQuiet) Console.Error.WriteLine((type == LogType.Log ? "" : "[" + type + "] ") + text);
            // Listeners always receive an empty stack trace, where Unity passes the trace of the
            // log call.
            Application.RaiseLog(text, "", type);
        }
        public static void Log(object message) { Write(LogType.Log, message); }
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogException(Exception e) { Write(LogType.Exception, e); }
        public static void LogException(Exception e, Object context) { Write(LogType.Exception, e); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
        public static void Break() { }
    }

    public static class Time
    {
        private static double sLastReal = -1;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// smoothDeltaTime is the raw deltaTime and fixedTime is plain time here, while Unity
        /// smooths the first and steps the second by fixedDeltaTime.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime { get { return time; } }
        public static float timeSinceLevelLoad { get { return time - sLevelStart; } }
        public static float timeScale { get; set; } = 1f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup { get { return (float)Engine.Clock.Elapsed.TotalSeconds; } }
        private static float sLevelStart;

        internal static void Advance()
        {
            double now = Engine.Clock.Elapsed.TotalSeconds;
            float dt = sLastReal < 0 ? 0f : (float)Math.Min(now - sLastReal, maximumDeltaTime);
            sLastReal = now;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
            frameCount++;
        }
        internal static void LevelLoaded() { sLevelStart = time; }
    }

    /// <summary>Prefs kept in a JSON file in the persistent data folder, written on every change.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, JsonElement> sValues;
        private static readonly object sLock = new object();
        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        private static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (sValues == null)
                {
                    sValues = new Dictionary<string, JsonElement>();
                    if (File.Exists(FilePath))
                        sValues = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)) ?? sValues;
                }
                return sValues;
            }
        }
        internal static void Reload() { lock (sLock) sValues = null; }

        private static void Set(string key, object value)
        {
            lock (sLock)
            {
                Values[key] = JsonSerializer.SerializeToElement(value);
                // Each change rewrites the whole file at once, unlike Unity on Windows, which
                // keeps prefs in the registry and writes them on Save or quit.
                Save();
            }
        }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue)
        {
            lock (sLock) return Values.TryGetValue(key, out var v) ? (v.ValueKind == JsonValueKind.String ? v.GetString() : v.ToString()) : defaultValue;
        }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            lock (sLock) return Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out var i) ? i : defaultValue;
        }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue)
        {
            lock (sLock) return Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : defaultValue;
        }
        public static bool HasKey(string key) { lock (sLock) return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { lock (sLock) { if (Values.Remove(key)) Save(); } }
        public static void DeleteAll() { lock (sLock) { Values.Clear(); Save(); } }
        public static void Save()
        {
            lock (sLock) File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// System.Text.Json here also serializes public properties and skips private fields, where
        /// Unity's JsonUtility uses only serializable fields.
        /// </summary>
        private static readonly JsonSerializerOptions sOptions = new JsonSerializerOptions { IncludeFields = true };
        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, sOptions); }
        public static object FromJson(string json, Type type) { return JsonSerializer.Deserialize(json, type, sOptions); }
        public static string ToJson(object obj) { return JsonSerializer.Serialize(obj, obj.GetType(), sOptions); }
        public static string ToJson(object obj, bool prettyPrint) { return JsonSerializer.Serialize(obj, obj.GetType(), new JsonSerializerOptions(sOptions) { WriteIndented = prettyPrint }); }
    }

    public struct Resolution
    {
        public int width, height, refreshRate;
        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }
    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }
    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        /// <summary>
        /// Screen size starts at 1920 by 1080, and dpi, refresh rate and the resolution list are
        /// fixed, not read from the display as in Unity.
        /// </summary>
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; }
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.Windowed;
        public static float dpi { get { return 96f; } }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Landscape;
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static Rect safeArea { get { return new Rect(0, 0, width, height); } }
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
        public static Resolution[] resolutions
        {
            get
            {
                return new[] { new Resolution { width = 1280, height = 720, refreshRate = 60 }, new Resolution { width = 1920, height = 1080, refreshRate = 60 } };
            }
        }
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
        /// <summary>
        /// The refresh rate argument is dropped.
        /// </summary>
        public static void SetResolution(int w, int h, bool full, int refreshRate) { SetResolution(w, h, full); }
        public static void SetResolution(int w, int h, FullScreenMode mode) { SetResolution(w, h, mode != FullScreenMode.Windowed); fullScreenMode = mode; }
    }

    public enum DeviceType { Unknown, Handheld, Console, Desktop }
    public enum BatteryStatus { Unknown, Charging, Discharging, NotCharging, Full }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                // The identifier is a hash of the machine and user names, not of hardware as in
                // Unity on Windows.
                string seed = Environment.MachineName + Environment.UserName;
                using (var md5 = System.Security.Cryptography.MD5.Create())
                    return BitConverter.ToString(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(seed))).Replace("-", "").ToLowerInvariant();
            }
        }
        public static string deviceModel { get { return "PC"; } }
        public static string deviceName { get { return Environment.MachineName; } }
        public static DeviceType deviceType { get { return DeviceType.Desktop; } }
        public static string operatingSystem { get { return "Windows 10 (10.0.0) 64bit"; } }
        public static string processorType { get { return "x64"; } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        /// <summary>
        /// Memory sizes, the OS string and the battery figures are fixed values here.
        /// </summary>
        public static int systemMemorySize { get { return 8192; } }
        public static int graphicsMemorySize { get { return 2048; } }
        public static string graphicsDeviceName { get { return "Stand-in"; } }
        public static float batteryLevel { get { return 1f; } }
        public static BatteryStatus batteryStatus { get { return BatteryStatus.Full; } }
        public static bool supportsGyroscope { get { return false; } }
        public static bool supportsAccelerometer { get { return false; } }
        public static bool supportsLocationService { get { return false; } }
    }
}
