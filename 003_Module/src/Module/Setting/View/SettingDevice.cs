/*
 * Drives a Unity settings panel that shows a 3D robot model, the robot's total drive distance and
 * drive time, and a list of device exception messages. Awake subscribes to controller, connection,
 * growth-stat and product-type events, and a coroutine loads the model prefab; until that model
 * exists, every refresh through GetWorkingDevice only logs and returns. Each refresh rebuilds
 * mMessageList from the controller's per-device message codes, filters and sorts it, and fills
 * pooled UI items. It then tints every model part by its state and appends entries for offline
 * devices. Update turns the model slowly on its own, and a drag takes over its yaw for two
 * seconds.
 */
using Base.CONTROL;
using COMMON;
using BRIREREL;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Base.TOOL;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Module.Account;

namespace Module.Setting.View
{
    /// <summary>
    /// Pairs a parsed message with the device type it is shown under; for messages reported by the
    /// chassis this can be another part, chosen from bits of the code in ProcessMessagelist.
    /// </summary>
    internal class Message
    {
        public MessageEntity messageEntity;
        public BRIRERELRobotDeviceType devicetype;
    }

    #region ViewController
    /// <summary>
    /// Implements IDragHandler so that dragging on this UI object turns the robot model by hand.
    /// </summary>
    public class ViewSettingDevice : MonoBehaviour, IDragHandler
    {
        /// <summary>
        /// Transform whose rotation Update rewrites every frame from mCurrYaw.
        /// </summary>
        [SerializeField] private Transform mRobot;
        /// <summary>
        /// Detached from this hierarchy once the model loads, which is why OnDestroy destroys it
        /// explicitly.
        /// </summary>
        [SerializeField] private Transform mCamera;
        /// <summary>
        /// Parent under which GetRobot instantiates the loaded prefab.
        /// </summary>
        [SerializeField] private Transform mRobotRoot;

        //control
        private IControl mControl = null;

        //color
        private Color mPrimitColor = new Color(0f, 76f / 255, 137f / 255, 137f / 255);//0x004C8989
        /// <summary>
        /// ChangeRenderColor compares colors against this exact value to decide whether "nolook"
        /// materials are faded instead of painted solid.
        /// </summary>
        private Color mRedColor = new Color(1, 0, 0, 1);
        private Color mRedColorAlpha = new Color(1, 0, 0, 30f/255);

        private StringBuilder mInfoTextBuilder = new StringBuilder();

        //Robot和module
        private DeviceModule mDeviceModule = null;

        /// <summary>
        /// Template item, itself a child of mMessageParent; ClearItemList therefore pools and
        /// deactivates it ahead of every clone made from it, so it is active after a refresh only
        /// if at least one item was handed out.
        /// </summary>
        private GameObject mMessageObj;

        /// <summary>
        /// Content container holding the template and all cloned items; ClearItemList hides every
        /// child of it.
        /// </summary>
        private Transform mMessageParent;

        /// <summary>
        /// Yaw in degrees that the model shows; it eases toward mTargetYaw in Update.
        /// </summary>
        private float mCurrYaw = 0;
        /// <summary>
        /// Grows slowly on its own and is moved directly by OnDrag.
        /// </summary>
        private float mTargetYaw = 0;
        /// <summary>
        /// Seconds left during which automatic spinning is paused after a drag.
        /// </summary>
        private float mLockClock = 0;


        //要忽略的消息
        private List<int> NotWantToShow = new List<int>()
        {
            50364930,
            16777232,
            16809988,
            16826373,
            16826382,
            16826383,
            403013633,
            403079169,
        };
        //应该显示的消息列表
        List<Message> mMessageList = new List<Message>();

        //EDU型号不检测离线的模块列表
        private List<BRIRERELRobotDeviceType> EDUOfflineModules = new List<BRIRERELRobotDeviceType>()
        { 
        BRIRERELRobotDeviceType.Gimbal,//0x400 GIMBAL
        BRIRERELRobotDeviceType.WaterGun,//0x1700
        BRIRERELRobotDeviceType.LeftHeadArmor,//0x1805
        BRIRERELRobotDeviceType.RightHeadArmor//0x1806
        };


