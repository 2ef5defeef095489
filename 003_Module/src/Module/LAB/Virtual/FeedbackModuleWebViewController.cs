/*
 * Hosts the feedback page in a hidden web view. After the page loads, a ClockMachine clock with a
 * 0.3 delay sends the current account token into it. The controller also answers the page's
 * system-info request with app, device, firmware and OS details, and FeedbackInfo is the JSON
 * shape of that reply.
 */
using BRIREREL;
using Newtonsoft.Json;
using UnityEngine;
using Virtual;
using COMMON;
using System.IO;
using BRIREREL.Foundations;
using Base.TOOL;
using Base.AppService;


namespace Module.LAB.Virtual
{
	public class FeedbackInfo
	{
		[JsonProperty]
		public string appVersion;

		[JsonProperty]
		public string firmwareVersion;

		[JsonProperty]
		public string deviceModule;

        [JsonProperty]
        public string osType;

        /// <summary>
        /// Fields start as empty strings, so the serialized reply holds empty strings rather than
        /// nulls.
        /// </summary>
        public FeedbackInfo()
		{
			appVersion = "";
			firmwareVersion = "";
			deviceModule = "";
            osType = "";
		}
	}

		
	public class FeedbackModuleWebViewController : BaseWebViewController
	{

		public override void Initialize(RectTransform pParent)
		{
			base.Initialize(pParent);
			if (m_webView == null)
			{
				CreateWebView(pParent);
			}
		}

		public void CreateWebView(RectTransform pParent)
		{
			m_webView = new BRIRERELWebViewObject("FeedbackModuleWebView", pParent);
			m_webView.Init(
				(msg) =>
				{
					OnReceivedMessage(msg);
				},
				true,
				"",
				(msg) =>
				{
					Debug.LogError(string.Format("CallOnError[{0}]", msg));
				},
				(msg) =>
				{
					Debug.Log(string.Format("CallOnLoaded[{0}]", msg));
					Base.TOOL.Singleton<ClockMachine>.It.CreateClock (
						0.3f,
						() => {
							SendToken();
						}
					);
				}
			);
			LoadUrl();
			m_webView.SetVisibility(false);
		}

		void LoadUrl()
		{
			var url = Path.Combine(Application.streamingAssetsPath, "visual_programming/lead.html#/Feedback");
			m_webView.LoadURL("file://" + url);
		}

		void SendToken()
		{
			var token = BRIREREL.Foundations.Singleton<AccountManager>.Instance.GetCurrentToken();
            // Logs only whether a token exists, never the token itself.
            Debug.Log("token : " + (string.IsNullOrEmpty(token) ? "empty" : "set"));
			// The single-quote delimiter makes JsonConvert.ToString produce an escaped JavaScript
			// string in single quotes.
			m_webView.EvaluateJS("jsbridge.loadFeedBack(" + JsonConvert.ToString(token, '\'') + ");");
		}


		protected override void OnGetSystemInfo(VirtualWebMessage message)
		{
			var mFeedbackInfo = new FeedbackInfo();
			mFeedbackInfo.appVersion = Application.version;
			mFeedbackInfo.deviceModule = SystemInfo.deviceModel;
			mFeedbackInfo.firmwareVersion = BRIRERELPlayerPrefs.GetString(Common.FirmwareVersionKey);
			// A fixed placeholder is sent when no firmware version has been stored.
			if (string.IsNullOrEmpty(mFeedbackInfo.firmwareVersion))
			{
				mFeedbackInfo.firmwareVersion = "00.00.0000";
			}
			mFeedbackInfo.osType = SystemInfo.operatingSystem;
			// Without a non-null cb_id, there is no page callback to answer, so the info is built
			// but not sent.
			if (message.Args.ContainsKey("cb_id"))
			{
				var cb_id = message.Args["cb_id"];
				if (cb_id == null)
				{
					return;
				}

				var jsonMsg = JsonConvert.SerializeObject(mFeedbackInfo);

				string str = string.Format("jsbridge[{0}](JSON.parse({1}));", JsonConvert.ToString(cb_id), JsonConvert.ToString(jsonMsg));
				m_webView.EvaluateJS(str);
				UnityEngine.Debug.Log("feedback : system info :" + str);
			}
		}
	}
}
