/*
 * Runs a two-step PC page for putting the device on a Wi-Fi network: a first page whose Next
 * button is gated by a confirm toggle, then a page listing SSIDs reported by the native
 * controller. The native controller's list-updated and selected callbacks are subscribed in
 * OnEnable and removed in OnDisable; they rebuild the SSID list and report connection results.
 * WifiInfoList, keyed by SSID name, is the shared state, and each list item's GameObject is named
 * after its SSID so toggle lookups map back to the dictionary. Turning on an item sets
 * CurSelctSSid and opens ConnectPop, and the result callback then switches that popup to a success
 * or failure state.
 */
using Base.TOOL;
using COMMON;
using DG.Tweening;
using BRIREREL;
using BRIREREL.Robot.Service;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Module.RMConnection.View
{
    public class APPageRightPC : BasePageRightPC
    {
        private GameObject APPage1;
        private GameObject APPage2;

        private Button NextBtn;
        private GameObject ConnectPop;
        /// <summary>
        /// Rebuilt on every list update; a repeated SSID name keeps only the last entry. Lookups
        /// elsewhere index it by item name and throw KeyNotFoundException for an unknown key.
        /// </summary>
        private Dictionary<string, BRIRERELWiFiSSIDInfo> WifiInfoList = new Dictionary<string, BRIRERELWiFiSSIDInfo>();

        private GameObject ScrollItemTemple;
        private GameObject LoadCircle;
        private string CurSelctSSid;

        /// <summary>
        /// Children are found by fixed paths, so a renamed child makes the matching .gameObject or
        /// GetComponent call throw. ConnectPop lives under the base view rather than this page.
        /// </summary>
        protected void Awake()
        {
            base.Awake();
            this.APPage1 = transform.Find("APPage1").gameObject;
            this.APPage2 = transform.Find("APPage2").gameObject;
            NextBtn = transform.Find("APPage1/NextBtn").GetComponent<Button>();
            ConnectPop = _viewRmConnectionPC.transform.Find("ConnectPop").gameObject;

            ScrollItemTemple = transform.Find("APPage2/ScrollItemTemple").gameObject;
            LoadCircle = transform.Find("APPage2/Load").gameObject;

            this.APPage1.SetActive(true);
            this.APPage2.SetActive(false);
        }

        private void Start()
        {
            NextBtn.onClick.AddListener(OnNextButtonClick);

            transform.Find("APPage1/ConfirmToggle").GetComponent<Toggle>().onValueChanged.AddListener(OnConfirmTogglevalueChange);
        }

        /// <summary>
        /// Pushes toggles and then APPage1, so APPage1 sits on top of backStack and is unwound
        /// first.
        /// </summary>
        private void OnEnable()
        {
            BRIREREL.BRIRERELControllerManager.Instance().GetNativeController().OnWLANWiFiListUpdated += OnWifiSSIDListChange;
            BRIREREL.BRIRERELControllerManager.Instance().GetNativeController().OnWLANWiFiSelectedCallback += OnConnectWifiCallback;

            this.APPage1.SetActive(true);
            this.backStack.Push(toggles);
            this.backStack.Push(APPage1);
            backBtn.gameObject.SetActive(true); ;
            ResetBackBtn();
        }

        /// <summary>
        /// Mirrors OnEnable so a disabled page gets no list or connection callbacks.
        /// </summary>
        private void OnDisable()
        {
            BRIREREL.BRIRERELControllerManager.Instance().GetNativeController().OnWLANWiFiListUpdated -= OnWifiSSIDListChange;
            BRIREREL.BRIRERELControllerManager.Instance().GetNativeController().OnWLANWiFiSelectedCallback -= OnConnectWifiCallback;
        }

        void OnWifiSSIDListChange(List<BRIRERELWiFiSSIDInfo> listData)
        {
            // Sorts the caller's list in place, case-insensitive by Name, so "alpha" comes before
            // "Beta".
            listData.Sort((BRIRERELWiFiSSIDInfo x, BRIRERELWiFiSSIDInfo y) => { return string.Compare(x.Name, y.Name, true); });
            WifiInfoList.Clear();

            Transform Content = transform.Find("APPage2/SsidScroll/Viewport/Content").gameObject.transform;
            // Destroy is deferred to the end of the frame, so old items are still children of
            // Content during the rest of this call.
            foreach (Transform child in Content)
            {
                GameObject.Destroy(child.gameObject);
            }

            foreach (var item in listData)
            {
                var itemGo = GameObject.Instantiate(ScrollItemTemple);
                itemGo.name = item.Name;
                itemGo.transform.Find("name").GetComponent<Text>().text = item.Name;
                itemGo.transform.Find("Connected").gameObject.SetActive(item.Connected);
                itemGo.transform.SetParent(Content);
                itemGo.transform.localScale = Vector3.one;
                itemGo.SetActive(true);

                WifiInfoList[item.Name] = item;
            }

            // Stops the spinner started by OnRefreshWifiListBtn without completing it and
            // re-enables the refresh button.
            LoadCircle.transform.Find("Circle").DOKill(false);
            LoadCircle.GetComponent<Button>().interactable = true;
        }

        private void OnConnectWifiCallback(int retData)
        {
            Debug.Log("OnConnectWifiCallback: " + retData);
            // A result of 0 counts as connected; any other value shows the failure state.
            SetConnectSubPageBtnUI(retData == 0);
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
        /// Advances the left page, swaps to APPage2, pushes it for the back button, then starts the
        /// loading spinner.
        /// </summary>
        private void OnNextButtonClick()
        {
            this.pageLeft.MoveForward();
            this.APPage1.SetActive(false);
            this.APPage2.SetActive(true);
            backStack.Push(APPage2);

            OnRefreshWifiListBtn();
        }

        /// <summary>
        /// Only disables the button and starts the spinner; it stays on until OnWifiSSIDListChange
        /// delivers a list. The circle is reset to -50 degrees and then turns -360 degrees every 2
        /// seconds, looping forever at linear speed.
        /// </summary>
        public void OnRefreshWifiListBtn()
        {
            LoadCircle.GetComponent<Button>().interactable = false;

            var spriteTrans = LoadCircle.transform.Find("Circle");
            spriteTrans.DOKill(false);
            spriteTrans.GetComponent<RectTransform>().localRotation = Quaternion.Euler(new Vector3(0, 0, -50));
            spriteTrans.DORotate(Vector3.forward * -360, 2, RotateMode.FastBeyond360).SetLoops(-1).SetEase(Ease.Linear);
        }

        IEnumerator ConnectWifi(string strInfo)
        {
            yield return true;
        }

        IEnumerator GetWifiSSIDList()
        {
            yield return true;

            var spriteTrans = LoadCircle.transform.Find("Circle");
            spriteTrans.DOKill(false);
            spriteTrans.GetComponent<RectTransform>().localRotation = Quaternion.Euler(new Vector3(0, 0, -50));
            spriteTrans.DORotate(Vector3.forward * -360, 2, RotateMode.FastBeyond360).SetLoops(-1).SetEase(Ease.Linear);
        }

        /// <summary>
        /// The confirm button starts disabled with the text "Comfirm" and is re-enabled by
        /// SetConnectSubPageBtnUI once a result arrives. Both panels are hidden first, so only the
        /// branch below decides which one appears.
        /// </summary>
        private void OnGoForLinkBtnClick()
        {
            var passwordPop = ConnectPop.transform.Find("PasswordInput").gameObject;
            var submitSCPop = ConnectPop.transform.Find("ConnectSubPage").gameObject;

            var submitSCPopBtn = ConnectPop.transform.Find("ConnectSubPage/ComfirmBtn").GetComponent<Button>();
            submitSCPopBtn.interactable = false;
            submitSCPopBtn.GetComponentInChildren<Text>().text = "Comfirm";

            passwordPop.SetActive(false);
            submitSCPop.SetActive(false);

            if (WifiInfoList[CurSelctSSid].HasPassword)
            {
                submitSCPop.SetActive(true);
                ConnectPop.SetActive(true);

                SetConnectSubpageUI(true, false, false);
                StartCoroutine(ConnectWifi(CurSelctSSid + "||1"));
            }
            else
            {
                passwordPop.transform.Find("TextSsid").GetComponent<Text>().text = CurSelctSSid;

                Debug.Log("Enter the password: " + passwordPop.transform.Find("TextSsid").GetComponent<Text>().text);
                passwordPop.SetActive(true);
                ConnectPop.SetActive(true);

                var ComfirnBtn = passwordPop.transform.Find("ComfirmBtn").GetComponent<Button>();
                // Clearing listeners first keeps repeated openings from stacking handlers on the
                // same buttons.
                ComfirnBtn.onClick.RemoveAllListeners();
                ComfirnBtn.onClick.AddListener(OnPasswordPopComfirmBtnClick);
                var CancelBtn = passwordPop.transform.Find("CancelBtn").GetComponent<Button>();
                CancelBtn.onClick.RemoveAllListeners();
                CancelBtn.onClick.AddListener(() => { ConnectPop.SetActive(false); });
            }


        }

        /// <summary>
        /// Reads the typed password and swaps the password panel for the connecting panel before
        /// starting the request.
        /// </summary>
        private void OnPasswordPopComfirmBtnClick()
        {
            string strPassword = ConnectPop.transform.Find("PasswordInput/InputField").GetComponent<InputField>().text;
            Debug.Log("OnPasswordPopComfirmBtnClick, ssid: " + CurSelctSSid);

            var passwordPop = ConnectPop.transform.Find("PasswordInput").gameObject;
            var submitSCPop = ConnectPop.transform.Find("ConnectSubPage").gameObject;
            passwordPop.SetActive(false);
            submitSCPop.SetActive(true);

            SetConnectSubpageUI(true, false, false);
            // The request text joins SSID, password and a trailing flag with '|', here flag 0; the
            // other branch sends an empty password with flag 1.
            StartCoroutine(ConnectWifi(CurSelctSSid + "|" + strPassword + "|0"));

        }

        /// <summary>
        /// Returns the first toggle under Content that is on, or null when none is.
        /// </summary>
        private Toggle GetSelectSsidItem()
        {
            Toggle[] toggles = transform.Find("APPage2/SsidScroll/Viewport/Content").GetComponent<ToggleGroup>().GetComponentsInChildren<Toggle>();
            foreach (var item in toggles)
            {
                if (item.isOn)
                {
                    return item;
                }
            }
            return null;
        }

        private void OnConnectSubpageComfirmBtnClick()
        {
            ConnectPop.SetActive(false);
            OnCloseRMConnectionUI();
        }

        /// <summary>
        /// Clears the Connected flag and marker on every listed item, so at most the one set
        /// afterwards stays marked.
        /// </summary>
        private void ResetToggleConnectStatus()
        {
            //先重置之前可能连接的状态
            Toggle[] toggles = transform.Find("APPage2/SsidScroll/Viewport/Content").GetComponent<ToggleGroup>().GetComponentsInChildren<Toggle>();
            foreach (var item in toggles)
            {
                WifiInfoList[item.gameObject.name].Connected = false;
                item.gameObject.transform.Find("Connected").gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Clearing HasPassword before re-running OnGoForLinkBtnClick makes the retry take the
        /// password-input branch.
        /// </summary>
        void OnConnectSubpageRetryBtnClick()
        {
            ConnectPop.SetActive(false);
            WifiInfoList[CurSelctSSid].HasPassword = false;
            OnGoForLinkBtnClick();
        }

        /// <summary>
        /// Each flag shows or hides its own child; when several are true, the status text comes
        /// from the last true one. While loading, the block is reset to x = -175 and slides to 175
        /// every second in a loop.
        /// </summary>
        void SetConnectSubpageUI(bool bLoading, bool bSuccess, bool bFailure)
        {
            ConnectPop.transform.Find("ConnectSubPage/Loading").gameObject.SetActive(bLoading);
            if (bLoading)
            {
                ConnectPop.transform.Find("ConnectSubPage/Text").GetComponent<Text>().text = "Device Connecting";

                var loadingBlockTrans = ConnectPop.transform.Find("ConnectSubPage/Loading/bg/block");
                loadingBlockTrans.DOKill(false);
                loadingBlockTrans.GetComponent<RectTransform>().anchoredPosition = new Vector3(-175, 0, 0);
                loadingBlockTrans.DOLocalMoveX(175, 1).SetEase(Ease.Linear).SetLoops(-1);
            }

            ConnectPop.transform.Find("ConnectSubPage/Success").gameObject.SetActive(bSuccess);
            if (bSuccess)
            {
                ConnectPop.transform.Find("ConnectSubPage/Text").GetComponent<Text>().text = "Device Connected!";
            }

            ConnectPop.transform.Find("ConnectSubPage/Failure").gameObject.SetActive(bFailure);
            if (bFailure)
            {
                ConnectPop.transform.Find("ConnectSubPage/Text").GetComponent<Text>().text = "Unable to connect to the network";
            }
        }

        /// <summary>
        /// Acts only when an item turns on; an SSID already marked Connected opens no popup.
        /// </summary>
        public void OnToggleValueChange(bool bSet)
        {
            if (bSet)
            {
                var selectItem = GetSelectSsidItem();
                if (!selectItem)
                {
                    return;
                }
                CurSelctSSid = selectItem.gameObject.name;
                if (!WifiInfoList[CurSelctSSid].Connected)
                {
                    OnGoForLinkBtnClick();
                }
            }
        }

        /// <summary>
        /// Success clears all Connected marks, marks the current SSID and binds the button to close
        /// the UI; failure binds it to retry.
        /// </summary>
        private void SetConnectSubPageBtnUI(bool isConnect)
        {
            var _submitBtn = ConnectPop.transform.Find("ConnectSubPage/ComfirmBtn").GetComponent<Button>();
            _submitBtn.interactable = true;

            if (isConnect)
            {
                ResetToggleConnectStatus();
                WifiInfoList[CurSelctSSid].Connected = true;
                var selectItem = GetSelectSsidItem();
                if (selectItem != null)
                {
                    selectItem.gameObject.transform.Find("Connected").gameObject.SetActive(true);
                }

                SetConnectSubpageUI(false, true, false);

                _submitBtn.GetComponentInChildren<Text>().text = Languages.GetTextByKey("setting_connectguide_routerguide2_pc_btn_comfirm");
                _submitBtn.onClick.RemoveAllListeners();
                _submitBtn.onClick.AddListener(OnConnectSubpageComfirmBtnClick);
            }
            else
            {
                SetConnectSubpageUI(false, false, true);

                _submitBtn.GetComponentInChildren<Text>().text = Languages.GetTextByKey("setting_connectguide_routerguide2_pc_btn_retry");
                _submitBtn.onClick.RemoveAllListeners();
                _submitBtn.onClick.AddListener(OnConnectSubpageRetryBtnClick);
            }
        }
    }
}
