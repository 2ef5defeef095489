// Stand-in for unity-webview's WebViewObject (a native web view over the Unity window), written
// here from the calls the app makes; not the library's code. There is no browser: the object keeps
// its callbacks, margins and visibility; loading a URL fetches it (a file is read, a web address is
// requested through the engine's web stand-in) and reports loaded or the error; scripts given to
// EvaluateJS are not run.
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

public class WebViewObject : MonoBehaviour
{
    public delegate void Callback(string msg);

    private Callback mOnMessage, mOnError, mOnLoaded;
    private UnityWebRequest mRequest;
    private string mLoading;
    private bool mVisible;
    private int mLeft, mTop, mRight, mBottom;

    public void Init(Callback cb = null, bool transparent = false, string ua = "", Callback err = null, Callback ld = null)
    {
        mOnMessage = cb;
        mOnError = err;
        mOnLoaded = ld;
    }

    public void LoadURL(string url)
    {
        mRequest?.Dispose();
        mRequest = null;
        mLoading = url;
        if (url.StartsWith("http://") || url.StartsWith("https://"))
        {
            mRequest = UnityWebRequest.Get(url);
            mRequest.SendWebRequest();
        }
    }

    public void EvaluateJS(string js) { }

    public void SetMargins(int left, int top, int right, int bottom) { mLeft = left; mTop = top; mRight = right; mBottom = bottom; }
    public void SetVisibility(bool v) { mVisible = v; }
    public bool GetVisibility() { return mVisible; }

    private void Update()
    {
        if (mLoading == null) return;
        var url = mLoading;
        if (mRequest == null)
        {
            mLoading = null;
            var path = url.StartsWith("file://") ? url.Substring("file://".Length) : url;
            if (File.Exists(path)) mOnLoaded?.Invoke(url); else mOnError?.Invoke(url + ": no such file");
            return;
        }
        if (!mRequest.isDone) return;
        mLoading = null;
        if (mRequest.result == UnityWebRequest.Result.Success) mOnLoaded?.Invoke(url);
        else mOnError?.Invoke(url + ": " + mRequest.error);
        mRequest.Dispose();
        mRequest = null;
    }

    private void OnDestroy() { mRequest?.Dispose(); }
}