        /// <summary>
        /// Setup order matters only loosely: GetWorkingDevice is safe to call at any time because
        /// it returns until mDeviceModule is set by GetRobot.
        /// </summary>
        private void Awake()
        {
            mMessageObj = transform.Find("StateInfoView/Viewport/Content/Item").gameObject;
            mMessageParent = transform.Find("StateInfoView/Viewport/Content").transform;
            // Picks the simulator or the real controller once; every later query in this class
            // goes through this instance.
            mControl = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.Simulator : ConnectMode.Feature);
            // Listeners are registered with this as owner and removed with the same arguments in
            // OnDestroy.
            mControl.AddListener(BRIRERELKeys.GET_SYSTEM_EXCEPTIONS, OnGetSysteExceptions, this);
            mControl.AddListener(BRIRERELKeys.GET_WORKING_DEVICES, OnGetWorkingDevices, this);
            EventMachine.Register(CommonEventID.Event_RobotIsConnect, OnRobomasterConnection);
            BRIRERELUserGrowthManger.defaultManager().OnRobotDriveMileageChange += OnRobomasterSystemTotalMileage;
            BRIRERELUserGrowthManger.defaultManager().OnRobotDriveDurationChange += OnRobomasterSystemTotalDrivingTime;
            // The growth events fire only on change, so the current totals are pushed through the
            // same handlers once to fill the panel at start.
            OnRobomasterSystemTotalMileage(BRIRERELUserGrowthManger.defaultManager().GetRobotDriveMileage());
            OnRobomasterSystemTotalDrivingTime(BRIRERELUserGrowthManger.defaultManager().GetRobotDriveDuration());
            // The model loads asynchronously; OnEnable normally runs before it finishes, so its
            // first refresh does nothing and GetRobot refreshes again itself.
            StartCoroutine(GetRobot());

            BRIREREL.ProductIdentifyManager.defaultManager().OnProductChangedAction += OnProductTypeChanged;
            // Applied immediately so NotWantToShow already matches the current product type before
            // any refresh.
            OnProductTypeChanged(BRIREREL.ProductIdentifyManager.defaultManager().Category, BRIREREL.ProductIdentifyManager.defaultManager().ProductType);
        }
        /// <summary>
        /// Refreshes each time the panel is shown, because the controller events below are ignored
        /// while the object is inactive.
        /// </summary>
        private void OnEnable()
        {
            GetWorkingDevice();
        }

        /// <summary>
        /// Waits one frame, then loads the model prefab asynchronously; if the asset is null,
        /// nothing is instantiated and mDeviceModule stays null, so later refreshes only log.
        /// </summary>
        private IEnumerator GetRobot()
        {
            yield return null;
            var request = Resources.LoadAsync<GameObject>("xw0607");
            yield return request;
            if (request.isDone && null != request.asset)
            {
                var robot = GameObject.Instantiate(request.asset as GameObject, mRobotRoot);
                // Setting this is what lets GetWorkingDevice and GetTranByModuleId run past their
                // guards.
                mDeviceModule = robot.GetComponent<DeviceModule>();
                transform.Find("RobotShow").GetComponent<Image>().enabled = true;

                // Moves the camera to the scene root at a fixed world position, so it no longer
                // follows or dies with this object.
                mCamera.transform.parent = null;
                mCamera.transform.position = new Vector3(472f, 447f, 0);
                mCamera.transform.localScale = Vector3.one;
                GetWorkingDevice();
            }
        }

        /// <summary>
        /// Undoes every subscription made in Awake.
        /// </summary>
        private void OnDestroy()
        {
            mControl.RemoveListener(BRIRERELKeys.GET_WORKING_DEVICES, OnGetWorkingDevices, this);
            mControl.RemoveListener(BRIRERELKeys.GET_SYSTEM_EXCEPTIONS, OnGetSysteExceptions, this);
            EventMachine.Unregister(CommonEventID.Event_RobotIsConnect, OnRobomasterConnection);
            BRIRERELUserGrowthManger.defaultManager().OnRobotDriveMileageChange -= OnRobomasterSystemTotalMileage;
            BRIRERELUserGrowthManger.defaultManager().OnRobotDriveDurationChange -= OnRobomasterSystemTotalDrivingTime;
            BRIREREL.ProductIdentifyManager.defaultManager().OnProductChangedAction -= OnProductTypeChanged;
            if (null != mCamera)
            {
                Destroy(mCamera.gameObject);
            }
        }

