/*
 * Runs a three-step router guide on the right side: StationPage1 waits for a confirmation toggle,
 * StationPage2 lists Wi-Fi networks and a wired item and collects an SSID and password, and
 * StationPage3 shows them as a QR code. Each step pushes its page onto the inherited backStack and
 * calls pageLeft.MoveForward, so the base class can undo it. Network results arrive through native
 * controller callbacks and EventMachine events registered in OnEnable, which move a connect popup
 * between loading, success and failure states. CurSelctSSid, CurSelctPassword and WifiInfoList are
 * the state these handlers share.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using BRIREREL;
using BRIREREL.Robot.Service;
using UnityEngine;
using UnityEngine.UI;
using ZXing;
using ZXing.Common;
using COMMON;

namespace Module.RMConnection.View
{
	public class StationPageRightPC : BasePageRightPC
    {
        private GameObject stationPage1;
        private GameObject stationPage2;
        private GameObject stationPage3;
        private Button NextBtn;
        private GameObject ConnectPop;
        private GameObject ScrollItemTemple;
        private GameObject LoadCircle;
        private GameObject SsidField;
        private GameObject PasswordField;
        private GameObject WiredNetItem;
        public Image QRCodeImage;
		public ButtonSwitch QRCodeButtonSwitch;
        /// <summary>
        /// A QR message equal to this text is drawn faded by UpdateQRCode.
        /// </summary>
        static string FakeWiFiInfoText = "BRIREREL.Robomaster";
        private string CurSelctSSid;
        private string CurSelctPassword;
        private Coroutine ethernetStatusCoroutine;

        /// <summary>
        /// Keyed by SSID, matching the names given to the list items, so a selected toggle's name
        /// looks up its Connected and HasPassword flags. Entries are added or replaced by each list
        /// update and are not removed here.
        /// </summary>
        private Dictionary<string, BRIRERELWiFiSSIDInfo> WifiInfoList = new Dictionary<string, BRIRERELWiFiSSIDInfo>();

        /// <summary>
        /// Caches child objects by hierarchy path; these paths, and ConnectPop under
        /// _viewRmConnectionPC, must exist or Find returns null and later calls fail. Unity runs
        /// Awake before the first OnEnable, which uses these fields.
        /// </summary>
        protected new void Awake()
        {
            base.Awake();
            stationPage1 = transform.Find("StationPage1").gameObject;
            stationPage2 = transform.Find("StationPage2").gameObject;
            stationPage3 = transform.Find("StationPage3").gameObject;
            NextBtn = transform.Find("StationPage1/NextBtn").GetComponent<Button>();
            ConnectPop = _viewRmConnectionPC.transform.Find("ConnectPop").gameObject;
            ScrollItemTemple = transform.Find("StationPage2/ScrollItemTemple").gameObject;
            WiredNetItem = transform.Find("StationPage2/WiredNetItem").gameObject;
            LoadCircle = transform.Find("StationPage2/Load").gameObject;
            SsidField = transform.Find("StationPage2/SSIDField").gameObject;
            PasswordField = transform.Find("StationPage2/PasswordField").gameObject;

            stationPage1.SetActive(true);
            stationPage2.SetActive(false);
            stationPage3.SetActive(false);
        }

        void Start()
        {
            NextBtn.onClick.AddListener(OnNextButtonClick);
            GameObject nConfirmToggle = transform.Find("StationPage1/ConfirmToggle").gameObject;
            nConfirmToggle.GetComponent<Toggle>().onValueChanged.AddListener(OnConfirmTogglevalueChange);
        }

        void OnEnable()
        {
            COMMON.EventMachine.Register(RMConnectionEvent.WiFiSSIDChange, OnWifiSSIDChangeMethod);
            COMMON.EventMachine.Register(RMConnectionEvent.WifiPassword, OnWifiPassword);

            BRIRERELControllerManager.Instance().GetNativeController().OnWLANWiFiListUpdated += OnWifiSSIDListChange;
            BRIRERELControllerManager.Instance().GetNativeController().OnWLANWiFiSelectedCallback += OnConnectWifiCallback;

            stationPage1.SetActive(true);
            // toggles sits at the bottom of the history, so backing out of StationPage1
            // reactivates it and leaves one entry, which makes the base class close the guide.
            backStack.Push(toggles);
            backStack.Push(stationPage1);
            backBtn.gameObject.SetActive(true);
            ResetBackBtn();

            // The handle is kept so OnDisable can stop the loop.
            ethernetStatusCoroutine = StartCoroutine(this.UpdateEthernetConnectivityStatus());
        }

        void OnDisable()
        {
            // Detaching mirrors OnEnable so a disabled page receives no native or event callbacks.
            BRIRERELControllerManager.Instance().GetNativeController().OnWLANWiFiListUpdated -= OnWifiSSIDListChange;
            BRIRERELControllerManager.Instance().GetNativeController().OnWLANWiFiSelectedCallback -= OnConnectWifiCallback;

            COMMON.EventMachine.Unregister(RMConnectionEvent.WifiPassword, OnWifiPassword);
            COMMON.EventMachine.Unregister(RMConnectionEvent.WiFiSSIDChange, OnWifiSSIDChangeMethod);
            if (ethernetStatusCoroutine != null)
            {
                StopCoroutine(ethernetStatusCoroutine);
                ethernetStatusCoroutine = null;
            }
        }

        private void OnWifiSSIDListChange(List<BRIRERELWiFiSSIDInfo> listData)
        {
            // Sorted in place in the caller's list, ignoring case, so "alpha" and "Beta" list as
            // alpha, Beta.
            listData.Sort((x,y)=>string.Compare(x.Name, y.Name, StringComparison.OrdinalIgnoreCase));
            var nContent = this.transform.Find("StationPage2/SsidScroll/Viewport/Content").gameObject.transform;
            // Old items are removed before new ones are made; Destroy is deferred until after the
            // current update, so this loop over the children is not disturbed.
            foreach (Transform child in nContent)
            {
                GameObject.Destroy(child.gameObject);
            }
            foreach (var info in listData)
            {
                var nItemGo = GameObject.Instantiate(ScrollItemTemple);
                // The item is named by SSID so GetSelectSsidItem and ResetToggleConnectStatus can
                // map it back to WifiInfoList; with duplicate names both items appear but the
                // later info wins in the dictionary.
                nItemGo.name = info.Name;
                nItemGo.transform.Find("name").GetComponent<Text>().text = info.Name;
                nItemGo.transform.Find("Connected").gameObject.SetActive(info.Connected);
                nItemGo.transform.SetParent(nContent);
                nItemGo.transform.localScale = Vector3.one;
                nItemGo.SetActive(true);
                WifiInfoList[info.Name] = info;
            }
            // A list arrival ends the refresh started by OnRefreshWifiListBtn: spinner stopped and
            // its button usable again.
            LoadCircle.transform.Find("Circle").DOKill();
            LoadCircle.GetComponent<Button>().interactable = true;
        }

		private void OnConnectWifiCallback(int retData)
		{
			Debug.Log("OnConnectWifiCallback: " + retData);
            // Only a non-zero result is handled here, showing the failure state; success is shown
            // when a WiFiSSIDChange event carries a non-empty SSID.
            if (retData != 0)
            {
				SetConnectSubPageBtnUI(false);
			}
		}

		/// <summary>
		/// args[0] is read as a string; a null, non-string or empty value leaves the popup
		/// unchanged.
		/// </summary>
		protected void OnWifiSSIDChangeMethod(params object[] args)
		{
			string strInfo = args[0] as string;
			Debug.Log("OnWifiSSIDChangeMethod: " + strInfo);
            if (!string.IsNullOrEmpty(strInfo))
            {
                SetConnectSubPageBtnUI(true);
            }
		}

		private void OnConfirmTogglevalueChange(bool enable)
        {
            if (enable)
            {
                NextBtn.interactable = true;
            }
            else
            {
                NextBtn.interactable = false;
            }
        }

        /// <summary>
        /// Step 1 to step 2: page swapped, pushed for the back button, and the refresh spinner
        /// started.
        /// </summary>
        private void OnNextButtonClick()
        {
            pageLeft.MoveForward();
            stationPage1.SetActive(false);
            stationPage2.SetActive(true);
            backStack.Push(stationPage2);

            OnRefreshWifiListBtn();
        }

        /// <summary>
        /// Only disables the refresh button and starts an endless spin, -360 degrees every 2
        /// seconds from -50; OnWifiSSIDListChange stops it when a list arrives.
        /// </summary>
        public void OnRefreshWifiListBtn()
        {
            LoadCircle.GetComponent<Button>().interactable = false;
			var nCircle = LoadCircle.transform.Find("Circle");
			nCircle.DOKill();
			nCircle.GetComponent<RectTransform>().localRotation = Quaternion.Euler(0, 0, -50);
			nCircle.DORotate(Vector3.forward * -360, 2, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1, LoopType.Restart);
        }

        private IEnumerator ConnectWifi(string strInfo)
        {
			yield return true;
		}

		private IEnumerator GetWifiSSIDList()
        {
			yield return true;
			var nCircle = LoadCircle.transform.Find("Circle");
			nCircle.DOKill();
			nCircle.GetComponent<RectTransform>().localRotation = Quaternion.Euler(0, 0, -50);
			nCircle.DORotate(Vector3.forward * -360, 2, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1, LoopType.Restart);
		}

        /// <summary>
        /// Checks the wired item once a second until OnDisable stops the coroutine; with
        /// isConnecter set to true the first branch runs on each pass.
        /// </summary>
        private IEnumerator UpdateEthernetConnectivityStatus()
        {
            while (true)
            {
                var nConnected = WiredNetItem.transform.Find("Connected");
                var nName = WiredNetItem.transform.Find("name");
                if (nConnected != null && nName != null)
                {
					bool isConnecter = true;
					Debug.Log("[WIN] UpdateEthernetConnectivityStatus: isConnecter = " + isConnecter);
                    if (isConnecter)
                    {
                        nConnected.gameObject.SetActive(true);
                        nName.GetComponent<Text>().text = Languages.GetTextByKey("setting_connectguide_routerguide1_pc_wired_status_connected");
                    }
                    else
                    {
                        nConnected.gameObject.SetActive(false);
                        nName.GetComponent<Text>().text = Languages.GetTextByKey("setting_connectguide_routerguide1_pc_wired_status_disconnected");
                    }
                }
                yield return new WaitForSeconds(1);
            }
        }

		/// <summary>
		/// Reads the SSID and password typed into StationPage2 and goes straight to the QR step.
		/// </summary>
		public void OnComfirmPasswordBtn()
        {
            CurSelctSSid = SsidField.transform.Find("InputField").GetComponent<InputField>().text;
			CurSelctPassword = PasswordField.transform.Find("InputField").GetComponent<InputField>().text;
			OnCompleteBtnClick();
		}

        /// <summary>
        /// Order matters: the pair is sent for saving and the network marked as having a password
        /// before the page advances, then the QR is built from the same values. Only a listed SSID
        /// is marked.
        /// </summary>
        private void OnCompleteBtnClick()
        {
			EventMachine.SendEvent(RMConnectionEvent.SaveWiFiPassword, new object[]{
				CurSelctSSid,
				CurSelctPassword,
			});
            if (WifiInfoList.ContainsKey(CurSelctSSid))
            {
				WifiInfoList[CurSelctSSid].HasPassword = true;
			}
			pageLeft.MoveForward();
			stationPage2.SetActive(false);
			stationPage3.SetActive(true);
			backStack.Push(stationPage3);

            // The constant is overwritten by the generated message, so UpdateQRCode shows it faded
            // only if that message equals the constant.
            string msg = FakeWiFiInfoText;
            msg = new BRIRERELNetworkQRMessage(CurSelctSSid, CurSelctPassword, "").GetQRMessage();

            Debug.Log("************QR message generated for ssid: " + CurSelctSSid);
            UpdateQRCode(msg);
        }

		/// <summary>
		/// Sets up the connect popup for CurSelctSSid, which must be a WifiInfoList key because the
		/// indexer is used unchecked. A network marked HasPassword with a usable password (not null
		/// and not the text "(null)") connects at once; any other goes to the password prompt.
		/// </summary>
		private void OnGoForLinkBtnClick(bool bRetry)
        {
			var nPasswordInput = ConnectPop.transform.Find("PasswordInput").gameObject;
            var nConnectSubPage = ConnectPop.transform.Find("ConnectSubPage").gameObject;
			var nComfirmBtn = ConnectPop.transform.Find("ConnectSubPage/ComfirmBtn").GetComponent<Button>();
			// The confirm button stays disabled until SetConnectSubPageBtnUI reports a result.
			nComfirmBtn.interactable = false;
			nComfirmBtn.GetComponentInChildren<Text>().text = Languages.GetTextByKey("setting_connectguide_routerguide2_pc_btn_comfirm");
			nPasswordInput.SetActive(false);
			nConnectSubPage.SetActive(false);
            Debug.Log("CurSelctSSid: " + CurSelctSSid);
			if (WifiInfoList[CurSelctSSid].HasPassword && CurSelctPassword != null && CurSelctPassword != "(null)")
			{
				nConnectSubPage.SetActive(true);
				ConnectPop.SetActive(true);
				SetConnectSubpageUI(true, false, false);
				StartCoroutine(ConnectWifi(CurSelctSSid + "||1"));
			}
			else
			{
                if (CurSelctPassword != null && CurSelctPassword != "(null)")
                {
                    ConnectPop.transform.Find("PasswordInput/InputField").GetComponent<InputField>().text = CurSelctPassword;
				}
				nPasswordInput.transform.Find("TextSsid").GetComponent<Text>().text = "Enter the password for " + CurSelctSSid;
                nPasswordInput.SetActive(true);
				ConnectPop.SetActive(true);

				var nPasswordComfirmBtn = nPasswordInput.transform.Find("ComfirmBtn").GetComponent<Button>();
				// Listeners are cleared first so reopening the prompt does not stack handlers.
				nPasswordComfirmBtn.onClick.RemoveAllListeners();
				nPasswordComfirmBtn.onClick.AddListener(OnPasswordPopComfirmBtnClick);

				var nPasswordCancelBtn = nPasswordInput.transform.Find("CancelBtn").GetComponent<Button>();
				nPasswordCancelBtn.onClick.RemoveAllListeners();
				nPasswordCancelBtn.onClick.AddListener(() => {ConnectPop.SetActive(false);});
			}
		}

		/// <summary>
		/// Takes the typed password, swaps the prompt for the loading view and starts the connect
		/// coroutine with SSID, password and 0 joined by bars.
		/// </summary>
		private void OnPasswordPopComfirmBtnClick()
		{
			CurSelctPassword = ConnectPop.transform.Find("PasswordInput/InputField").GetComponent<InputField>().text;
			Debug.Log("OnPasswordPopComfirmBtnClick, ssid: " + CurSelctSSid);
			var nPasswordInput = ConnectPop.transform.Find("PasswordInput").gameObject;
			var nConnectSubPage = ConnectPop.transform.Find("ConnectSubPage").gameObject;
			nPasswordInput.SetActive(false);
			nConnectSubPage.SetActive(true);
			SetConnectSubpageUI(true, false, false);

			StartCoroutine(ConnectWifi(CurSelctSSid + "|" + CurSelctPassword + "|0"));
		}

        /// <summary>
        /// Returns the first switched-on toggle among the list items, or null when none is on.
        /// </summary>
        private Toggle GetSelectSsidItem()
        {
            foreach (var item in transform.Find("StationPage2/SsidScroll/Viewport/Content").GetComponent<ToggleGroup>().GetComponentsInChildren<Toggle>())
            {
                if (item.isOn)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Clears every listed network's Connected flag and check mark; each item's name must be a
        /// WifiInfoList key.
        /// </summary>
        private void ResetToggleConnectStatus()
        {
            foreach (var item in transform.Find("StationPage2/SsidScroll/Viewport/Content").GetComponent<ToggleGroup>().GetComponentsInChildren<Toggle>())
            {
                WifiInfoList[item.gameObject.name].Connected = false;
                item.gameObject.transform.Find("Connected").gameObject.SetActive(false);
            }
        }

		private void OnConnectSubpageComfirmBtnClick()
        {
            ConnectPop.SetActive(false);
            OnCompleteBtnClick();
		}

        /// <summary>
        /// Only the switch-on event acts: the selected item's name becomes CurSelctSSid and its
        /// password is requested with GetWifiPassword; OnWifiPassword handles the WifiPassword
        /// event.
        /// </summary>
        public void OnToggleValueChange(bool bSet)
        {
            if (bSet)
            {
                Toggle toggle = GetSelectSsidItem();
                if (!toggle)
                {
                    return;
                }
                CurSelctSSid = toggle.gameObject.name;
				Debug.Log("********* bSet: " + bSet + "  ssid: " + CurSelctSSid);
				COMMON.EventMachine.SendEvent(RMConnectionEvent.GetWifiPassword, new object[]{
					CurSelctSSid,
				});
			}
		}

        public void OnToggleWiredNetItemValueChange(bool bSet)
        {
            if (bSet)
            {
                // Only acts when the wired item shows connected; then both fields are cleared and
                // shown for manual entry.
                if (WiredNetItem.transform.Find("Connected").gameObject.activeSelf)
                {
                    pageLeft.SetToggleText(1, Languages.GetTextByKey("setting_connectguide_routerguide2_pc_title3"), true);
                    pageLeft.SetToggleText1(1, false);
					transform.Find("StationPage2/InfoBtn").gameObject.SetActive(true);
					SsidField.transform.Find("InputField").GetComponent<InputField>().text = "";
					PasswordField.transform.Find("InputField").GetComponent<InputField>().text = "";
					SsidField.SetActive(true);
					PasswordField.SetActive(true);
				}
            }
        }

		/// <summary>
		/// args[0] is the password for CurSelctSSid. A connected network keeps the user on
		/// StationPage2 with the SSID field hidden but filled, so OnComfirmPasswordBtn still reads
		/// it; an unconnected one hides the fields and opens the connect popup.
		/// </summary>
		private void OnWifiPassword(params object[] args)
		{
			var nInfoBtn = transform.Find("StationPage2/InfoBtn").GetComponent<Button>();
			CurSelctPassword = args[0] as string;
			if (WifiInfoList[CurSelctSSid].Connected)
            {
				pageLeft.SetToggleText(1, Languages.GetTextByKey("setting_connectguide_routerguide2_pc_title4"), true);
				pageLeft.SetToggleText1(1, false);
				nInfoBtn.gameObject.SetActive(true);
				SsidField.SetActive(false);
				SsidField.transform.Find("InputField").GetComponent<InputField>().text = CurSelctSSid;
				// A null or "(null)" password shows an empty field.
				PasswordField.transform.Find("InputField").GetComponent<InputField>().text = CurSelctPassword != null && CurSelctPassword != "(null)" ? CurSelctPassword : "";
				PasswordField.SetActive(true);
			}
			else
            {
				pageLeft.SetToggleText(1, Languages.GetTextByKey("setting_connectguide_routerguide2_pc_title2"), true);
				pageLeft.SetToggleText1(1, true);
				SsidField.SetActive(false);
				PasswordField.SetActive(false);
				nInfoBtn.gameObject.SetActive(false);
                OnGoForLinkBtnClick(false);
            }
		}

		private void UpdateQRCode(string message)
        {
            Debug.Log("UpdateQRCode");
            if (QRCodeImage == null)
            {
                return;
            }
            // The rect size is truncated to whole pixels, e.g. 256.7 by 256.4 gives a 256 by 256
            // matrix and a 65536-entry pixel array.
            Rect rect = QRCodeImage.rectTransform.rect;
            int width = (int)rect.width;
            int height = (int)rect.height;
            BitMatrix bitMatrix = new MultiFormatWriter().encode(message, BarcodeFormat.QR_CODE, width, height);

            Color32[] data = new Color32[width * height];
            Color32 white = new Color32(255, 255, 255, 255);
            Color32 black = new Color32(0, 0, 0, 255);

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // Row-major copy: set modules become black, others white, at index y * width +
                    // x.
                    if (bitMatrix[x, y])
                    {
                        data[y * width + x] = black;
                    }
                    else
                    {
                        data[y * width + x] = white;
                    }
                }
            }

            Texture2D qrCodeImage = new Texture2D(width, height);
            qrCodeImage.SetPixels32(data);
            qrCodeImage.Apply();
            QRCodeImage.sprite = Sprite.Create(qrCodeImage, new Rect(0, 0, width, height), new Vector2(0, 0));

            if (message.Equals(FakeWiFiInfoText))
            {
                QRCodeImage.GetComponent<CanvasGroup>().alpha = 0.1F;
            }
            else
            {
                QRCodeImage.GetComponent<CanvasGroup>().alpha = 1;
            }

            // The same sprite and alpha are copied to QRImagePanel/QRCodeImage four parents up, so
            // that path must exist in the hierarchy.
            transform.parent.parent.parent.parent.Find("QRImagePanel/QRCodeImage").GetComponent<Image>().sprite = QRCodeImage.sprite;
            transform.parent.parent.parent.parent.Find("QRImagePanel/QRCodeImage").GetComponent<CanvasGroup>().alpha = QRCodeImage.GetComponent<CanvasGroup>().alpha;
        }

        /// <summary>
        /// Each flag shows its own child. Text is written for each true flag in order, so if
        /// several are true the last one's text stays.
        /// </summary>
        private void SetConnectSubpageUI(bool bLoading, bool bSuccess, bool bFailure)
        {
            var nLoad = ConnectPop.transform.Find("ConnectSubPage/Loading");
            nLoad.gameObject.SetActive(bLoading);
            if (bLoading)
            {
                ConnectPop.transform.Find("ConnectSubPage/Text").GetComponent<Text>().text = Languages.GetTextByKey("setting_connectguide_routerguide2_pc_popup_connecting");
                var nLoadPoint = ConnectPop.transform.Find("ConnectSubPage/Loading/bg/block");
                nLoadPoint.DOKill();
                // The block restarts from -175 and moves to 175 in one second, looping without end
                // until the next DOKill.
                nLoadPoint.GetComponent<RectTransform>().anchoredPosition = new Vector3(-175, 0, 0);
                nLoadPoint.DOLocalMoveX(175, 1).SetEase(Ease.Linear).SetLoops(-1);
            }

            var nSuccess = ConnectPop.transform.Find("ConnectSubPage/Success");
            nSuccess.gameObject.SetActive(bSuccess);
            if (bSuccess)
            {
                ConnectPop.transform.Find("ConnectSubPage/Text").GetComponent<Text>().text = Languages.GetTextByKey("setting_connectguide_routerguide2_pc_popup_connect_ok");
            }

            var nFailure = ConnectPop.transform.Find("ConnectSubPage/Failure");
            nFailure.gameObject.SetActive(bFailure);
            if (bFailure)
            {
				ConnectPop.transform.Find("ConnectSubPage/Text").GetComponent<Text>().text = Languages.GetTextByKey("setting_connectguide_routerguide2_pc_popup_connect_fail");
            }
		}

        /// <summary>
        /// Enables the popup's confirm button and shows the outcome. On success every connected
        /// mark is cleared, the current SSID (if listed) and the selected item are marked, and
        /// OnWifiPassword is rerun so StationPage2 shows the connected layout; the button then
        /// leads to the QR step. On failure it becomes Retry.
        /// </summary>
        private void SetConnectSubPageBtnUI(bool isConnect)
        {
			var nConfirmBtn = ConnectPop.transform.Find("ConnectSubPage/ComfirmBtn").GetComponent<Button>();
			nConfirmBtn.interactable = true;
			if (isConnect)
            {
                ResetToggleConnectStatus();
                bool isListed = CurSelctSSid != null && WifiInfoList.ContainsKey(CurSelctSSid);
                if (isListed)
                {
                    WifiInfoList[CurSelctSSid].Connected = true;
                }
                Toggle toggle = GetSelectSsidItem();
                if (toggle != null)
                {
					toggle.gameObject.transform.Find("Connected").gameObject.SetActive(true);
				}
				if (isListed)
				{
					OnWifiPassword(CurSelctPassword);
				}
				SetConnectSubpageUI(false, true, false);
				nConfirmBtn.GetComponentInChildren<Text>().text = Languages.GetTextByKey("setting_connectguide_routerguide2_pc_btn_comfirm");
				nConfirmBtn.onClick.RemoveAllListeners();
				nConfirmBtn.onClick.AddListener(OnConnectSubpageComfirmBtnClick);
			}
			else
            {
				SetConnectSubpageUI(false, false, true);
				nConfirmBtn.GetComponentInChildren<Text>().text = Languages.GetTextByKey("setting_connectguide_routerguide2_pc_btn_retry");
				nConfirmBtn.onClick.RemoveAllListeners();
				nConfirmBtn.onClick.AddListener(OnConnectSubpageRetryBtnClick);
			}
        }

		/// <summary>
		/// Clearing HasPassword makes OnGoForLinkBtnClick open the password prompt instead of
		/// reconnecting with the saved password.
		/// </summary>
		private void OnConnectSubpageRetryBtnClick()
		{
			ConnectPop.SetActive(false);
			WifiInfoList[CurSelctSSid].HasPassword = false;
			OnGoForLinkBtnClick(true);
		}
	}
}
