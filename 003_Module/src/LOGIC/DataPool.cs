using UnityEngine;

namespace LOGIC
{
    /// <summary>
    /// The app's shared in-memory data: one tree of Data nodes, kept on the logic root while the
    /// app runs (LogicRoot adds the component).
    /// </summary>
    public class DataPool : MonoBehaviour
    {
        private static readonly Data sRoot = new Data { Key = "DataPool" };

        public static Data FindChild(params string[] keys)
        {
            return sRoot.FindChild(keys);
        }

        /// <summary>Adds a top-level node; with cover (the default) one already under the key is replaced.</summary>
        public static Data CreateChildData(string key, object value, bool cover = true)
        {
            if (cover)
            {
                sRoot.DeleteChildData(key);
            }
            return sRoot.CreatChildData(key, value);
        }

        public static void DeleteChild(string key)
        {
            sRoot.DeleteChildData(key);
        }

        public static void DeleteChild(Data data)
        {
            sRoot.DeleteChildData(data);
        }
    }
}
