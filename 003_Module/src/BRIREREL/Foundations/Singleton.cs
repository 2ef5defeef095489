using System;

namespace BRIREREL.Foundations
{
    /// <summary>
    /// A plain (non-component) singleton, made on first use of Instance.
    /// </summary>
    public abstract class Singleton<T> where T : Singleton<T>
    {
        private static T sInstance;
        private static readonly object sLock = new object();

        public static T Instance
        {
            get
            {
                lock (sLock)
                {
                    return sInstance ?? (sInstance = (T)Activator.CreateInstance(typeof(T), true));
                }
            }
        }

        /// <summary>Forgets the instance, so the next Instance makes a new one.</summary>
        protected static void ReleaseInstance()
        {
            lock (sLock)
            {
                sInstance = null;
            }
        }
    }
}
