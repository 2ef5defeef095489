/*
 * Shared base for the right-hand pages of the connection guide. It wires a page to the connection
 * view's change events and replays the view's current state once in Awake. It also runs back
 * navigation over a stack of GameObjects that subclasses fill in OnEnable. Each back press pops
 * one page, shows the one below and steps the PageLeft indicator back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BRIREREL;
using UnityEngine.UI;
using System;
using COMMON;

namespace Module.RMConnection.View
{
    public abstract class BasePageRight : MonoBehaviour
    {
        public ViewRMConnectionMobile _viewRmConnectionMobile;
        protected Stack<GameObject> backStack = new Stack<GameObject>();
        public Button backBtn;
        public GameObject toggles;
        public PageLeft pageLeft;
        

        protected void Awake()
        {
            _viewRmConnectionMobile.OnDeviceConnectChangeAction += OnDeviceConnectChange;
            _viewRmConnectionMobile.OnWiFiSSIDChangeAction += OnWiFiSSIDChange;
            _viewRmConnectionMobile.OnWifiModeChangeAction += OnWifiModeChange;
            // Replays the current values so subclasses start in sync; the SSID is replayed only
            // when non-empty, while connection and mode are always replayed.
            OnDeviceConnectChange(_viewRmConnectionMobile.isConnect2RobotCar);
            string wifiName = _viewRmConnectionMobile.wifiSSID;
            if (string.IsNullOrEmpty(wifiName) == false)
            {
                OnWiFiSSIDChange(wifiName);
            }
            OnWifiModeChange(_viewRmConnectionMobile.mWiFiMode);
        }

        protected abstract void OnDeviceConnectChange(bool isConnect);

        protected abstract void OnWiFiSSIDChange(string wifiName);

        protected abstract void OnWifiModeChange(RMWifiMode wiFiMode);

        protected void ResetBackBtn()
        {
            backBtn.onClick.RemoveAllListeners();
            backBtn.onClick.AddListener(OnBackBtnClick);
        }

        private void OnDisable()
        {
            // Disabling empties the stack so the next OnEnable rebuilds it from scratch.
            backStack.Clear();
        }

        protected void OnBackBtnClick()
        {
            if (backStack.Count <= 0)
                return;
            pageLeft.MoveBackward();
            GameObject gameObject = backStack.Pop();
            // Example: with [toggles, APPage1, APPage2], a press pops APPage2 and shows APPage1;
            // the next press pops APPage1 and shows toggles.
            backStack.Peek().SetActive(true);
            gameObject.SetActive(false);
            // With only the bottom entry left, back is rewired to close the whole connection UI,
            // this page's parent is hidden, the stack is emptied and the top bar title is reset.
            if (backStack.Count <= 1)
            {
                backBtn.onClick.RemoveAllListeners();
                backBtn.onClick.AddListener(OnCloseRMConnectionUI);

                transform.parent.gameObject.SetActive(false);
                backStack.Clear();
                EventMachine.SendEvent(RMConnectionEvent.ChangeTopBarTittle, Languages.GetTextByKey("setting_connect_toconnect_desc"));
            }
        }

        void OnCloseRMConnectionUI()
        {
            EventMachine.SendEvent(RMConnectionEvent.CloseRMConnectionUI);
        }
    }
}
