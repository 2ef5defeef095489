using UnityEngine;

namespace MathEx
{
    public static class TransformEx
    {
        /// <summary>The ray from the transform's position along its forward axis.</summary>
        public static Ray Ray(this Transform transform)
        {
            return new Ray(transform.position, transform.forward);
        }
    }
}
