/*
 * Contracts for a keyed data tree. IData<T> nodes carry a key, a path, a value and a list of
 * children of type T, and IDataNode offers typed reads plus DataCallback listeners that can be
 * removed one at a time or all at once.
 */
using System.Collections.Generic;
using UnityEngine;
using Base.TOOL;
using Newtonsoft.Json.Linq;

namespace Base.TOOL
{
    /// <summary>
    /// 数据变化回调
    /// </summary>
    public delegate void DataCallback(object value);
    public interface IData<T>
    {
        string Key { get; set; }

        string Path { get; }

        object Value { get; set; }

        List<T> Children { get; }

        T FindChild(int index, params string[] keys);

        T CreatChildData(string key, object value);

        void ClearChildren();
    }

    public interface IDataNode
    {
        TYPE GetValue<TYPE>();

        string GetKey();

        void StartListener(DataCallback callback);

        void StopListener(DataCallback callback);

        void StopAllListener();
    }
}
