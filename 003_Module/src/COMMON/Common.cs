/*
 * Static helpers shared across the module: typed reads and writes of key/value preferences through
 * the BRIREREL.Foundations.BRIRERELPlayerPrefs wrapper, an app-launch counter kept in those
 * preferences, recursive directory copying, platform-dependent data and StreamingAssets paths,
 * byte-bounded text shortening, and sizes for a 16:9 FPV view. Save and both Load overloads pick
 * the wrapper's int, float or string call from the value's runtime type or from T, so a key must
 * be written and read with the same type. AppOpenedCount and GetFPVSize store a result in static
 * fields the first time they compute it. Later calls return that stored value, even if the version
 * or the screen size has changed since.
 */
using System;
using UnityEngine;
using System.Text;
using LOGIC;
using System.IO;  

namespace COMMON
{
    public static class Common
    {
        public static readonly string FirmwareVersionKey = "FirmwareVersionKey";

        #region 保存、读取 本地数据方法
        /// <summary>
        /// 保存本地数据
        /// </summary>
        public static void Save(string key, object value) {
            // Dispatch is by exact runtime type. An int, float or string is stored, while any
            // other type (bool, double, long and so on) is stored nowhere and raises no error. A
            // null value throws NullReferenceException from GetType.
            if (value.GetType() == typeof(int))
            {
                BRIREREL.Foundations.BRIRERELPlayerPrefs.SetInt(key, (int) value);
            }
            else if (value.GetType() == typeof(float))
            {
                BRIREREL.Foundations.BRIRERELPlayerPrefs.SetFloat(key, (float) value);

            }
            else if (value.GetType() == typeof(string))
            {
                BRIREREL.Foundations.BRIRERELPlayerPrefs.SetString(key, (string) value);
            }
        }

        /// <summary>
        /// Reports whether the wrapper holds the key, whatever type it was saved as.
        /// </summary>
        public static bool Exist(string key)
        {
            return BRIREREL.Foundations.BRIRERELPlayerPrefs.HasKey(key);
        }

        /// <summary>
        /// 获取本地数据
        /// </summary>
        public static T Load<T>(string key) {
            // A missing key only logs a warning; the read below still runs and returns whatever
            // the wrapper gives for an absent key.
            if (!BRIREREL.Foundations.BRIRERELPlayerPrefs.HasKey(key)) {
                Debug.LogWarning("Key为" + key + "的数据没用存储在本地！");
            }
            // T is matched by its full type name, and any T other than int or float is read as a
            // string and cast, so T must then be string or the (T)(object) cast throws
            // InvalidCastException.
            if (typeof(T).ToString() == "System.Int32")
            {
                return (T) (object) BRIREREL.Foundations.BRIRERELPlayerPrefs.GetInt(key);
            }
            else if (typeof(T).ToString() == "System.Single")
            {
                return (T) (object) BRIREREL.Foundations.BRIRERELPlayerPrefs.GetFloat(key);
            }
            else
            {
                return (T) (object) BRIREREL.Foundations.BRIRERELPlayerPrefs.GetString(key);
            }
        }

        /// <summary>
        /// 获取本地数据，没有存储过的情况下存储默认数据
        /// </summary>
        public static T Load<T>(string key, object defaultValue) {
            // The default is written through Save before the typed read, so its runtime type must
            // be one that Save handles and should match T; a default of any other type is not
            // stored.
            if (!BRIREREL.Foundations.BRIRERELPlayerPrefs.HasKey(key)) {
                Save(key, defaultValue);
            }

            if (typeof(T).ToString() == "System.Int32")
            {
                return (T) (object) BRIREREL.Foundations.BRIRERELPlayerPrefs.GetInt(key);
            }
            else if (typeof(T).ToString() == "System.Single")
            {
                return (T) (object) BRIREREL.Foundations.BRIRERELPlayerPrefs.GetFloat(key);
            }
            else
            {
                return (T) (object) BRIREREL.Foundations.BRIRERELPlayerPrefs.GetString(key);
            }
        }

        public static void DeleteKey(string key) 
        {
            // Warns when the key is absent but still calls the wrapper's delete.
            if (!BRIREREL.Foundations.BRIRERELPlayerPrefs.HasKey(key))  
            {
                Debug.LogWarning("Key为" + key + "的数据没用存储在本地！");
            }
            BRIREREL.Foundations.BRIRERELPlayerPrefs.DeleteKey(key);
        }

