using System.Collections.Generic;
using System.IO;
using Base.TOOL;
using UnityEngine;

namespace COMMON
{
    /// <summary>
    /// The user's settings: a tree of groups (Display, Control, System, Battle) and values, read
    /// from Setting.xml in the persistent data folder, or from the defaults shipped in
    /// StreamingAssets/Setting.xml while the user has none. Keys are given one per argument or as
    /// one "Group/Name" path. Setting a value calls the node's listeners; SaveSettingToXML writes
    /// the user's file.
    /// </summary>
    public static class SettingManager
    {
        private class SettingData : BaseData<SettingData> { }

        public const string FileName = "Setting.xml";
        private static SettingData sRootData;

        private static string UserFilePath { get { return Path.Combine(Application.persistentDataPath, FileName); } }

        private static string DefaultFilePath { get { return Path.Combine(Application.streamingAssetsPath, FileName); } }

        public static void LoadSettingFormXML()
        {
            string path = File.Exists(UserFilePath) ? UserFilePath : DefaultFilePath;
            sRootData = XmlTool.FromXml<SettingData>(File.ReadAllText(path));
        }

        public static void SaveSettingToXML()
        {
            File.WriteAllText(UserFilePath, XmlTool.ToXml(Root));
        }

        public static T GetValue<T>(params string[] keys)
        {
            return Root.FindChild(KeyPath(keys)).GetValue<T>();
        }

        public static IDataNode GetSettingData(params string[] keys)
        {
            return Root.FindChild(KeyPath(keys));
        }

        /// <summary>Sets the value, making the groups and the node when they are not there yet.</summary>
        public static void SetValue(object value, params string[] keys)
        {
            var node = Root;
            foreach (var key in KeyPath(keys))
            {
                node = node.FindChild(key) ?? node.CreatChildData(key, null);
            }
            node.Value = value;
        }

        private static SettingData Root
        {
            get
            {
                if (sRootData == null)
                {
                    LoadSettingFormXML();
                }
                return sRootData;
            }
        }

        private static string[] KeyPath(string[] keys)
        {
            var path = new List<string>();
            foreach (var key in keys)
            {
                path.AddRange(key.Split('/'));
            }
            return path.ToArray();
        }
    }
}
