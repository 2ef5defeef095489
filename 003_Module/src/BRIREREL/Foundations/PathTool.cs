using UnityEngine;

namespace BRIREREL.Foundations
{
    public static class PathTool
    {
        /// <summary>The writable data folder, ending in a slash.</summary>
        public static string GetPersistentDataPath { get { return Application.persistentDataPath + "/"; } }
    }
}
