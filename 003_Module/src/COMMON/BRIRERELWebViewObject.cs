using UnityEngine;

namespace COMMON
{
    /// <summary>
    /// The app's web view: a WebViewObject on an object of its own under the view that shows it,
    /// so it goes with that view. Made with new (name, parent); each call goes to the WebViewObject,
    /// and SetParent moves it under another view.
    /// </summary>
    public class BRIRERELWebViewObject
    {
        private readonly WebViewObject mWebView;

        public BRIRERELWebViewObject(string name, RectTransform parent)
        {
            GameObject webViewObject = new GameObject(name);
            webViewObject.transform.SetParent(parent, false);
            mWebView = webViewObject.AddComponent<WebViewObject>();
        }

        public void Init(WebViewObject.Callback cb = null, bool transparent = false, string ua = "", WebViewObject.Callback err = null, WebViewObject.Callback ld = null)
        {
            mWebView.Init(cb, transparent, ua, err, ld);
        }

        public void LoadURL(string url)
        {
            mWebView.LoadURL(url);
        }

        public void EvaluateJS(string js)
        {
            mWebView.EvaluateJS(js);
        }

        public void SetMargins(int left, int top, int right, int bottom)
        {
            mWebView.SetMargins(left, top, right, bottom);
        }

        public void SetVisibility(bool visibility)
        {
            mWebView.SetVisibility(visibility);
        }

        public bool GetVisibility()
        {
            return mWebView.GetVisibility();
        }

        public void SetParent(RectTransform parent)
        {
            mWebView.transform.SetParent(parent, false);
        }
    }
}
