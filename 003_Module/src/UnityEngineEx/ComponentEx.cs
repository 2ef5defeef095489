using UnityEngine;

namespace UnityEngineEx
{
    /// <summary>GameObject calls made directly on one of its components.</summary>
    public static class ComponentEx
    {
        public static void SetActive(this Component component, bool value)
        {
            component.gameObject.SetActive(value);
        }

        public static T AddComponent<T>(this Component component) where T : Component
        {
            return component.gameObject.AddComponent<T>();
        }
    }
}
