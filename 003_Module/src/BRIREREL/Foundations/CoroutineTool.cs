using UnityEngine;

namespace BRIREREL.Foundations
{
    /// <summary>
    /// Lets a class that is not a component run coroutines: each tool is a component on an
    /// object of its own, kept across scenes until it is deleted.
    /// </summary>
    public class CoroutineTool : MonoBehaviour
    {
        public static CoroutineTool CreateCoroutineTool(string name)
        {
            var go = new GameObject("CoroutineTool_" + name);
            DontDestroyOnLoad(go);
            return go.AddComponent<CoroutineTool>();
        }

        public static void DeleteCoroutineTool(CoroutineTool tool)
        {
            if (tool != null)
            {
                tool.StopAllCoroutines();
                Destroy(tool.gameObject);
            }
        }
    }
}
