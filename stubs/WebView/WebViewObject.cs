// Stand-in for unity-webview's WebViewObject (a native web view over the Unity window), written
// here from the calls the app makes; not the library's code. There is no browser: the object keeps
// its callbacks, margins and visibility; loading a URL fetches it (a file is read, its #fragment
// and ?query aside; a web address is requested through the engine's web stand-in) and reports
// loaded or the error. Scripts given to EvaluateJS are not run: the last 20 are kept and shown by
// the host's Tree(). The page's side is a person's input:
// Page(message) hands a message to the open web view's callback, as the page's script bridge
// would (the Player's `page MESSAGE`).
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.StandIn;

public class WebViewObject : MonoBehaviour
{
    public delegate void Callback(string msg);

    private static readonly List<WebViewObject> sViews = new List<WebViewObject>();
    private const int KeptScripts = 20;

    private Callback mOnMessage, mOnError, mOnLoaded;
    private UnityWebRequest mRequest;
    private string mLoading, mLoaded;
    private readonly List<string> mScripts = new List<string>();
    private bool mVisible;
    private int mLeft, mTop, mRight, mBottom;

    static WebViewObject()
    {
        Host.Describe<WebViewObject>(w => (w.mVisible ? "visible" : "hidden") + (w.mLoaded != null ? ", loaded " + w.mLoaded : "")
            + (w.mScripts.Count > 0 ? ", js: " + w.Scripts : ""));
    }

    /// <summary>Not part of the library: the page's script bridge sending a message; it goes to the
    /// last made web view that is visible and active. False when no page is open.</summary>
    public static bool Page(string message)
    {
        for (int i = sViews.Count - 1; i >= 0; i--)
        {
            var view = sViews[i];
            if (view == null || !view.mVisible || !view.gameObject.activeInHierarchy) continue;
            try { view.mOnMessage?.Invoke(message); }
            catch (System.Exception e) { Debug.LogException(e); }
            return true;
        }
        return false;
    }

    /// <summary>Not part of the library: the last scripts the app gave the page, oldest first (also
    /// as one text), and how many it has given in all.</summary>
    public IList<string> StandInScripts { get { return mScripts.AsReadOnly(); } }
    public string Scripts { get { return string.Join(" | ", mScripts); } }
    public int StandInScriptsGiven { get; private set; }

    private void Awake() { sViews.Add(this); }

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

    public void EvaluateJS(string js)
    {
        mScripts.Add(js);
        StandInScriptsGiven++;
        if (mScripts.Count > KeptScripts) mScripts.RemoveAt(0);
    }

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
            int end = path.IndexOfAny(new[] { '#', '?' });
            if (end >= 0) path = path.Substring(0, end);
            if (File.Exists(path)) Loaded(url); else mOnError?.Invoke(url + ": no such file");
            return;
        }
        if (!mRequest.isDone) return;
        mLoading = null;
        if (mRequest.result == UnityWebRequest.Result.Success) Loaded(url);
        else mOnError?.Invoke(url + ": " + mRequest.error);
        mRequest.Dispose();
        mRequest = null;
    }

    private void Loaded(string url)
    {
        int end = url.IndexOfAny(new[] { '#', '?' });
        mLoaded = url.Substring(url.LastIndexOf('/', end < 0 ? url.Length - 1 : end) + 1);
        mOnLoaded?.Invoke(url);
    }

    private void OnDestroy()
    {
        mRequest?.Dispose();
        sViews.Remove(this);
    }
}
