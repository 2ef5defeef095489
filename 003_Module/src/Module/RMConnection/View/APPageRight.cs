/*
 * Drives the right-hand panel of the AP connection guide. A confirm toggle controls whether
 * NextBtn is usable, and Next swaps APPage1 for APPage2 while advancing the left step indicator.
 * Back navigation uses the base class stack, which is seeded on each enable. The Wi-Fi mode
 * reported through the base class decides InfoBtn's text and action: in AP mode it closes the
 * connection UI, otherwise it opens the settings view.
 */
using UnityEngine;
using UnityEngine.UI;
using COMMON;
using BRIREREL;

namespace Module.RMConnection.View
{
    public class APPageRight : BasePageRight
    {
        public GameObject APPage1;
        public GameObject APPage2;
        public Button NextBtn;
        public Button InfoBtn;
        // Start is called before the first frame update
        void Start()
        {
            NextBtn.onClick.AddListener(OnNextButtonClick);
            transform.Find("APPage1/ConfirmToggle").GetComponent<Toggle>().onValueChanged.AddListener(OnConfirmTogglevalueChange);
        }

        private void OnEnable()
        {
            // Each enable starts with the toggle unchecked, so every visit begins unconfirmed.
            transform.Find("APPage1/ConfirmToggle").GetComponent<Toggle>().isOn = false;
            APPage1.SetActive(true);
            // toggles goes under APPage1 so that a back press from APPage1 reveals it, and
            // OnBackBtnClick then finds one entry left and closes this panel.
            backStack.Push(toggles);
            backStack.Push(APPage1);
            backBtn.gameObject.SetActive(true);
            ResetBackBtn();
        }

        void OnConfirmTogglevalueChange(bool enable) {
            // NextBtn.interactable simply follows the toggle state.
            if (enable)
            {
                NextBtn.interactable = true;
            }
            else {
                NextBtn.interactable = false;
            }
        }

        void OnNextButtonClick()
        {
            pageLeft.MoveForward();
            APPage1.SetActive(false);
            APPage2.SetActive(true);
            // Pushed so that a back press from APPage2 returns to APPage1.
            backStack.Push(APPage2);
        }

        protected override void OnDeviceConnectChange(bool isConnect)
        {
            Debug.Log("APPageRight: isConnect: " + isConnect);
        }

        protected override void OnWiFiSSIDChange(string wifiName)
        {
            Debug.Log("APPageRight OnWiFiSSIDChange: " + wifiName);
        }

        protected override void OnWifiModeChange(RMWifiMode wiFiMode)
        {
            Debug.Log("APPageRight OnWifiModeChange: " + wiFiMode);
            // Any mode other than AP, including None, turns InfoBtn into the link button.
            if (wiFiMode == RMWifiMode.AP)
            {
                SetInfoBtnUI(true);
            }
            else
            {
                SetInfoBtnUI(false);
            }
        }

        void SetInfoBtnUI(bool isConnect) {
            if (isConnect)
            {
                InfoBtn.GetComponentInChildren<TextLanguages>().Key = "setting_connectguide_mobileguide_connect_ready_btn";
                // Clearing first keeps exactly one script-added click handler, however often the
                // mode changes.
                InfoBtn.onClick.RemoveAllListeners();
                InfoBtn.onClick.AddListener(OnCompleteBtnClick);
            }
            else
            {
                InfoBtn.GetComponentInChildren<TextLanguages>().Key = "setting_connectguide_mobileguide_connect_btn";
                InfoBtn.onClick.RemoveAllListeners();
                InfoBtn.onClick.AddListener(OnGoForLinkBtnClick);
            }
        }

        void OnCompleteBtnClick()
        {
            EventMachine.SendEvent(RMConnectionEvent.CloseRMConnectionUI);
        }

        private void OnGoForLinkBtnClick()
        {
            Debug.Log("go to phone seeting page! button click");
            EventMachine.SendEvent(RMConnectionEvent.OpenSettingView);
        }
    }
}
