/*
 * Right-hand panel for the RC guide. On enable it shows RCPage1 and seeds the base back stack with
 * toggles under RCPage1. It logs connection and SSID changes and ignores Wi-Fi mode changes.
 */
using UnityEngine;
using BRIREREL;
using UnityEngine.UI;

namespace Module.RMConnection.View
{
    public class RCPageRight : BasePageRight
    {
        public GameObject RCPage1;
        public GameObject RCPage2;
        public GameObject RCPage3;
        // Start is called before the first frame update
        void Start()
        {
        }

        private void OnEnable()
        {
            RCPage1.SetActive(true);
            // toggles is the bottom entry, so it is what a back press from RCPage1 reveals.
            backStack.Push(toggles);
            backStack.Push(RCPage1);
            backBtn.gameObject.SetActive(true);
        }
        // Update is called once per frame
        void Update()
        {

        }

        protected override void OnDeviceConnectChange(bool isConnect)
        {
            Debug.Log("OnDeviceConnectChange: isConnect: " + isConnect);
        }

        protected override void OnWiFiSSIDChange(string wifiName)
        {
            Debug.Log("OnWiFiSSIDChange: " + wifiName);
        }

        protected override void OnWifiModeChange(RMWifiMode wiFiMode) {
            
        }
    }
}
