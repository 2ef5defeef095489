using System.Collections.Generic;

namespace Base.TOOL
{
    /// <summary>
    /// A node of a data tree: a key, a value and child nodes found by their keys. Setting Value
    /// calls the node's listeners with the new value, also when it is the same as before. Values
    /// are read back by a cast to the type they were stored as.
    /// </summary>
    public class BaseData<T> : IData<T>, IDataNode where T : BaseData<T>, new()
    {
        private readonly List<T> mChildren = new List<T>();
        private DataCallback mListeners;
        private object mValue;
        private T mParent;

        public string Key { get; set; }

        public string Path
        {
            get { return mParent == null ? Key : mParent.Path + "/" + Key; }
        }

        public object Value
        {
            get { return mValue; }
            set
            {
                mValue = value;
                mListeners?.Invoke(value);
            }
        }

        public List<T> Children
        {
            get { return mChildren; }
        }

        /// <summary>The node under the path keys[index..]; null when a key is not found.</summary>
        public T FindChild(int index, params string[] keys)
        {
            if (index >= keys.Length)
            {
                return (T)this;
            }
            foreach (var child in mChildren)
            {
                if (child.Key == keys[index])
                {
                    return child.FindChild(index + 1, keys);
                }
            }
            return null;
        }

        public T FindChild(params string[] keys)
        {
            return FindChild(0, keys);
        }

        public T CreatChildData(string key, object value)
        {
            var child = new T();
            child.Key = key;
            child.mValue = value;
            child.mParent = (T)this;
            mChildren.Add(child);
            return child;
        }

        public void DeleteChildData(string key)
        {
            var child = FindChild(key);
            if (child != null)
            {
                DeleteChildData(child);
            }
        }

        public void DeleteChildData(T child)
        {
            if (mChildren.Remove(child))
            {
                child.mParent = null;
            }
        }

        public void ClearChildren()
        {
            foreach (var child in mChildren)
            {
                child.mParent = null;
            }
            mChildren.Clear();
        }

        public TYPE GetValue<TYPE>()
        {
            return (TYPE)mValue;
        }

        public string GetKey()
        {
            return Key;
        }

        public void StartListener(DataCallback callback)
        {
            mListeners += callback;
        }

        public void StopListener(DataCallback callback)
        {
            mListeners -= callback;
        }

        public void StopAllListener()
        {
            mListeners = null;
        }
    }
}
