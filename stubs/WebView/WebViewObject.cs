// Stand-in for unity-webview's WebViewObject (a native web view over the Unity window), written
// here from the calls the app makes; not the library's code. There is no browser: the object keeps
// its callbacks, margins and visibility; loading a URL fetches it (a file is read, a web address is
// requested through the engine's web stand-in) and reports loaded or the error; scripts given to
// EvaluateJS are not run but kept (the last ones: Scripts). The page's side is a person's input:
// Page(message) hands a message to the open web view's callback, as the page's script bridge would.
using System.Collections.Generic;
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
    private readonly List<string> mScripts = new List<string>();
    private static readonly List<WebViewObject> sOpen = new List<WebViewObject>();

    /// <summary>The last scripts the app gave EvaluateJS, oldest first.</summary>
    public string Scripts { get { return string.Join(" | ", mScripts); } }

    /// <summary>A message from the page of the web view opened last; false when none is open.</summary>
    public static bool Page(string message)
    {
        for (int i = sOpen.Count - 1; i >= 0; i--)
        {
            if (sOpen[i] == null || sOpen[i].mOnMessage == null) continue;
            sOpen[i].mOnMessage(message);
            return true;
        }
        return false;
    }

    public void Init(Callback cb = null, bool transparent = false, string ua = "", Callback err = null, Callback ld = null)
    {
        mOnMessage = cb;
        mOnError = err;
        mOnLoaded = ld;
        sOpen.Remove(this);
        sOpen.Add(this);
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
        if (mScripts.Count > 3) mScripts.RemoveAt(0);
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
            var path = (url.StartsWith("file://") ? url.Substring("file://".Length) : url).Split('#')[0];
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

    private void OnDestroy() { mRequest?.Dispose(); sOpen.Remove(this); }
}
