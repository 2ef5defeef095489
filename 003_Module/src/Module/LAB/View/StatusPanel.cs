/*
 * Shows live robot status and the running program's variables in the lab. Awake picks a TCP or
 * Bluetooth controller by the simulator flag and caches the text fields and the two sample cells.
 * OnEnable subscribes to controller keys and lab events and syncs to the current connection, and
 * OnDisable removes the same set. Chassis mode, speed and gimbal attitude updates become display
 * text, with speed and angles kept as tenths in an int. On the change from stopped to running,
 * InitVariablePanel builds one cell per project list and variable, and later state pushes fill
 * them through UpdateVariableValue.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UI;
using System;
using COMMON;
using UnityEngine.UI;
using DG;
using DG.Tweening;
using Base.TOOL;
using Base.CONTROL;
using Module.Account;
using Virtual;
using BRIREREL;

namespace Module.LAB.View
{
    public class StatusPanel: MonoBehaviour
    {
        /// <summary>
        /// Chosen once in Awake and used for every subscribe and unsubscribe, so both go to the
        /// same instance.
        /// </summary>
        IControl mController;
        private Text ModeText;
        private Text SpeedValueText;
        private Text PitchValueText;
        private Text YawValueText;
        GameObject VariableCellSample, ListCellSample;
        /// <summary>
        /// Last connection state received from the IS_CONNECT listener.
        /// </summary>
        bool isRobotConnect;

        /// <summary>
        /// True while the program reports any state other than Stop. Variable values are written to
        /// the cells only while it is set.
        /// </summary>
        bool isRuningBlock = false;
        /// <summary>
        /// List and variable names from the current project, refreshed in both InitVariablePanel
        /// and UpdateVariableValue.
        /// </summary>
        List<string> variableListNamesList;
        List<string> variableNamesList;
        void Awake()
        {
            mController = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.TCP_CONTROLLER : ConnectMode.BLUETOOTH_CONTROLLER);
            ModeText = transform.Find("Scroll View/Viewport/Content/ModeCell/ValueText").GetComponent<Text>();
            SpeedValueText = transform.Find("Scroll View/Viewport/Content/SpeedCell/ValueText").GetComponent<Text>();
            PitchValueText = transform.Find("Scroll View/Viewport/Content/PitchCell/ValueText").GetComponent<Text>();
            YawValueText = transform.Find("Scroll View/Viewport/Content/YawCell/ValueText").GetComponent<Text>();
            VariableCellSample = transform.Find("VariablePanel/Scroll View/Viewport/Content/VariableCell").gameObject;
            // Both samples sit under the same Content parent and are hidden. Created cells become
            // their siblings, which ClearVariableValue relies on when it skips the first two
            // children.
            VariableCellSample.SetActive(false);
            ListCellSample = transform.Find("VariablePanel/Scroll View/Viewport/Content/ListCell").gameObject;
            ListCellSample.SetActive(false);
        }
        // Use this for initialization
        void Start()
        {
            ScrollRect[] scrollRects = transform.GetComponentsInChildren<ScrollRect>(true);
            foreach (var s in scrollRects)
            {
                // Passing true includes inactive children, so scroll views hidden right now also
                // get half the default sensitivity.
                s.scrollSensitivity = GlobeValue.DefaultScrollSensitivity / 2f;
            }
        }
        void OnEnable()
        {
            EventMachine.Register(VirtualControlEvent.GoProgramListMenu, OnBackToListPanel);
            EventMachine.Register(VirtualControlEvent.GoGuideMenu, OnBackToListPanel);
            EventMachine.Register(VirtualControlEvent.RunBlock, OnRunBlock);
            mController.AddListener(BRIRERELKeys.IS_CONNECT, OnRobotIsConnect, this);
            mController.AddListener(BRIRERELKeys.ROBOMASTER_CHASSIS_CURRENT_MODE, OnRobomasterChassisMode, this);
            mController.AddListener(BRIRERELKeys.ROBOMASTER_CHASSIS_CURRENT_SPEED, OnRobomasterChassisSpeed, this);
            mController.AddListener(BRIRERELKeys.GIMBAL_ATTITUDE, OnGimbalAttitude, this);
            mController.AddListener(BRIRERELKeys.IS_SCRATCH_RUNNING, OnIsScratchRunning, this);
            // Applies the current connection state at once, since any change made while the panel
            // was disabled reached no listener.
            OnRobotIsConnect(mController.IsConnect());
        }
        void OnDisable()
        {
            mController.RemoveListener(BRIRERELKeys.IS_CONNECT, OnRobotIsConnect, this);
            mController.RemoveListener(BRIRERELKeys.ROBOMASTER_CHASSIS_CURRENT_MODE, OnRobomasterChassisMode, this);
            mController.RemoveListener(BRIRERELKeys.ROBOMASTER_CHASSIS_CURRENT_SPEED, OnRobomasterChassisSpeed, this);
            mController.RemoveListener(BRIRERELKeys.GIMBAL_ATTITUDE, OnGimbalAttitude, this);
            mController.RemoveListener(BRIRERELKeys.IS_SCRATCH_RUNNING, OnIsScratchRunning, this);
            EventMachine.Unregister(VirtualControlEvent.GoProgramListMenu, OnBackToListPanel);
            EventMachine.Unregister(VirtualControlEvent.GoGuideMenu, OnBackToListPanel);
            EventMachine.Unregister(VirtualControlEvent.RunBlock, OnRunBlock);
        }

        private void OnRobomasterChassisMode(params object[] args)
        {
            // Every branch, including Defense, UNKNOWN and unlisted values, assigns a localized
            // text. Unlisted values also log an error.
            BRIRERELChassisModeParamValue modeValue = (BRIRERELChassisModeParamValue)args[0];
            string modeText;
            switch (modeValue.current_mode)
            {
                case ChassisMode.FREE:
                    modeText = Languages.GetTextByKey("lab_module_device_mode_free");
                    break;
                case ChassisMode.CHASSIS_FOLLOW_GIMBAL:
                    modeText = Languages.GetTextByKey("lab_module_device_mode_chassisfollowsgimbal");
                    break;
                case ChassisMode.GIMBAL_FOLLOW_CHASSIS:
                    modeText = Languages.GetTextByKey("lab_module_device_mode_gimbalfollowschassis");
                    break;
                case ChassisMode.FPV:
                    modeText = Languages.GetTextByKey("lab_module_device_mode_fpv");
                    break;
                case ChassisMode.Defense:
                    modeText = Languages.GetTextByKey("lab_module_device_mode_fpv");
                    break;
                case ChassisMode.UNKNOWN:
                    modeText = Languages.GetTextByKey("lab_module_device_mode_fpv");
                    break;
                default:
                    Debug.LogError("StatusPanel----->unsuported chassis mode:" + modeValue);
                    modeText = Languages.GetTextByKey("lab_module_device_mode_fpv");
                    break;
            }
            ModeText.text = modeText;
        }
        private void OnRobomasterChassisSpeed(params object[] args)
        {
            float xSpeed = (float)args[0];
            float ySpeed = (float)args[1];
            float zSpeed = (float)args[2];

            // Speed is the vector length scaled to tenths and truncated. For example, x = 3, y =
            // 4, z = 0 gives 5 × 10 = 50, shown as "5.0 m/s".
            int speed = (int)(Math.Sqrt(xSpeed * xSpeed + ySpeed * ySpeed + zSpeed * zSpeed) * 10);
            OnUpdateRobotSpeed(speed);
        }
        private void OnGimbalAttitude(params object[] args)
        {
            float pitch = (float)args[0];//绕x轴
            float yaw = (float)args[3];//绕z轴

            // Pitch comes from args[0] and yaw from args[3], and each is kept as tenths. For
            // example, 12.34 becomes 123 and shows as "12.3°".
            OnUpdateRobotPitchAndYawValue((int)(pitch * 10),(int)(yaw*10));
        }

        private void OnRobomasterSystemAttitudeInfo(params object[] args)
        {
            BRIRERELStringParamValue v = (BRIRERELStringParamValue)args[0];
            Dictionary<int, int> _value = new Dictionary<int, int>();
            // Parses text such as "{24:15,22:-30,21:40}": braces become spaces, entries split on
            // commas and then on the colon, and int.Parse accepts the leftover spaces. A repeated
            // key makes Dictionary.Add throw.
            string[] Values = v.value.Replace('{', ' ').Replace('}', ' ').Split(',');
            for (int i = 0; i < Values.Length; i++)
            {
                if (!string.IsNullOrEmpty(Values[i]))
                {
                    string[] temps = Values[i].Split(':');
                    int key = int.Parse(temps[0]);
                    int value = int.Parse(temps[1]);
                    _value.Add(key, value);
                }
            }
            // Key 24 is used as speed, key 22 as pitch and key 21 as yaw, all in tenths. A missing
            // key throws KeyNotFoundException. The example above shows 1.5 m/s, -3.0° and 4.0°.
            int speedValue =_value[24];
            OnUpdateRobotSpeed(speedValue);
            OnUpdateRobotPitchAndYawValue(_value[22], _value[21]);
        }

        private void OnUpdateRobotSpeed(int speed)
        {
            // Whole values get ".0" added to the default formatting, and others use one decimal:
            // 50 shows "5.0 m/s" and 15 shows "1.5 m/s".
            if (speed % 10 == 0)
            {
                SpeedValueText.text = (speed * 0.1f).ToString() + ".0 m/s";
            }
            else
            {
                SpeedValueText.text = (speed * 0.1f).ToString("F1") + " m/s";
            }
        }
        private void OnUpdateRobotPitchAndYawValue(int pitch,int yaw)
        {
            // Uses the same tenths formatting as speed and also handles negatives: -30 % 10 is 0
            // and -25 % 10 is -5, giving "-3.0°" and "-2.5°".
            if (pitch % 10 == 0)
            {
                PitchValueText.text = (pitch * 0.1f).ToString() + ".0°";
            }
            else
            {
                PitchValueText.text = (pitch * 0.1f).ToString("F1") + "°";
            }
            if (yaw % 10 == 0)
            {
                YawValueText.text = (yaw * 0.1f).ToString() + ".0°";
            }
            else
            {
                YawValueText.text = (yaw * 0.1f).ToString("F1") + "°";
            }
        }
        void UpdateVariableValue(List<BRIRERELScratchListVariableInfo> variableListInfos, List<BRIRERELScratchVariableInfo> variableInfos)
        {
            // With no open project there are no names to match values to, so the method returns
            // before sorting.
            if (BRIREREL.Foundations.Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject == null)
            {
                return;
            }
            if (variableListInfos != null)
            {
                // Sorts the caller's list in place by list and then element, so list 1, element 2
                // gives key 10002. This order holds only while element indices stay below 10000.
                variableListInfos.Sort((BRIRERELScratchListVariableInfo info1, BRIRERELScratchListVariableInfo info2) =>
                {
                    return (info1.listIndex * 10000 + info1.variableIndex).CompareTo(info2.listIndex * 10000 + info2.variableIndex);
                });
            }
            if (variableInfos != null)
            {
                variableInfos.Sort((BRIRERELScratchVariableInfo info1, BRIRERELScratchVariableInfo info2) =>
                {
                    return info1.index.CompareTo(info2.index);
                });
            }

            variableListNamesList = BRIREREL.Foundations.Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject.ArrayList;
            variableNamesList = BRIREREL.Foundations.Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject.VariableList;
            // Sorting runs on every call, but cells are written only while a program runs.
            if (isRuningBlock)
            {
                if (variableListNamesList != null && variableListNamesList.Count > 0 && variableListInfos != null)
                {
                    Dictionary<int, List<float>> variableListValueDic = new Dictionary<int, List<float>>();
                    // Groups the sorted entries by list. A higher listIndex opens a new group, and
                    // an entry with a negative variableIndex only marks its list as present,
                    // leaving it empty. For example, (0,-1), (1,0,2.5) and (1,1,3) give {0: [], 1:
                    // [2.5, 3]}.
                    int listIndex = -1;
                    for (int i = 0; i < variableListInfos.Count; i++)
                    {
                        BRIRERELScratchListVariableInfo tempInfo = variableListInfos[i];
                        if (tempInfo.listIndex == listIndex)
                        {
                            if (tempInfo.variableIndex >= 0)
                                variableListValueDic[tempInfo.listIndex].Add(tempInfo.value);
                        }
                        if (tempInfo.listIndex > listIndex)
                        {
                            listIndex = tempInfo.listIndex;
                            variableListValueDic.Add(listIndex, new List<float>());
                            if (tempInfo.variableIndex >= 0)
                                variableListValueDic[tempInfo.listIndex].Add(tempInfo.value);
                        }
                    }
                    // Dictionary keys are positions in the project's list names, and each list
                    // cell is found by that name. A name with no cell is logged and skipped, not
                    // created.
                    for (int i = 0; i < variableListNamesList.Count; i++)
                    {
                        if (variableListValueDic.ContainsKey(i))
                        {
                            string tempName = variableListNamesList[i];
                            List<float> tempList = variableListValueDic[i];
                            if(ListCellSample.transform.parent.Find(tempName) == null)
                            {
                                Debug.Log("StatusPanel:----->推送了初始时变量列表时的没有的数组变量上来,名字为:" + tempName + ",或者在清除之后又推送了变量上来");
                                continue;
                            }
                            ListCellSample.transform.parent.Find(tempName).GetComponent<StatusListCell>().UpdateListValues(tempName, tempList);
                        }
                    }
                }

                // Variable indices continue after the lists, so the list count is subtracted. For
                // example, with 2 lists, index 3 maps to variableNamesList[1]. Indices outside the
                // variable names are logged and skipped.
                int startIndex = 0;
                if (variableListNamesList != null)
                {
                    startIndex = variableListNamesList.Count;
                }
                if (variableNamesList != null && variableNamesList.Count > 0 && variableInfos != null)
                {

                    for (int i = 0; i < variableInfos.Count; i++)
                    {
                        if (variableInfos[i].index - startIndex >= variableNamesList.Count || variableInfos[i].index - startIndex <0 )
                        {
                            Debug.LogError("StatusPanel:----->数组越界，变量名数组长度为:" + variableNamesList.Count + "  当前访问的变量index为:" + variableInfos[i].index + " startIndex:" + startIndex);
                            continue;
                        }
                        // A variable with no cell gets one here, named after it, with the first
                        // nine characters of the name dropped for its label.
                        if (VariableCellSample.transform.parent.Find(variableNamesList[variableInfos[i].index - startIndex]) == null)
                        {
                            GameObject newCell = GameObject.Instantiate(VariableCellSample, VariableCellSample.transform.parent);
                            newCell.name = variableNamesList[variableInfos[i].index - startIndex];
                            newCell.transform.Find("Key").GetComponent<Text>().text = variableNamesList[variableInfos[i].index - startIndex].Substring(9);
                            newCell.SetActive(true);
                            newCell.transform.SetParent(VariableCellSample.transform.parent);
                        }

                        float value = variableInfos[i].value;

                        // Six-decimal rounding and reparsing drop trailing zeros, so 2.0 shows as
                        // "2".
                        string tempValue = value.ToString("F6");
                        VariableCellSample.transform.parent.Find(variableNamesList[variableInfos[i].index - startIndex]).Find("Value").GetComponent<Text>().text = float.Parse(tempValue).ToString();
                    }
                }
            }
        }
        /// <summary>
        /// 清空已经显示的变量值
        /// </summary>
        void ClearVariableValue()
        {
            // Starts at child 2, keeping the first two children of Content, which are expected to
            // be the two samples. Destroy takes effect at the end of the frame, so childCount does
            // not shrink during the loop.
            for (int i = 2; i < VariableCellSample.transform.parent.childCount; i++)
            {
                Destroy(VariableCellSample.transform.parent.GetChild(i).gameObject);
            }
        }
        void OnRobotIsConnect(params object[] args)
        {
            // args[0] must be a bool. A disconnect clears the variable cells, ends the running
            // state and resets the status texts.
            isRobotConnect = (bool)args[0];
            if(!isRobotConnect)
            {
                ClearVariableValue();
                isRuningBlock = false;
                ModeText.text = Languages.GetTextByKey("lab_module_device_mode_fpv");
                SpeedValueText.text = "0 m/s";
                PitchValueText.text = "0";
                YawValueText.text = "0";
            }
        }
        void OnRunBlock(params object[] args)
        {
            Debug.Log("statuspanel----->开始运行block");
        }
        void OnIsScratchRunning(params object[] args)
        {
            BRIRERELScratchState type = (BRIRERELScratchState)args[0];
            // Any state other than Stop counts as running.
            if (type == BRIRERELScratchState.Stop)//停止运行
            {
                isRuningBlock = false;
            }
            else
            {
                // Cells are rebuilt only on the change from stopped to running, so later running
                // pushes just update them.
                if (!isRuningBlock)
                {
                    InitVariablePanel();
                }
                isRuningBlock = true;
            }

            // Values arrive with the state, with args[3] holding plain variables and args[4] the
            // lists. They are passed on even after Stop, when they are only sorted.
            List<BRIRERELScratchListVariableInfo> variableListInfos = (List<BRIRERELScratchListVariableInfo>)args[4];
            List<BRIRERELScratchVariableInfo> variableInfos = (List<BRIRERELScratchVariableInfo>)args[3];
            UpdateVariableValue(variableListInfos, variableInfos);
        }

        void InitVariablePanel()
        {
            // Old cells are removed first so each run starts from the project's current names.
            ClearVariableValue();
            if(BRIREREL.Foundations.Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject == null)
            {
                Debug.Log("statusPanel----->:CurrentEditingProject为空");
                return;
            }
            this.variableListNamesList = BRIREREL.Foundations.Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject.ArrayList;
            this.variableNamesList = BRIREREL.Foundations.Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject.VariableList;
            if (variableListNamesList != null)
            {
                for (int i = 0; i < variableListNamesList.Count; i++)
                {
                    string tempName = variableListNamesList[i];
                    // Each list cell starts with no values until the first push fills it.
                    List<float> tempList = new List<float>();
                    GameObject newCell = GameObject.Instantiate(ListCellSample, ListCellSample.transform.parent);
                    newCell.name = tempName;
                    newCell.transform.SetParent(ListCellSample.transform.parent);
                    newCell.SetActive(true);
                    // The clone is activated on the line above, which runs its Awake. That Awake
                    // must run before UpdateListValues can use the value-cell sample.
                    newCell.GetComponent<StatusListCell>().UpdateListValues(tempName, tempList);
                }
            }

            if (variableNamesList != null)
            {
                for (int i = 0; i < variableNamesList.Count; i++)
                {
                    string tempName = variableNamesList[i];
                    GameObject newCell = GameObject.Instantiate(VariableCellSample, VariableCellSample.transform.parent);
                    newCell.name = tempName;
                    newCell.transform.Find("Key").GetComponent<Text>().text = tempName.Substring(9);
                    newCell.SetActive(true);
                    newCell.transform.SetParent(VariableCellSample.transform.parent);
                    // Variable values show 0 until the first push arrives.
                    newCell.transform.Find("Value").GetComponent<Text>().text = 0.ToString();

                }
            }
        }

        void OnBackToListPanel(params object[] args)
        {
            // Leaving for the program list or the guide removes all variable cells.
            ClearVariableValue();
        }
    }
}
