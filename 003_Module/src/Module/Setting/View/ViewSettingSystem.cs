/*
 * Runs the system settings page: on Awake it fills labels and toggles from the "System" settings
 * section and sends analytics for the current values. It also subscribes to robot control keys,
 * event-machine events and product-change notifications, and OnDestroy removes the same set. Robot
 * callbacks cache state in fields: battery percent, arm connection, SD card insertion, recording
 * state, low power time and speaker language. The public UI handlers read those fields to decide
 * whether to prompt, block or send a command through the control object. Speaker language and
 * volume are pulled from the robot whenever the connection handler finds it connected.
 */
using DG.Tweening;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Base.CONTROL;
using BRIREREL;
using BRIREREL.Foundations;
using Base.TOOL;
using COMMON;
using BRIREREL.Base.Service;


namespace Module.Setting.View
{
    /// <summary>
    /// Every UI lookup goes through transform.Find on the "Viewport/Content" subtree, so renaming a
    /// node in the prefab breaks the matching Find call with a null reference at runtime.
    /// </summary>
    public class ViewSettingSystem : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake and used by nearly every handler, including OnDestroy, so none of them
        /// may run before Awake.
        /// </summary>
        IControl mControl = null;

        /// <summary>
        /// Last battery level from BatteryPowerPercentage; stays 0 until the first report, which
        /// makes the shutdown prompt use the recharge wording.
        /// </summary>
        int mBatteryPercent;
        /// <summary>
        /// Updated by OnRoboticArmConnection; arm uninstall and calibrate refuse to proceed while
        /// it is false.
        /// </summary>
        bool IsRoboticArmConnect;
        /// <summary>
        /// Firmware download path from the last game pad version event, handed to the upgrade
        /// service by OnUpgradeGamePad.
        /// </summary>
        string mGamePadeFirmwarePath;
        /// <summary>
        /// Cached insertion and recording flags; OnSDCardFormat checks both before offering to
        /// format.
        /// </summary>
        private bool isSDCardInsert;
        private bool isRobotRecording;

        /// <summary>
        /// When true, the next OnSetPowerMode call clears it and returns without acting.
        /// </summary>
        bool isForceSetValue = false;
        /// <summary>
        /// Last low power on-time reported by the robot (default 300); OnSetPowerMode resends it
        /// unchanged when only the switch is toggled.
        /// </summary>
        private int lowPowerTime = 300;
        /// <summary>
        /// App-side language id of the robot speaker (default 1), used to preselect the entry in
        /// the speaker language popup.
        /// </summary>
        private int CurrentSystemSpeakerLanguageID = 1;

        /// <summary>
        /// The settings reads and listener registrations happen here, before Start, so the version
        /// request sent in Start already has its reply handler registered.
        /// </summary>
        private void Awake() {
            var sysNode = transform.Find("Viewport/Content");
            sysNode.Find("AppVersionNode/Text").GetComponent<Text>().text = Application.version;

            // Label text comes from a localization key built from the current app language enum
            // name.
            sysNode.Find("LanguageNode/CurrentLan").GetComponent<Text>().text = COMMON.Languages.GetTextByKey("setting_language_type_" + COMMON.Languages.CurrentLanguageType.ToString());

            var gpsValue = COMMON.SettingManager.GetValue<bool>("System", "GPS");
            sysNode.Find("GPSNode/SwitchButton").GetComponent<Toggle>().isOn = gpsValue;
            var deviceloginvalue = COMMON.SettingManager.GetValue<bool>("System", "BRIRERELRobotInfo");
            sysNode.Find("BRIRERELRobotInfoNode/SwitchButton").GetComponent<Toggle>().isOn = deviceloginvalue;

            sysNode.Find("PrintLogNode/SwitchButton").GetComponent<Toggle>().isOn = COMMON.SettingManager.GetValue<bool>("System", "PrintLog");
            sysNode.Find("ProductImproveNode/SwitchButton").GetComponent<Toggle>().isOn = COMMON.SettingManager.GetValue<bool>("System", "ProductImprove");
            sysNode.Find("MasteryTrackerNode/SwitchButton").GetComponent<Toggle>().isOn = COMMON.SettingManager.GetValue<bool>("System", "MasteryTracker");

            // Reports the current language, GPS and device-info values as three separate analytics
            // events; the bools are sent as "1" or "0".
            Dictionary<string, string> values = new Dictionary<string, string>();
            values.Add("type", "system_language");
            values.Add("value", ((int)COMMON.Languages.CurrentLanguageType).ToString());
            COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_function_value", values);
            values = new Dictionary<string, string>();
            values.Add("type", "system_gps_info");
            values.Add("value", (gpsValue == true ? 1 : 0).ToString());
            COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_function_value", values);
            values = new Dictionary<string, string>();
            values.Add("type", "system_device_info");
            values.Add("value", (deviceloginvalue == true ? 1 : 0).ToString());
            COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_function_value", values);

            // The simulator flag picks a simulation controller instead of the single-robot one;
            // every later command goes to whichever was chosen here.
            mControl = ControllerFactory.GetControl(COMMON.GlobeValue.IsSimulator ? ConnectMode.Simulation : ConnectMode.Single);
            mControl.AddListener(BRIRERELKeys.Connection, OnRobomasterConnection, this);
            mControl.AddListener(BRIRERELKeys.RoboticArmConnection, OnRoboticArmConnection, this);
            mControl.AddListener(BRIRERELKeys.FirmwareVersion, OnFirmwareVersion, this);


            mControl.AddListener(BRIRERELKeys.CameraRemainingSpace, OnGetCameraSDCardRemaingSpaceInMB, this);
            mControl.AddListener(BRIRERELKeys.CameraStoragePilotKitInsertStatus, OnCameraSDCardIsFormatting, this);
            mControl.AddListener(BRIRERELKeys.CameraStoragePilotKitIsInsert, OnIsSDCardInsert, this);
            mControl.AddListener(BRIRERELKeys.RecordingState, OnIsRobotRecording, this);

            mControl.AddListener(BRIRERELKeys.LowPowerConsumption, OnLowPowerConsumption, this);
            mControl.AddListener(BRIRERELKeys.BatteryPowerPercentage, OnBatteryPowerPercent, this);

            COMMON.EventMachine.Register(Module.FirmwareUpgrade.FUEventID.Event_GamePadAppFrimVersionInfo, OnUpdateGamePadVersionInfo);
            COMMON.EventMachine.Register(COMMON.CommonEventID.Event_GamePadIsConnect, OnGamePadConnect);
            ProductIdentifyManager.defaultManager().OnProductChangedAction += OnProductTypeChanged;

            // Calls the connection and product handlers once with the current state, so a robot
            // that is already connected gets its speaker values pulled and the product-specific
            // nodes are hidden at once.
            OnRobomasterConnection(mControl.IsConnect());
            OnProductTypeChanged(ProductIdentifyManager.defaultManager().Category, ProductIdentifyManager.defaultManager().ProductType);
        }

