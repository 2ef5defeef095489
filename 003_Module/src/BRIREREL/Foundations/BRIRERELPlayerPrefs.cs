/*
 * Thin pass-throughs to the engine's PlayerPrefs, so the rules of its store hold. A Set call takes
 * effect for reads at once, but it is written to disk only by Save or by the engine on quitting.
 * GetAppID calls Save right after storing the id for this reason.
 */
using UnityEngine;

namespace BRIREREL.Foundations
{
    /// <summary>
    /// The app's prefs, kept by the engine's PlayerPrefs.
    /// </summary>
    public static class BRIRERELPlayerPrefs
    {
        /// <summary>
        /// The default comes back when the key has never been set.
        /// </summary>
        public static string GetString(string key, string defaultValue = "") { return PlayerPrefs.GetString(key, defaultValue); }
        public static void SetString(string key, string value) { PlayerPrefs.SetString(key, value); }
        public static int GetInt(string key, int defaultValue = 0) { return PlayerPrefs.GetInt(key, defaultValue); }
        public static void SetInt(string key, int value) { PlayerPrefs.SetInt(key, value); }
        public static float GetFloat(string key, float defaultValue = 0f) { return PlayerPrefs.GetFloat(key, defaultValue); }
        public static void SetFloat(string key, float value) { PlayerPrefs.SetFloat(key, value); }
        public static bool HasKey(string key) { return PlayerPrefs.HasKey(key); }
        public static void DeleteKey(string key) { PlayerPrefs.DeleteKey(key); }
        public static void DeleteAll() { PlayerPrefs.DeleteAll(); }
        public static void Save() { PlayerPrefs.Save(); }
    }
}
