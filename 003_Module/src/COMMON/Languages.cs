using System;
using System.Collections.Generic;
using UnityEngine;

namespace COMMON
{
    /// <summary>
    /// The app's texts by key in the current language. The table is the text asset
    /// Resources/Languages: tab-separated lines, the first naming the columns ("key" then
    /// BRIRERELLanguageType names), the rest a key and its texts. A key with no text in the
    /// current language shows the key itself. The language is the setting System/Language when
    /// it names one, otherwise the system's.
    /// </summary>
    public static class Languages
    {
        private static Dictionary<string, string[]> sTable;
        private static Dictionary<BRIRERELLanguageType, int> sColumns;
        private static BRIRERELLanguageType? sCurrent;

        /// <summary>Called after the language changes.</summary>
        public static Action mListener;

        /// <summary>While true every text shows its key, to check which key a screen uses.</summary>
        public static bool i18nDebug;

        public static BRIRERELLanguageType CurrentLanguageType
        {
            get
            {
                if (sCurrent == null)
                {
                    BRIRERELLanguageType saved;
                    string name = SettingManager.GetValue<string>("System", "Language");
                    sCurrent = Enum.TryParse(name, out saved) && Enum.IsDefined(typeof(BRIRERELLanguageType), saved) ? saved : SystemLanguageType();
                }
                return sCurrent.Value;
            }
        }

        public static void SetCurrentLanguageType(BRIRERELLanguageType type)
        {
            sCurrent = type;
            mListener?.Invoke();
        }

        public static string GetTextByKey(string key)
        {
            if (i18nDebug || key == null)
            {
                return key;
            }
            LoadTable();
            string[] texts;
            int column;
            if (sTable.TryGetValue(key, out texts) && sColumns.TryGetValue(CurrentLanguageType, out column)
                && column < texts.Length && texts[column].Length > 0)
            {
                return texts[column];
            }
            return key;
        }

        /// <summary>The robot's speaker has no Traditional Chinese: it speaks Chinese for it, and its
        /// numbers skip that language.</summary>
        public static BRIRERELLanguageType AppLanguageType2RobotLanguageType(BRIRERELLanguageType type)
        {
            if (type == BRIRERELLanguageType.zhHant)
            {
                return BRIRERELLanguageType.zh;
            }
            return type > BRIRERELLanguageType.zhHant ? type - 1 : type;
        }

        public static BRIRERELLanguageType RobotLanguageType2AppLanguageType(BRIRERELLanguageType type)
        {
            return type >= BRIRERELLanguageType.zhHant ? type + 1 : type;
        }

        private static BRIRERELLanguageType SystemLanguageType()
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Chinese:
                case SystemLanguage.ChineseSimplified:
                    return BRIRERELLanguageType.zh;
                case SystemLanguage.ChineseTraditional:
                    return BRIRERELLanguageType.zhHant;
                case SystemLanguage.Japanese:
                    return BRIRERELLanguageType.ja;
                case SystemLanguage.German:
                    return BRIRERELLanguageType.de;
                case SystemLanguage.Korean:
                    return BRIRERELLanguageType.ko;
                case SystemLanguage.French:
                    return BRIRERELLanguageType.fr;
                default:
                    return BRIRERELLanguageType.en;
            }
        }

        private static void LoadTable()
        {
            if (sTable != null)
            {
                return;
            }
            sTable = new Dictionary<string, string[]>();
            sColumns = new Dictionary<BRIRERELLanguageType, int>();
            var asset = Resources.Load<TextAsset>("Languages");
            if (asset == null)
            {
                Debug.LogError("Languages: Resources/Languages not found");
                return;
            }
            var lines = asset.text.Replace("\r", "").Split('\n');
            var header = lines[0].Split('\t');
            for (int i = 1; i < header.Length; i++)
            {
                BRIRERELLanguageType type;
                if (Enum.TryParse(header[i], out type))
                {
                    sColumns[type] = i - 1;
                }
            }
            for (int i = 1; i < lines.Length; i++)
            {
                var cells = lines[i].Split('\t');
                if (cells[0].Length > 0)
                {
                    sTable[cells[0]] = cells.Length > 1 ? cells[1..] : new string[0];
                }
            }
        }
    }
}