        private void Start()
        {
            // Requests game pad firmware info; the reply is handled by OnUpdateGamePadVersionInfo,
            // registered in Awake.
            COMMON.EventMachine.SendEvent(Module.FirmwareUpgrade.FUEventID.Event_UIGetGamePadAppFirmVersion);

            // The true argument includes inactive children, so scroll views that are hidden now
            // also get the shared sensitivity.
            var rects = GetComponentsInChildren<ScrollRect>(true);
            foreach (var rect in rects)
            {
                rect.scrollSensitivity = COMMON.GlobeValue.DefaultScrollSensitivity;
            }

            var sysNode = transform.Find("Viewport/Content");
            // The robot firmware row is shown only when the controller is in either camera mode;
            // this is checked once here and is not re-evaluated later.
            var currentPage = mControl.GetCurrState();
            if (currentPage == BRIRERELAppPage.CameraNotWorkingMode || currentPage == BRIRERELAppPage.CameraWorkingMode)
            {
                sysNode.Find("FirmwareVersionNode").gameObject.SetActive(true);
            }
            else
            {
                sysNode.Find("FirmwareVersionNode").gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Mirrors every subscription made in Awake; any listener added there needs a matching
        /// removal here, or callbacks would reach this object after it is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            mControl.RemoveListener(BRIRERELKeys.Connection, OnRobomasterConnection, this);
            mControl.RemoveListener(BRIRERELKeys.RoboticArmConnection, OnRoboticArmConnection, this);
            mControl.RemoveListener(BRIRERELKeys.FirmwareVersion, OnFirmwareVersion, this);

            mControl.RemoveListener(BRIRERELKeys.CameraRemainingSpace, OnGetCameraSDCardRemaingSpaceInMB, this);
            mControl.RemoveListener(BRIRERELKeys.CameraStoragePilotKitInsertStatus, OnCameraSDCardIsFormatting, this);
            mControl.RemoveListener(BRIRERELKeys.CameraStoragePilotKitIsInsert, OnIsSDCardInsert, this);
            mControl.RemoveListener(BRIRERELKeys.RecordingState, OnIsRobotRecording, this);

            mControl.RemoveListener(BRIRERELKeys.BatteryPowerPercentage, OnBatteryPowerPercent, this);
            mControl.RemoveListener(BRIRERELKeys.LowPowerConsumption, OnLowPowerConsumption, this);
            COMMON.EventMachine.Unregister(Module.FirmwareUpgrade.FUEventID.Event_GamePadAppFrimVersionInfo, OnUpdateGamePadVersionInfo);
            COMMON.EventMachine.Unregister(COMMON.CommonEventID.Event_GamePadIsConnect, OnGamePadConnect);
            ProductIdentifyManager.defaultManager().OnProductChangedAction -= OnProductTypeChanged;
        }

        /// <summary>
        /// Ignores its arguments and asks the controller directly; when connected it pulls speaker
        /// language and volume, whose results arrive in SystemSpeakerLanguage and
        /// SystemSpeakerVolumn.
        /// </summary>
        private void OnRobomasterConnection(params object[] args)
        {
            if (mControl.IsConnect())
            {
                mControl.PullValue(BRIRERELKeys.SpeakerLanguage, SystemSpeakerLanguage);
                mControl.PullValue(BRIRERELKeys.SpeakerVolume, SystemSpeakerVolumn);
            }

            Debug.Log("ViewSettingSystem OnRobomasterConnection");
        }
        private void OnRoboticArmConnection(params object[] args)
        {
            // Expects a bool in args[0]; any other type throws an InvalidCastException.
            bool IsConnect = (bool)args[0];
            IsRoboticArmConnect = IsConnect;
        }

        /// <summary>
        /// For both education editions and SenseHawk it hides the same seven rows (addresses, arm
        /// install/uninstall/calibrate and a spacer); any other product type leaves the rows as
        /// they are, and nothing here shows them again.
        /// </summary>
        private void OnProductTypeChanged(BRIRERELProductCategory category, BRIRERELProductType productType)
        {
            var sysNode = transform.Find("Viewport/Content");
            switch (productType)
            {
                case BRIRERELProductType.RMsavyeEducationEditionV1:
                case BRIRERELProductType.RMsavyeEducationEditionV2:
                    {
                        sysNode.Find("ServoAddressNode").gameObject.SetActive(false);
                        sysNode.Find("TOFAddressNode").gameObject.SetActive(false);
                        sysNode.Find("SensorAdapterAddressNode").gameObject.SetActive(false);
                        sysNode.Find("RoboticArmInstallNode").gameObject.SetActive(false);
                        sysNode.Find("RoboticArmUnInstallNode").gameObject.SetActive(false);
                        sysNode.Find("RoboticArmCalibrateNode").gameObject.SetActive(false);
                        sysNode.Find("EDUEmptyNode").gameObject.SetActive(false);
                        break;
                    }
                case BRIRERELProductType.SenseHawk:
                    {
                        sysNode.Find("ServoAddressNode").gameObject.SetActive(false);
                        sysNode.Find("TOFAddressNode").gameObject.SetActive(false);
                        sysNode.Find("SensorAdapterAddressNode").gameObject.SetActive(false);
                        sysNode.Find("RoboticArmInstallNode").gameObject.SetActive(false);
                        sysNode.Find("RoboticArmUnInstallNode").gameObject.SetActive(false);
                        sysNode.Find("RoboticArmCalibrateNode").gameObject.SetActive(false);
                        sysNode.Find("EDUEmptyNode").gameObject.SetActive(false);
                        break;
                    }
            }
        }

        #region 电源模式
        /// <summary>
        /// args[0] is the enabled flag and args[1] the on-time; the time is cached before the UI is
        /// touched so a later switch toggle resends it.
        /// </summary>
        private void OnLowPowerConsumption(params object[] args) {
            bool value = (bool)args[0];
            int onTime = (int)args[1];
            lowPowerTime = onTime;

            var powerMode = transform.Find("Viewport/Content/PowerModeNode");
            powerMode.Find("SwitchButton").GetComponent<Toggle>().isOn = value;
            // Enabled grows the row from 250 to 370 high over 0.2 s and fades in the on-time
            // picker; disabled reverses both. Each branch also sends an analytics event.
            if (value)
            {
                powerMode.GetComponent<RectTransform>().DOSizeDelta(new Vector2(1400, 370), 0.2f).SetEase(Ease.Linear);
                powerMode.Find("PowerModeOnTimeNode").GetComponent<CanvasGroup>().DOFade(1, 0.2f).SetEase(Ease.Linear);

                Dictionary<string, string> values = new Dictionary<string, string>();
                values.Add("type", "system_lowpower");
                values.Add("value", "1");
                COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_function_value", values);
            }
            else
            {
                powerMode.GetComponent<RectTransform>().DOSizeDelta(new Vector2(1400, 250), 0.2f).SetEase(Ease.Linear);
                powerMode.Find("PowerModeOnTimeNode").GetComponent<CanvasGroup>().DOFade(0, 0.2f).SetEase(Ease.Linear);

                Dictionary<string, string> values = new Dictionary<string, string>();
                values.Add("type", "system_lowpower");
                values.Add("value", "0");
                COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_function_value", values);
            }

            // Maps the on-time to a picker index: at most 30 gives 0, at most 60 gives 1, at most
            // 180 gives 2, anything larger gives 3; for example 120 gives 2 and 600 gives 3.
            // OnSetPowerModeOnTime does the reverse mapping.
            int type = 0;
            if (onTime <= 30)
            {
                type = 0;
            }
            else if (onTime <= 60)
            {
                type = 1;
            }
            else if (onTime <= 180)
            {
                type = 2;
            }
            else if (onTime <= 300)
            {
                type = 3;
            }
            else
            {
                type = 3;
            }
            transform.Find("Viewport/Content/PowerModeNode/PowerModeOnTimeNode/TapToggle").GetComponent<TapToggle>().SetType(type);

            // The on-time analytics event is sent only while low power is enabled.
            if (value == true)
            {
                var values = new Dictionary<string, string>();
                values.Add("type", "system_lowpower_time");
                values.Add("value", type.ToString());
                COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_function_value", values);
            }
        }
        #endregion

        /// <summary>
        /// Expects five arguments in this order: upgrading flag, new-firmware flag, version string,
        /// status int and download path. Any other count or type throws.
        /// </summary>
        private void OnUpdateGamePadVersionInfo(params object[] args) {
            bool IsInUpgrading = (bool)args[0];
            bool IsNewFirmwareExist = (bool)args[1];
            string GamePadVersion = (string)args[2];
            int gamePadStatus = (int)args[3];
            string filePath = (string)args[4];//固件下载路径
            Debug.Log("OnUpdateGamePadVersionInfo----->" + IsInUpgrading + " " + IsNewFirmwareExist + " " + GamePadVersion + " " + gamePadStatus + " " + filePath);
            mGamePadeFirmwarePath = filePath;
            var sysNode = transform.Find("Viewport/Content");
            // Three display states. Upgrading shows the row with the "upgrading" text. A known
            // firmware shows the row with either the upgrade button or a "latest version" note.
            // Otherwise the row and its spacer are hidden.
            if (IsInUpgrading)
            {
                sysNode.Find("FirmwareGamePadNode").gameObject.SetActive(true);
                sysNode.Find("GamePadEmptyNode").gameObject.SetActive(true);
                // Registers a callback on the TextLanguages component that rebuilds the name with
                // the version substituted for XXX, so the localized text keeps the version.
                sysNode.Find("FirmwareGamePadNode/Name").GetComponent<TextLanguages>().SetChangeCallback(() => {
                    sysNode.Find("FirmwareGamePadNode/Name").GetComponent<Text>().text = COMMON.Languages.GetTextByKey("setting_system_gamepad_firmware_desc").Replace("XXX", GamePadVersion);
                });
                sysNode.Find("FirmwareGamePadNode/Status").gameObject.SetActive(false);
                sysNode.Find("FirmwareGamePadNode/newStatus").gameObject.SetActive(true);
                sysNode.Find("FirmwareGamePadNode/newStatus").GetComponent<TextLanguages>().Key = "setting_system_gamepad_firmware_upgradding";
            }
            else
            {
                if (IsNewFirmwareExist)
                {
                    sysNode.Find("FirmwareGamePadNode").gameObject.SetActive(true);
                    sysNode.Find("GamePadEmptyNode").gameObject.SetActive(true);
                    sysNode.Find("FirmwareGamePadNode/Name").GetComponent<TextLanguages>().SetChangeCallback(() => {
                        sysNode.Find("FirmwareGamePadNode/Name").GetComponent<Text>().text = COMMON.Languages.GetTextByKey("setting_system_gamepad_firmware_desc").Replace("XXX", GamePadVersion);
                    });
                    // Only status 1 shows the Status child; any other status value shows the
                    // "latest version" text instead.
                    if (gamePadStatus == 1)//需要升级
                    {
                        sysNode.Find("FirmwareGamePadNode/Status").gameObject.SetActive(true);
                        sysNode.Find("FirmwareGamePadNode/newStatus").gameObject.SetActive(false);
                    }
                    else
                    {
                        sysNode.Find("FirmwareGamePadNode/Status").gameObject.SetActive(false);
                        sysNode.Find("FirmwareGamePadNode/newStatus").gameObject.SetActive(true);
                        sysNode.Find("FirmwareGamePadNode/newStatus").GetComponent<TextLanguages>().Key = "setting_system_gamepad_firmware_lastvesion";
                    }
                }
                else {
                    sysNode.Find("FirmwareGamePadNode").gameObject.SetActive(false);
                    sysNode.Find("GamePadEmptyNode").gameObject.SetActive(false);
                }
            }
        }
        private void OnGamePadConnect(params object[] args) {
        }

        private void OnFirmwareVersion(params object[] args) {

        }

        private void OnIsNeedFirmwareUpgrade(params object[] args) {
        }

        private void OnGetCameraSDCardRemaingSpaceInMB(params object[] args) {
            // Shows the reported free space with an MB suffix, e.g. 2048 becomes "2048 MB".
            transform.Find("Viewport/Content/SDCardNode/Text").GetComponent<Text>().text = args[0].ToString() + " MB";
        }

        private void OnCameraSDCardIsFormatting(params object[] args) {
            // True shows the localized waiting overlay for the SD card reset; false closes it.
            bool bFormatting = (bool)args[0];
            if (bFormatting) {
                COMMON.Waitting.ShowWaitting(COMMON.Languages.GetTextByKey("setting_system_sdcardreseting_toast"));
            }else {
                COMMON.Waitting.CloseWitting();
            }
        }

        private void OnIsSDCardInsert(params object[] args) {
            isSDCardInsert = (bool)args[0];
            Debug.Log("ViewSettingSystem------>OnIsSDCardInsert:" + isSDCardInsert);
        }

        private void OnIsRobotRecording(params object[] args) {
            isRobotRecording = (bool)args[0];
        }

        #region 获取机器人配置信息
        private void SystemSpeakerLanguage(params object[] args)
        {
            // Converts the robot's language number to the app's enum before using it, so the
            // stored id, the label and the analytics value are all app-side numbers.
            var dr = (BRIRERELResult)args[0];
            long value = dr.Value.LongValue;
            COMMON.BRIRERELLanguageType languageType = (COMMON.BRIRERELLanguageType)value;
            languageType = COMMON.Languages.RobotLanguageType2AppLanguageType(languageType);
            value = (int)languageType;
            Debug.Log("ViewSettingSystem SystemSpeakerLanguage:" + value);
            CurrentSystemSpeakerLanguageID = (int)value;
            var sysNode = transform.Find("Viewport/Content");
            // Language value 0 uses its own voice label key; every other value builds the key from
            // the enum name.
            if ((int)languageType == 0)
            {
                sysNode.Find("DeviceLanguageNode/CurrentLan").GetComponent<Text>().text = COMMON.Languages.GetTextByKey("setting_system_voice_cn_btn");
            }
            else
            {
                sysNode.Find("DeviceLanguageNode/CurrentLan").GetComponent<Text>().text = COMMON.Languages.GetTextByKey("setting_language_type_" + ((COMMON.BRIRERELLanguageType)value).ToString());
            }
            Dictionary<string, string> values = new Dictionary<string, string>();
            values.Add("type", "system_voice_language");
            values.Add("value", value.ToString());
            COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_function_value", values);
        }

        private void SystemSpeakerVolumn(params object[] args)
        {
            var dr = (BRIRERELResult)args[0];
            // The robot volume is passed to the slider unchanged, with no scaling.
            long value = dr.Value.LongValue;
            Debug.Log("ViewSettingSystem SystemSpeakerVolumn:" + value);
            var sysNode = transform.Find("Viewport/Content");
            sysNode.Find("DeviceAudioNode/Slider").GetComponent<UICustomSlider>().SetValue(value);
            Dictionary<string, string> values = new Dictionary<string, string>();
            values.Add("type", "system_robot_volume");
            values.Add("value", value.ToString());
            COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_function_value", values);
        }

        private void OnBatteryPowerPercent(params object[] args) {
            mBatteryPercent = (int)args[0];
        }

        #endregion 获取机器人配置信息


        #region UI触发方法
        /// <summary>
        /// Needs a connected robot. The prompt text has XXX replaced by the cached battery percent;
        /// at 20 or below the recharge wording is used, e.g. 15 gives "15%" in that text.
        /// </summary>
        public void OnRobotShutDown()
        {
            if (!mControl.IsConnect())
            {
                COMMON.InfoShow.ShowPrompt(COMMON.Languages.GetTextByKey("setting_connect_notconnect_desc"), null, COMMON.Languages.GetTextByKey("common_popup_normal"));
                return;
            }

            string content = "";
            if (mBatteryPercent <= 20)
            {
                content = COMMON.Languages.GetTextByKey("setting_system_poweroff_popup_recharge_subtitle").Replace("XXX", mBatteryPercent + "%");
            }
            else
            {
                content = COMMON.Languages.GetTextByKey("setting_system_poweroff_popup_normal_subtitle").Replace("XXX", mBatteryPercent + "%");
            }

            // On confirm, the waiting overlay is raised before the shutdown command and cleared in
            // its callback whatever result it reports.
            COMMON.InfoShow.ShowSelectPrompt(content, () =>
            {
                Debug.Log("发送关机命令");
                COMMON.Waitting.Value = true;
                mControl.SendRobotShutdown((bool value) =>
                {
                    COMMON.Waitting.Value = false;
                });
            }, null, COMMON.Languages.GetTextByKey("setting_system_poweroff_popup_title"));
        }

        public void OnSetPowerMode(bool value)
        {
            // A pending forced set swallows exactly one call, then normal handling resumes.
            if (isForceSetValue)
            {
                isForceSetValue = false;
                return;
            }

            var powerMode = transform.Find("Viewport/Content/PowerModeNode");
            // Without a connection only the row animation runs, with the same sizes as
            // OnLowPowerConsumption, and no command is sent. When connected, this method sends the
            // command and does no animation.
            if (!mControl.IsConnect())
            {
                if (value)
                {
                    powerMode.GetComponent<RectTransform>().DOSizeDelta(new Vector2(1400, 370), 0.2f).SetEase(Ease.Linear);
                    powerMode.Find("PowerModeOnTimeNode").GetComponent<CanvasGroup>().DOFade(1, 0.2f).SetEase(Ease.Linear);
                }
                else
                {
                    powerMode.GetComponent<RectTransform>().DOSizeDelta(new Vector2(1400, 250), 0.2f).SetEase(Ease.Linear);
                    powerMode.Find("PowerModeOnTimeNode").GetComponent<CanvasGroup>().DOFade(0, 0.2f).SetEase(Ease.Linear);
                }
                return;
            }
            // Both branches resend the cached on-time, so toggling the switch keeps the last time
            // the robot reported.
            if (value == false)
            {
                mControl.SetLowPowerConsumption(false, lowPowerTime);
            }
            else {
                mControl.SetLowPowerConsumption(true, lowPowerTime);
            }
        }

        /// <summary>
        /// Maps a picker index to an on-time: 0 to 30, 1 to 60, 2 to 180, 3 to 300, and any other
        /// index falls back to 300. lowPowerTime is not changed here.
        /// </summary>
        public void OnSetPowerModeOnTime(int type)
        {
            int onTime = 300;
            if (type == 0)
            {
                onTime = 30;
            }
            else if (type == 1)
            {
                onTime = 60;
            }
            else if (type == 2)
            {
                onTime = 60 * 3;
            }
            else if (type == 3)
            {
                onTime = 60 * 5;
            }
            // Choosing a time always sends low power as enabled, even if the switch was off.
            mControl.SetLowPowerConsumption(true, onTime);
        }

        public void OnChangeLanguage()
        {
            // Builds one localized entry per enum value, in declaration order.
            List<string> languages = new List<string>();
            foreach (COMMON.BRIRERELLanguageType language in Enum.GetValues(typeof(COMMON.BRIRERELLanguageType)))
            {
                languages.Add(COMMON.Languages.GetTextByKey("setting_language_type_" + language.ToString()));
            }

            // The chosen index is cast directly to the language enum, so each list position must
            // equal the enum's numeric value. The language is saved under "System/Language" as its
            // enum name, and the label and analytics are updated afterwards.
            Action<int> act = (type) =>
            {
                COMMON.Languages.SetCurrentLanguageType((COMMON.BRIRERELLanguageType)type);
                COMMON.SettingManager.SetValue(COMMON.Languages.CurrentLanguageType.ToString(), "System", "Language");
                var sysNode = transform.Find("Viewport/Content");
                sysNode.Find("LanguageNode/CurrentLan").GetComponent<Text>().text = COMMON.Languages.GetTextByKey("setting_language_type_" + COMMON.Languages.CurrentLanguageType.ToString());

                Dictionary<string, string> values = new Dictionary<string, string>();
                values.Add("type", "system_language");
                values.Add("value", type.ToString());
                COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_function_value", values);
            };
            COMMON.InfoShow.ShowMultiSelectPrompt(languages, (int)COMMON.Languages.CurrentLanguageType, act, null, COMMON.Languages.GetTextByKey("setting_system_language_popup_title"));
        }

        public void OnSpeakerLanguageType()
        {

            List<string> languages = new List<string>();
            // zhHant is left out of the speaker list, and value 0 uses its own voice label, as in
            // SystemSpeakerLanguage.
            foreach (COMMON.BRIRERELLanguageType language in Enum.GetValues(typeof(COMMON.BRIRERELLanguageType)))
            {
                if (language == COMMON.BRIRERELLanguageType.zhHant) {
                    continue;
                }
                if ((int)language == 0)
                {
                    languages.Add(COMMON.Languages.GetTextByKey("setting_system_voice_cn_btn"));
                }
                else {
                    languages.Add(COMMON.Languages.GetTextByKey("setting_language_type_" + language.ToString()));
                }
            }

            // Converts a list index back to a language value by skipping the omitted entry.
            // Indexes from 3 up are incremented, e.g. index 2 stays 2 and index 3 becomes 4; this
            // works only if the skipped zhHant has numeric value 3.
            Action<int> act = (type) =>
            {
                if (type >= 3)
                {
                    type += 1;
                }
                var languageType = (COMMON.BRIRERELLanguageType)type;
                // The command is sent and the label updated right away, without waiting for the
                // robot to confirm.
                mControl.SendDeviceSpeakerLanguage(languageType);
                CurrentSystemSpeakerLanguageID = type;
                var sysNode = transform.Find("Viewport/Content");
                if ((int)languageType == 0)
                {
                    sysNode.Find("DeviceLanguageNode/CurrentLan").GetComponent<Text>().text = COMMON.Languages.GetTextByKey("setting_system_voice_cn_btn");
                }
                else
                {
                    sysNode.Find("DeviceLanguageNode/CurrentLan").GetComponent<Text>().text = COMMON.Languages.GetTextByKey("setting_language_type_" + languageType.ToString());
                }
            };
            // The reverse shift for preselection: a stored id of 4 selects list index 3.
            int currentValue = CurrentSystemSpeakerLanguageID;
            if (currentValue >= 3)
            {
                currentValue -= 1;
            }
            COMMON.InfoShow.ShowMultiSelectPrompt(languages, currentValue, act, null, COMMON.Languages.GetTextByKey("setting_system_voice_popup_title"));
        }

        public void OnSpeakerVolume(float value)
        {
            Debug.Log("OnSpeakerVolume:" + value);
            // The slider's float is truncated to a whole number, e.g. 37.9 is sent as 37.
            mControl.SendDeviceSpeakerVolumn((long)value);
        }

        public void OnFirmwareUpgrade()
        {
            // Only raises the firmware upgrade event with true; no connection check is made here.
            COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_Logic_FirmwareUpgrade, true);
        }

