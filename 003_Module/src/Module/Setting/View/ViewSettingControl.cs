/*
 * Runs a scrollable settings panel for control options: fire mode and its safe mode, gyro,
 * pressure touch, reticle, controller type, per-controller sensitivity and chassis movement speed.
 * Each UI callback stores its value through SettingManager or ConfigurationManager, and many also
 * push a parameter to the robot or gamepad through the IControl picked in Init, or emit an
 * analytics event. RefreshUI rebuilds the panel from stored settings and from the control's
 * connection state and device list, and most changes that alter layout run it again. Chassis data
 * also flows from the robot: on connection, GetChassisParam pulls the speed level and
 * per-parameter limits, and the callbacks clamp stored values, set slider ranges and defaults, and
 * pull current values when the level is 4. Awake runs Init before any handler can fire, because
 * the handlers depend on mControl and the cached nodes; OnDestroy removes the two event handlers
 * that Init registers.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using BRIREREL;
using BRIREREL.Foundations;
using COMMON;
using Base.CONTROL;
using Base.TOOL;

namespace Module.Setting.View
{
    /// <summary>
    /// Expects a child "Viewport/Content" that holds the named setting rows. Every lookup goes
    /// through Transform.Find, so renaming a row in the prefab breaks the matching path string
    /// here. The public On* methods are meant to be bound to UI events such as toggles, sliders and
    /// tap toggles.
    /// </summary>
    public class ViewSettingControl : MonoBehaviour
    {
        /// <summary>
        /// Chosen once in Init from GlobeValue.IsSimulator, so an emulator session and a real
        /// session talk to different controllers. Every device read, write and connection check in
        /// this class goes through it.
        /// </summary>
        IControl mControl;

        /// <summary>
        /// Stored controller id from 0 to 3. It is appended to every per-controller sensitivity
        /// key, so "Control/MoveFBSensitivity" with id 3 becomes "Control/MoveFBSensitivity3".
        /// UpdateGamePadParme also uses it as a gate. Its numbering differs from the ControllerNode
        /// tap toggle index; see OnControllerType.
        /// </summary>
        int mControltype;

        /// <summary>
        /// Parallel to mChassisSpeedDefaultString and to the parameter order SetChassisParae
        /// expects: 0 forward speed, 1 backward speed, 2 acceleration, 3 brake acceleration, 4
        /// sideways speed, 5 sideways acceleration, 6 sideways brake acceleration.
        /// OnGetDJIMCConfigParamValue replaces entries with half of the limit the robot reports, so
        /// these literals hold only until limits arrive.
        /// </summary>
        float[] mChassisSpeedDefault = new float[]{1.5f,1.5f,50,50,1.5f,50,50};
        /// <summary>
        /// Setting names without the "Control/" prefix that OnChassisSpeedDefault adds. The order
        /// must match mChassisSpeedDefault index for index.
        /// </summary>
        string[] mChassisSpeedDefaultString = new string[] { "ChassisMoveFSpeed", "ChassisMoveBSpeed", "ChassisMoveACCSpeed", "ChassisMoveBrakeACCSpeed", "ChassisLandMoveSpeed", "ChassisLandMoveACCSpeed", "ChassisLandMoveBrakeACCSpeed"};

        /// <summary>
        /// Last fire-mode value received by GunWaterGunFireMode; it holds only that handler's most
        /// recent argument.
        /// </summary>
        BRIRERELWaterGunFireModeParamValue mCurrentGunFireModeParamValue;

        /// <summary>
        /// Cached in Init because RefreshUI and OnGyro toggle these rows often. They are the rows
        /// that the gamepad controller type (id 2) hides.
        /// </summary>
        private GameObject mGyroNode = null;
        private GameObject mGyroSensitivityNode = null;
        private GameObject mForceTouchNode = null;
        private GameObject mForceTouchSensitivityNode = null;
        private GameObject mHandheldVibrateNode = null;

        // 控制器灵敏度专家模式倍数
        private const int mSensitivityFactor = 1;
        // 云台专家模式倍数
        private const int mGimbalSensitivityFactor = 2;

        /// <summary>
        /// Three nine-entry tables, one per speed preset. OnMoveSpeed picks a table by type and
        /// sends the entry at each index with the key at the same index of moveSpeedKeys, so all
        /// three tables and that key list must stay in the same order.
        /// </summary>
        float[] fastSpeeds = {2.5084f, 2.9249f, 632.7f, 36.535f, 35.977f, 542.3f, 69.271f, 86.192f, 1000.0f};
        float[] middleSpeeds = {1.5789f, 1.7592f, 632.7f, 16.055f, 18.147f, 800.0f, 59.61f, 58.791f, 1000.0f};
        float[] slowSpeeds = {0.8764f, 1.2277f, 632.7f, 38.069f, 39.07f, 800.0f, 54.94f, 54.626f, 1000.0f};

        /// <summary>
        /// Keys paired index by index with the speed tables. OnMoveSpeed casts each entry to
        /// BRIRERELKeys and reads indices 0 to MoveSpeedParamsNumber - 1.
        /// </summary>
        Enum[] moveSpeedKeys = { };

        /// <summary>
        /// Loop bound for OnMoveSpeed. It equals the length of each speed table.
        /// </summary>
        const int MoveSpeedParamsNumber = 9;

        // 慢速模式分割值
        const float slowSpeedMax = 0.9f;
        // 中速模式分割值
        const float middleSpeedMax = 1.6f;
        // 快速模式分割值
        const float fastSpeedMax = 2.6f;

        void Awake()
        {
            // Init runs in Awake rather than Start, so mControl, the cached nodes and the event
            // handlers exist before any other component's Start or a UI callback can reach this
            // panel.
            Init();
        }

        void Start()
        {
            // Passing true includes inactive children, so scroll areas inside rows that are hidden
            // at this moment also get the shared sensitivity.
            var scrollRects = transform.GetComponentsInChildren<ScrollRect>(true);
            foreach (var item in scrollRects)
            {
                item.scrollSensitivity = GlobeValue.DefaultScrollSensitivity;
            }
        }

        void OnDestroy()
        {
            // Pairs with the two Register calls in Init. Without these calls the event bus would
            // keep calling handlers on a destroyed component.
            EventMachine.Unregister(CommonEventID.Event_RobotIsConnect, OnRobomasterConnection);
            EventMachine.Unregister(CommonEventID.Event_GamePadIsConnect, OnGamePadConnect);
        }

        void Init()
        {
            // Init requires these five rows; if any is missing, .gameObject throws on the null
            // result and Init stops before it registers events.
            var sumView = transform.Find("Viewport/Content");

            mGyroNode = sumView.Find("GyroNode").gameObject;
            mGyroSensitivityNode = sumView.Find("GyroSensitivityNode").gameObject;
            mForceTouchNode = sumView.Find("ForceTouchNode").gameObject;
            mForceTouchSensitivityNode = sumView.Find("ForceTouchSensitivityNode").gameObject;
            mHandheldVibrateNode = sumView.Find("HandheldVibrateNode").gameObject;

            // The emulator path and the real path return different controllers. Everything else in
            // this class treats them the same way.
            mControl = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.Emulator : ConnectMode.Real);

            // Handlers are registered before the state request just below, so a reply raised
            // during that request can already reach OnRobomasterConnection or OnGamePadConnect.
            EventMachine.Register(CommonEventID.Event_RobotIsConnect, OnRobomasterConnection);
            EventMachine.Register(CommonEventID.Event_GamePadIsConnect, OnGamePadConnect);

            // Asks through the event bus for the current robot connection state. If the answer
            // comes back as Event_RobotIsConnect, OnRobomasterConnection pulls the chassis
            // parameters.
            EventMachine.SendEvent(CommonEventID.Event_GetRobotIsConnect);

            // The first draw uses only stored settings and the connection state known at this
            // point; later connection events redraw or pull more data.
            RefreshUI();
        }

        void RefreshUI()
        {
            // Rebuilds every row from storage. Several rows are switched on or off more than once
            // in this method, and the checks near the end (device list, iPhone, connection) run
            // last and decide the final visibility.
            var sumView = transform.Find("Viewport/Content");

            // 控制
            // 水枪模式
            int type = ConfigurationManager.GetValue<int>("SinglePlayerConfigurationData/JudgeConfiguration/Gun/value");
            // The tap toggle index is the inverse of the stored Gun value: Gun 0 shows index 1 and
            // Gun 1 shows index 0. OnGunFireType writes Gun using the same inverse mapping.
            sumView.Find("WaterGunModeNode/TapToggle").GetComponent<TapToggle>().SetType(type == 0 ? 1 : 0);
            // When Gun is 0 the row grows to 340 high; otherwise it shrinks to 166. This is
            // animated over 0.2 s even on the first draw.
            sumView.Find("WaterGunModeNode").GetComponent<RectTransform>().DOSizeDelta(new Vector2(1400, type == 0 ? 340 : 166), 0.2f).SetEase(Ease.OutCubic);
            // The reported fire mode uses the toggle index, not the stored Gun value.
            EventMachine.SendEvent(CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_function_value", new Dictionary<string, string>() { { "type", "control_firing_mode" }, { "value", (type == 0 ? 1 : 0).ToString() } });
            // 防误触发
            var value = SettingManager.GetValue<bool>("Control/SafeMode");
            sumView.Find("WaterGunModeNode/SafeModeNode/SwitchButton").GetComponent<Toggle>().isOn = value;
            // The safe mode value is reported only when Gun is 1, which is the case that shows
            // toggle index 0.
            if (type == 1) {
              EventMachine.SendEvent(CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_function_value", new Dictionary<string, string>() { { "type", "control_safemode"}, {"value", value == true ? "1" : "0"} });
            }
            // 陀螺仪
            value = SettingManager.GetValue<bool>("Control/Gyro");
            // From here until the HandheldVibrate read near the end, value holds the gyro switch.
            // The controller branches below reuse it to show the gyro sensitivity row.
            sumView.Find("GyroNode/SwitchButton").GetComponent<Toggle>().isOn = value;
            // 陀螺仪灵敏度
            int value_temp = SettingManager.GetValue<int>("Control/GyroSensitivity");
            // The stored int goes straight into the slider; no range clamping happens here.
            sumView.Find("GyroSensitivityNode/Slider").GetComponent<Slider>().value = value_temp;
            // 重按
            var forceTouchValue = SettingManager.GetValue<bool>("Control/ForceTouch");
            sumView.Find("ForceTouchNode/SwitchButton").GetComponent<Toggle>().isOn = forceTouchValue;
            // 重按灵敏度
            value_temp = SettingManager.GetValue<int>("Control/ForceTouchSensitivity");
            sumView.Find("ForceTouchSensitivityNode/Slider").GetComponent<Slider>().value = value_temp;

            // 准星类型
            int typeAB = 0;
            // Only the stored values 0 and 1 select a toggle. Any other value leaves both toggles
            // as they were, and the analytics event below then reports 0.
            if (SettingManager.GetValue<int>("Display/ReticleType") == 0) {
                sumView.Find("ReticleTypeNode/TypeA").GetComponent<Toggle>().isOn = true;
                typeAB = 0;
            }else if(SettingManager.GetValue<int>("Display/ReticleType") == 1) {
                sumView.Find("ReticleTypeNode/TypeB").GetComponent<Toggle>().isOn = true;
                typeAB = 1;
            }
            EventMachine.SendEvent(CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_function_value", new Dictionary<string, string>() { { "type", "control_sight_type" }, { "value", typeAB.ToString() } });

            BRIRERELAppPage appPage = mControl.GetCurrState();
            // This visibility is provisional. The device-list check further down sets
            // MoveSpeedNode again, and that later setting wins.
            if (appPage == BRIRERELAppPage.WholeBodyInteractionPage1 || appPage == BRIRERELAppPage.WholeBodyInteractionPage2)
            {
                sumView.Find("MoveSpeedNode").gameObject.SetActive(true);
            }
            else {
                sumView.Find("MoveSpeedNode").gameObject.SetActive(false);
            }

            // The stored id drives both the tap toggle and the per-controller key suffix used
            // below.
            mControltype = SettingManager.GetValue<int>("Control/Controller");


            // Id 0 shows toggle index 0, id 1 shows index 3, id 2 shows index 2 and id 3 shows
            // index 1, which is the inverse of OnControllerType. Only id 2 hides the gyro,
            // pressure touch, vibration, spacer and move sensitivity rows.
            if (mControltype == 0)
            {
                sumView.Find("ControllerNode/TapToggle").GetComponent<TapToggle>().SetType(0);

                mGyroNode.SetActive(true);
                // value still holds the gyro switch read above, so the sensitivity row appears
                // only when the gyro is on.
                mGyroSensitivityNode.SetActive(value);
                mForceTouchNode.SetActive(true);
                mForceTouchSensitivityNode.SetActive(true);
                mHandheldVibrateNode.SetActive(true);

                sumView.Find("EmptyNode4").gameObject.SetActive(true);
                sumView.Find("EmptyNode5").gameObject.SetActive(true);

                sumView.Find("SensitivityNode/MoveNode/MoveLRNode").gameObject.SetActive(true);
                sumView.Find("SensitivityNode/MoveNode/MoveFBNode").gameObject.SetActive(true);
            }
            else if (mControltype == 1)
            {
                sumView.Find("ControllerNode/TapToggle").GetComponent<TapToggle>().SetType(3);

                mGyroNode.SetActive(true);
                mGyroSensitivityNode.SetActive(value);
                mForceTouchNode.SetActive(true);
                mForceTouchSensitivityNode.SetActive(true);
                mHandheldVibrateNode.SetActive(true);

                sumView.Find("EmptyNode4").gameObject.SetActive(true);
                sumView.Find("EmptyNode5").gameObject.SetActive(true);

                sumView.Find("SensitivityNode/MoveNode/MoveLRNode").gameObject.SetActive(true);
                sumView.Find("SensitivityNode/MoveNode/MoveFBNode").gameObject.SetActive(true);

            }
            else if (mControltype == 2)
            {
                sumView.Find("ControllerNode/TapToggle").GetComponent<TapToggle>().SetType(2);

                mGyroNode.SetActive(false);
                // This row still follows the gyro switch even though the gyro row itself is hidden
                // for id 2.
                mGyroSensitivityNode.SetActive(value);
                mForceTouchNode.SetActive(false);
                mForceTouchSensitivityNode.SetActive(false);
                mHandheldVibrateNode.SetActive(false);

                sumView.Find("EmptyNode4").gameObject.SetActive(false);
                sumView.Find("EmptyNode5").gameObject.SetActive(false);

                sumView.Find("SensitivityNode/MoveNode/MoveLRNode").gameObject.SetActive(false);
                sumView.Find("SensitivityNode/MoveNode/MoveFBNode").gameObject.SetActive(false);

            }
            else if (mControltype == 3)
            {
                sumView.Find("ControllerNode/TapToggle").GetComponent<TapToggle>().SetType(1);

                mGyroNode.SetActive(true);
                mGyroSensitivityNode.SetActive(value);
                mForceTouchNode.SetActive(true);
                mForceTouchSensitivityNode.SetActive(true);
                mHandheldVibrateNode.SetActive(true);

                sumView.Find("EmptyNode4").gameObject.SetActive(true);
                sumView.Find("EmptyNode5").gameObject.SetActive(true);

                sumView.Find("SensitivityNode/MoveNode/MoveLRNode").gameObject.SetActive(true);
                sumView.Find("SensitivityNode/MoveNode/MoveFBNode").gameObject.SetActive(true);

            }
            // Reports the stored controller id, not the toggle index.
            EventMachine.SendEvent(CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_function_value", new Dictionary<string, string>() { { "type", "control_control_mode" }, { "value", mControltype.ToString() } });
            
            // The sensitivity mode is stored per controller; for example, controller 2 reads
            // "Control/SensitivityMode2".
            var sensitivityType = SettingManager.GetValue<int>("Control/SensitivityMode" + mControltype);
            sumView.Find("SensitivityNode/TapToggle").GetComponent<TapToggle>().SetType(sensitivityType);
            var sensitivityNodeTrans = sumView.Find("SensitivityNode").GetComponent<RectTransform>();
            var sensitivityMoveNodeTrans = sumView.Find("SensitivityNode/MoveNode").GetComponent<CanvasGroup>();

            var sensitivityModeValue = 0;
            // Mode 0 collapses the panel to 138 high with the slider group transparent. Any other
            // value expands it to 688 with the group visible. The sizes are set directly with no
            // tween, unlike OnSensitivityMode.
            if (sensitivityType == 0)
            {
                sensitivityNodeTrans.sizeDelta = new Vector2(1400, 138);
                sensitivityMoveNodeTrans.alpha = 0;

                sensitivityModeValue = 0;
            }
            else
            {
                sensitivityNodeTrans.sizeDelta = new Vector2(1400, 688);
                sensitivityMoveNodeTrans.alpha = 1;

                sensitivityModeValue = 1;
            }

            EventMachine.SendEvent(CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_function_value", new Dictionary<string, string>() { { "type", "control_sensitivity" }, { "value", sensitivityModeValue.ToString() } });

            // The four sliders show the current values for the active controller. In mode 0,
            // OnSensitivityMode has set these values to 50.
            value_temp = SettingManager.GetValue<int>("Control/MoveFBSensitivity" + mControltype);
            sumView.Find("SensitivityNode/MoveNode/MoveFBNode/Slider").GetComponent<Slider>().value = value_temp;
            value_temp = SettingManager.GetValue<int>("Control/MoveLRSensitivity" + mControltype);
            sumView.Find("SensitivityNode/MoveNode/MoveLRNode/Slider").GetComponent<Slider>().value = value_temp;
            value_temp = SettingManager.GetValue<int>("Control/GimbalYawSensitivity" + mControltype);
            sumView.Find("SensitivityNode/MoveNode/GimbalYawNode/Slider").GetComponent<Slider>().value = value_temp;
            value_temp = SettingManager.GetValue<int>("Control/GimbalPitchSensitivity" + mControltype);
            sumView.Find("SensitivityNode/MoveNode/GimbalPitchNode/Slider").GetComponent<Slider>().value = value_temp;

            // Pressure-touch rows appear only on iPhone models whose input reports pressure
            // support. On any other device they are hidden whatever the controller branch above
            // set.
            if (SystemInfo.deviceModel.ToLower().StartsWith("iphone"))
            {
                sumView.Find("ForceTouchNode").gameObject.SetActive(Input.touchPressureSupported);
                sumView.Find("ForceTouchSensitivityNode").gameObject.SetActive(Input.touchPressureSupported);
                EventMachine.SendEvent(CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_function_value", new Dictionary<string, string>() { { "type", "control_3d_touch" }, { "value", forceTouchValue == true ? "1" : "0" } });
            }
            else {
                sumView.Find("ForceTouchNode").gameObject.SetActive(false);
                sumView.Find("ForceTouchSensitivityNode").gameObject.SetActive(false);
            }

            // 手持震动
            value = SettingManager.GetValue<bool>("Control/HandheldVibrate");
            sumView.Find("HandheldVibrateNode/SwitchButton").GetComponent<Toggle>().isOn = value;

            // 是否连接机器人
            var workingDeviceIDList = mControl.GetWorkingDeviceIDList();
            // A working Sentinal or Egde device hides MoveSpeedNode; any other device list shows
            // it. This overrides the page check earlier in the method.
            if (workingDeviceIDList.Contains(BRIRERELRobotDeviceType.Sentinal) || workingDeviceIDList.Contains(BRIRERELRobotDeviceType.Egde) )
            {
                transform.Find("Viewport/Content/MoveSpeedNode").gameObject.SetActive(false);
            }
            else {
                transform.Find("Viewport/Content/MoveSpeedNode").gameObject.SetActive(true);

            }
            // The gun, reticle and pressure-touch rows are hidden only when connected without a
            // water gun. When disconnected, the gun and reticle rows are shown.
            if(mControl.IsConnect() == true && !workingDeviceIDList.Contains(BRIRERELRobotDeviceType.WaterGun))
            {
                transform.Find("Viewport/Content/WaterGunModeNode").gameObject.SetActive(false);
                transform.Find("Viewport/Content/ReticleTypeNode").gameObject.SetActive(false);
                transform.Find("Viewport/Content/ReticleOffsetNode").gameObject.SetActive(false);

                sumView.Find("ForceTouchNode").gameObject.SetActive(false);
                sumView.Find("ForceTouchSensitivityNode").gameObject.SetActive(false);

                
            }
            else {
                transform.Find("Viewport/Content/WaterGunModeNode").gameObject.SetActive(true);
                transform.Find("Viewport/Content/ReticleTypeNode").gameObject.SetActive(true);
                transform.Find("Viewport/Content/ReticleOffsetNode").gameObject.SetActive(true);
            }

            // The gimbal pitch slider is hidden only when connected without a gimbal; when
            // disconnected it stays visible.
            if (mControl.IsConnect() == true && !workingDeviceIDList.Contains(BRIRERELRobotDeviceType.Gimbal))
            {
                transform.Find("Viewport/Content/SensitivityNode/MoveNode/GimbalPitchNode").gameObject.SetActive(false);
            }
            else {
                transform.Find("Viewport/Content/SensitivityNode/MoveNode/GimbalPitchNode").gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// The first pull returns the speed level to SystemChassisSpeedLevel. The other seven
        /// return limit records to OnGetDJIMCConfigParamValue, one per chassis parameter, in the
        /// same set as SetChassisParae. The order in which the replies arrive decides whether the
        /// level 4 value pulls run before or after the limits are applied.
        /// </summary>
        void GetChassisParam() {
            mControl.PullValue(DJIMCParamManager.ParamKeys.maxChasDancPowerLimit, SystemChassisSpeedLevel);
            mControl.PullValue(DJIMCConfigParamKeys.getChasMaxFSpeed, OnGetDJIMCConfigParamValue);
            mControl.PullValue(DJIMCConfigParamKeys.getChasMaxBSpeed, OnGetDJIMCConfigParamValue);
            mControl.PullValue(DJIMCConfigParamKeys.getChasLandMaxSpeed, OnGetDJIMCConfigParamValue);
            mControl.PullValue(DJIMCConfigParamKeys.getChasMaxAccSpeed, OnGetDJIMCConfigParamValue);
            mControl.PullValue(DJIMCConfigParamKeys.getChasLandMaxAccSpeed, OnGetDJIMCConfigParamValue);
            mControl.PullValue(DJIMCConfigParamKeys.getChasBMaxAccSpeed, OnGetDJIMCConfigParamValue);
            mControl.PullValue(DJIMCConfigParamKeys.getChasLandBMaxAccSpeed, OnGetDJIMCConfigParamValue);


        }

        // 水枪开火模式
        public void OnGunFireType(int type)
        {
            Debug.Log("OnGunFireType:" + type);
            // Tap index 0 writes Gun 1, which is the inverse mapping RefreshUI uses. It also turns
            // ArmorEnable off and redraws at once, with no prompt.
            if (type == 0)
            {
                ConfigurationManager.SetValue(0, "SinglePlayerConfigurationData/JudgeConfiguration/ArmorEnable/value");
                ConfigurationManager.SetValue(1, "SinglePlayerConfigurationData/JudgeConfiguration/Gun/value");
                RefreshUI();
            }
            else if(type == 1)
            {

                // Switching to index 1 depends on whether a water gun is working. With one, the
                // user is asked to confirm; without one, the user is told and the toggle is put
                // back.
                if (mControl.GetWorkingDeviceIDList().Contains(BRIRERELRobotDeviceType.WaterGun))
                {
                    // The first callback commits Gun 0 and turns ArmorEnable on only when
                    // BloodCalcEnable is 1. The second puts the toggle back to index 0. Both
                    // redraw.
                    InfoShow.ShowSelectPrompt(Languages.GetTextByKey("popup_guntype_watergun_warring_desc"), () =>
                    {
                        if (ConfigurationManager.GetValue<int>("SinglePlayerConfigurationData/JudgeConfiguration/BloodCalcEnable/value") == 1)
                        {
                            ConfigurationManager.SetValue(1, "SinglePlayerConfigurationData/JudgeConfiguration/ArmorEnable/value");
                        }

                        ConfigurationManager.SetValue(0, "SinglePlayerConfigurationData/JudgeConfiguration/Gun/value");
                        RefreshUI();
                    }, () =>
                    {
                        transform.Find("Viewport/Content").Find("WaterGunModeNode/TapToggle").GetComponent<TapToggle>().SetType(0);
                        RefreshUI();
                    },
                        Languages.GetTextByKey("popup_guntype_watergun_warring_title"),
                        Languages.GetTextByKey("popup_guntype_watergun_warring_cancel_btn"),
                        Languages.GetTextByKey("popup_guntype_watergun_warring_ok_btn"));
                }
                else {
                    // The prompt callback resets the toggle to index 0. RefreshUI just below runs
                    // at once, without waiting for the prompt, and draws from the unchanged Gun
                    // value.
                    InfoShow.ShowPrompt(Languages.GetTextByKey("popup_guntype_noconect_desc"),
                        () => 
                        {
                            transform.Find("Viewport/Content").Find("WaterGunModeNode/TapToggle").GetComponent<TapToggle>().SetType(0);
                        },
                        Languages.GetTextByKey("popup_guntype_noconect_title"),
                        "");
                    RefreshUI();
                }
            }
            // Runs on every call, whatever the type, and before any prompt is answered. Each
            // fire-mode change therefore turns safe mode back on.
            SettingManager.SetValue(true, "Control/SafeMode");
        }

        // 开火模式 防误触
        public void OnGunFireSafeMode(bool value)
        {
            // Only stores and reports the value. The toggle already shows it, so no redraw is
            // needed.
            SettingManager.SetValue(value, "Control/SafeMode");
            EventMachine.SendEvent(CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_function_value", new Dictionary<string, string>() { { "type", "control_safemode" }, { "value", (value == true ? 1 : 0).ToString() } });
        }


        // 准心样式
        public void OnReticleType(int type) {
            // Stores the reticle index that RefreshUI reads back; only 0 and 1 are mapped to
            // toggles there.
            SettingManager.SetValue(type, "Display/ReticleType");
            EventMachine.SendEvent(CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_function_value", new Dictionary<string, string>() { { "type", "control_sight_type" }, { "value", type.ToString() } });
        }

        // 准心偏移
        public void OnOpenReticleSettingView()
        {
            // The offset view opens only while the robot is connected; otherwise the user gets a
            // notice and nothing changes.
            if (!mControl.IsConnect()) {
                InfoShow.ShowPrompt(Languages.GetTextByKey("setting_display_coordinate_desc_connect_tip"), null,Languages.GetTextByKey("common_popup_normal"), "");
                return;
            }

            // The view is looked up two levels up the hierarchy, so this panel must stay nested at
            // that depth beside ReticleSettingView.
            var go = transform.parent.parent.Find("ReticleSettingView").gameObject;
            if (go != null)
            {
                go.SetActive(true);
            }
        }

        // 底盘速度归中
        public void OnChassisSpeedDefault() {
            // Loops over the name array and indexes the value array with the same index, so both
            // arrays must have the same length.
            for (int i = 0; i < mChassisSpeedDefaultString.Length; i++)
            {
                SettingManager.SetValue(mChassisSpeedDefault[i], "Control/" + mChassisSpeedDefaultString[i]);
            }
            // Sends the values to the robot and moves the sliders. If limits have arrived, each
            // value is half of its reported maximum, for example 1.5 for a maximum of 3.
            SetChassisParae(mChassisSpeedDefault);
        }
        
        // 速度模式
        public void OnSpeedType(int type)
        {
            var sumView = transform.Find("Viewport/Content");
            var sensitivityNodeTrans = sumView.Find("MoveSpeedNode").GetComponent<RectTransform>();
            var sensitivityMoveNodeTrans = sumView.Find("MoveSpeedNode/MoveNode").GetComponent<CanvasGroup>();
            // Types 0 to 2 collapse the panel to 138 high and fade out the custom sliders. Only
            // type 3 expands it to 976 and shows them, all tweened over 0.2 s.
            if (type == 0) {
                sensitivityNodeTrans.DOSizeDelta(new Vector2(1400, 138), 0.2f).SetEase(Ease.OutCubic);
                sensitivityMoveNodeTrans.DOFade(0, 0.2f).SetEase(Ease.OutCubic);
                sensitivityMoveNodeTrans.transform.DOLocalMoveY(-100, 0.2f).SetEase(Ease.OutCubic);
            }
            else if(type == 1)
            {
                sensitivityNodeTrans.DOSizeDelta(new Vector2(1400, 138), 0.2f).SetEase(Ease.OutCubic);
                sensitivityMoveNodeTrans.DOFade(0, 0.2f).SetEase(Ease.OutCubic);
                sensitivityMoveNodeTrans.transform.DOLocalMoveY(-100, 0.2f).SetEase(Ease.OutCubic);
            }
            else if (type == 2)
            {
                sensitivityNodeTrans.DOSizeDelta(new Vector2(1400, 138), 0.2f).SetEase(Ease.OutCubic);
                sensitivityMoveNodeTrans.DOFade(0, 0.2f).SetEase(Ease.OutCubic);
                sensitivityMoveNodeTrans.transform.DOLocalMoveY(-100, 0.2f).SetEase(Ease.OutCubic);

            }
            else if (type == 3)
            {
                sensitivityNodeTrans.DOSizeDelta(new Vector2(1400, 976), 0.2f).SetEase(Ease.OutCubic);
                sensitivityMoveNodeTrans.DOFade(1, 0.2f).SetEase(Ease.OutCubic);
                sensitivityMoveNodeTrans.transform.DOLocalMoveY(-150, 0.2f).SetEase(Ease.OutCubic);
            }

            // The robot's speed level is one higher than the tap index, so tap 3 sends level 4.
            // SystemChassisSpeedLevel subtracts 1 going the other way.
            mControl.SendSystemChassisSpeedLevel(type + 1);

            // At level 4 the stored custom values are sent again, so the robot uses them at once
            // instead of whatever it held before.
            if (type == 3) {
                var value1 = SettingManager.GetValue<float>("Control/ChassisMoveFSpeed");
                var value2 = SettingManager.GetValue<float>("Control/ChassisMoveBSpeed");
                var value3 = SettingManager.GetValue<float>("Control/ChassisMoveACCSpeed");
                var value4 = SettingManager.GetValue<float>("Control/ChassisMoveBrakeACCSpeed");
                var value5 = SettingManager.GetValue<float>("Control/ChassisLandMoveSpeed");
                var value6 = SettingManager.GetValue<float>("Control/ChassisLandMoveACCSpeed");
                var value7 = SettingManager.GetValue<float>("Control/ChassisLandMoveBrakeACCSpeed");
                SetChassisParae(new float[]{ value1, value2, value3, value4, value5, value6, value7 });
            }

            EventMachine.SendEvent(CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_function_value", new Dictionary<string, string>() { { "type", "control_move_speed" }, { "value", type.ToString() } });
        }

        /// <summary>
        /// pParams must hold seven values in mChassisSpeedDefault order. Each one goes to the robot
        /// and to the matching slider.
        /// </summary>
        void SetChassisParae(float[] pParams) {
            mControl.SendSystemChassisParam(DJIMCParamManager.ParamKeys.chasMaxFSpeed, pParams[0]);
            mControl.SendSystemChassisParam(DJIMCParamManager.ParamKeys.chasMaxBSpeed, pParams[1]);
            mControl.SendSystemChassisParam(DJIMCParamManager.ParamKeys.chasMaxAcc, pParams[2]);
            mControl.SendSystemChassisParam(DJIMCParamManager.ParamKeys.chasBrakeMaxAcc, pParams[3]);

            mControl.SendSystemChassisParam(DJIMCParamManager.ParamKeys.chasMaxSideSpeed, pParams[4]);
            mControl.SendSystemChassisParam(DJIMCParamManager.ParamKeys.chasMaxSideMaxAcc, pParams[5]);
            mControl.SendSystemChassisParam(DJIMCParamManager.ParamKeys.chasMaxSideBrakeMaxAcc, pParams[6]);

            Transform sumView = transform.Find("Viewport/Content");
            sumView.Find("MoveSpeedNode/MoveNode/MoveFNode/Slider").GetComponent<UICustomSlider>().SetValue(pParams[0]);
            sumView.Find("MoveSpeedNode/MoveNode/MoveBNode/Slider").GetComponent<UICustomSlider>().SetValue(pParams[1]);
            sumView.Find("MoveSpeedNode/MoveNode/AccNode/Slider").GetComponent<UICustomSlider>().SetValue(pParams[2]);
            sumView.Find("MoveSpeedNode/MoveNode/BrakeAccNode/Slider").GetComponent<UICustomSlider>().SetValue(pParams[3]);
            sumView.Find("MoveSpeedNode/MoveNode/MoveLandspaceNode/Slider").GetComponent<UICustomSlider>().SetValue(pParams[4]);
            sumView.Find("MoveSpeedNode/MoveNode/LandAccNode/Slider").GetComponent<UICustomSlider>().SetValue(pParams[5]);
            sumView.Find("MoveSpeedNode/MoveNode/LandBrakeAccNode/Slider").GetComponent<UICustomSlider>().SetValue(pParams[6]);
        }

        /// <summary>
        /// Each chassis slider handler sends its value to the robot, then stores it under the name
        /// that OnSpeedType and OnGetDJIMCParamValue use for the same parameter.
        /// </summary>
        public void OnChassisMoveFrontSpeed(float value)
        {
            mControl.SendSystemChassisParam(DJIMCParamManager.ParamKeys.chasMaxFSpeed, value);
            SettingManager.SetValue(value, "Control/ChassisMoveFSpeed");
        }

        public void OnChassisMoveBackSpeed(float value)
        {
            mControl.SendSystemChassisParam(DJIMCParamManager.ParamKeys.chasMaxBSpeed, value);
            SettingManager.SetValue(value, "Control/ChassisMoveBSpeed");
        }

       public void OnChassisMoveACCSpeed(float value)
        {
            mControl.SendSystemChassisParam(DJIMCParamManager.ParamKeys.chasMaxAcc, value);
            SettingManager.SetValue(value, "Control/ChassisMoveACCSpeed");
        }

        public void OnChassisMoveBrakeACCSpeed(float value)
        {
            mControl.SendSystemChassisParam(DJIMCParamManager.ParamKeys.chasBrakeMaxAcc, value);
            SettingManager.SetValue(value, "Control/ChassisMoveBrakeACCSpeed");
        }


        public void OnChassisLandSpaceSpeed(float value)
        {
            mControl.SendSystemChassisParam(DJIMCParamManager.ParamKeys.chasMaxSideSpeed, value);
            SettingManager.SetValue(value, "Control/ChassisLandMoveSpeed");
        }

        public void OnChassisLandSpaceACCSpeed(float value)
        {
            mControl.SendSystemChassisParam(DJIMCParamManager.ParamKeys.chasMaxSideMaxAcc, value);
            SettingManager.SetValue(value, "Control/ChassisLandMoveACCSpeed");
        }

        public void OnChassisLandSpaceBrakeACCSpeed(float value)
        {
            mControl.SendSystemChassisParam(DJIMCParamManager.ParamKeys.chasMaxSideBrakeMaxAcc, value);
            SettingManager.SetValue(value, "Control/ChassisLandMoveBrakeACCSpeed");
        }

        /// <summary>
        /// Converts the ControllerNode tap index to the stored controller id: 0 to 0, 1 to 3, 2 to
        /// 2, 3 to 1. RefreshUI applies the inverse.
        /// </summary>
        public void OnControllerType(int type)
        {
            // An index outside 0 to 3 falls back to id 0.
            mControltype = 0;
            if (type == 0)
            {
                mControltype = 0;
            }
            else if (type == 1)
            {
                mControltype = 3;
            }
            else if (type == 2)
            {
                mControltype = 2;
            }
            else if (type == 3)
            {
                mControltype = 1;
            }
            // The redraw reloads the sensitivity mode and sliders under the new id suffix, since
            // each controller keeps its own values.
            SettingManager.SetValue(mControltype, "Control/Controller");
            RefreshUI();
        }

        // 灵敏度调节
        public void OnSensitivityMode(int type) {

            var sumView = transform.Find("Viewport/Content");
            var sensitivityNodeTrans = sumView.Find("SensitivityNode").GetComponent<RectTransform>();
            var sensitivityMoveNodeTrans = sumView.Find("SensitivityNode/MoveNode").GetComponent<CanvasGroup>();
            // Mode 0 sets the current values to 50 but leaves the "Custom" keys alone, so
            // switching back to mode 1 restores the user's last custom values.
            if (type == 0)
            {
                // The suffix makes the mode per controller; with id 3 the key is
                // "Control/SensitivityMode3".
                SettingManager.SetValue(0, "Control/SensitivityMode" + mControltype);

                SettingManager.SetValue(50, "Control/MoveFBSensitivity" + mControltype);
                SettingManager.SetValue(50, "Control/MoveLRSensitivity" + mControltype);
                SettingManager.SetValue(50, "Control/GimbalYawSensitivity" + mControltype);
                SettingManager.SetValue(50, "Control/GimbalPitchSensitivity" + mControltype);

                // Both gamepad ratios reset to 1 × mSensitivityFactor, which is 1. They reach the
                // device only when the controller id is 3.
                UpdateGamePadParme(BRIRERELKeys.GamePad_AltitudeLinearRatio, new BRIRERELFloatParamValue(1 * mSensitivityFactor));
                UpdateGamePadParme(BRIRERELKeys.GamePad_YawRotationRatio, new BRIRERELFloatParamValue(1 * mSensitivityFactor));

                sensitivityNodeTrans.DOSizeDelta(new Vector2(1400, 138), 0.2f).SetEase(Ease.OutCubic);
                sensitivityMoveNodeTrans.DOFade(0, 0.2f).SetEase(Ease.OutCubic);
                sensitivityMoveNodeTrans.transform.DOLocalMoveY(-100, 0.2f).SetEase(Ease.OutCubic);
            }
            else if (type == 1)
            {
                // Mode 1 copies the saved custom values into the current keys, then shows and
                // sends them.
                SettingManager.SetValue(1, "Control/SensitivityMode" + mControltype);

                // Custom values are stored as ints. They are written by the slider handlers and by
                // OnSensitivityDefault.
                var value1 = SettingManager.GetValue<int>("Control/MoveFBSensitivityCustom" + mControltype);
                var value2 = SettingManager.GetValue<int>("Control/MoveLRSensitivityCustom" + mControltype);
                var value3 = SettingManager.GetValue<int>("Control/GimbalYawSensitivityCustom" + mControltype);
                var value4 = SettingManager.GetValue<int>("Control/GimbalPitchSensitivityCustom" + mControltype);

                SettingManager.SetValue(value1, "Control/MoveFBSensitivity" + mControltype);
                SettingManager.SetValue(value2, "Control/MoveLRSensitivity" + mControltype);
                SettingManager.SetValue(value3, "Control/GimbalYawSensitivity" + mControltype);
                SettingManager.SetValue(value4, "Control/GimbalPitchSensitivity" + mControltype);

                // 更新slider UI
                sumView.Find("SensitivityNode/MoveNode/MoveFBNode/Slider")
                    .GetComponent<Slider>().value = SettingManager.GetValue<int>("Control/MoveFBSensitivity" + mControltype);
                sumView.Find("SensitivityNode/MoveNode/MoveLRNode/Slider")
                    .GetComponent<Slider>().value = SettingManager.GetValue<int>("Control/MoveLRSensitivity" + mControltype);
                sumView.Find("SensitivityNode/MoveNode/GimbalYawNode/Slider")
                    .GetComponent<Slider>().value = SettingManager.GetValue<int>("Control/GimbalYawSensitivity" + mControltype);
                sumView.Find("SensitivityNode/MoveNode/GimbalPitchNode/Slider")
                    .GetComponent<Slider>().value = SettingManager.GetValue<int>("Control/GimbalPitchSensitivity" + mControltype);

                // A stored value of 50 gives (50 / 100) × 2 = 1.0, the same ratio mode 0 sends.
                // Both ratios are divided by 100 and scaled by mGimbalSensitivityFactor.
                UpdateGamePadParme(BRIRERELKeys.GamePad_AltitudeLinearRatio, new BRIRERELFloatParamValue((value3 / 100.0f) * mGimbalSensitivityFactor));
                UpdateGamePadParme(BRIRERELKeys.GamePad_YawRotationRatio, new BRIRERELFloatParamValue((value4 / 100.0f) * mGimbalSensitivityFactor));

                // The expand is tweened over 0.2 s here; RefreshUI sets the same 688 size
                // directly.
                sensitivityNodeTrans.DOSizeDelta(new Vector2(1400, 688), 0.2f).SetEase(Ease.OutCubic);
                sensitivityMoveNodeTrans.DOFade(1, 0.2f).SetEase(Ease.OutCubic);
                sensitivityMoveNodeTrans.transform.DOLocalMoveY(-150, 0.2f).SetEase(Ease.OutCubic);
            }
        }

        /// <summary>
        /// Writes both custom and current values, so the defaults survive a switch to mode 0 and
        /// back. RefreshUI then shows them.
        /// </summary>
        public void OnSensitivityDefault()
        {
            // 默认灵敏度
            SettingManager.SetValue(35, "Control/MoveFBSensitivityCustom" + mControltype);
            SettingManager.SetValue(35, "Control/MoveLRSensitivityCustom" + mControltype);
            SettingManager.SetValue(50, "Control/GimbalYawSensitivityCustom" + mControltype);
            SettingManager.SetValue(40, "Control/GimbalPitchSensitivityCustom" + mControltype);

            SettingManager.SetValue(35, "Control/MoveFBSensitivity" + mControltype);
            SettingManager.SetValue(35, "Control/MoveLRSensitivity" + mControltype);
            SettingManager.SetValue(50, "Control/GimbalYawSensitivity" + mControltype);
            SettingManager.SetValue(40, "Control/GimbalPitchSensitivity" + mControltype);

            // The redraw comes after the writes, so the sliders load the new values. Setting a
            // slider value can fire the slider handlers, which store the same values again.
            RefreshUI();

            // Sends ratio 1 rather than a ratio derived from the values just written. Like every
            // gamepad update here, it reaches the device only for controller id 3.
            UpdateGamePadParme(BRIRERELKeys.GamePad_AltitudeLinearRatio, new BRIRERELFloatParamValue(1 * mSensitivityFactor));
            UpdateGamePadParme(BRIRERELKeys.GamePad_YawRotationRatio, new BRIRERELFloatParamValue(1 * mSensitivityFactor));
        }

        // 自定义上下前进后退灵敏度
        public void OnMoveFrontBackSensitivity(float value)
        {
            // The cast truncates, so 42.7 is stored as 42. Writing both keys means mode 1 later
            // restores this value.
            SettingManager.SetValue((int)value, "Control/MoveFBSensitivity" + mControltype);
            SettingManager.SetValue((int)value, "Control/MoveFBSensitivityCustom" + mControltype);
        }

        // 自定义左右平移灵敏度
        public void OnMoveLeftRightSensitivity(float value)
        {
            SettingManager.SetValue((int)value, "Control/MoveLRSensitivity" + mControltype);
            SettingManager.SetValue((int)value, "Control/MoveLRSensitivityCustom" + mControltype);
        }

        // 自定义云台偏航灵敏度
        public void OnGimbalYawSensitivity(float value)
        {
            // Both keys get the truncated value, but the ratio sent below uses the unrounded
            // float: 75 gives (75 / 100) × 2 = 1.5.
            SettingManager.SetValue((int)value, "Control/GimbalYawSensitivity" + mControltype);
            SettingManager.SetValue((int)value, "Control/GimbalYawSensitivityCustom" + mControltype);
            UpdateGamePadParme(BRIRERELKeys.GamePad_AltitudeLinearRatio, new BRIRERELFloatParamValue((value / 100.0f) * mGimbalSensitivityFactor));
        }

        // 自定义云台俯仰灵敏度
        public void OnGimbalPitchSensitivity(float value)
        {
            SettingManager.SetValue((int)value, "Control/GimbalPitchSensitivity" + mControltype);
            SettingManager.SetValue((int)value, "Control/GimbalPitchSensitivityCustom" + mControltype);
            UpdateGamePadParme(BRIRERELKeys.GamePad_YawRotationRatio, new BRIRERELFloatParamValue((value / 100.0f) * mGimbalSensitivityFactor));
        }

        // 默认灵敏度
        public void OnGimbalReverseDefault()
        {
            RefreshUI();
        }

        // 陀螺仪开关
        public void OnGyro(bool value)
        {
            // Also shows or hides the sensitivity row at once, without the full redraw RefreshUI
            // would do.
            SettingManager.SetValue(value, "Control/Gyro");
            mGyroSensitivityNode.SetActive(value);
        }

        // 陀螺仪灵敏度
        public void OnGyroSensitivity(float value)
        {
            SettingManager.SetValue((int)value, "Control/GyroSensitivity");
        }

        // 重按开关
        public void OnForceTouch(bool value)
        {
            // Only stores and reports the value; row visibility stays with RefreshUI.
            SettingManager.SetValue(value, "Control/ForceTouch");
            EventMachine.SendEvent(CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_function_value", new Dictionary<string, string>() { { "type", "control_3d_touch" }, { "value", value == true ? "1" : "0" } });
        }

        // 重按灵敏度
        public void OnForceTouchSensitivity(float value)
        {
            SettingManager.SetValue((int)value, "Control/ForceTouchSensitivity");
        }

        // 手持震动
        public void OnHandheldVibrate(bool value)
        {
            SettingManager.SetValue(value, "Control/HandheldVibrate");
        }


        // 机器人连接状态发生变化
        void OnRobomasterConnection(params object[] args) {
            // Only a connected robot has parameters to pull; a disconnect event does nothing here.
            if (mControl.IsConnect()) {
                GetChassisParam();
                }
        }

        void OnGamePadConnect(params object[] args) {
            Debug.Log("ViewSettingControl OnGamePadConnect");

            // A gamepad change can alter which rows apply, so the whole panel is rebuilt.
            RefreshUI();
        }

        void GunWaterGunFireMode(params object[] args) {
            Debug.Log("ViewSettingControl GunWaterGunFireMode:" + args[0]);
            // Only Infrared and TransModulAmmo move the toggle, to index 0 and 1; other gun types
            // leave it as it is.
            mCurrentGunFireModeParamValue = args[0] as BRIRERELWaterGunFireModeParamValue;

            if(mCurrentGunFireModeParamValue.type == BRIRERELGunType.Infrared)
            {
                transform.Find("Viewport/Content").Find("WaterGunModeNode/TapToggle").GetComponent<TapToggle>().SetType(0);
            }
            else if (mCurrentGunFireModeParamValue.type == BRIRERELGunType.TransModulAmmo)
            {
                transform.Find("Viewport/Content").Find("WaterGunModeNode/TapToggle").GetComponent<TapToggle>().SetType(1);
            }
        }

        void SystemChassisSpeedLevel(params object[] args) {
            
            // The reply carries a level from 1 to 4 as a long. The tap index is the level minus 1,
            // so level 4 selects index 3.
            var speedLevelValue = ((BRIRERELResult)args[0]).Value.LongValue;
            Debug.Log("ViewSettingControl SystemChassisSpeedLevel:" + speedLevelValue);

            var sumView = transform.Find("Viewport/Content");
            var sensitivityNodeTrans = sumView.Find("MoveSpeedNode").GetComponent<RectTransform>();
            var sensitivityMoveNodeTrans = sumView.Find("MoveSpeedNode/MoveNode").GetComponent<CanvasGroup>();
            // A level outside 1 to 4 still sets the toggle to level minus 1 but changes neither
            // size nor pulls.
            sumView.Find("MoveSpeedNode/TapToggle").GetComponent<TapToggle>().SetType((int)(speedLevelValue - 1));


            if (speedLevelValue == 1)
            {
                sensitivityNodeTrans.sizeDelta = new Vector2(1400, 138);
                sensitivityMoveNodeTrans.alpha = 0;
            }
            else if (speedLevelValue == 2)
            {
                sensitivityNodeTrans.sizeDelta = new Vector2(1400, 138);
                sensitivityMoveNodeTrans.alpha = 0;
            }
            else if (speedLevelValue == 3)
            {
                sensitivityNodeTrans.sizeDelta = new Vector2(1400, 138);
                sensitivityMoveNodeTrans.alpha = 0;

            }
            else if (speedLevelValue == 4)
            {
                // Level 4 expands the panel with no tween, then pulls all seven current values.
                // OnGetDJIMCParamValue stores each one and moves its slider as it arrives.
                sensitivityNodeTrans.sizeDelta = new Vector2(1400, 976);
                sensitivityMoveNodeTrans.alpha = 1;

                // 请求
                mControl.PullValue(DJIMCParamManager.ParamKeys.chasMaxFSpeed, OnGetDJIMCParamValue);
                mControl.PullValue(DJIMCParamManager.ParamKeys.chasMaxBSpeed, OnGetDJIMCParamValue);
                mControl.PullValue(DJIMCParamManager.ParamKeys.chasMaxSideSpeed, OnGetDJIMCParamValue);
                mControl.PullValue(DJIMCParamManager.ParamKeys.chasMaxAcc, OnGetDJIMCParamValue);
                mControl.PullValue(DJIMCParamManager.ParamKeys.chasMaxSideMaxAcc, OnGetDJIMCParamValue);
                mControl.PullValue(DJIMCParamManager.ParamKeys.chasBrakeMaxAcc, OnGetDJIMCParamValue);
                mControl.PullValue(DJIMCParamManager.ParamKeys.chasMaxSideBrakeMaxAcc, OnGetDJIMCParamValue);
            }
            // Reports the tap index, matching what OnSpeedType reports.
            EventMachine.SendEvent(CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_function_value", new Dictionary<string, string>() { { "type", "control_move_speed" }, { "value", ((int)(speedLevelValue - 1)).ToString() } });
        }

        void OnGetDJIMCParamValue(params object[] args) {

            // Unity makes a destroyed component compare equal to null, so a late reply after
            // destruction, or while the panel is inactive, is dropped without touching the UI.
            if (this != null && gameObject.activeSelf)
            {
                Transform sumView = transform.Find("Viewport/Content");
                var c = (BRIRERELResult)args[0];
                Debug.Log("OnGetDJIMCParamValue:" + c.Key + " V:" + c.Value.FloatValue);

                // Each key maps to one setting name and one slider, the same pairs SetChassisParae
                // and the chassis slider handlers use. Keys not listed are ignored.
                if (c.Key == DJIMCParamManager.ParamKeys.chasMaxFSpeed)
                {
                    var value = c.Value.FloatValue;
                    SettingManager.SetValue(value, "Control/ChassisMoveFSpeed");
                    sumView.Find("MoveSpeedNode/MoveNode/MoveFNode/Slider").GetComponent<UICustomSlider>().SetValue(value);
                }
                else if (c.Key == DJIMCParamManager.ParamKeys.chasMaxBSpeed)
                {
                    var value = c.Value.FloatValue;
                    SettingManager.SetValue(value, "Control/ChassisMoveBSpeed");
                    sumView.Find("MoveSpeedNode/MoveNode/MoveBNode/Slider").GetComponent<UICustomSlider>().SetValue(value);
                }
                else if (c.Key == DJIMCParamManager.ParamKeys.chasMaxSideSpeed)
                {
                    var value = c.Value.FloatValue;
                    SettingManager.SetValue(value, "Control/ChassisLandMoveSpeed");
                    sumView.Find("MoveSpeedNode/MoveNode/MoveLandspaceNode/Slider").GetComponent<UICustomSlider>().SetValue(value);
                }
                else if (c.Key == DJIMCParamManager.ParamKeys.chasMaxAcc)
                {
                    var value = c.Value.FloatValue;
                    SettingManager.SetValue(value, "Control/ChassisMoveACCSpeed");
                    sumView.Find("MoveSpeedNode/MoveNode/AccNode/Slider").GetComponent<UICustomSlider>().SetValue(value);
                }
                else if (c.Key == DJIMCParamManager.ParamKeys.chasMaxSideMaxAcc)
                {
                    var value = c.Value.FloatValue;
                    SettingManager.SetValue(value, "Control/ChassisLandMoveACCSpeed");
                    sumView.Find("MoveSpeedNode/MoveNode/LandAccNode/Slider").GetComponent<UICustomSlider>().SetValue(value);
                }
                else if (c.Key == DJIMCParamManager.ParamKeys.chasBrakeMaxAcc)
                {
                    var value = c.Value.FloatValue;
                    SettingManager.SetValue(value, "Control/ChassisMoveBrakeACCSpeed");
                    sumView.Find("MoveSpeedNode/MoveNode/BrakeAccNode/Slider").GetComponent<UICustomSlider>().SetValue(value);
                }
                else if (c.Key == DJIMCParamManager.ParamKeys.chasMaxSideBrakeMaxAcc)
                {
                    var value = c.Value.FloatValue;
                    SettingManager.SetValue(value, "Control/ChassisLandMoveBrakeACCSpeed");
                    sumView.Find("MoveSpeedNode/MoveNode/LandBrakeAccNode/Slider").GetComponent<UICustomSlider>().SetValue(value);
                }
            }

        }

        void OnGetDJIMCConfigParamValue(params object[] args) {
            // The same guard as OnGetDJIMCParamValue: replies that arrive after destruction or
            // while the panel is inactive are dropped.
            if (this != null && gameObject.activeSelf)
            {
                Transform sumNode = transform.Find("Viewport/Content");
                var c = (BRIRERELResult)args[0];
                Debug.Log("OnGetDJIMCConfigParamValue:" + c.Key + " V:" + c.Value);

                if (c.Key == DJIMCConfigParamKeys.getChasMaxFSpeed)
                {
                    var paramValue = c.Value as DJIMCConfigParamValue;
                    // The stored value is pulled into the robot's reported range; with min 0.5 and
                    // max 3, a stored 4 becomes 3. The slider's own value is not set here.
                    SettingManager.SetValue(Mathf.Clamp(SettingManager.GetValue<float>("Control/ChassisMoveFSpeed"), paramValue.minValue, paramValue.maxValue), "Control/ChassisMoveFSpeed");
                    var slider = sumNode.Find("MoveSpeedNode/MoveNode/MoveFNode/Slider").GetComponent<UICustomSlider>();
                    slider.maxValue = paramValue.maxValue;
                    slider.minValue = paramValue.minValue;

                    // The reset target becomes half of the maximum, for example 1.5 for a maximum
                    // of 3. OnChassisSpeedDefault then sends these values.
                    mChassisSpeedDefault[0] = paramValue.maxValue / 2f;
                    var diff = paramValue.maxValue - paramValue.minValue;
                    // A range wider than 10 snaps the slider to whole numbers. For example, 0 to
                    // 50 gives steps of 1, while 0.5 to 3 stays continuous. The same rule repeats
                    // for each parameter below.
                    if (diff > 10)
                    {
                        slider.wholeNumbers = true;
                    }
                    else {
                        slider.wholeNumbers = false;
                    }

                }
                else if (c.Key == DJIMCConfigParamKeys.getChasMaxBSpeed)
                {
                    var paramValue = c.Value as DJIMCConfigParamValue;
                    SettingManager.SetValue(Mathf.Clamp(SettingManager.GetValue<float>("Control/ChassisMoveBSpeed"), paramValue.minValue, paramValue.maxValue), "Control/ChassisMoveBSpeed");
                    var slider = sumNode.Find("MoveSpeedNode/MoveNode/MoveBNode/Slider").GetComponent<UICustomSlider>();
                    slider.maxValue = paramValue.maxValue;
                    slider.minValue = paramValue.minValue;
                    mChassisSpeedDefault[1] = paramValue.maxValue / 2f;

                    var diff = paramValue.maxValue - paramValue.minValue;
                    if (diff > 10)
                    {
                        slider.wholeNumbers = true;
                    }
                    else {
                        slider.wholeNumbers = false;
                    }

                }
                else if (c.Key == DJIMCConfigParamKeys.getChasLandMaxSpeed)
                {
                    var paramValue = c.Value as DJIMCConfigParamValue;
                    SettingManager.SetValue(Mathf.Clamp(SettingManager.GetValue<float>("Control/ChassisLandMoveSpeed"), paramValue.minValue, paramValue.maxValue), "Control/ChassisLandMoveSpeed");
                    var slider = sumNode.Find("MoveSpeedNode/MoveNode/MoveLandspaceNode/Slider").GetComponent<UICustomSlider>();
                    slider.maxValue = paramValue.maxValue;
                    slider.minValue = paramValue.minValue;
                    mChassisSpeedDefault[4] = paramValue.maxValue / 2f;

                    var diff = paramValue.maxValue - paramValue.minValue;
                    if (diff > 10)
                    {
                        slider.wholeNumbers = true;
                    }
                    else {
                        slider.wholeNumbers = false;
                    }

                }
                else if (c.Key == DJIMCConfigParamKeys.getChasMaxAccSpeed)
                {
                    var paramValue = c.Value as DJIMCConfigParamValue;
                    SettingManager.SetValue(Mathf.Clamp(SettingManager.GetValue<float>("Control/ChassisMoveACCSpeed"), paramValue.minValue, paramValue.maxValue), "Control/ChassisMoveACCSpeed");
                    var slider = sumNode.Find("MoveSpeedNode/MoveNode/AccNode/Slider").GetComponent<UICustomSlider>();
                    slider.maxValue = paramValue.maxValue;
                    slider.minValue = paramValue.minValue;
                    mChassisSpeedDefault[2] = paramValue.maxValue / 2f;

                    var diff = paramValue.maxValue - paramValue.minValue;
                    if (diff > 10)
                    {
                        slider.wholeNumbers = true;
                    }
                    else {
                        slider.wholeNumbers = false;
                    }

                }
                else if (c.Key == DJIMCConfigParamKeys.getChasLandMaxAccSpeed)
                {
                    var paramValue = c.Value as DJIMCConfigParamValue;
                    SettingManager.SetValue(Mathf.Clamp(SettingManager.GetValue<float>("Control/ChassisLandMoveACCSpeed"), paramValue.minValue, paramValue.maxValue), "Control/ChassisLandMoveACCSpeed");
                    var slider = sumNode.Find("MoveSpeedNode/MoveNode/LandAccNode/Slider").GetComponent<UICustomSlider>();
                    slider.maxValue = paramValue.maxValue;
                    slider.minValue = paramValue.minValue;
                    mChassisSpeedDefault[5] = paramValue.maxValue / 2f;
                    var diff = paramValue.maxValue - paramValue.minValue;
                    if (diff > 10)
                    {
                        slider.wholeNumbers = true;
                    }
                    else {
                        slider.wholeNumbers = false;
                    }

                }
                else if (c.Key == DJIMCConfigParamKeys.getChasBMaxAccSpeed)
                {
                    var paramValue = c.Value as DJIMCConfigParamValue;
                    SettingManager.SetValue(Mathf.Clamp(SettingManager.GetValue<float>("Control/ChassisMoveBrakeACCSpeed"), paramValue.minValue, paramValue.maxValue), "Control/ChassisMoveBrakeACCSpeed");
                    var slider = sumNode.Find("MoveSpeedNode/MoveNode/BrakeAccNode/Slider").GetComponent<UICustomSlider>();
                    slider.maxValue = paramValue.maxValue;
                    slider.minValue = paramValue.minValue;
                    mChassisSpeedDefault[3] = paramValue.maxValue / 2f;
                    var diff = paramValue.maxValue - paramValue.minValue;
                    if (diff > 10)
                    {
                        slider.wholeNumbers = true;
                    }
                    else {
                        slider.wholeNumbers = false;
                    }

                }
                else if (c.Key == DJIMCConfigParamKeys.getChasLandBMaxAccSpeed)
                {
                    var paramValue = c.Value as DJIMCConfigParamValue;
                    SettingManager.SetValue(Mathf.Clamp(SettingManager.GetValue<float>("Control/ChassisLandMoveBrakeACCSpeed"), paramValue.minValue, paramValue.maxValue), "Control/ChassisLandMoveBrakeACCSpeed");
                    var slider = sumNode.Find("MoveSpeedNode/MoveNode/LandBrakeAccNode/Slider").GetComponent<UICustomSlider>();
                    slider.maxValue = paramValue.maxValue;
                    slider.minValue = paramValue.minValue;
                    mChassisSpeedDefault[6] = paramValue.maxValue / 2f;
                    var diff = paramValue.maxValue - paramValue.minValue;
                    if (diff > 10)
                    {
                        slider.wholeNumbers = true;
                    }
                    else {
                        slider.wholeNumbers = false;
                    }

                }
            }

        }

        /// <summary>
        /// Only controller id 3 forwards gamepad parameters. For other ids the sensitivity handlers
        /// only store their values.
        /// </summary>
        void UpdateGamePadParme(BRIREREL.BRIRERELKeys key, BRIREREL.BRIRERELParamValue value)
        {
            if (mControltype == 3)
            {
                mControl.SendGamePadParameter(key, value);
            }
        }


        void UpdateMoveSpeed(params object[] args)
        {
            // args[0] must be a boxed float; any other type throws on the unboxing cast.
            var gimbalSpeed = (float)args[0];

            int setValue;
            // Values below 0.9 select index 2, values below 1.6 select index 1, and the rest
            // select index 0. For example, 1.2 gives index 1 and 2.0 gives index 0.
            if (gimbalSpeed < slowSpeedMax)
            {
                setValue = 2;
            }
            else if (gimbalSpeed < middleSpeedMax)
            {
                setValue = 1;
            }
            else
            {
                setValue = 0;
            }

            transform.Find("Viewport/Content/MoveSpeedNode/Dropdown").GetComponent<Dropdown>().value = setValue;
        }

        public void OnMoveSpeed(int type)
        {
            if (type == 0)
            {
                // Type 0 uses the first table, type 1 the second, and any other value the third.
                // Each loop sends nine values, one per key.
                for (var index = 0; index < MoveSpeedParamsNumber; index++)
                {
                    var speedValue = new BRIRERELFloatParamValue(fastSpeeds[index]);
                    // Goes through the shared service command directly rather than through
                    // mControl.
                    BRIRERELServiceManager.Instance.Command.SetValueForKey((BRIRERELKeys)moveSpeedKeys[index], speedValue);
                }
            }
            else if (type == 1)
            {
                for (var index = 0; index < MoveSpeedParamsNumber; index++)
                {
                    var speedValue = new BRIRERELFloatParamValue(middleSpeeds[index]);
                    BRIRERELServiceManager.Instance.Command.SetValueForKey((BRIRERELKeys)moveSpeedKeys[index], speedValue);
                }
            }
            else
            {
                for (var index = 0; index < MoveSpeedParamsNumber; index++)
                {
                    var speedValue = new BRIRERELFloatParamValue(slowSpeeds[index]);
                    BRIRERELServiceManager.Instance.Command.SetValueForKey((BRIRERELKeys)moveSpeedKeys[index], speedValue);
                }
            }
        }

        public void OnControlNodeMobile()
        {
            // Each tutorial button sends the same event with a different page argument: 1, 2 or 3.
            EventMachine.SendEvent(SettingEventID.ShowTutorialPanel, 1);
        }
        public void OnControlNodeGamePad()
        {
            EventMachine.SendEvent(SettingEventID.ShowTutorialPanel, 2);
        }
        public void OnControlNodePC()
        {
            EventMachine.SendEvent(SettingEventID.ShowTutorialPanel, 3);
        }
    }


}
