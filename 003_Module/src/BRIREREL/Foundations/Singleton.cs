using UnityEngine;

namespace BRIREREL.Foundations
{
    /// <summary>
    /// A component singleton made on first use of Instance: the one in the scene, or one on an
    /// object of its own kept across scenes (so subclasses get Awake and a gameObject).
    /// </summary>
    public abstract class Singleton<T> : MonoBehaviour where T : Singleton<T>
    {
        private static T sInstance;
        private static readonly object sLock = new object();

        public static T Instance
        {
            get
            {
                lock (sLock)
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
        }
    }
}
