// Stand-in for LoopScrollRect (a recycling scroll view for Unity UI, in UnityEngine.UI), written
// here from the calls the app makes; not the library's code. Its cells are copies of the Resources
// prefab named by prefabPoolName, taken from ResourceManager's pool and made under its content,
// each told its index by the message ScrollCellIndex and told ScrollCellReturn before it goes back
// to the pool. There is no viewport to measure, so every cell is made.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LoopScrollRect : UIBehaviour
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }

        public string prefabPoolName;
        public RectTransform content;
        public int totalCount;
        public MovementType movementType = MovementType.Elastic;
        public float scrollSensitivity = 1f;
        private readonly List<GameObject> mCells = new List<GameObject>();

        /// <summary>Returns the cells it holds and makes cells 0..totalCount-1 afresh.</summary>
        public void RefillCells()
        {
            foreach (var cell in mCells)
            {
                if (cell == null) continue;
                cell.SendMessage("ScrollCellReturn");
                ResourceManager.Instance.ReturnObjectToPool(cell);
            }
            mCells.Clear();
            if (string.IsNullOrEmpty(prefabPoolName)) return;
            var parent = content != null ? (Transform)content : transform;
            for (int i = 0; i < totalCount; i++)
            {
                var cell = ResourceManager.Instance.GetObjectFromPool(prefabPoolName);
                if (cell == null) return;
                cell.transform.SetParent(parent, false);
                mCells.Add(cell);
                cell.SendMessage("ScrollCellIndex", i);
            }
        }

        /// <summary>Every cell is made, so the one asked for is already there; there is no view to move.</summary>
        public void SrollToCell(int index, float speed) { }
    }

    public class LoopVerticalScrollRect : LoopScrollRect { }

    /// <summary>
    /// The pool the loop lists take their cells from: copies of a Resources prefab, kept inactive
    /// under the manager when they are given back and handed out again; Release destroys the kept
    /// ones.
    /// </summary>
    public class ResourceManager : MonoBehaviour
    {
        private static ResourceManager sInstance;
        private readonly Dictionary<string, Stack<GameObject>> mPools = new Dictionary<string, Stack<GameObject>>();
        private readonly Dictionary<GameObject, string> mPoolOf = new Dictionary<GameObject, string>();

        public static ResourceManager Instance
        {
            get
            {
                if (sInstance == null)
                {
                    var go = new GameObject("ResourceManager");
                    DontDestroyOnLoad(go);
                    sInstance = go.AddComponent<ResourceManager>();
                }
                return sInstance;
            }
        }

        /// <summary>A kept copy made active again, or a new copy; null when there is no such prefab.</summary>
        public GameObject GetObjectFromPool(string poolName)
        {
            Stack<GameObject> pool;
            if (mPools.TryGetValue(poolName, out pool))
            {
                while (pool.Count > 0)
                {
                    var kept = pool.Pop();
                    if (kept == null) continue;
                    kept.SetActive(true);
                    return kept;
                }
            }
            var prefab = Resources.Load<GameObject>(poolName);
            if (prefab == null) return null;
            var made = Instantiate(prefab);
            mPoolOf[made] = poolName;
            return made;
        }

        /// <summary>Keeps a copy it made for the next asker; anything else is destroyed.</summary>
        public void ReturnObjectToPool(GameObject go)
        {
            string poolName;
            if (go == null || !mPoolOf.TryGetValue(go, out poolName))
            {
                if (go != null) Destroy(go);
                return;
            }
            go.SetActive(false);
            go.transform.SetParent(transform, false);
            Stack<GameObject> pool;
            if (!mPools.TryGetValue(poolName, out pool)) mPools[poolName] = pool = new Stack<GameObject>();
            pool.Push(go);
        }

        public void Release()
        {
            foreach (var pool in mPools.Values)
                foreach (var go in pool)
                    if (go != null) Destroy(go);
            mPools.Clear();
            mPoolOf.Clear();
        }
    }
}