        /// <summary>
        /// Each address and calibration opener below follows one pattern: show a prompt and stop
        /// when disconnected, else open the module view and send a usage analytics event.
        /// </summary>
        public void OnMotorAddress()
        {
            if (!mControl.IsConnect())
            {
                COMMON.InfoShow.ShowPrompt(COMMON.Languages.GetTextByKey("motor_address_toast_connect_tip"), null, COMMON.Languages.GetTextByKey("common_popup_normal"));
                return;
            }

            COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_UIView_Open, COMMON.ModuleType.MT_MotorAddress);

            Dictionary<string, string> values = new Dictionary<string, string>();
            values.Add("type", "motor_address");
            COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_usage", values);
        }

        public void OnArmorAddress()
        {
            if (!mControl.IsConnect())
            {
                COMMON.InfoShow.ShowPrompt(COMMON.Languages.GetTextByKey("popup_armor_info2_desc"), null, COMMON.Languages.GetTextByKey("common_popup_normal"));
                return;
            }
            COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_UIView_Open, COMMON.ModuleType.MT_ArmorAddress);

            Dictionary<string, string> values = new Dictionary<string, string>();
            values.Add("type", "armor_address");
            COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_usage", values);
        }

        public void OnGimbalChassisCalibrate()
        {
            if (!mControl.IsConnect())
            {
                COMMON.InfoShow.ShowPrompt(COMMON.Languages.GetTextByKey("setting_system_popup_calibrate_connect_tip"), null, COMMON.Languages.GetTextByKey("common_popup_normal"));
                return;
            }
            COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_UIView_Open, COMMON.ModuleType.MT_GimbalChassisCalibrate);
            Dictionary<string, string> values = new Dictionary<string, string>();
            values.Add("type", "gimbal_chassis_calibrate");
            COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_usage", values);
        }


        //云台地址
        public void OnServoAddress()
        {
            // Reuses the armor address disconnect message rather than a servo-specific one.
            if (!mControl.IsConnect())
            {
                COMMON.InfoShow.ShowPrompt(COMMON.Languages.GetTextByKey("popup_armor_info2_desc"), null, COMMON.Languages.GetTextByKey("common_popup_normal"));
                return;
            }
            COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_UIView_Open, COMMON.ModuleType.MT_ServoAddress);

            Dictionary<string, string> values = new Dictionary<string, string>();
            values.Add("type", "servo_address");
            COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_usage", values);
        }

        //TOF地址
        public void OnTOFAddress()
        {
            if (!mControl.IsConnect())
            {
                COMMON.InfoShow.ShowPrompt(COMMON.Languages.GetTextByKey("popup_armor_info2_desc"), null, COMMON.Languages.GetTextByKey("common_popup_normal"));
                return;
            }
            COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_UIView_Open, COMMON.ModuleType.MT_TOFAddress);

            Dictionary<string, string> values = new Dictionary<string, string>();
            values.Add("type", "tof_address");
            COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_usage", values);
        }
        //扩展板地址
        public void OnSensorAdapterAddress()
        {
            if (!mControl.IsConnect())
            {
                COMMON.InfoShow.ShowPrompt(COMMON.Languages.GetTextByKey("popup_armor_info2_desc"), null, COMMON.Languages.GetTextByKey("common_popup_normal"));
                return;
            }
            COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_UIView_Open, COMMON.ModuleType.MT_SensorAdapterAddress);

            Dictionary<string, string> values = new Dictionary<string, string>();
            values.Add("type", "sensorAdapter_address");
            COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_usage", values);
        }

        #region 机械臂安装
        /// <summary>
        /// Install only needs the robot connection. Uninstall and calibrate also need the arm to be
        /// reported as connected.
        /// </summary>
        public void OnRoboticArmInstall()
        {
            if (!mControl.IsConnect())
            {
                COMMON.InfoShow.ShowPrompt(COMMON.Languages.GetTextByKey("popup_armor_info2_desc"), null, COMMON.Languages.GetTextByKey("common_popup_normal"));
                return;
            }
            COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_UIView_Open, COMMON.ModuleType.MT_RoboticArmInstall);

            Dictionary<string, string> values = new Dictionary<string, string>();
            values.Add("type", "roboticArm_install");
            COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_usage", values);
        }
        #endregion 机械臂安装

        #region 机械臂安装反安装
        public void OnRoboticArmUnInstall()
        {
            if (!mControl.IsConnect())
            {
                COMMON.InfoShow.ShowPrompt(COMMON.Languages.GetTextByKey("popup_armor_info2_desc"), null, COMMON.Languages.GetTextByKey("common_popup_normal"));
                return;
            }
            // The arm flag comes from RoboticArmConnection notifications and is false until the
            // first one arrives.
            if (!IsRoboticArmConnect)
            {
                COMMON.InfoShow.ShowPrompt(COMMON.Languages.GetTextByKey("setting_system_robotic_arm_uninstall_arm_offline"), null, COMMON.Languages.GetTextByKey("common_popup_normal"));
                return;
            }
            // On confirm the waiting overlay is held until the uninstall callback, which then
            // shows a success or failure prompt based on its bool result.
            COMMON.InfoShow.ShowSelectPrompt(COMMON.Languages.GetTextByKey("setting_system_robotic_arm_uninstall_desc1"), () =>
            {
                COMMON.Waitting.Value = true;
                mControl.SendRoboticArmUnInstall((bool res) =>
                {
                    COMMON.Waitting.Value = false;
                    if (res)
                    {
                        COMMON.InfoShow.ShowPrompt(COMMON.Languages.GetTextByKey("setting_system_robotic_arm_unintsall_arm_sucess"), () =>
                        {

                        });
                    }
                    else
                    {
                        COMMON.InfoShow.ShowPrompt(COMMON.Languages.GetTextByKey("setting_system_robotic_arm_uninstall_arm_fail"));
                    }
                });
            });

            // This usage event is sent when the confirmation opens, so it is counted even if the
            // user cancels.
            Dictionary<string, string> values = new Dictionary<string, string>();
            values.Add("type", "roboticArm_uninstall");
            COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_usage", values);
        }
        #endregion 机械臂安装反安装

        #region 机械臂安装校准
        public void OnRoboticArmCalibrate()
        {

            if (!mControl.IsConnect())
            {
                COMMON.InfoShow.ShowPrompt(COMMON.Languages.GetTextByKey("popup_armor_info2_desc"), null, COMMON.Languages.GetTextByKey("common_popup_normal"));
                return;
            }
            if (!IsRoboticArmConnect)
            {
                COMMON.InfoShow.ShowPrompt(COMMON.Languages.GetTextByKey("setting_system_robotic_arm_uninstall_arm_offline"), null, COMMON.Languages.GetTextByKey("common_popup_normal"));
                return;
            }
            COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_UIView_Open, COMMON.ModuleType.MT_RoboticArmCalibrate);

            Dictionary<string, string> values = new Dictionary<string, string>();
            values.Add("type", "roboticArm_calibrate");
            COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_usage", values);
        }
        #endregion

        public void OnSDCardFormat()
        {
            // Checks run in order: connection, card present, not recording. The first that fails
            // shows its prompt and stops.
            if (!mControl.IsConnect())
            {
                COMMON.InfoShow.ShowPrompt(COMMON.Languages.GetTextByKey("setting_system_popup_cardreset_connect_tip"), null, COMMON.Languages.GetTextByKey("common_popup_normal"));
                return;
            }

            if (!isSDCardInsert)
            {
                COMMON.InfoShow.ShowPrompt(COMMON.Languages.GetTextByKey("setting_system_sdcard_not_insert"), null, COMMON.Languages.GetTextByKey("common_popup_normal"));
                return;
            }
            if (isRobotRecording)
            {
                COMMON.InfoShow.ShowPrompt(COMMON.Languages.GetTextByKey("setting_system_sdcardreset_recording"), null, COMMON.Languages.GetTextByKey("common_popup_normal"));
                //机器人录制视频时 禁止格式化
                return;
            }
            // The waiting overlay during formatting is driven by OnCameraSDCardIsFormatting, not
            // by this callback.
            COMMON.InfoShow.ShowSelectPrompt(COMMON.Languages.GetTextByKey("popup_sdformatt_desc"), () => {
                mControl.SendSDCardFormat();//清空我的视频
            }, null, COMMON.Languages.GetTextByKey("setting_system_sdcardreset_btn"));
        }

        public void OnUpgradeGamePad()
        {
            // There is no connection check here. On confirm, the upgrade starts with the cached
            // firmware path, and the row switches to the upgrading text at once, before any
            // progress is reported.
            COMMON.InfoShow.ShowSelectPrompt(COMMON.Languages.GetTextByKey("setting_system_gamepad_upgrade_popup"), () =>
            {
                BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.FirmwareUpgrade.SendStartGamePadFirmwareUpgrade(mGamePadeFirmwarePath);
                var sysNode = transform.Find("Viewport/Content");
                sysNode.Find("FirmwareGamePadNode/Status").gameObject.SetActive(false);
                sysNode.Find("FirmwareGamePadNode/newStatus").gameObject.SetActive(true);
                sysNode.Find("FirmwareGamePadNode/newStatus").GetComponent<TextLanguages>().Key = "setting_system_gamepad_firmware_upgradding";
                COMMON.Toast.MakeMessage(COMMON.Languages.GetTextByKey("setting_system_gamepad_upgrade_start_toast"), COMMON.ToastSheme.Sucess);

            }, null, COMMON.Languages.GetTextByKey("setting_system_gamepad_upgrade_popup_title"), COMMON.Languages.GetTextByKey("setting_system_gamepad_upgrade_popup_cancel_btn"), COMMON.Languages.GetTextByKey("setting_system_gamepad_upgrade_popup_upgrade_btn"));
        }
        #endregion

        public void OnResetTutorial()
        {
            // Resets the tutorial and sets both the guide and program reset statistics to 1.
            COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_ResetTutorial);
            COMMON.Toast.MakeMessage(COMMON.Languages.GetTextByKey("setting_system_reset_tutorial_sucess"), COMMON.ToastSheme.Sucess);

            COMMON.StatisticManager.Set(COMMON.StatisticType.ResetNoviceGuide, 1);
            COMMON.StatisticManager.Set(COMMON.StatisticType.ResetNoviceProgram, 1);
        }

        public void OnGPS(bool value)
        {
            // Unlike OnPrintLog, OnProductImprove and OnMasteryTracker, this handler and
            // OnBRIRERELRobotInfo do not call SaveSettingToXML.
            COMMON.SettingManager.SetValue(value, "System", "GPS");
            Dictionary<string, string> values = new Dictionary<string, string>();
            values.Add("type", "system_gps_info");
            values.Add("value", (value == true ? 1 : 0).ToString());
            COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_function_value", values);
        }

        public void OnBRIRERELRobotInfo(bool value)
        {
            COMMON.SettingManager.SetValue(value, "System", "BRIRERELRobotInfo");
            Dictionary<string, string> values = new Dictionary<string, string>();
            values.Add("type", "system_device_info");
            values.Add("value", (value == true ? 1 : 0).ToString());
            COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_function_value", values);
        }

        public void OnPrintLog(bool value)
        {
            // Saves right after setting, so the value persists even if the app closes before any
            // other save.
            COMMON.SettingManager.SetValue(value, "System", "PrintLog");
            COMMON.SettingManager.SaveSettingToXML();
        }

        public void OnProductImprove(bool value)
        {
            COMMON.SettingManager.SetValue(value, "System", "ProductImprove");
            COMMON.SettingManager.SaveSettingToXML();
        }

        public void OnMasteryTracker(bool value)
        {
            COMMON.SettingManager.SetValue(value, "System", "MasteryTracker");
            COMMON.SettingManager.SaveSettingToXML();
        }

        public void OnPrivacyTerms()
        {
            // Casts the app language enum directly to the server language enum, so the two
            // numbering schemes must match. A null or empty result falls back to the English URL.
            string url = BRIRERELServerURLManager.defaultManager().GetURLStringWithLanguage(BRIRERELServerURL.UserCenterPrivacyPolicy, (BRIRERELServerLanguage)COMMON.Languages.CurrentLanguageType);
            if (string.IsNullOrEmpty(url))
            {
                url = BRIRERELServerURLManager.defaultManager().GetURLStringWithLanguage(BRIRERELServerURL.UserCenterPrivacyPolicy, BRIRERELServerLanguage.English);
            }
            Application.OpenURL(url);
        }
    }
}
