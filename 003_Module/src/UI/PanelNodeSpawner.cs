/*
 * Loads a prefab from Resources by path in Awake, places it as a child at local origin with unit
 * scale, names it, sets its active state and then calls a virtual hook for subclasses.
 */
using UnityEngine;

namespace UI
{
    public class PanelNodeSpawner : MonoBehaviour
    {
        [Header("Perfab Path And Name That You Want To Spawn")]
        public string PathAndName;
        public bool isActiveAfterSpawn = true;
        private void Awake()
        {
            if (string.IsNullOrEmpty(PathAndName))
            {
                Debug.LogError("PathAndName can not be empty");
                return;
            }
            GameObject prefabPanel = Resources.Load<GameObject>(PathAndName);
            if (prefabPanel != null)
            {
                GameObject panel = GameObject.Instantiate(prefabPanel, this.transform);
                panel.transform.localScale = Vector3.one;
                panel.transform.localPosition = Vector3.zero;
                var strList = PathAndName.Split('/');
                // The instance is named after the last path segment; for example, "Panels/Setting"
                // gives "Setting".
                panel.name = strList[strList.Length - 1];
                panel.SetActive(isActiveAfterSpawn);
                AfterAwakeMethod();
            }
            else
            {
                Debug.LogError(PathAndName + " can not be found");
            }
        }

        /// <summary>
        /// Subclass hook, called only after a successful spawn.
        /// </summary>
        protected virtual void AfterAwakeMethod()
        {

        }
    }

}
