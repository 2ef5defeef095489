/*
 * Runs a Unity settings panel that lists attached sensor adapters, servos, TOF units, a gripper
 * and a robotic arm, shows details for the one the user selects, and sends power, LED and arm-mode
 * commands to the robot. Awake takes a simulator or physical control from the factory and
 * registers handlers for online-module lists, connection flags and subscribed data. OnDestroy sets
 * online module LEDs steady and removes the same handlers. Online handlers show or hide fixed
 * Node1..NodeN children, resize each group and toggle its add node. Data handlers store the latest
 * lists and redraw the info panel for the number held in the matching CurrentActive field.
 */
using Base.CONTROL;
using Base.TOOL;
using COMMON;
using BRIREREL;
using BRIREREL.Foundations;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Module.Setting.View
{
    /// <summary>
    /// The component depends on a fixed child hierarchy under its own transform, with paths such as
    /// Viewport/Content/&lt;Group&gt;/Content/NodeN and Viewport/ModulesInfo/&lt;Panel&gt;.
    /// Transform.Find returns null for a missing path, and the next GetComponent or Find call on
    /// that null throws, so renaming a child requires changing the matching string here.
    /// </summary>
    public class ViewSettingModules : MonoBehaviour
    {
        /// <summary>
        /// Set once in Awake and used for listener registration, arm commands and the first LED
        /// message. The LED senders check it for null and send nothing before Awake has run.
        /// </summary>
        private Base.CONTROL.IControl mControl;

        /// <summary>
        /// Last mode delivered by the RoboticArmControlMode listener. The parameterless OnArmMode
        /// button action reads it to choose which mode to request, so it stays at the enum's
        /// default value until the first event arrives.
        /// </summary>
        private BRIRERELArmControlMode ArmMode;
        /// <summary>
        /// Module number last selected in each group, starting at 0. Data handlers redraw the info
        /// panel for this number even while the panel is closed, and online handlers close the
        /// panel when the number is missing from a new ID list.
        /// </summary>
        private int CurrentActiveSensorAdapter;
        private int CurrentActiveTOF;
        private int CurrentActiveServo;

        void Awake()
        {
            // The simulator flag chooses the connect mode. The LED revert code repeats this same
            // choice when it asks the factory for a control.
            mControl = ControllerFactory.GetControl(COMMON.GlobeValue.IsSimulator?ConnectMode.kConnectModeSimulator: ConnectMode.kConnectModePhysical);
            // Every listener added here has a matching RemoveListener in OnDestroy with the same
            // key, handler and owner. A new key needs both calls, or the handler stays registered
            // after this object is destroyed.
            mControl.AddListener(BRIRERELKeys.ArmServoID, this.OnArmServoID, this);
            mControl.AddListener(BRIRERELKeys.RobomasterArmConnection, this.OnRobomasterArmConnection, this);
            mControl.AddListener(BRIRERELKeys.RobomasterClawConnection, this.OnRobomasterClawConnection, this);
            mControl.AddListener(BRIRERELKeys.RobomasterServoOnlineModules, this.OnRobomasterServoOnlineModules, this);
            mControl.AddListener(BRIRERELKeys.RobomasterTOFOnlineModules, this.OnRobomasterTOFOnlineModules, this);
            mControl.AddListener(BRIRERELKeys.RobomasterSensorAdapterOnlineModules, this.OnRobomasterSensorAdapterOnlineModules, this);
            // The arm control mode arrives as a BRIRERELArmControlMode in args[0].
            mControl.AddListener(BRIRERELKeys.RoboticArmControlMode, this.OnArmMode, this);
            // The five subscribe keys deliver live data: arm position, claw value, servo list, TOF
            // list and sensor adapter list. Each handler stores the value and redraws its info
            // panel.
            mControl.AddListener(BRIRERELKeys.RobomasterArmPositionSubscribe, this.OnRobomasterArmPositionSubscribe, this);
            mControl.AddListener(BRIRERELKeys.RobomasterClawInfoSubscribe, this.OnRobomasterClawInfoSubscribe, this);
            mControl.AddListener(BRIRERELKeys.RobomasterServoInfoSubscribe, this.OnRobomasterServoInfoSubscribe, this);
            mControl.AddListener(BRIRERELKeys.RobomasterTOFInfoSubscribe, this.OnRobomasterTOFInfoSubscribe, this);
            mControl.AddListener(BRIRERELKeys.RobomasterSensorAdapterInfoSubscribe, this.OnRobomasterSensorAdapterInfoSubscribe, this);
        } 

        void OnDestroy()
        {
            // Runs before the listeners are removed. It sends steady-light messages to every ID in
            // the online lists last received, so it depends on those lists still holding the
            // latest values.
            StopAllLightOn();

            mControl.RemoveListener(BRIRERELKeys.RobomasterSensorAdapterOnlineModules, this.OnRobomasterSensorAdapterOnlineModules, this);
            mControl.RemoveListener(BRIRERELKeys.RobomasterServoOnlineModules, this.OnRobomasterServoOnlineModules, this);
            mControl.RemoveListener(BRIRERELKeys.RobomasterTOFOnlineModules, this.OnRobomasterTOFOnlineModules, this);
            mControl.RemoveListener(BRIRERELKeys.RobomasterClawConnection, this.OnRobomasterClawConnection, this);
            mControl.RemoveListener(BRIRERELKeys.RobomasterArmConnection, this.OnRobomasterArmConnection, this);
            mControl.RemoveListener(BRIRERELKeys.ArmServoID, this.OnArmServoID, this);
            mControl.RemoveListener(BRIRERELKeys.RoboticArmControlMode, this.OnArmMode, this);

            mControl.RemoveListener(BRIRERELKeys.RobomasterSensorAdapterInfoSubscribe, this.OnRobomasterSensorAdapterInfoSubscribe, this);
            mControl.RemoveListener(BRIRERELKeys.RobomasterServoInfoSubscribe, this.OnRobomasterServoInfoSubscribe, this);
            mControl.RemoveListener(BRIRERELKeys.RobomasterTOFInfoSubscribe, this.OnRobomasterTOFInfoSubscribe, this);
            mControl.RemoveListener(BRIRERELKeys.RobomasterClawInfoSubscribe, this.OnRobomasterClawInfoSubscribe, this);
            mControl.RemoveListener(BRIRERELKeys.RobomasterArmPositionSubscribe, this.OnRobomasterArmPositionSubscribe, this);
        } 


        /// <summary>
        /// Each online event replaces this whole list with the received list reference.
        /// StopAllLightOn reads it to know which sensor adapter LEDs to reset.
        /// </summary>
        private List<int> OnlineSensorAdapterIDs = new List<int>();
        /// <summary>
        /// Latest subscribed sensor adapter readings. UpdateSensorAdapterInfo takes the first entry
        /// whose SensorAdapterID matches the shown number.
        /// </summary>
        private List<BRIRERELSensorAdapterData> SensorAdapterDataList = new List<BRIRERELSensorAdapterData>();

        private List<int> OnlineServoIDs = new List<int>();
        private List<ServoSubscribeData> ServoDataList = new List<ServoSubscribeData>();

        private List<int> OnlineTOFIDs = new List<int>();
        private List<DJITOFSubscribeData> TOFDataList = new List<DJITOFSubscribeData>();

        /// <summary>
        /// Last arm position from the position subscription, shown raw as X and Y by UpdateArmInfo.
        /// It stays at zero until the first event.
        /// </summary>
        private Vector2 ArmPosition = Vector2.zero;

        /// <summary>
        /// Starts as a default-constructed value and is replaced only when both servo IDs are
        /// valid. UpdateArmInfo uses its two IDs for the ID labels and the Left and Right servo
        /// markers.
        /// </summary>
        private BRIRERELArmServoIDParamValue armServoIDParamValue = new BRIRERELArmServoIDParamValue();

        /// <summary>
        /// Sets the group height from the visible node count. When the count is below the maximum
        /// it adds one slot for the add node. Example: 2 sensors of max 6 gives 3, which selects
        /// height 654; 6 of 6 stays 6 and gives 910; 0 of 6 gives 1 and 400.
        /// </summary>
        private void UpdateContentHeight(RectTransform rect,int count, int maxCount)
        {
            if(count < maxCount)
            {
                count++;
            }
            
            Vector2 size = rect.sizeDelta;
            if(count <= 2)
            {
                size = new Vector2(size.x, 400);
            }
            else if(count <= 4)
            {
                size = new Vector2(size.x, 654);
            }
            else
            {
                size = new Vector2(size.x, 910);
            }
            rect.sizeDelta = size;
        }
       
        /// <summary>
        /// Hides the group's AddNode child once the count reaches the maximum and shows it
        /// otherwise. The node must exist at Content/AddNode under the given rect.
        /// </summary>
        private void UpdateAddNode(RectTransform rect, int count, int maxCount)
        {
            if (count >= maxCount)
            {
                rect.Find("Content/AddNode").gameObject.SetActive(false);
            }
            else
            {
                rect.Find("Content/AddNode").gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// 超声模块上线显示
        /// </summary>
        /// <param name="args"></param>
        void OnRobomasterSensorAdapterOnlineModules(params object[] args)
        {
            // args[0] must be a List<int>, otherwise the cast throws InvalidCastException. The
            // list itself is stored, not a copy.
            List<int> Ids = (List<int>)args[0];

            OnlineSensorAdapterIDs = Ids;

            Transform content = this.transform.Find("Viewport/Content/SensorNode/Content");

            int num = 0;
            // Only Node1..Node6 exist, so IDs outside 1..6 are never shown. They still count in
            // Ids.Count, which is passed to UpdateAddNode below.
            for (int i = 1; i <= 6; i++)
            {
                Transform nodeTransform = content.Find("Node" + i);
                bool find = false;
                // Stops at the first ID equal to i, so find ends true exactly when the list
                // contains i.
                foreach(var id in Ids)
                {
                    find = id == i ? true : false ;  
                    if(find)
                    {
                        break;
                    }
                }
                if(find)
                {
                    nodeTransform.gameObject.SetActive(true);
                    // The localized template has "XXX" replaced by the node number, so node 3
                    // shows the template text with "3" in place of XXX.
                    nodeTransform.Find("Name").GetComponent<Text>().text = Languages.GetTextByKey("setting_modules_sensor_num").Replace("XXX", i.ToString());
                    Debug.Log("Modules-Sensor : " + i);
                    num++;
                }
                else
                {
                    nodeTransform.gameObject.SetActive(false);
                    // A hidden node must not stay selected, so its toggle is cleared along with
                    // hiding it.
                    if(nodeTransform.GetComponent<Toggle>().isOn == true)
                    {
                        nodeTransform.GetComponent<Toggle>().isOn = false;
                    }
                }
            }

            // Closes the info panel when the module it shows went offline. While
            // CurrentActiveSensorAdapter is still 0, the panel closes unless the list contains 0.
            if (!Ids.Contains(CurrentActiveSensorAdapter))
            {
                transform.Find("Viewport/ModulesInfo/SensorAdapterInfo").GetComponent<Toggle>().isOn = false;
            }

            // num counts only shown nodes, while Ids.Count counts every entry. Example: Ids {1,3}
            // gives num 2, so the height becomes 654 and AddNode stays visible because 2 < 6.
            UpdateContentHeight(this.transform.Find("Viewport/Content/SensorNode").GetComponent<RectTransform>(), num, 6);
            UpdateAddNode(this.transform.Find("Viewport/Content/SensorNode").GetComponent<RectTransform>(), Ids.Count, 6);
        }

       
        /// <summary>
        /// 更新超声数据
        /// </summary>
        /// <param name="args"></param>
        void OnRobomasterSensorAdapterInfoSubscribe(params object[] args)
        {
            // args[0] must be a List<BRIRERELSensorAdapterData>. The panel is redrawn for
            // CurrentActiveSensorAdapter whether or not its toggle is on.
            List<BRIRERELSensorAdapterData> datas = (List<BRIRERELSensorAdapterData>)args[0];
            this.SensorAdapterDataList = datas;
            UpdateSensorAdapterInfo(CurrentActiveSensorAdapter);
        }

        /// <summary>
        /// 机械臂舵机模块上线显示
        /// </summary>
        /// <param name="args"></param>
        void OnRobomasterServoOnlineModules(params object[] args)
        {
            // Same pattern as the sensor adapter handler. Here Node1..Node4 are scanned, but the
            // height and add-node checks use a maximum of 3.
            List<int> Ids = (List<int>)args[0];
            this.OnlineServoIDs = Ids;

            Transform content = this.transform.Find("Viewport/Content/ServoNode/Content");

            int num = 0;
            // Example with this loop and the max of 3 below: Ids {1,2,3} gives num 3, which is not
            // below 3, so height 654 and AddNode hidden. Ids {1} gives num 1, raised to 2, so
            // height 400 and AddNode shown.
            for (int i = 1; i <= 4; i++)
            {
                Transform nodeTransform = content.Find("Node" + i);
                bool find = false;
                foreach (var id in Ids)
                {
                    find = id == i ? true : false;
                    if (find)
                    {
                        break;
                    }
                }
                if (find)
                {
                    nodeTransform.gameObject.SetActive(true);
                    nodeTransform.Find("Name").GetComponent<Text>().text = Languages.GetTextByKey("setting_modules_servo_num").Replace("XXX",i.ToString());
                    Debug.Log("Modules-Servo : " + i);
                    num++;
                }
                else
                {
                    nodeTransform.gameObject.SetActive(false);
                    if (nodeTransform.GetComponent<Toggle>().isOn == true)
                    {
                        nodeTransform.GetComponent<Toggle>().isOn = false;
                    }
                }
            }

            // Closes the servo info panel when the selected servo is not in the new list.
            if (!Ids.Contains(CurrentActiveServo))
            {
                transform.Find("Viewport/ModulesInfo/ServoInfo").GetComponent<Toggle>().isOn = false;
            }

            UpdateContentHeight(this.transform.Find("Viewport/Content/ServoNode").GetComponent<RectTransform>(), num, 3);
            UpdateAddNode(this.transform.Find("Viewport/Content/ServoNode").GetComponent<RectTransform>(), Ids.Count, 3);
        }

        /// <summary>
        /// 更新舵机数据
        /// </summary>
        /// <param name="args"></param>
        void OnRobomasterServoInfoSubscribe(params object[] args)
        {
            // args[0] must be a List<ServoSubscribeData>. The servo panel is redrawn for
            // CurrentActiveServo, which also sets its angle text.
            List<ServoSubscribeData> datas = (List<ServoSubscribeData>)args[0];
            this.ServoDataList = datas;
            UpdateServoInfo(CurrentActiveServo);
        }

        /// <summary>
        /// TOF模块上线显示
        /// </summary>
        /// <param name="args"></param>
        void OnRobomasterTOFOnlineModules(params object[] args)
        {
            // TOF units use Node1..Node4 and a maximum of 4 in both the loop and the height and
            // add-node checks.
            List<int> Ids = (List<int>)args[0];

            this.OnlineTOFIDs = Ids;

            Transform content = this.transform.Find("Viewport/Content/TOFNode/Content");

            int num = 0;
            for (int i = 1; i <= 4; i++)
            {
                Transform nodeTransform = content.Find("Node" + i);
                bool find = false;
                foreach(var id in Ids)
                {
                    find = id == i ? true : false;
                    if (find)
                    {
                        break;
                    }
                }
              
                if (find)
                {
                    nodeTransform.gameObject.SetActive(true);
                    nodeTransform.Find("Name").GetComponent<Text>().text = Languages.GetTextByKey("setting_modules_TOF_num").Replace("XXX", i.ToString()); 
                    Debug.Log("Modules-TOF : " + i);
                    num++;
                }
                else
                {
                    nodeTransform.gameObject.SetActive(false);
                    if (nodeTransform.GetComponent<Toggle>().isOn == true)
                    {
                        nodeTransform.GetComponent<Toggle>().isOn = false;
                    }
                }
            }

            if (!Ids.Contains(CurrentActiveTOF))
            {
                transform.Find("Viewport/ModulesInfo/TOFInfo").GetComponent<Toggle>().isOn = false;
            }

            // Example: Ids {1,2,3,4} gives num 4, not raised, so height 654 and AddNode hidden.
            // Ids {2} gives num 1, raised to 2, so height 400.
            UpdateContentHeight(this.transform.Find("Viewport/Content/TOFNode").GetComponent<RectTransform>(), num, 4);
            UpdateAddNode(this.transform.Find("Viewport/Content/TOFNode").GetComponent<RectTransform>(), Ids.Count, 4);
        }

        /// <summary>
        /// 更新TOF数据
        /// </summary>
        /// <param name="args"></param>
        void OnRobomasterTOFInfoSubscribe(params object[] args)
        {
            List<DJITOFSubscribeData> datas = (List<DJITOFSubscribeData>)args[0];
            this.TOFDataList = datas;
            // Redraws the TOF panel for CurrentActiveTOF with the new distances.
            UpdateTOFInfo(CurrentActiveTOF);
        }

        /// <summary>
        /// 机械爪上线显示
        /// </summary>
        /// <param name="args"></param>
        void OnRobomasterClawConnection(params object[] args)
        {
            // args[0] must be a boxed bool. The gripper group has only Node1.
            bool connection = (bool)args[0];
            Transform content = this.transform.Find("Viewport/Content/GripperNode");
            if (connection)
            {
                content.Find("Content/Node1").gameObject.SetActive(true);
                content.Find("Content/Node1/Name").GetComponent<Text>().text = Languages.GetTextByKey("setting_modules_gripper");  
                Debug.Log("Modules-Cripper");
            }
            else
            {
                content.Find("Content/Node1").gameObject.SetActive(false);
                if (content.Find("Content/Node1").GetComponent<Toggle>().isOn == true)
                {
                    content.Find("Content/Node1").GetComponent<Toggle>().isOn = false;
                }
                // On disconnect the gripper info panel is closed without checking which panel is
                // selected, since only one gripper exists.
                transform.Find("Viewport/ModulesInfo/GripperInfo").GetComponent<Toggle>().isOn = false;
            }

            // Maps the flag to a count of 1 or 0 against a maximum of 1, so a connected gripper
            // hides AddNode and a disconnected one shows it.
            UpdateAddNode(this.transform.Find("Viewport/Content/GripperNode").GetComponent<RectTransform>(), connection?1:0, 1);
        }

        /// <summary>
        /// 机械爪数据更新
        /// </summary>
        /// <param name="args"></param>
        void OnRobomasterClawInfoSubscribe(params object[] args)
        {
            // args[0] must be a boxed long, otherwise the unboxing throws. The value is only
            // logged, and the panel is refreshed from the device-name query.
            long cirpperInfo = (long)args[0];
            Debug.Log("OnRobomasterClawInfoSubscribe:" + cirpperInfo);
            UpdateGripperInfo();
        }

        /// <summary>
        /// 机械臂上线显示
        /// </summary>
        /// <param name="args"></param>
        void OnRobomasterArmConnection(params object[] args)
        {
            // Same show and hide pattern as the gripper, using the RoboticArmNode group and the
            // ArmInfo panel.
            bool connection = (bool)args[0];
            Transform content = this.transform.Find("Viewport/Content/RoboticArmNode");
            if (connection)
            {
                content.Find("Content/Node1").gameObject.SetActive(true);
                content.Find("Content/Node1/Name").GetComponent<Text>().text = Languages.GetTextByKey("setting_modules_robotic_arm");
                Debug.Log("Modules-Robotic Arm");
            }
            else
            {
                content.Find("Content/Node1").gameObject.SetActive(false);
                if (content.Find("Content/Node1").GetComponent<Toggle>().isOn == true)
                {
                    content.Find("Content/Node1").GetComponent<Toggle>().isOn = false;
                }
                transform.Find("Viewport/ModulesInfo/ArmInfo").GetComponent<Toggle>().isOn = false;
            }

            UpdateAddNode(this.transform.Find("Viewport/Content/RoboticArmNode").GetComponent<RectTransform>(), connection ? 1 : 0, 1);

            // When the arm disconnects, the main and vice markers on all four servo nodes are
            // hidden. When it connects, UpdateArmInfo clears them and sets them again from the
            // stored servo IDs.
            if (!connection)
            {
                Transform content1 = this.transform.Find("Viewport/Content/ServoNode/Content");
                for (int i = 1; i <= 4; i++)
                {
                    Transform nodeTransform = content1.Find("Node" + i);
                    nodeTransform.Find("Left").gameObject.SetActive(false);
                    nodeTransform.Find("Right").gameObject.SetActive(false);
                }
            }
            else
            {
                UpdateArmInfo();
            }
       
        }

        /// <summary>
        /// 更新位置等信息
        /// </summary>
        /// <param name="args"></param>
        void OnRobomasterArmPositionSubscribe(params object[] args)
        {
            // args[0] must be a boxed Vector2.
            Vector2 position = (Vector2)args[0];
            ArmPosition = position;
            UpdateArmInfo();
        }


        /// <summary>
        /// 机械臂舵机ID
        /// </summary>
        /// <param name="args"></param>
        void OnArmServoID(params object[] args)
        {
            BRIRERELArmServoIDParamValue idParamValue = (BRIRERELArmServoIDParamValue)args[0];
            // The update is applied only when both the main and vice IDs differ from
            // kInvalidServoID. A message with either ID invalid is ignored and the previous IDs
            // stay shown.
            if (idParamValue.MainServoID != BRIRERELArmServoIDParamValue.kInvalidServoID && idParamValue.ViceServoID != BRIRERELArmServoIDParamValue.kInvalidServoID)
            {
                this.armServoIDParamValue = idParamValue;
                UpdateArmInfo();
            }
        }

        /// <summary>
        /// 机械臂散热模式
        /// </summary>
        /// <param name="args"></param>
        void OnArmMode(params object[] args)
        {
            // Listener overload. The parameterless OnArmMode is the button action, and AddListener
            // picks this overload through its delegate type.
            var mode = (BRIRERELArmControlMode)args[0];
            Transform onlineNode = this.transform.Find("Viewport/ModulesInfo/ArmInfo/Mode");
          
            // Mute shows the mode button with the turn-on text and Work shows it with the turn-off
            // text. Invalid hides the node, and values not listed leave the UI as it is.
            switch (mode)
            {
                case BRIRERELArmControlMode.Mute:
                    onlineNode.gameObject.SetActive(true);
                    onlineNode.Find("Button/Text").GetComponent<TextLanguages>().Key = ("setting_system_robotic_arm_load_mode_turn_on");
                    break;
                case BRIRERELArmControlMode.Work:
                    onlineNode.gameObject.SetActive(true);
                    onlineNode.Find("Button/Text").GetComponent<TextLanguages>().Key = ("setting_system_robotic_arm_load_mode_turn_off");
                    break;
                case BRIRERELArmControlMode.Invalid:
                    // The turn-on key is set before hiding, so the button shows that text if a
                    // later Mute or Work event makes the node visible again.
                    onlineNode.Find("Button/Text").GetComponent<TextLanguages>().Key = ("setting_system_robotic_arm_load_mode_turn_on");
                    onlineNode.gameObject.SetActive(false);
                    break;
            }

            // Stored for every value, including ones the switch does not handle, so the button
            // action always uses the latest reported mode.
            this.ArmMode = mode;
        }

        /// <summary>
        /// 超声模块选择显示信息
        /// </summary>
        /// <param name="num"></param>
        public void OnSensorShow(int num)
        {
            // Reads the toggle after the user changed it: true means the node was just selected.
            // Node numbers without a NodeN child make Find return null and throw here.
            bool hasFind = this.transform.Find("Viewport/Content/SensorNode/Content/Node" + num).GetComponent<Toggle>().isOn;
            // The power action is sent in both directions with the toggle state and no callback,
            // so a failed command is not reported here.
            BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.RobomasterSensorAdapterPowerOnOff, new BRIRERELBoolParamValue(hasFind), null);

            if (hasFind)
            {
                CurrentActiveSensorAdapter = num;
                transform.Find("Viewport/ModulesInfo/SensorAdapterInfo").GetComponent<Toggle>().isOn = true;
                UpdateSensorAdapterInfo(num);
            }

            // Runs for both states: selecting flashes the LED and then sets it steady after three
            // seconds, and deselecting sets it steady at once.
            SendSensorAdapterLightOn(num,hasFind);
        }

        /// <summary>
        /// 更新超声模块信息
        /// </summary>
        /// <param name="num"></param>
        void UpdateSensorAdapterInfo(int num)
        {
            // DeviceName6 is the fallback, so any number outside 1..6 (including 0) queries the
            // sixth name key.
            BRIRERELKeys nameKey = BRIRERELKeys.RobomasterSensorAdapterDeviceName6;
            switch (num)
            {
                case 1: nameKey = BRIRERELKeys.RobomasterSensorAdapterDeviceName1; break;
                case 2: nameKey = BRIRERELKeys.RobomasterSensorAdapterDeviceName2; break;
                case 3: nameKey = BRIRERELKeys.RobomasterSensorAdapterDeviceName3; break;
                case 4: nameKey = BRIRERELKeys.RobomasterSensorAdapterDeviceName4; break;
                case 5: nameKey = BRIRERELKeys.RobomasterSensorAdapterDeviceName5; break;
                case 6: nameKey = BRIRERELKeys.RobomasterSensorAdapterDeviceName6; break;
            }

            Transform sensorAdapter = this.transform.Find("Viewport/ModulesInfo/SensorAdapterInfo");
            
            // The reply comes through the delegate, possibly after this method returns. The
            // captured transform is null-checked, and only the Version text is set there.
            BRIRERELServiceManager.Instance.Command.GetValueForKey(nameKey, delegate (BRIRERELResult result)
            {
                if (result.Succeeded)
                {
                    var version =  Languages.GetTextByKey("setting_modules_version")+ ": " + result.Value.StringValue;
                    if (sensorAdapter != null)
                    {
                        sensorAdapter.Find("Version").GetComponent<Text>().text = version;
                    }
                }
            });

           // Name and ID labels are written at once, before the version reply arrives.
           string  name = COMMON.Languages.GetTextByKey("setting_modules_sensor");  
           string  id = Languages.GetTextByKey("setting_modules_info_ID")+": " + num;

            
            sensorAdapter.Find("Name").GetComponent<Text>().text = name;
            sensorAdapter.Find("ID").GetComponent<Text>().text = id;

            // "NA" stays in each field when no entry in SensorAdapterDataList has this ID.
            string value1 = "NA";
            string value2 = "NA";
            string value3 = "NA";
            string value4 = "NA";

            // The first entry with a matching ID wins, and later duplicates are ignored.
            foreach (var item in SensorAdapterDataList)
            {
                if (item.SensorAdapterID == num)
                {
                    value1 = item.ValueIO1.ToString();
                    value2 = item.ValueIO2.ToString();
                    value3 = item.ValueADC1.ToString();
                    value4 = item.ValueADC2.ToString();
                    break;
                }
            }

            string p1io = "IO: " + value1;
            string p2io = "IO: " + value2;
            string p1adc = "ADC: " + value3;
            string p2adc = "ADC: " + value4;

            // The port template has "XXX" replaced by the port number. For example, IO1 0 and ADC1
            // 512 give the port-1 text followed by ": IO: 0, ADC: 512".
            sensorAdapter.Find("Port1Data").GetComponent<Text>().text = COMMON.Languages.GetTextByKey("setting_modules_info_data_port").Replace("XXX","1")+": "+ p1io + ", " + p1adc;
            sensorAdapter.Find("Port2Data").GetComponent<Text>().text = COMMON.Languages.GetTextByKey("setting_modules_info_data_port").Replace("XXX","2")+": "+ p2io + ", " + p2adc;
        }

        /// <summary>
        /// TOF模块选择显示信息
        /// </summary>
        /// <param name="num"></param>
        public void OnTOFShow(int num)
        {
            // Same flow as OnSensorShow: read the toggle, send the power action, open and fill the
            // panel when selected, then flash or steady the LED.
            bool hasFind = this.transform.Find("Viewport/Content/TOFNode/Content/Node" + num).GetComponent<Toggle>().isOn;

            BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.RobomasterTOFPowerOnOff, new BRIRERELBoolParamValue(hasFind), null);

            if (hasFind)
            {
                CurrentActiveTOF = num;
                transform.Find("Viewport/ModulesInfo/TOFInfo").GetComponent<Toggle>().isOn = true;
                UpdateTOFInfo(num);
            }

            SendTOFLightOn(num, hasFind);
        }

        /// <summary>
        /// 更新TOF模块信息显示
        /// </summary>
        /// <param name="num"></param>
        void UpdateTOFInfo(int num)
        {
            // DeviceName4 is the fallback for numbers outside 1..4.
            BRIRERELKeys nameKey = BRIRERELKeys.RobomasterTOFDeviceName4;
            switch (num)
            {
                case 1: nameKey = BRIRERELKeys.RobomasterTOFDeviceName1; break;
                case 2: nameKey = BRIRERELKeys.RobomasterTOFDeviceName2; break;
                case 3: nameKey = BRIRERELKeys.RobomasterTOFDeviceName3; break;
                case 4: nameKey = BRIRERELKeys.RobomasterTOFDeviceName4; break;
            }

            Transform tof = this.transform.Find("Viewport/ModulesInfo/TOFInfo");
            
            BRIRERELServiceManager.Instance.Command.GetValueForKey(nameKey, delegate (BRIRERELResult result)
            {
                if (result.Succeeded)
                {
                    var version =  Languages.GetTextByKey("setting_modules_version")+": " + result.Value.StringValue;
                    if (tof != null)
                    {
                        tof.Find("Version").GetComponent<Text>().text = version;
                    }
                }
            });
            string  name = COMMON.Languages.GetTextByKey("setting_modules_TOF");   
            string  id  = COMMON.Languages.GetTextByKey("setting_modules_info_ID")+": " + num;
            
            

            tof.Find("Name").GetComponent<Text>().text = name;
            tof.Find("ID").GetComponent<Text>().text = id;


            // -10 stays when no TOF entry matches. The integer division below then prints it as -1
            // cm.
            int distance = -10;

            foreach (var item in TOFDataList)
            {
                if (item.TOFID == num)
                {
                    distance = item.Distance;
                    break;
                }
            }
            // Integer division by 10 drops the remainder. Distance 155 shows as 15 cm, and 9 shows
            // as 0 cm.
            string tofdist = COMMON.Languages.GetTextByKey("setting_modules_info_data_distance_value")+": " + (distance / 10) + " cm";

            tof.Find("Dist").GetComponent<Text>().text = tofdist;
        }


        /// <summary>
        /// 舵机模块选择显示信息
        /// </summary>
        /// <param name="num"></param>
        public void OnServoShow(int num)
        {
            // Same flow as OnSensorShow, applied to the servo group and the servo info panel.
            bool hasFind = this.transform.Find("Viewport/Content/ServoNode/Content/Node" + num).GetComponent<Toggle>().isOn;

            BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.RobomasterServoPowerOnOff, new BRIRERELBoolParamValue(hasFind), null);

            if (hasFind)
            {
                var tf = transform.Find("Viewport/ModulesInfo/ServoInfo");
                CurrentActiveServo = num;
                tf.GetComponent<Toggle>().isOn = true;
                UpdateServoInfo(num);
            }

            SendServoLightOn(num,hasFind);
           

        }


        /// <summary>
        /// 更新舵机模块信息显示
        /// </summary>
        /// <param name="num"></param>
        void UpdateServoInfo(int num)
        {
            // DeviceName3 is the fallback, so servo 4 and any other number outside 1..3 query the
            // third name key.
            BRIRERELKeys nameKey = BRIRERELKeys.RobomasterServoDeviceName3;
            switch (num)
            {
                case 1: nameKey = BRIRERELKeys.RobomasterServoDeviceName1; break;
                case 2: nameKey = BRIRERELKeys.RobomasterServoDeviceName2; break;
                case 3: nameKey = BRIRERELKeys.RobomasterServoDeviceName3; break;
            }

            Transform servo = this.transform.Find("Viewport/ModulesInfo/ServoInfo");

            // For servo 4 the version text is cleared first. The query below still runs, and a
            // successful reply overwrites the text.
            if(num == 4)
            {
                servo.Find("Version").GetComponent<Text>().text = "";
            }

            BRIRERELServiceManager.Instance.Command.GetValueForKey(nameKey, delegate (BRIRERELResult result)
            {
                if (result.Succeeded)
                {
                    var version =  Languages.GetTextByKey("setting_modules_version")+": " + result.Value.StringValue;
                    if (servo != null)
                    {
                        servo.Find("Version").GetComponent<Text>().text = version;
                    }
                }
            });

            string  name =  COMMON.Languages.GetTextByKey("setting_modules_servo");
            string  id = COMMON.Languages.GetTextByKey("setting_modules_info_ID")+": " + num;
            

            servo.Find("Name").GetComponent<Text>().text = name;
            servo.Find("ID").GetComponent<Text>().text = id;

            // -10000 marks "no entry found" and leads to an empty angle text below.
            int angle = -10000;

            foreach (var item in ServoDataList)
            {
                if (item.ServoID == num)
                {
                    var speed = item.Speed;
                    angle = item.Angle;
                    break;
                }
            }

            // The raw angle maps to degrees as angle * 360 / 2048 - 180, shown with one decimal.
            // For example, 1024 gives 0.0°, 1536 gives 90.0° and 0 gives -180.0°.
            string speedst = angle == -10000 ? "" : COMMON.Languages.GetTextByKey("setting_modules_info_data_angular")+": " + ((float)angle * 360.0f / 2048 - 180).ToString("F1") + "°";

            servo.Find("Angle").GetComponent<Text>().text = speedst;

        }

        /// <summary>
        /// 机械爪显示
        /// </summary>
        public void OnGripperShow()
        {
            // The gripper has a single node, so no current-active number is kept. It sends the
            // claw power action and then opens the panel when selected.
            bool hasFind = this.transform.Find("Viewport/Content/GripperNode/Content/Node1").GetComponent<Toggle>().isOn;

            BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.RobomasterClawPowerOnOff, new BRIRERELBoolParamValue(hasFind), null);

            if (hasFind)
            {
                transform.Find("Viewport/ModulesInfo/GripperInfo").GetComponent<Toggle>().isOn = true;
                UpdateGripperInfo();
            }
        }

        /// <summary>
        /// 更新机械爪模块信息显示
        /// </summary>
        void UpdateGripperInfo()
        {

            // Only Name and Version are written. Version arrives later through the device-name
            // reply.
            Transform gripper = this.transform.Find("Viewport/ModulesInfo/GripperInfo");

            BRIRERELServiceManager.Instance.Command.GetValueForKey(BRIRERELKeys.RobomasterClawDeviceName, delegate (BRIRERELResult result)
            {
                if (result.Succeeded)
                {
                    var version =  Languages.GetTextByKey("setting_modules_version")+": " + result.Value.StringValue;
                    if (gripper != null)
                    {
                        gripper.Find("Version").GetComponent<Text>().text = version;
                    }
                }
            });

            string  name =COMMON.Languages.GetTextByKey("setting_modules_gripper"); 

         

            gripper.Find("Name").GetComponent<Text>().text = name;
        }

        /// <summary>
        ///  机械臂点击显示
        /// </summary>
        public void OnRoboticArmShow()
        {
            // Same flow as the gripper, with the arm power action and the ArmInfo panel. No LED
            // message is sent for the arm.
            bool hasFind = this.transform.Find("Viewport/Content/RoboticArmNode/Content/Node1").GetComponent<Toggle>().isOn;

            BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.RoboticArmPowerOnOff, new BRIRERELBoolParamValue(hasFind), null);

            if (hasFind)
            {
                transform.Find("Viewport/ModulesInfo/ArmInfo").GetComponent<Toggle>().isOn = true;
                UpdateArmInfo();
            }
        }

        void UpdateArmInfo()
        {
            // Rebuilds the whole arm panel from stored state: the servo IDs from OnArmServoID and
            // the position from the subscription. Any of these handlers can call it in any order.
            Transform arm = this.transform.Find("Viewport/ModulesInfo/ArmInfo");

           

            string name = COMMON.Languages.GetTextByKey("setting_modules_robotic_arm"); 

           

            // Each servo ID is shown through a language key built from a prefix and the ID. For
            // example, MainServoID 2 looks up setting_system_module_number_2.
            var mainServID =  COMMON.Languages.GetTextByKey("setting_modules_main_servo_id")+": " + COMMON.Languages.GetTextByKey("setting_system_module_number_" + this.armServoIDParamValue.MainServoID);
            var viceServID =  COMMON.Languages.GetTextByKey("setting_modules_vice_servo_id")+": " + COMMON.Languages.GetTextByKey("setting_system_module_number_" + this.armServoIDParamValue.ViceServoID);
            // Vector2 components are concatenated with default float formatting, for example
            // X[12.5] Y[-3].
            var position = COMMON.Languages.GetTextByKey("setting_modules_info_data_position")+": X[" + ArmPosition.x + "] Y[" + ArmPosition.y + "]";



            arm.Find("Name").GetComponent<Text>().text = name;
            arm.Find("MainServoID").GetComponent<Text>().text = mainServID;
            arm.Find("ViceServoID").GetComponent<Text>().text = viceServID;
            arm.Find("Position").GetComponent<Text>().text = position;

            // Every Left and Right marker on Node1..Node4 is cleared first, so a marker from a
            // previous servo ID does not stay visible.
            Transform content1 = this.transform.Find("Viewport/Content/ServoNode/Content");
            for (int i = 1; i <= 4; i++)
            {
                Transform nodeTransform = content1.Find("Node" + i);
                nodeTransform.Find("Left").gameObject.SetActive(false);
                nodeTransform.Find("Right").gameObject.SetActive(false);
            }

            // Find returns null when the ID has no matching node (for example 0 or above 4), and
            // the marker is then skipped. The vice servo is marked Left and the main servo Right.
            if(content1.Find("Node" + this.armServoIDParamValue.ViceServoID) != null)
            {
                content1.Find("Node" + this.armServoIDParamValue.ViceServoID).Find("Left").gameObject.SetActive(true);
            }

            if (content1.Find("Node" + this.armServoIDParamValue.MainServoID) != null)
            {
                content1.Find("Node" + this.armServoIDParamValue.MainServoID).Find("Right").gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// 新机械臂复位
        /// </summary>
        public void OnCalibrateArm()
        {
            // Opens the calibration view through the event system. Nothing on this panel changes
            // here.
            EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_RoboticArmCalibrate);  
        }

        /// <summary>
        /// 机械臂卸载
        /// </summary>
        public void OnUnInstallArm()
        {
            // Asks for confirmation first. On confirm, the waiting state is raised, the uninstall
            // request is sent, the waiting state is cleared in the reply, and a success or failure
            // prompt is shown. The trailing positional arguments leave the other prompt options
            // null and set the confirm-button text.
            InfoShow.ShowSelectPrompt(COMMON.Languages.GetTextByKey("setting_modules_robotic_arm_uninstall_promote_desc"), ()=> 
            {
                Waitting.Value = true;
                mControl.SendRoboticArmUnInstall((res) =>
                {
                    Waitting.Value = false;
                    if (res)
                    {
                        InfoShow.ShowPrompt(COMMON.Languages.GetTextByKey("setting_system_robotic_arm_unintsall_arm_sucess"), () =>
                        {
                        });
                    }
                    else
                    {
                        InfoShow.ShowPrompt(COMMON.Languages.GetTextByKey("setting_system_robotic_arm_uninstall_arm_fail"));  
                    }
                });
            },null,null,null,COMMON.Languages.GetTextByKey("setting_system_robotic_arm_uninstall_confirm_button")
                );
        }

        /// <summary>
        /// 设置机械臂散热模式
        /// </summary>
        public void OnArmMode()
        {
            // A stored mode of Mute means the button requests Work, behind a warning prompt. Any
            // other stored mode, including Invalid, requests Mute directly.
            bool hasFind = false;
            if(this.ArmMode == BRIRERELArmControlMode.Mute)
            {
                hasFind = true;
            }
            else
            {
                hasFind = false;
            }

            // The button is captured for the async callbacks, which check it for null before
            // changing its text.
            var btn = this.transform.Find("Viewport/ModulesInfo/ArmInfo/Mode/Button").GetComponent<Button>();

            if (hasFind)
            {
                COMMON.InfoShow.ShowSelectPrompt(COMMON.Languages.GetTextByKey("setting_system_robotic_arm_load_mode_turn_on_tip_content"), ()=>
                {
                    // On success the button changes to turn-off text and a toast is shown. On
                    // failure the text goes back to turn-on. ArmMode itself is not changed here;
                    // it only changes when a mode event arrives.
                    mControl.SendRoboticArmControlMode(BRIRERELArmControlMode.Work, (ret) => 
                    {
                        if (ret)
                        {
                            if (btn != null)
                            {
                                btn.transform.Find("Text").GetComponent<TextLanguages>().Key = ("setting_system_robotic_arm_load_mode_turn_off");
                                COMMON.Toast.MakeMessage(COMMON.Languages.GetTextByKey("setting_system_robotic_arm_load_mode_on_toast"), ToastSheme.Sucess);
                            }
                        }
                        else
                        {
                            if (btn != null)
                            {
                                btn.transform.Find("Text").GetComponent<TextLanguages>().Key = ("setting_system_robotic_arm_load_mode_turn_on");      
                            }
                        }
                    });
                }, ()=>
                {
                    // Cancelling the prompt restores the turn-on text without sending any command.
                    if(btn != null)
                    {
                        btn.transform.Find("Text").GetComponent<TextLanguages>().Key = ("setting_system_robotic_arm_load_mode_turn_on"); 
                    }
                }, COMMON.Languages.GetTextByKey("common_popup_warning"), null, null);
            }
            else
            {
                // The reverse direction: on success the text becomes turn-on with a toast, and on
                // failure it goes back to turn-off.
                mControl.SendRoboticArmControlMode(BRIRERELArmControlMode.Mute, (ret) =>
                {
                    if (ret)
                    {
                        if (btn != null)
                        {
                            btn.transform.Find("Text").GetComponent<TextLanguages>().Key = ("setting_system_robotic_arm_load_mode_turn_on");
                            COMMON.Toast.MakeMessage(COMMON.Languages.GetTextByKey("setting_system_robotic_arm_load_mode_off_toast"), ToastSheme.Sucess);
                        }
                    }
                    else
                    {
                        if (btn != null)
                        {
                            btn.transform.Find("Text").GetComponent<TextLanguages>().Key = ("setting_system_robotic_arm_load_mode_turn_off"); 
                        }
                    }
                });
            }
        }

        /// <summary>
        /// 新机械臂增加
        /// </summary>
        public void OnAddNodeNewArm()
        {
            Debug.Log("OnAddNodeNewArm");
            // Each add-node action only sends an open-view event with its own module type.
            EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_RoboticArmInstall);          
        }


        /// <summary>
        /// 新机械爪增加
        /// </summary>
        public void OnAddNodeNewGripper()
        {
            Debug.Log("OnAddNodeNewGripper");
            EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_GripperInstall);
           
        }
        /// <summary>
        /// 新的舵机增加
        /// </summary>
        public void OnAddNodeNewServo()
        {
            Debug.Log("OnAddNodeNewServo");
            EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_ServoAddress);     
        }
        /// <summary>
        /// 新的TOF增加
        /// </summary>
        public void OnAddNodeNewTOF()
        {
            Debug.Log("OnAddNodeNewTOF");
            EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_TOFAddress);     
        }
        /// <summary>
        /// 新超声增加
        /// </summary>
        public void OnAddNodeNewSensorAdapter()
        {
            Debug.Log("OnAddNodeNewSensorAdapter");
            EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_SensorAdapterAddress);     
        }
        /// <summary>
        /// 打开Servo灯
        /// </summary>
        /// <param name="id"></param>
        /// <param name="isFlash"></param>
        void SendServoLightOn(int id, bool isFlash)
        {
            // Servo LEDs are green. When flashing, the flash message goes out at once and a steady
            // message for the same ID is scheduled three seconds later.
            if (mControl != null)
            {
                if (isFlash)
                {
                    DJILEDColorParamValue ledData = new DJILEDColorParamValue();
                    ledData.deviceID = id;
                    ledData.R = 0;
                    ledData.G = 255;
                    ledData.B = 0;
                    ledData.flashMode = DJILEDFlashMode.Flash;
                    ledData.loopCount = 0;
                    ledData.time1 = 0;
                    ledData.time2 = 0;
                    mControl.SendDeviceLEDColor(BRIRERELRobotDeviceType.Servo, ledData);
                    // The named clock is destroyed before it is created again, so at most one
                    // pending revert exists per device type. Selecting a second servo within three
                    // seconds replaces the first servo's pending revert with one for the new ID.
                    ClockMachine.It.DestroyClock("SendServoLightOn");
                    ClockMachine.It.CreateClock("SendServoLightOn", 3f, () => 
                    {
                        DJILEDColorParamValue ledData1 = new DJILEDColorParamValue();
                        ledData1.deviceID = id;
                        ledData1.R = 0;
                        ledData1.G = 255;
                        ledData1.B = 0;
                        ledData1.flashMode = DJILEDFlashMode.Static;
                        ledData1.loopCount = 0;
                        ledData1.time1 = 0;
                        ledData1.time2 = 0;
                        // The delayed callback asks the factory for a control with the same
                        // simulator-or-physical choice as Awake instead of using mControl.
                        ControllerFactory.GetControl(COMMON.GlobeValue.IsSimulator ? ConnectMode.kConnectModeSimulator : ConnectMode.kConnectModePhysical).SendDeviceLEDColor(BRIRERELRobotDeviceType.Servo, ledData1);
                    });
                }
                else
                {
                    // The steady message is sent right away when deselecting and when
                    // StopAllLightOn runs at teardown.
                    DJILEDColorParamValue ledData = new DJILEDColorParamValue();
                    ledData.deviceID = id;
                    ledData.R = 0;
                    ledData.G = 255;
                    ledData.B = 0;
                    ledData.flashMode = DJILEDFlashMode.Static;
                    ledData.loopCount = 0;
                    ledData.time1 = 0;
                    ledData.time2 = 0;
                    ControllerFactory.GetControl(COMMON.GlobeValue.IsSimulator ? ConnectMode.kConnectModeSimulator : ConnectMode.kConnectModePhysical).SendDeviceLEDColor(BRIRERELRobotDeviceType.Servo, ledData);
                }
            }
        }

        /// <summary>
        /// 打开TOF灯
        /// </summary>
        /// <param name="id"></param>
        /// <param name="isFlash"></param>
        void SendTOFLightOn(int id, bool isFlash)
        {
            if (mControl != null)
            {
                // TOF LEDs use RGB 0, 127, 70, with the same three-second flash-then-steady
                // pattern and their own clock name.
                if (isFlash)
                {
                    DJILEDColorParamValue ledData = new DJILEDColorParamValue();
                    ledData.deviceID = id;
                    ledData.R = 0;
                    ledData.G = 127;
                    ledData.B = 70;
                    ledData.flashMode = DJILEDFlashMode.Flash;
                    ledData.loopCount = 0;
                    ledData.time1 = 0;
                    ledData.time2 = 0;
                    mControl.SendDeviceLEDColor(BRIRERELRobotDeviceType.TOF, ledData);
                    // Clock named only for TOF, so reverts for servos and sensor adapters are
                    // unaffected.
                    ClockMachine.It.DestroyClock("SendTOFLightOn");
                    ClockMachine.It.CreateClock("SendTOFLightOn", 3f, () =>
                    {
                        DJILEDColorParamValue ledData1 = new DJILEDColorParamValue();
                        ledData1.deviceID = id;
                        ledData1.R = 0;
                        ledData1.G = 127;
                        ledData1.B = 70;
                        ledData1.flashMode = DJILEDFlashMode.Static;
                        ledData1.loopCount = 0;
                        ledData1.time1 = 0;
                        ledData1.time2 = 0;
                        ControllerFactory.GetControl(COMMON.GlobeValue.IsSimulator ? ConnectMode.kConnectModeSimulator : ConnectMode.kConnectModePhysical).SendDeviceLEDColor(BRIRERELRobotDeviceType.TOF, ledData1);
                    }); ;
                }
                else
                {
                    DJILEDColorParamValue ledData = new DJILEDColorParamValue();
                    ledData.deviceID = id;
                    ledData.R = 0;
                    ledData.G = 127;
                    ledData.B = 70;
                    ledData.flashMode = DJILEDFlashMode.Static;
                    ledData.loopCount = 0;
                    ledData.time1 = 0;
                    ledData.time2 = 0;
                    ControllerFactory.GetControl(COMMON.GlobeValue.IsSimulator ? ConnectMode.kConnectModeSimulator : ConnectMode.kConnectModePhysical).SendDeviceLEDColor(BRIRERELRobotDeviceType.TOF, ledData);
                }
            }
        }

        /// <summary>
        /// 打开超声灯
        /// </summary>
        /// <param name="id"></param>
        /// <param name="isFlash"></param>
        void SendSensorAdapterLightOn(int id, bool isFlash)
        {
            if (mControl != null)
            {

                // Sensor adapter LEDs use white (255, 255, 255), with the same flash pattern and a
                // clock named for this type.
                if (isFlash)
                {
                    DJILEDColorParamValue ledData = new DJILEDColorParamValue();
                    ledData.deviceID = id;
                    ledData.R = 255;
                    ledData.G = 255;
                    ledData.B = 255;
                    ledData.flashMode = DJILEDFlashMode.Flash;
                    ledData.loopCount = 0;
                    ledData.time1 = 0;
                    ledData.time2 = 0;
                    mControl.SendDeviceLEDColor(BRIRERELRobotDeviceType.SensorAdapter, ledData);
                    ClockMachine.It.DestroyClock("SendSensorAdapterLightOn");
                    ClockMachine.It.CreateClock("SendSensorAdapterLightOn", 3f, () =>
                    {
                        DJILEDColorParamValue ledData1 = new DJILEDColorParamValue();
                        ledData1.deviceID = id;
                        ledData1.R = 255;
                        ledData1.G = 255;
                        ledData1.B = 255;
                        ledData1.flashMode = DJILEDFlashMode.Static;
                        ledData1.loopCount = 0;
                        ledData1.time1 = 0;
                        ledData1.time2 = 0;
                        ControllerFactory.GetControl(COMMON.GlobeValue.IsSimulator ? ConnectMode.kConnectModeSimulator : ConnectMode.kConnectModePhysical).SendDeviceLEDColor(BRIRERELRobotDeviceType.SensorAdapter, ledData1);
                    }); ;
                }
                else
                {
                    DJILEDColorParamValue ledData = new DJILEDColorParamValue();
                    ledData.deviceID = id;
                    ledData.R = 255;
                    ledData.G = 255;
                    ledData.B = 255;
                    ledData.flashMode = DJILEDFlashMode.Static;
                    ledData.loopCount = 0;
                    ledData.time1 = 0;
                    ledData.time2 = 0;
                    ControllerFactory.GetControl(COMMON.GlobeValue.IsSimulator ? ConnectMode.kConnectModeSimulator : ConnectMode.kConnectModePhysical).SendDeviceLEDColor(BRIRERELRobotDeviceType.SensorAdapter, ledData);
                }
            }
        }




        /// <summary>
        /// Sends a steady light to each online module when the screen is destroyed, so flashing set
        /// by this screen does not carry on after it closes.
        /// </summary>
        void StopAllLightOn()
        {
            // Each loop walks the online IDs last received for its type and sends a steady light
            // of that type's colour. An empty list sends nothing.
            for (int i = 0; i < OnlineServoIDs.Count; i++)
            {
                SendServoLightOn(OnlineServoIDs[i], false);
            }
            for (int i = 0; i < this.OnlineTOFIDs.Count; i++)
            {
                SendTOFLightOn(OnlineTOFIDs[i], false);
            }
            for (int i = 0; i < this.OnlineSensorAdapterIDs.Count; i++)
            {
                SendSensorAdapterLightOn(OnlineSensorAdapterIDs[i], false);
            }
        }

     
    }
}
