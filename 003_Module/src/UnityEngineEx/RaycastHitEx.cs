using UnityEngine;

namespace UnityEngineEx
{
    public static class RaycastHitEx
    {
        /// <summary>The component of type T on the object the ray hit; null when nothing was hit.</summary>
        public static T GetComponent<T>(this RaycastHit hit)
        {
            return hit.collider != null ? hit.collider.GetComponent<T>() : default(T);
        }
    }
}
