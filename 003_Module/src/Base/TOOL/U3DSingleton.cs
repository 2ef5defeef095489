using UnityEngine;

namespace Base.TOOL
{
    /// <summary>
    /// A component singleton. The first component of the type that asks IsSingle (its Awake) or
    /// is found by Instance becomes the instance; later copies see IsSingle false and remove
    /// themselves. With none in the scene, Instance makes one on a new object, but not a view
    /// (a type of a *.View namespace): that is made from its prefab by the code that shows it,
    /// which asks Instance first whether one is up (ViewAPP's overlay switch), so it answers null.
    /// </summary>
    public class U3DSingleton<T> : MonoBehaviour where T : U3DSingleton<T>
    {
        private static T sInstance;

        public static T Instance
        {
            get
            {
                if (sInstance == null)
                {
                    sInstance = FindObjectOfType<T>();
                    if (sInstance == null && !(typeof(T).Namespace ?? "").EndsWith(".View"))
                    {
                        sInstance = new GameObject(typeof(T).Name).AddComponent<T>();
                    }
                }
                return sInstance;
            }
        }

        /// <summary>True while this component is the instance (claiming the place if it is free).</summary>
        protected bool IsSingle
        {
            get
            {
                if (sInstance == null)
                {
                    sInstance = (T)this;
                }
                return sInstance == this;
            }
        }
    }
}
