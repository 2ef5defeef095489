// Stand-in for LoopScrollRect (a recycling scroll view for Unity UI, in UnityEngine.UI), written
// here from the calls the app makes; not the library's code. Its cells are copies of the prefab its
// prefab source names, made under its content, each told its index by the message ScrollCellIndex
// and told ScrollCellReturn before it goes. There is no viewport to measure, so every cell is made.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Where the cells come from: a prefab loaded from Resources by name.</summary>
    public class LoopScrollPrefabSource
    {
        public string prefabName;
    }

    public abstract class LoopScrollRect : UIBehaviour
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }

        public LoopScrollPrefabSource prefabSource = new LoopScrollPrefabSource();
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
                Destroy(cell);
            }
            mCells.Clear();
            var prefab = string.IsNullOrEmpty(prefabSource?.prefabName) ? null : Resources.Load<GameObject>(prefabSource.prefabName);
            if (prefab == null) return;
            var parent = content != null ? (Transform)content : transform;
            for (int i = 0; i < totalCount; i++)
            {
                var cell = Instantiate(prefab, parent);
                mCells.Add(cell);
                cell.SendMessage("ScrollCellIndex", i);
            }
        }

        /// <summary>Every cell is made, so the one asked for is already there; there is no view to move.</summary>
        public void SrollToCell(int index, float speed) { }
    }

    public class LoopVerticalScrollRect : LoopScrollRect { }
}