        /// <summary>
        /// Clears every stored preference through the wrapper, including the Version and OpenCount
        /// entries that AppOpenedCount reads.
        /// </summary>
        public static void DeleteAllKey(string key)
        {
            BRIREREL.Foundations.BRIRERELPlayerPrefs.DeleteAll();
        }
        #endregion
        
        #region 记录启动APP次数
        
        /// <summary>
        /// -1 marks that AppOpenedCount has not yet run in this process; after its first call this
        /// holds the count read back from preferences.
        /// </summary>
        private static int mOpenCount = -1;
        /// <summary>
        /// 当App启动时记录启动次数，当版本更新时重置,假如有启动次数0，无启动次数则返回之前的启动次数0（打开软件时不会获取值）
        /// </summary>
        /// <returns>App启动次数</returns>
        public static int AppOpenedCount()
        {
            // Only the first call per process touches preferences, so one launch is counted
            // however often this is called. Example: the stored Version equals Application.version
            // and OpenCount is 4, so the first call writes and returns 5, and later calls also
            // return 5. After a version change, the first call stores the new version and returns
            // 0.
            if(mOpenCount == -1)
            {
                if (BRIREREL.Foundations.BRIRERELPlayerPrefs.HasKey("Version")&& BRIREREL.Foundations.BRIRERELPlayerPrefs.HasKey("OpenCount"))
                {
                    if (BRIREREL.Foundations.BRIRERELPlayerPrefs.GetString("Version") == Application.version)
                    {
                        BRIREREL.Foundations.BRIRERELPlayerPrefs.SetInt("OpenCount", BRIREREL.Foundations.BRIRERELPlayerPrefs.GetInt("OpenCount") + 1);
                    }
                    else
                    {
                        BRIREREL.Foundations.BRIRERELPlayerPrefs.SetString("Version", Application.version);
                        BRIREREL.Foundations.BRIRERELPlayerPrefs.SetInt("OpenCount", 0);
                    }
                }
                else
                {
                    // This is a first run, or one of the two keys is missing, so both keys are
                    // rewritten to keep the pair consistent.
                    BRIREREL.Foundations.BRIRERELPlayerPrefs.SetString("Version", Application.version);
                    BRIREREL.Foundations.BRIRERELPlayerPrefs.SetInt("OpenCount", 0);
                }
                mOpenCount = BRIREREL.Foundations.BRIRERELPlayerPrefs.GetInt("OpenCount");
            }

            return mOpenCount;
        }


        #endregion

        #region 复制 File 和 Folder

        /// <summary>
        /// Copies the files directly in srcPath, then recurses into each subdirectory, mapping it
        /// to the same relative name under tarPath. A missing srcPath is created empty, so copying
        /// it yields only an empty target directory. Example: for srcPath "A" with subfolder "A/B",
        /// A's files go into tarPath, then CopyFolder("A/B", tarPath + "/B") runs.
        /// </summary>
        public static void CopyFolder(string srcPath, string tarPath)
        {
            if (!Directory.Exists(srcPath)) {
	            Directory.CreateDirectory(srcPath);
            }

	       
            if (!Directory.Exists(tarPath)) {
                Directory.CreateDirectory(tarPath);
            }
	
            CopyFile(srcPath, tarPath);
 
            foreach (var dir in Directory.GetDirectories(srcPath)) {
                // The relative name is whatever follows srcPath and one separator character, so
                // this relies on each returned path starting with srcPath exactly as it was
                // passed.
                var tarDir = tarPath + "/" + dir.Substring(srcPath.Length + 1);
                Debug.Log(tarDir);
                CopyFolder(dir, tarDir);
            }
        }

