using System;
using System.Collections.Generic;
using System.Reflection;

namespace BRIREREL
{
    /// <summary>
    /// Describes the metadata parsed from KeyPropertyAttribute.
    /// Indicates the value for the constant, the data type of the corresponding value and access types the key supports.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class KeyPropertyAttribute : Attribute
    {
        private Type mDataType;
        private uint mValue;
        private KeyAccessType mAccessType;

        public KeyPropertyAttribute(uint value, Type type, KeyAccessType accessType)
        {
            mValue = value;
            mDataType = type;
            mAccessType = accessType;
        }

        public Type DataType
        {
            get
            {
                return mDataType;
            }
            private set
            {
                mDataType = value;
            }
        }

        public uint Value
        {
            get
            {
                return mValue;
            }
            private set
            {
                mValue = value;
            }
        }

        public KeyAccessType AccessType
        {
            get
            {
                return mAccessType;
            }
            private set
            {
                mAccessType = value;
            }
        }
    }

    /// <summary>
    /// Caches the KeyPropertyAttribute of every BRIRERELKeys member the first time one of the
    /// public lookups runs.
    /// </summary>
    public static class BRIRERELKeyHelper
    {
        /// <summary>
        /// Keys whose integer value is KeyCount or higher are never scanned. Indexing mAttributes
        /// with such a key throws IndexOutOfRangeException.
        /// </summary>
        private const int KeyCount = (int)BRIRERELKeys.BRIRERELKeysCount;

        private static Dictionary<uint, BRIRERELKeys> mKeyMap = new Dictionary<uint, BRIRERELKeys>();
        private static KeyPropertyAttribute[] mAttributes = new KeyPropertyAttribute[KeyCount];
        private static bool mKeyLoaded = false;

        public static KeyPropertyAttribute GetKeyProperty(BRIRERELKeys key)
        {
            LoadKeyAttributes();
            return mAttributes[(int)key];
        }

        /// <summary>
        /// Unlike the other lookups, this one does not trigger loading. It returns BRIRERELKeyNone,
        /// leaving attribute unchanged, until some other lookup has filled the cache.
        /// </summary>
        public static BRIRERELKeys GetCachedKeyProperty(uint keyValue, ref KeyPropertyAttribute attribute)
        {
            BRIRERELKeys key = BRIRERELKeys.BRIRERELKeyNone;
            if (mKeyMap.TryGetValue(keyValue, out key))
            {
                attribute = mAttributes[(int)key];
            }
            return key;
        }

        public static BRIRERELKeys GetKeyByKeyValue(uint keyValue)
        {
            LoadKeyAttributes();
            BRIRERELKeys key;
            if (mKeyMap.TryGetValue(keyValue, out key))
            {
                return key;
            }
            else
            {
                return BRIRERELKeys.BRIRERELKeyNone;
            }
        }

        public static uint GetKeyValueByKey(BRIRERELKeys key)
        {
            LoadKeyAttributes();
            var attr = mAttributes[(int)key];
            if (attr != null)
            {
                return attr.Value;
            }
            else
            {
                return 0;
            }
        }

        public static bool HasAccessType(BRIRERELKeys key, KeyAccessType type)
        {
            LoadKeyAttributes();
            var attr = mAttributes[(int)key];
            // AccessType is tested as a bit mask, so it is enough for any one of the requested
            // flags to be present.
            return attr != null && (attr.AccessType & type) != 0;
        }

        /// <summary>
        /// Load metadata provided in KeyPropertyAttribute.
        /// </summary>
        private static void LoadKeyAttributes()
        {
            if (mKeyLoaded)
            {
                return;
            }

            // The loop walks every integer up to KeyCount. A value can have other spellings besides
            // the member that carries the attribute, and ToString may give any of them, so the
            // member is looked up by value among those with a KeyProperty.
            for (BRIRERELKeys key = BRIRERELKeys.BRIRERELKeyNone; (int)key < KeyCount; ++key)
            {
                BRIRERELKeys k = key;
                MemberInfo[] infos = Array.FindAll(typeof(BRIRERELKeys).GetFields(BindingFlags.Public | BindingFlags.Static),
                    f => (BRIRERELKeys)f.GetValue(null) == k && f.IsDefined(typeof(KeyPropertyAttribute), false));
                if (infos == null || infos.Length == 0) continue;
                MemberInfo info = infos[0];
                if (info == null) continue;
                KeyPropertyAttribute[] attributes = (KeyPropertyAttribute[])info.GetCustomAttributes(
                    typeof(KeyPropertyAttribute), false);

                if (attributes != null && attributes.Length > 0)
                {
                    KeyPropertyAttribute atr = attributes[0];
                    // Dictionary.Add throws if two keys declare the same numeric value. In that
                    // case the cache stays half filled and mKeyLoaded remains false.
                    mKeyMap.Add(atr.Value, k);
                    mAttributes[(int)k] = atr;
                }
            }

            mKeyLoaded = true;
        }
    }
}
