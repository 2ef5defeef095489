/*
 * Runs the settings screen. Awake turns off multi-touch, hides the resident toast, registers for
 * state, tutorial and product-change notices, shows the device page, asks the robot link to
 * disable its custom UI, hides the camera named "Main Camera" and sends the robot lock event.
 * OnDestroy reverses these registrations and the input, toast, custom-UI, camera and lock changes,
 * and saves settings to XML. Pages are created from Resources under RightBar the first time they
 * are asked for and are cached by page type. A tab change hides every cached page and then shows
 * or creates the chosen one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Module.Setting.View
{   
    /// <summary>
    /// 设置首页
    /// </summary>
    public class ViewSetting : UI.UIView
    {
        /// <summary>
        /// Page objects keyed by page type, filled only by LoadView. OnToggleChange deactivates
        /// every entry before showing one, so after a toggle at most one cached page is active.
        /// </summary>
        private Dictionary<ESettingViewType, GameObject> mViewGameObjects = new Dictionary<ESettingViewType, GameObject>();
        /// <summary>
        /// Multi-touch value as it was before Awake forced it off; OnDestroy writes it back.
        /// </summary>
        private bool multiTouchEnabledValue;
        /// <summary>
        /// Simulated or robot control, chosen by GlobeValue.IsSimulator in Awake. OnDestroy relies
        /// on it to re-enable the custom UI function.
        /// </summary>
        private Base.CONTROL.IControl mControl;
        /// <summary>
        /// First camera named exactly "Main Camera" found in Awake. It stays null when none
        /// matches, which is why OnDestroy checks it before reactivating.
        /// </summary>
        private Camera mMainCamera;
        #region ---------------------------------- Monobehaviour Function  ----------------------------------

        void Awake()
        {
            // Save before overwriting so OnDestroy restores the user's previous value rather than
            // false.
            multiTouchEnabledValue = Input.multiTouchEnabled;
            Input.multiTouchEnabled = false;
            COMMON.Toast.HideResidentMessage(true);
            // Any logic state entry closes this settings view (see OnLogicStateChange).
            COMMON.EventMachine.Register(COMMON.CommonEventID.Event_Logic_StateEnter, OnLogicStateChange);
            COMMON.EventMachine.Register(SettingEventID.ShowTutorialPanel, OnShowTutorialPanels);
            BRIREREL.ProductIdentifyManager.defaultManager().OnProductChangedAction += OnProductTypeChanged;
            // Apply the current category and type now, so the modules tab matches the product
            // already identified without waiting for a change notice.
            OnProductTypeChanged(BRIREREL.ProductIdentifyManager.defaultManager().Category, BRIREREL.ProductIdentifyManager.defaultManager().ProductType);

            // The device page is the default page shown when the screen opens.
            LoadView(ESettingViewType.SettingView_Device);
            mControl = Base.CONTROL.ControllerFactory.GetControl(COMMON.GlobeValue.IsSimulator ? Base.CONTROL.ConnectMode.Simulate : Base.CONTROL.ConnectMode.Robomaster);
            BRIREREL.BRIRERELFunctionEnableParamValue enable = new BRIREREL.BRIRERELFunctionEnableParamValue();
            // Custom UI stays disabled while settings are open; OnDestroy sends the same flag set
            // to true.
            enable.SetFunctionEnable(BRIREREL.BRIRERELRmEnableFunctionType.BRIRERELRmEnableFunctionTypeCustomUI, false);
            mControl.SendRobomasterSystemFunctionEnable(enable);

            var allCameras = Camera.allCameras;
            foreach (var cam in allCameras)
            {
                if (cam.name == "Main Camera")
                {
                    mMainCamera = cam;
                    mMainCamera.gameObject.SetActive(false);
                    // Stop at the first match, so only one camera is hidden and later restored.
                    break;
                }
            }
            // Lock is sent true here and false in OnDestroy, so the two must stay paired.
            COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_RobotLockControl, true);
        }

        void OnDestroy()
        {
            COMMON.EventMachine.Unregister(COMMON.CommonEventID.Event_Logic_StateEnter, OnLogicStateChange);
            COMMON.EventMachine.Unregister(SettingEventID.ShowTutorialPanel, OnShowTutorialPanels);
            BRIREREL.ProductIdentifyManager.defaultManager().OnProductChangedAction -= OnProductTypeChanged;
            Input.multiTouchEnabled = multiTouchEnabledValue;

            // Persist values changed on the pages before the screen goes away.
            COMMON.SettingManager.SaveSettingToXML();
            COMMON.ConfigurationManager.SaveSinglePlayerSettingToXml();
            COMMON.Toast.HideResidentMessage(false);
            BRIREREL.BRIRERELFunctionEnableParamValue enable = new BRIREREL.BRIRERELFunctionEnableParamValue();
            enable.SetFunctionEnable(BRIREREL.BRIRERELRmEnableFunctionType.BRIRERELRmEnableFunctionTypeCustomUI, true);
            mControl.SendRobomasterSystemFunctionEnable(enable);
            if (mMainCamera != null)
                mMainCamera.gameObject.SetActive(true);
            COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_RobotLockControl, false);
        }

        #endregion

        #region ---------------------------------- Api ----------------------------------
        /// <summary>
        /// 关闭设置窗口
        /// </summary>
        public void OnCloseSetting()
        {
            // 关闭设置窗口
            COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_UIView_Close, COMMON.ModuleType.MT_Setting);
        }

        /// <summary>
        /// 连接 RoboMaster 系统
        /// </summary>
        public void OnConnectRobot()
        {
            COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_UIView_Open, COMMON.ModuleType.MT_RMConnection);
        }

        /// <summary>
        /// System and SdrWorkstation hide the modules toggle and the modules page if it was already
        /// created. Robot only shows the toggle again and leaves a hidden page hidden. Other
        /// product types change nothing.
        /// </summary>
        private void OnProductTypeChanged(BRIREREL.BRIRERELProductCategory category, BRIREREL.BRIRERELProductType productType)
        {
            switch(productType)
            {
                case BRIREREL.BRIRERELProductType.BRIRERELProductTypeSystem:
                case BRIREREL.BRIRERELProductType.BRIRERELProductTypeSdrWorkstation:
                     transform.Find("LeftBar/Viewport/Content/ModulesToggle").gameObject.SetActive(false);
                    // The page exists only after LoadView created it, so Find can return null
                    // here.
                    if (transform.Find("RightBar/ModulesScrollView") != null)
                        transform.Find("RightBar/ModulesScrollView").gameObject.SetActive(false);
                    break;
                case BRIREREL.BRIRERELProductType.BRIRERELProductTypeRobot:
                    transform.Find("LeftBar/Viewport/Content/ModulesToggle").gameObject.SetActive(true);
                    break;
            }
        }

        /// <summary>
        /// 消息板
        /// </summary>
        public void OnMessageCenterButtonClick()
        {
            COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_UIView_Open, COMMON.ModuleType.MT_MessageCenter);
        }

        /// <summary>
        /// 切换设置页签
        /// </summary>
        /// <param name="type">页签索引</param>
        public void OnToggleChange(int type)
        {
            // Hide every cached page first so the newly shown page is the only one visible.
            foreach (var view in mViewGameObjects)
            {
                view.Value.SetActive(false);
            }
            // The toggle's integer is cast straight to the enum; a value with no matching case
            // loads the device prefab in LoadView.
            ESettingViewType viewType = (ESettingViewType)type;
            LoadView(viewType);
        }
        #endregion

        #region ---------------------------------- Response ----------------------------------
        private void OnLogicStateChange(params object[] args)
        {
            // 关闭设置窗口
            COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_UIView_Close, COMMON.ModuleType.MT_Setting);
        }

        private void OnShowTutorialPanels(params object[] args)
        {
            // args[0] must be a boxed int holding a LEARNING_TYPE value; a value matching no
            // branch shows nothing.
            int viewType = (int)args[0];
            // This local shadows the component's transform, so the lookups below are relative to
            // TutorialPanels.
            Transform transform = this.transform.Find("TutorialPanels");
            if (transform == null)
            {
                Debug.LogError("OnShowTutorialPanels: TutorialPanels is null");
                return;
            }
            if (viewType == (int)LEARNING_TYPE.SINGLEMOVE)
            {
                transform.Find("MoveAndControlTutorial/TutorialViewSingleMoveAndControl").gameObject.SetActive(true);
            }
            else if (viewType == (int)LEARNING_TYPE.GAMEPAD)
            {
                transform.Find("GamePadConnectTutorial/TutorialViewGamePadConnect").gameObject.SetActive(true);
            }
            else if(viewType == (int)LEARNING_TYPE.SINGLEMOVEAMDCONTROL_PC)
            {
                transform.Find("MoveAndControlPCTutorial/TutorialViewSingleMoveAndControlPC").gameObject.SetActive(true);
            }
        }
        #endregion

        #region ---------------------------------- Private  ----------------------------------
        /// <summary>
        /// A cached page is just reactivated. Otherwise the prefab for the type is instantiated
        /// under RightBar and stored. For example, the first Display request creates
        /// DisplayScrollView; later requests only call SetActive(true).
        /// </summary>
        private void LoadView(ESettingViewType pType)
        {
            if (mViewGameObjects.ContainsKey(pType))
            {
                mViewGameObjects[pType].SetActive(true);
            }
            else
            {
                string path;
                switch (pType)
                {
                    case ESettingViewType.SettingView_Device:
                        path = "Views/DeviceScrollView";
                        break;
                    case ESettingViewType.SettingView_Connect:
                        path = "Views/ConnectionScrollView";
                        break;
                    case ESettingViewType.SettingView_Display:
                        path = "Views/DisplayScrollView";
                        break;
                    case ESettingViewType.SettingView_Control:
                        path = "Views/ControlScrollView";
                        break;
                    case ESettingViewType.SettingView_System:
                        path = "Views/SystemScrollView";
                        break;
                    case ESettingViewType.SettingView_Modules:
                        path = "Views/ModulesScrollView";
                        break;
                    default:
                        path = "Views/DeviceScrollView";
                        break;
                }

                //载入
                GameObject prefab = Resources.Load<GameObject>(path);
                GameObject node = GameObject.Instantiate<GameObject>(prefab, transform.Find("RightBar"));
                // Instantiate appends "(Clone)" to the name; renaming keeps
                // RightBar/ModulesScrollView findable by OnProductTypeChanged.
                node.name = prefab.name;
                mViewGameObjects.Add(pType, node);
            }
        }
        #endregion
    }
}