        /// <summary>
        /// Copies only the top-level files of srcPath, and tarPath must already exist; CopyFolder
        /// creates it before calling.
        /// </summary>
        public static void CopyFile(string srcPath, string tarPath)
        {
            foreach (var file in Directory.GetFiles(srcPath)) {
                var tarFile = tarPath + "/" + file.Substring(srcPath.Length + 1);
                // This is a plain suffix test, so any name ending in "meta" is skipped, not only
                // the ".meta" extension.
                if (tarFile.EndsWith("meta") || tarFile.EndsWith("DS_Store")) {
                    continue;
                }
        
                Debug.Log(tarFile);
                // An existing target is overwritten; File.Copy without the overwrite flag would
                // throw IOException for it.
                if (File.Exists(tarFile))
                {
                    File.Copy(file, tarFile, true);
                }
                else
                {
                    File.Copy(file, tarFile);
                }
            }
        }

        #endregion

        #region 查询本地数据
        /// <summary>
        /// 本地查找数据
        /// </summary>
        public static Base.TOOL.IDataNode FindData(params string[] keys)
        {
            return DataPool.FindChild(keys);
        }
        #endregion

        #region 获取路径
        public static string GetPersistentDataPath { get { return Application.persistentDataPath; } }
        
        public static string DataPath {
            get {
                // Branches are checked top to bottom and the first match wins. Every result ends
                // with '/', so callers can append bare file names.
                if (Application.isEditor){
                    return Application.persistentDataPath + "/";
                }else if (Application.isMobilePlatform){
                    return Application.persistentDataPath + "/";
                }else if (Application.platform == RuntimePlatform.WindowsPlayer){
                    return Application.streamingAssetsPath + "/";
                }else if (Application.platform == RuntimePlatform.OSXEditor){
                    // Drops the last segment of dataPath and keeps the trailing '/':
                    // "/x/proj/Assets" gives "/x/proj/".
                    int index = Application.dataPath.LastIndexOf('/');
                    return Application.dataPath.Substring(0, index + 1);
                }else if (Application.platform == RuntimePlatform.OSXPlayer){
                    return Application.persistentDataPath + "/";
                }else{
                    return  "c:/";
                }
            }
        }

        /// <summary>
        /// 不同平台下StreamingAssets的路径
        /// </summary>
        public static string GetStreamingAssetsPath {
            get {
                string path = string.Empty;
                switch (Application.platform)
                {
                    case RuntimePlatform.IPhonePlayer:
                        path = Application.dataPath + "/Raw";
                        break;
                    case RuntimePlatform.OSXPlayer:
                        path = Application.dataPath + "/Resources/Data/StreamingAssets";
                        break;
                    case RuntimePlatform.Android:
                        path = "jar:file://" + Application.dataPath + "!/assets";
                        break;
                    default:
                        path = Application.dataPath + "/StreamingAssets";
                        break;
                }
                return path;
            }
        }
        #endregion

        #region 文本截取
        /// <summary>
        /// 截取名字，格式化数据长度
        /// </summary>
        public static string ShortenName(string originalText, int bytesAfterCut = 10)
        {
            string finalStr = originalText;
            // Nothing is cut when the whole text fits within the limit. Byte counts come from
            // Encoding.Default, so they depend on that encoding.
            if (Encoding.Default.GetBytes(originalText).Length > bytesAfterCut)
            {
                // The search bounds are character counts: the empty prefix always fits, and no more
                // than the limit can fit, since each char takes at least one byte; both are
                // clamped to the text length.
                int left = 0;
                int right = bytesAfterCut;
                left = left > originalText.Length ? originalText.Length : left;
                right = right > originalText.Length ? originalText.Length : right;

                //二分求值法，时间复杂度O（logN）
                while (left < right - 1)
                {
                    // The loop keeps prefix(left) within the limit and, once right has moved,
                    // prefix(right) over it; it stops when left equals right - 1. Example with
                    // one-byte chars, a 12-char text and a limit of 10: left rises to 5, 7, 8,
                    // then 9 while right stays 10.
                    int mid = (left + right) / 2;
                    int length = Encoding.Default.GetBytes(originalText.Substring(0, mid)).Length;
                    if (length > bytesAfterCut)
                    {
                        right = mid;
                    }
                    else
                    {
                        left = mid;
                    }
                }
                //处理数值卡在临界值,bytesAfterCut是单数
                if (Encoding.Default.GetBytes(originalText.Substring(0, right)).Length == bytesAfterCut)
                {
                    // This runs when the prefix of right chars fills the limit exactly. Three
                    // chars are dropped for "...", so the result is right chars long. In the
                    // example above, prefix(10) is 10 bytes, so the result is 7 chars plus "...",
                    // 10 in all.
                    finalStr = originalText.Substring(0, right - 3) + "...";
                }
                else
                {
                    // Here prefix(left) is the longest prefix that fits, and one more char is
                    // dropped before "..." is appended. Example where every char takes 2 bytes,
                    // with 8 chars and a limit of 10: left becomes 4, right becomes 6, then left
                    // becomes 5. prefix(6) is 12 bytes, so the result is 4 chars plus "...".
                    finalStr = originalText.Substring(0, left);
                    if(finalStr.Length < originalText.Length)
                    {
                        finalStr = originalText.Substring(0, Math.Max(left - 1, 0));
                        finalStr += "...";
                    }
                }
            }
            return finalStr;
        }

#endregion

