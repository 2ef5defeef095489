/*
 * Shows gamepad activation state and battery level in a tools panel, and lets the user clear
 * activation or run a server round-trip test. Awake registers two key listeners on the service
 * manager's command channel and subscribes to the activation controller's HTTP response event. The
 * listeners rewrite the top text and the battery text as values arrive. mSN is filled by the
 * activation listener and gates deactivation. mTestSN and mLocalTime hold a test request's data
 * until its response arrives.
 */
using System;
using UnityEngine;
using BRIREREL.Foundations;
using UnityEngine.UI;


namespace Module.InnerTools.View
{
    public class ViewGamePad : UITool
    {

        /// <summary>
        /// Label that ViewInnerTools puts on this tool's menu toggle.
        /// </summary>
        override public string GetName()
        {
            return "手柄";
        }
    
        /// <summary>
        /// Top line for serial, activation time and activated flag; it reads all N/A until the
        /// first activation value arrives.
        /// </summary>
        UnityEngine.UI.Text mText1;
        /// <summary>
        /// Bottom line for the server test; it stays empty until the test button is pressed.
        /// </summary>
        UnityEngine.UI.Text mText2;
    
        /// <summary>
        /// Raw serial from the last successful activation reading; it stays empty rather than "N/A"
        /// when none is known.
        /// </summary>
        string mSN = "";
        /// <summary>
        /// Serial of the most recent server test; responses carrying any other serial are ignored.
        /// </summary>
        string mTestSN = "";
        string mLocalTime = "";
    
        void Awake()
        {
            mText1 = base.transform.Find("Viewport/Content/CameraModeNode/Text").GetComponent<Text>();
            mText1.text = "SN: N/A     Time: N/A     Activate: N/A";

            mText2 = base.transform.Find("Viewport/Content/GamePadTestNode/Text").GetComponent<Text>();
            mText2.text = "";
        
            BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Command.StartListeningOnKey(BRIREREL.BRIRERELKeys.GamePadActivationSettings, this, result => {
                if (result.Succeeded)
                {
                    var value = result.Value as BRIREREL.BRIRERELGamePadActivationSettingsParamValue;
                    var timeStr = "";
                    // An ActivateTime of 0 means there is no activation time, so N/A is shown
                    // instead of the epoch date.
                    if (value.ActivateTime == 0) {
                        timeStr = "N/A";
                    } else {
                        timeStr = GetDateFromUTCTime((ulong)value.ActivateTime);
                    }

                    var SN = value.SerialNumber;
                    if (String.IsNullOrEmpty(SN))
                    {
                        SN = "N/A";
                    }
    
                    var IsActivated = "No";
                    if (value.IsActivated) 
                    {
                        IsActivated = "Yes";
                    }
    
                    mText1.text = String.Format("SN: {0}     Time: {1}     Activate: {2}", SN, timeStr, IsActivated);
                    // Stores the raw serial, not the N/A placeholder, so an empty serial keeps
                    // OnDeactivateButtonClicked from sending anything.
                    mSN = value.SerialNumber;
                }
            }, true);

            BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Command.StartListeningOnKey(BRIREREL.BRIRERELKeys.GamePadBatteryRemaining, this, obj => {
                if (obj.Succeeded)
                {
                    // mGamePadBattery is a public field assigned outside this code; a value of 73
                    // is shown as "73%".
                    mGamePadBattery.text = string.Format("{0}%", obj.Value.LongValue);
                }
            }, true);
        
        
            // Responses to server tests arrive through OnHttpResopnse.
            BRIREREL.BRIRERELControllerManager.Instance().GetActivationController().GetGamePadActivation().OnHttpResponse += this.OnHttpResopnse;
        }
    
        void OnDestroy()
        {
            // Removes both key listeners that Awake registered for this object.
            BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Command.StopListening(this);
        }
    

        public Text mGamePadBattery;
        /**
         * 点击清除手柄激活状态
         */
        public void OnDeactivateButtonClicked () {
            // With no known serial there is nothing to deactivate.
            if (String.IsNullOrEmpty(mSN)) {
                return;
            }

            // Writes back the same serial with time 0 and the flag cleared; the result is only
            // logged.
            BRIREREL.BRIRERELGamePadActivationSettingsParamValue val = new BRIREREL.BRIRERELGamePadActivationSettingsParamValue();
            val.ActivateTime = 0;
            val.IsActivated = false;
            val.SerialNumber = mSN;
            BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Command.SetValueForKey(BRIREREL.BRIRERELKeys.GamePadActivationSettings, val,
                obj => {
                    if (obj.Succeeded)
                    {
                        Debug.Log("GamePad: Deactivation Succeeded");
                    }
                    else
                    {
                        Debug.Log("GamePad: Deactivation Failed");
                    }
                });
        }
    
    
    
        /**
         * 服务器接口测试
         */
        public void OnServerTestButtonClicked () {
            BRIREREL.BRIRERELActivationController acontroller = BRIREREL.BRIRERELControllerManager.Instance().GetActivationController();
            // Format "N" gives 32 hex digits without hyphens; the first 14 form a random test
            // serial.
            mTestSN = Guid.NewGuid().ToString("N").Substring(0, 14);
            ulong timeinsec = UTCTimeFrom1970InSeconds();
            mLocalTime = GetDateFromUTCTime(timeinsec);
            // ActivateTime shows N/A until OnHttpResopnse receives a response for this serial.
            mText2.text = String.Format("SN: {0}     LocalTime: {1}     ActivateTime: {2}", mTestSN, mLocalTime, "N/A");
            acontroller.GetGamePadActivation().AddActivationModule(mTestSN, "00.00.07.29", UTCTimeFrom1970InSeconds());
        }
    
        void OnHttpResopnse(string sn, int activatetime) {
            // Only the latest test is shown; a late response to an older test is dropped because
            // mTestSN has since changed.
            if (mTestSN == sn) {
                mText2.text = String.Format("SN: {0}     LocalTime: {1}     ActivateTime: {2}", mTestSN, mLocalTime, GetDateFromUTCTime((ulong)(activatetime)));
            }
        }
    
    
    
        /****
         * 辅助函数
         */
        static ulong UTCTimeFrom1970InSeconds() {
            // Converts local now to seconds since the epoch in UTC by subtracting the local
            // offset: with a +8h offset, a local clock 8 hours past the epoch gives 0.
            DateTime start = new DateTime(1970, 1, 1);
            DateTime now = DateTime.Now;
            TimeSpan ts = TimeZone.CurrentTimeZone.GetUtcOffset(now);
        
            TimeSpan ts2 = now - start - ts;
            return (ulong)ts2.TotalSeconds;
        }
  
        string GetDateFromUTCTime(ulong time) {
            DateTime dt = System.DateTime.MinValue;
            // Moves the epoch into local time and then adds the seconds, so the result reads in
            // the device's time zone.
            dt = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1)).AddSeconds(time);
        
            // Fields are not zero-padded, so 9:07:05 shows as 9:7:5.
            return String.Format("{0}-{1}-{2} {3}:{4}:{5}",dt.Year,dt.Month,dt.Day,dt.Hour,dt.Minute,dt.Second);
        }
    }
}
