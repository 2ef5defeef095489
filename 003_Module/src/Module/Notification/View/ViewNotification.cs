/*
 * Shows a notification web page inside an embedded web view, with a spinning loading image and a
 * network-error panel. Awake finds the child transforms, builds the web view, subscribes to the
 * load-notification event and to reachability changes, applies the current reachability at once,
 * and hides the camera named "Main Camera". OnDestroy removes both subscriptions and turns that
 * camera back on. The URL from the latest notification is kept in a field, so a reconnect can load
 * it again.
 */
using Base.TOOL;
using COMMON;
using DG.Tweening;
using BRIREREL.Base.Service;
using UnityEngine;

namespace Module.Notification.View
{
	public class ViewNotification : MonoBehaviour
	{
		private BRIRERELWebViewObject m_webView;

		private string URL;

		private Transform loadingTran;

		private Transform networkErrorTran;

		private Camera mMainCamera;

		private void Awake()
		{
			loadingTran = base.transform.Find("WebPage/LoadingImage");
			networkErrorTran = base.transform.Find("NetworkError");
			// CreateWebView turns loadingTran on, so the two Find calls above must run first.
			CreateWebView(base.transform.Find("WebPage").GetComponent<RectTransform>());
			EventMachine.Register(CommonEventID.Event_LoadNotification, OnLoadNotification);
			BRIRERELNetworkManager.DefaultManager().OnReachabilityChanged += OnReachabilityChanged;
			// Applied once here so the panels match the state when the view opens, not only after
			// the next change; it uses m_webView and both transforms, hence its place after them.
			OnReachabilityChanged(BRIRERELNetworkManager.DefaultManager().InternetReachable);
			Camera[] allCameras = Camera.allCameras;
			foreach (Camera camera in allCameras)
			{
				// Only the first camera with exactly this name is hidden; if none matches,
				// mMainCamera stays null and OnDestroy has nothing to restore.
				if (camera.name == "Main Camera")
				{
					mMainCamera = camera;
					mMainCamera.gameObject.SetActive(false);
					break;
				}
			}
		}

		private void Start()
		{
			// SetLoops(-1) repeats the one-second full turn without end; FastBeyond360 keeps the
			// whole 360 degrees instead of treating it as no rotation.
			loadingTran.DORotate(Vector3.forward * 360f, 1f, RotateMode.FastBeyond360).SetLoops(-1);
		}

		private void OnDestroy()
		{
			EventMachine.Unregister(CommonEventID.Event_LoadNotification, OnLoadNotification);
			BRIRERELNetworkManager.DefaultManager().OnReachabilityChanged -= OnReachabilityChanged;
			if (mMainCamera != null)
			{
				mMainCamera.gameObject.SetActive(true);
			}
		}

		private void CreateWebView(RectTransform pParent)
		{
			loadingTran.gameObject.SetActive(true);
			m_webView = new BRIRERELWebViewObject("WebView", pParent);
			m_webView.Init(delegate(string msg)
			{
				Debug.Log("rreceive " + msg);
			}, transparent: true, string.Empty, delegate(string msg)
			{
				Debug.LogError($"CallOnError[{msg}]");
			}, delegate(string msg)
			{
				// The loaded callback is what hides the loading image, so it spins until a page
				// finishes loading.
				Debug.Log($"CallOnLoaded[{msg}]");
				loadingTran.gameObject.SetActive(false);
			});
			m_webView.SetMargins(0, 120, 0, 0);
			m_webView.SetVisibility(visibility: true);
		}

		private void UpdateViewPosition()
		{
		}

		private void LoadURL(string url)
		{
			// Null or empty URLs are ignored, so a notification without a URL leaves the current
			// page as it is.
			if (!string.IsNullOrEmpty(url))
			{
				m_webView.LoadURL(url);
			}
		}

		public void OnBackButtonClick()
		{
			EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_Notification);
		}

		private void OnLoadNotification(params object[] args)
		{
			// Expects at least three strings in args: title, content and URL; title and content
			// are only logged.
			string text = (string)args[0];
			string str = (string)args[1];
			// The field is overwritten even with an empty URL, which stops a later reconnect from
			// reloading the previous page.
			string text2 = (URL = (string)args[2]);
			Debug.Log("[ViewNotification] Recv Notification:  Title:" + text + " Content:" + str + " URL:" + text2);
			if (!string.IsNullOrEmpty(text2))
			{
				LoadURL(text2);
			}
		}

		private void OnReachabilityChanged(bool reachable)
		{
			// When reachable, the loading image and web view return and the stored URL is loaded
			// again. When not reachable, the web view is hidden and the error panel is shown.
			if (reachable)
			{
				loadingTran.gameObject.SetActive(true);
				networkErrorTran.gameObject.SetActive(false);
				m_webView.SetVisibility(visibility: true);
				if (!string.IsNullOrEmpty(URL))
				{
					LoadURL(URL);
				}
			}
			else
			{
				loadingTran.gameObject.SetActive(false);
				networkErrorTran.gameObject.SetActive(true);
				m_webView.SetVisibility(visibility: false);
			}
		}
	}
}