        /// <summary>
        /// With no drag in the last 2 seconds the target turns 2 degrees per second; the Lerp
        /// factor of deltaTime times 5 closes part of the gap each frame, e.g. at 60 fps about
        /// 0.083, so about 8% of the remaining angle.
        /// </summary>
        private void Update()
        {
            if (mLockClock > 0)
            {
                mLockClock -= Time.deltaTime;
            }
            else
            {
                mTargetYaw += Time.deltaTime * 2;
            }

            mCurrYaw = Mathf.Lerp(mCurrYaw, mTargetYaw, Time.deltaTime * 5);
            mRobot.rotation = Quaternion.Euler(0, mCurrYaw, 0);
        }

        /// <summary>
        /// A horizontal drag of 30 pixels to the right lowers the target yaw by 30 degrees, and
        /// restarting the 2-second lock keeps the automatic spin from fighting the drag.
        /// </summary>
        public void OnDrag(PointerEventData data)
        {
            mTargetYaw -= data.delta.x;
            mLockClock = 2;
        }


        //改变List中的信息
        private void OnProductTypeChanged(BRIREREL.BRIRERELProductCategory category, BRIREREL.BRIRERELProductType productType)
        {
            // Unknown and Normal products remove this code from the filter and EDU adds it; the
            // Contains checks keep at most one copy, and other product types leave the filter as
            // it is. The change is seen at the next refresh.
            int yingbeierpai = 50365697;
            switch (productType)//EDU型号不显示该消息
            {
                case BRIREREL.BRIRERELProductType.Unknown:
                case BRIREREL.BRIRERELProductType.Normal:
                    if (NotWantToShow.Contains(yingbeierpai))
                    {
                        NotWantToShow.Remove(yingbeierpai);
                    }
                    break;
                case BRIREREL.BRIRERELProductType.EDU:
                    if (!NotWantToShow.Contains(yingbeierpai))
                    {
                        NotWantToShow.Add(yingbeierpai);
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Acts only when the robot is disconnected: the refresh empties the message list and hides
        /// the Normal indicator, and only the two number texts are reset, leaving their unit titles
        /// as they were. Model colors stay as they were, because UpdateModuleTransColor applies
        /// colors only while connected.
        /// </summary>
        private void OnRobomasterConnection(params object[] args)
        {
            if (!mControl.IsConnect())
            {
                GetWorkingDevice();
                transform.Find("RobotDataPanel/MileageData/NumText").GetComponent<Text>().text = "0";
                transform.Find("RobotDataPanel/DrivingTimeData/NumText").GetComponent<Text>().text = "0";
            }
        }
        /// <summary>
        /// Checks activeSelf, the object's own flag, so updates arriving while the panel is hidden
        /// are dropped and caught up by OnEnable.
        /// </summary>
        private void OnGetWorkingDevices(params object[] args)
        {

            if (!gameObject.activeSelf) return;
            GetWorkingDevice();
        }
        private void OnGetSysteExceptions(params object[] args)
        {
            if (!gameObject.activeSelf) return;
            GetWorkingDevice();
        }

        /// <summary>
        /// Shows up to 10000 in meters as a whole number and larger values in kilometers with two
        /// decimals, e.g. 12500 becomes "12.50"; negative values are shown as 0.
        /// </summary>
        private void OnRobomasterSystemTotalMileage(long value)
        {
            if (value < 0)
            {
                value = 0;
            }
            if (value <= 10000)
            {
                transform.Find("RobotDataPanel/MileageData/TittleText").GetComponent<Text>().text = Languages.GetTextByKey("growth_masterboard_robot_drive_mileage") + "(" + Languages.GetTextByKey("growth_masterboard_meter") + ")";
                transform.Find("RobotDataPanel/MileageData/NumText").GetComponent<Text>().text = value + "";
            }
            else
            {
                transform.Find("RobotDataPanel/MileageData/TittleText").GetComponent<Text>().text = Languages.GetTextByKey("growth_masterboard_robot_drive_mileage") + "(" + Languages.GetTextByKey("growth_masterboard_kilometer") + ")";
                float value1 = value * 1.0f / 1000;
                string displayValue = value1.ToString("0.00");
                transform.Find("RobotDataPanel/MileageData/NumText").GetComponent<Text>().text = displayValue;
            }
        }
        /// <summary>
        /// Treats value as seconds: 0 shows "0" minutes, up to 36000 is shown in minutes (90 gives
        /// "1.50") and above that in hours (40000 gives "11.11"); negative values count as 0.
        /// </summary>
        private void OnRobomasterSystemTotalDrivingTime(long value)
        {
            if (value < 0)
            {
                value = 0;
            }
            if (value == 0)
            {
                transform.Find("RobotDataPanel/DrivingTimeData/TittleText").GetComponent<Text>().text = Languages.GetTextByKey("growth_masterboard_robot_drive_duration") + "(" + Languages.GetTextByKey("growth_masterboard_minute") + ")";
                transform.Find("RobotDataPanel/DrivingTimeData/NumText").GetComponent<Text>().text = "0";
            }
            else if (value <= 36000)
            {
                transform.Find("RobotDataPanel/DrivingTimeData/TittleText").GetComponent<Text>().text = Languages.GetTextByKey("growth_masterboard_robot_drive_duration") + "(" + Languages.GetTextByKey("growth_masterboard_minute") + ")";
                float value1 = value * 1.0f / 60;
                string displayValue = value1.ToString("0.00");
                transform.Find("RobotDataPanel/DrivingTimeData/NumText").GetComponent<Text>().text = displayValue;
            }
            else
            {
                transform.Find("RobotDataPanel/DrivingTimeData/TittleText").GetComponent<Text>().text = Languages.GetTextByKey("growth_masterboard_robot_drive_duration") + "(" + Languages.GetTextByKey("growth_masterboard_hour") + ")";
                float value1 = value * 1.0f / 3600;
                string displayValue = value1.ToString("0.00");
                transform.Find("RobotDataPanel/DrivingTimeData/NumText").GetComponent<Text>().text = displayValue;
            }
        }

        /*获取Robot header的ID，显示错误信息列表，模型图高亮*/
        private void GetWorkingDevice()
        {
            // Coloring reads parts of mDeviceModule, so until GetRobot has loaded the model,
            // neither the message list nor the colors are refreshed.
            if (null == mDeviceModule)
            {
                Debug.Log("模型加载失败");
                return;
            }
            mMessageList.Clear();
            // Must run before the coloring loop: it clears the item pool and builds mMessageList,
            // which UpdateModuleTransColor reads, and offline entries are then appended after the
            // sorted messages.
            ProcessMessagelist();
            // Visits every enum value; values with no model part get a null transform and are
            // skipped by UpdateModuleTransColor.
            foreach (BRIRERELRobotDeviceType item in Enum.GetValues(typeof(BRIRERELRobotDeviceType)))
            {
                UpdateModuleTransColor(item, GetTranByModuleId(item));
            }
            // The Normal indicator shows only while connected and when no message item, including
            // offline entries, was handed out in this refresh.
            transform.Find("RobotShow/Normal").gameObject.SetActive(!mMessageObj.activeSelf && mControl.IsConnect());
        }

        //处理消息列表
        private void ProcessMessagelist()
        {
            

            // When disconnected the list stays empty, but the sort and the screen clearing below
            // still run, so all items are hidden.
            if (mControl.IsConnect())
            {
                foreach (BRIRERELRobotDeviceType item in Enum.GetValues(typeof(BRIRERELRobotDeviceType)))
                {
                    // The dictionary is indexed directly, so it must hold an entry for every enum
                    // value.
                    Dictionary<BRIRERELRobotDeviceType, List<int>> msg = mControl.GetWorkingDeviceState();
                    if (msg[item].Count > 0)
                    {
                        for (int i = 0; i < msg[item].Count; i++)
                        {

                            // Filtered codes are dropped before any parsing; the list changes with
                            // the product type through OnProductTypeChanged.
                            if (NotWantToShow.Contains(msg[item][i]))//不显示这些异常消息
                            {
                                continue;
                            }

                            // Bits 14 and 15 give a level from 0 to 3, and only levels 2 and 3 are
                            // kept; e.g. 0x8B00 gives level 2 and is shown, while 0x4123 gives
                            // level 1 and is dropped.
                            int messageLevel = (msg[item][i] & 0xC000) >> 14;//整个Level的位运算

                            if (messageLevel != 0 && messageLevel != 1)//阉割不显示普通信息
                            {
                                Message message = new Message();
                                message.messageEntity = new MessageEntity(msg[item][i]);
                                if (item == BRIRERELRobotDeviceType.Chassis)
                                {
                                    // For chassis codes, bits 8 to 13 select the part that is
                                    // shown and tinted; e.g. 0x8B00 & 0x3f00 is 0x0B00, shifted
                                    // gives 11, so ESC0. Unlisted values stay on Chassis.
                                    int deviceId = (msg[item][i] & 0x3f00) >> 8;
                                    switch (deviceId)
                                    {
                                        case 0:
                                        case 1:
                                            message.devicetype = BRIRERELRobotDeviceType.Chassis;
                                            break;
                                        case 2:
                                            message.devicetype = BRIRERELRobotDeviceType.Battery;
                                            break;
                                        case 5:
                                            message.devicetype = BRIRERELRobotDeviceType.Gimbal;
                                            break;
                                        case 11:
                                            message.devicetype = BRIRERELRobotDeviceType.ESC0;
                                            break;
                                        case 12:
                                            message.devicetype = BRIRERELRobotDeviceType.ESC1;
                                            break;
                                        case 13:
                                            message.devicetype = BRIRERELRobotDeviceType.ESC2;
                                            break;
                                        case 14:
                                            message.devicetype = BRIRERELRobotDeviceType.ESC3;
                                            break;
                                        default:
                                            message.devicetype = item;
                                            break;
                                    }
                                }
                                else
                                {
                                    message.devicetype = item;
                                }

                                mMessageList.Add(message);
                                Debug.Log("设置页面消息列表---->MessageId:" + message.messageEntity.MessageId + " MessageType:" + message.messageEntity.MessageType+"Devicetype: "+ message.devicetype);

                            }
                        }
                    }
                }
            }

            // Sorts by MessageType in descending order, so the most severe messages come first.
            // The sort is not stable, so equal types end up in no fixed order.
            mMessageList.Sort((Message s1, Message s2) => { return s1.messageEntity.MessageType == s2.messageEntity.MessageType ? 0 : (s1.messageEntity.MessageType > s2.messageEntity.MessageType ? -1 : 1); });

            //暂时清屏幕上的错误消息
            ClearItemList();
            Debug.Log("显示的列表:" + mMessageList.Count);
            // Fills one pooled item per message in sorted order, so the offline entries added
            // later by UpdateModuleTransColor come after them.
            for (int i = 0; i < mMessageList.Count; ++i)
            {
                var data = GetItem().GetComponent<DeviceMessageItem>();
                if (null != data)
                {
                    // Builds the localization key from the device type as 8 lowercase hex digits,
                    // e.g. a value of 0x1700 gives "robot_device_type_0x00001700".
                    string id = "0x" + ((UInt32)(BRIRERELRobotDeviceType)(mMessageList[i].devicetype)).ToString("X8").ToLower();
                    string deviceName = Languages.GetTextByKey("robot_device_type_" + id);
                    data.SetInfo(mMessageList[i].messageEntity.MessageType, deviceName, mMessageList[i].messageEntity.Description);
                    Debug.Log("设置页面显示异常消息:" + deviceName);
                }
            }
        }

        /// <summary>
        /// Starts from the normal color and turns red if the device has a message of MessageType 3
        /// or is missing from the controller's working list; a missing device also gets an offline
        /// item of type 3. Nothing is recolored while disconnected.
        /// </summary>
        private void UpdateModuleTransColor(BRIRERELRobotDeviceType id, Transform pTran)
        {
            if (null == pTran) return;
            Color targetColor = mPrimitColor;
            if (mControl.IsConnect())
            {
                // Fetched once per device, so each refresh queries it once for every enum value
                // that has a model part.
                List<BRIRERELRobotDeviceType> list = mControl.GetWorkingDeviceIDList();
                if (mMessageList.Find(t => { if (t.devicetype == id && t.messageEntity.MessageType == 3) return true; else return false; }) != null)
                {
                    targetColor = mRedColor;
                }
                // This product check goes through BRIRERELProductManager, not the
                // ProductIdentifyManager used for the message filter.
                if(BRIRERELProductManager.defaultManager().Type==BRIRERELProductType.EDU)//如果是EDU型号
                {
                    // On EDU, parts in EDUOfflineModules are not recolored at all and never
                    // reported offline.
                    if(!EDUOfflineModules.Contains(id))
                    {
                        if (!list.Contains(id))
                        {
                            targetColor = mRedColor;
                            //判断是否添加到错误消息列表EDU机器无这个模块不显示消息
                            var data = GetItem().GetComponent<DeviceMessageItem>();
                            if (null != data)
                            {
                                string msgid = "0x" + ((UInt32)id).ToString("X8").ToLower();
                                string deviceName = Languages.GetTextByKey("robot_device_type_" + msgid);
                                data.SetInfo(3, deviceName, Languages.GetTextByKey("setting_device_offline"));
                                Debug.Log("显示消息:" + deviceName);
                            }

                        }
                        // Armor parts repaint every MeshRenderer in their subtree; other parts
                        // repaint only the renderer on the part itself.
                        if ((int)id == (int)BRIRERELRobotDeviceType.BackArmor || (int)id == (int)BRIRERELRobotDeviceType.FrontArmor || (int)id == (int)BRIRERELRobotDeviceType.LeftArmor || (int)id == (int)BRIRERELRobotDeviceType.RightArmor || (int)id == (int)BRIRERELRobotDeviceType.ARMOR_LEFT_EDU || (int)id == (int)BRIRERELRobotDeviceType.ARMOR_RIGHT_EDU)
                        {
                            //装甲板
                            ChangeRenderColor(pTran, targetColor, true);
                        }
                        else
                        {
                            ChangeRenderColor(pTran, targetColor, false);
                        }
                    }
                }
                else //如果是其他机器就是正常的
                {
                    // For non-EDU products every device with a model part is checked, so any
                    // absent device is shown red and gets an offline entry.
                    if (!list.Contains(id))
                    {
                        targetColor = mRedColor;
                        //判断是否添加到错误消息列表，EDU机器无这个模块不显示消息
                        {
                            var data = GetItem().GetComponent<DeviceMessageItem>();
                            if (null != data)
                            {
                                string msgid = "0x" + ((UInt32)id).ToString("X8").ToLower();
                                string deviceName = Languages.GetTextByKey("robot_device_type_" + msgid);
                                data.SetInfo(3, deviceName, Languages.GetTextByKey("setting_device_offline"));
                                Debug.Log("显示消息:" + deviceName );
                            }

                        }
                    }
                    if ((int)id == (int)BRIRERELRobotDeviceType.BackArmor || (int)id == (int)BRIRERELRobotDeviceType.FrontArmor || (int)id == (int)BRIRERELRobotDeviceType.LeftArmor || (int)id == (int)BRIRERELRobotDeviceType.RightArmor || (int)id == (int)BRIRERELRobotDeviceType.ARMOR_LEFT_EDU || (int)id == (int)BRIRERELRobotDeviceType.ARMOR_RIGHT_EDU)
                    {
                        //装甲板
                        ChangeRenderColor(pTran, targetColor, true);
                    }
                    else
                    {
                        ChangeRenderColor(pTran, targetColor, false);
                    }
                }
                
            }
        }

        /// <summary>
        /// Reading renderer.material gives each renderer its own material instance, so tinting one
        /// part does not change others that share the asset. With the exact red color, materials
        /// whose name contains "nolook" get alpha 0.1 so they fade instead of turning solid red.
        /// </summary>
        private void ChangeRenderColor(Transform pTran, Color color, bool changeChild)
        {
            if (null == pTran) return;
            if (changeChild)
            {
                var renderArr = pTran.GetComponentsInChildren<MeshRenderer>();
                foreach (var item in renderArr)
                {
                    if (item.material.name.Contains("nolook") && (color == mRedColor))
                        item.material.SetColor("_Color", new Color(color.r, color.g, color.b, 0.1f));
                    else
                        item.material.SetColor("_Color", color);
                }
            }
            else
            {
                // Here the part itself must carry a MeshRenderer; after both SetColor calls the
                // result follows the same "nolook" rule as the child branch.
                var render = pTran.GetComponent<MeshRenderer>();
                render.material.SetColor("_Color", color);
                if (render.material.name.Contains("nolook") && (color == mRedColor))
                    render.material.SetColor("_Color", new Color(color.r, color.g, color.b, 0.1f));
                else
                    render.material.SetColor("_Color", color);
            }
        }

        /// <summary>
        /// Maps a device type to its part on the loaded model and relies on GetWorkingDevice's
        /// check that mDeviceModule is set; MASTER_DEVICE and every unlisted type give null, which
        /// tells the callers to skip that type.
        /// </summary>
        private Transform GetTranByModuleId(BRIRERELRobotDeviceType id)//根据标识符访问对应内容
        {
            Transform pTran = null;

            switch (id)
            {
                case BRIRERELRobotDeviceType.Camera:
                    pTran = mDeviceModule.mDeviceCamera;
                    break;
                case BRIRERELRobotDeviceType.Chassis:
                    pTran = mDeviceModule.mDeviceChassis;
                    break;
                case BRIRERELRobotDeviceType.Battery:
                    pTran = mDeviceModule.mDeviceBattery;
                    break;
                case BRIRERELRobotDeviceType.ESC0:
                    pTran = mDeviceModule.mDeviceESC0;
		            break;
                case BRIRERELRobotDeviceType.ESC1:
		            pTran = mDeviceModule.mDeviceESC1;
		            break;
                case BRIRERELRobotDeviceType.ESC2:
		            pTran = mDeviceModule.mDeviceESC2;
		            break;
                case BRIRERELRobotDeviceType.ESC3:
		            pTran = mDeviceModule.mDeviceESC3;
                    break;
                case BRIRERELRobotDeviceType.Gimbal:
                    pTran = mDeviceModule.mDeviceGimbal;
                    break;
                case BRIRERELRobotDeviceType.WaterGun:
                    pTran = mDeviceModule.mDeviceWaterGun;
                    break;
                case BRIRERELRobotDeviceType.BackArmor:
                    pTran = mDeviceModule.mDeviceBackArmor;
                    break;
                case BRIRERELRobotDeviceType.FrontArmor:
                    pTran = mDeviceModule.mDeviceFrontArmor;
                    break;
                case BRIRERELRobotDeviceType.LeftArmor:
                    pTran= mDeviceModule.mDeviceLeftArmor;
                    break;
                case BRIRERELRobotDeviceType.RightArmor:
                    pTran = mDeviceModule.mDeviceRightArmor;
                    break;
                case BRIRERELRobotDeviceType.LeftHeadArmor:
                    pTran = mDeviceModule.mDeviceLeftHeadArmor;
                    break;
                case BRIRERELRobotDeviceType.RightHeadArmor:
                    pTran = mDeviceModule.mDeviceRightHeadArmor;
                    break;
                case BRIRERELRobotDeviceType.MASTER_DEVICE:
                    break;
                default:
                    pTran = null;
                    break;
            }
            return pTran;
        }
        /// <summary>
        /// Pool of hidden item objects, refilled from the container's children by ClearItemList and
        /// taken from the front by GetItem.
        /// </summary>
        private List<GameObject> mGoList = new List<GameObject>();
        /// <summary>
        /// Reuses the first pooled child if there is one, else clones the template under
        /// mMessageParent; the clone is activated explicitly because the template may itself have
        /// been hidden.
        /// </summary>
        private GameObject GetItem()
        {
            if (mGoList.Count > 0)
            {
                GameObject go = mGoList[0];
                mGoList.RemoveAt(0);
                go.SetActive(true);
                return go;
            }
            else
            {
                var obj = GameObject.Instantiate(mMessageObj, mMessageParent);
                obj.transform.localScale = Vector3.one;
                obj.name = "Message";
                obj.SetActive(true);
                return obj;
            }
        }

        /// <summary>
        /// Hides every child, including the template, and rebuilds the pool in sibling order; items
        /// are never destroyed, so the child count stays at the largest number ever shown.
        /// </summary>
        private void ClearItemList()
        {
            mGoList.Clear();
            for (int i = 0; i < mMessageParent.childCount; ++i)
            {
                mMessageParent.GetChild(i).gameObject.SetActive(false);
                mGoList.Add(mMessageParent.GetChild(i).gameObject);
            }
        }
    }
    #endregion
}