        #region 屏幕尺寸与FPV视图尺寸
        /// <summary>
        /// 屏幕尺寸
        /// </summary>
        private static Vector2 gScreenSize = Vector2.zero;
        /// <summary>
        /// FPV视图尺寸
        /// </summary>
        private static Vector2 gFPVSize = Vector2.zero;
        /// <summary>
        /// 满屏时的FPV视图尺寸
        /// </summary>
        private static Vector2 gFullDisplayFPVSize = Vector2.zero;

        /// <summary>
        /// 屏幕尺寸
        /// </summary>
        public static Vector2 ScreenZize { get { return gScreenSize; } set { gScreenSize = value; } }
        /// <summary>
        /// 获取FPV视图尺寸
        /// </summary>
        /// <param name="isFullDisplay">是否需要满屏</param>
        public static Vector2 GetFPVSize(bool isFullDisplay)
        {
            // Full display fits the 16:9 frame inside the screen: a screen narrower than 16:9
            // keeps its width, and a wider one keeps its height. Example: 2400x1080 (ratio 2.22)
            // gives 1920x1080, and 1024x768 (ratio 1.33) gives 1024x576.
            if (isFullDisplay)
            {
                // The size is computed once and then kept. A zero screen gives NaN for the ratio,
                // so the comparison fails and the else branch stores zero; the stored size stays
                // zero and is retried on the next call.
                if (gFullDisplayFPVSize == Vector2.zero)
                {
                    var ratio = gScreenSize.x / gScreenSize.y;
                    //视频画面默认16/9画幅
                    var sceneRatio = 16.0f / 9.0f;
                    if (ratio < sceneRatio)
                    {
                        //宽度不满，需要上下裁切，竖直方向插值等比缩放
                        //新的高度 = 屏幕宽度/画面比例
                        gFullDisplayFPVSize.x = gScreenSize.x;
                        gFullDisplayFPVSize.y = gScreenSize.x / sceneRatio;
                    }
                    else
                    {
                        //高度不满，需要左右裁切，水平方向等比缩放
                        //新的宽度 = 屏幕高度x画面比例
                        gFullDisplayFPVSize.x = gScreenSize.y * sceneRatio;
                        gFullDisplayFPVSize.y = gScreenSize.y;
                    }
                }

                return gFullDisplayFPVSize;
            }

            // Non-full display instead covers the screen, overflowing one dimension: 1024x768
            // gives about 1365x768, and 2400x1080 gives 2400x1350. This size is stored separately,
            // and the same zero-screen rule applies.
            if(gFPVSize == Vector2.zero)
            {
                var ratio = gScreenSize.x / gScreenSize.y;
                var sceneRatio = 16.0f / 9.0f;
                if (ratio < sceneRatio)
                {
                    //宽度不满，需要左右裁切，水平方向等比缩放
                    //新的宽度 = 屏幕高度x画面比例
                    gFPVSize.x = gScreenSize.y * sceneRatio;
                    gFPVSize.y = gScreenSize.y;
                }
                else
                {
                    //高度不满，需要上下裁切，竖直方向插值等比缩放
                    //新的高度 = 屏幕宽度/画面比例
                    gFPVSize.x = gScreenSize.x;
                    // This reads gFPVSize.x, which was just set to the screen width, so the height
                    // is the screen width divided by 16/9.
                    gFPVSize.y = gFPVSize.x / sceneRatio;
                }
            }

            return gFPVSize;
        }
        #endregion
    }
}
