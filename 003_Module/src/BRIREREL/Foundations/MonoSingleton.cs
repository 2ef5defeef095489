using UnityEngine;

namespace BRIREREL.Foundations
{
    /// <summary>
    /// A component singleton: the instance is the component once it wakes, or one found in the
    /// scene, or one made on a new object kept across scenes.
    /// </summary>
    public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
    {
        private static T sInstance;

        public static T Instance
        {
            get
            {
                if (sInstance == null)
                {
                    sInstance = FindObjectOfType<T>();
                    if (sInstance == null)
                    {
                        var go = new GameObject(typeof(T).Name);
                        DontDestroyOnLoad(go);
                        sInstance = go.AddComponent<T>();
                    }
                }
                return sInstance;
            }
        }

        protected virtual void Awake()
        {
            if (sInstance == null)
            {
                sInstance = (T)this;
            }
        }

        protected virtual void OnDestroy()
        {
            if (sInstance == this)
            {
                sInstance = null;
            }
        }
    }
}
