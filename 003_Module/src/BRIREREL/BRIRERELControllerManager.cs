using UnityEngine;

namespace BRIREREL
{
    /// <summary>
    /// Hands out the app's controllers, each made once on first use: the native calls, the local
    /// album and activation. It lives on the logic root; the first one made is the one handed out,
    /// and it ends the activation controller when it goes.
    /// </summary>
    public class BRIRERELControllerManager : MonoBehaviour
    {
        private static BRIRERELControllerManager sInstance;
        private BRIRERELNativeController mNativeController;
        private BRIRERELLocalAlbumController mLocalAlbumController;
        private BRIRERELActivationController mActivationController;

        public static BRIRERELControllerManager Instance()
        {
            if (sInstance == null)
            {
                sInstance = FindObjectOfType<BRIRERELControllerManager>();
                if (sInstance == null)
                {
                    var go = new GameObject(typeof(BRIRERELControllerManager).Name);
                    DontDestroyOnLoad(go);
                    sInstance = go.AddComponent<BRIRERELControllerManager>();
                }
            }
            return sInstance;
        }

        private void Awake()
        {
            if (sInstance == null)
            {
                sInstance = this;
            }
        }

        private void OnDestroy()
        {
            if (sInstance == this)
            {
                if (mActivationController != null)
                {
                    mActivationController.Destroy();
                }
                sInstance = null;
            }
        }

        public BRIRERELNativeController GetNativeController()
        {
            return mNativeController ?? (mNativeController = new BRIRERELNativeController());
        }

        public BRIRERELLocalAlbumController GetLocalAlbumController()
        {
            return mLocalAlbumController ?? (mLocalAlbumController = new BRIRERELLocalAlbumController());
        }

        public BRIRERELActivationController GetActivationController()
        {
            return mActivationController ?? (mActivationController = new BRIRERELActivationController());
        }
    }
}
