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
        private static bool sQuitting;

        static Singleton()
        {
            Application.quitting += () => sQuitting = true;
        }

        public static T Instance
        {
            get
            {
                lock (sLock)
                {
                    // While the app quits, an instance whose object has gone already is still
                    // handed out, so the objects that go after it can let go of it.
                    if (sInstance == null && !(sQuitting && !ReferenceEquals(sInstance, null)))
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
