/*
 * A three-stage wizard that assigns IDs 1 to 4 to servos over the controller's addressing
 * messages, then lets the user light each servo to check it. Stage1 waits for the start button,
 * which sends an addressing Start and shows Stage2. In Stage2 the user picks a free ID toggle, and
 * Confirm sends an Address step; on success it restarts addressing for the next servo. OK shows
 * Stage3 and sends End, and each Stage3 item flashes its servo's LED green. Online-module and
 * arm-servo notifications keep the Stage2 toggles and Stage3 items in step with the devices, and a
 * robot disconnect closes the view.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using COMMON;
using BRIREREL;
using Base.CONTROL;
using Base.TOOL;

namespace Module.ServoAddress
{
    public class ViewServoAddress1 : MonoBehaviour
    {
        /// <summary>
        /// Each SERVO_ONLINE_MODULES notification replaces this list. IDs in it count as taken in
        /// Stage2 and as connected in Stage3. It is empty until the first notification, so Confirm
        /// only shows a hint before then.
        /// </summary>
        List<int> OnlineIDs = new List<int>();
        /// <summary>
        /// This bounds only the Confirm loop. ResetAllSelectItems and ReSetALlTestItems use a
        /// literal 4, so keep these in step.
        /// </summary>
        int MAXID = 4;
        List<int> startAddressIDs = new List<int>();
        IControl mControl;
        int mCurStep = 0;
        /// <summary>
        /// Setting the step shows exactly one of the Stage1, Stage2 and Stage3 children. Values
        /// other than 0, 1 and 2 are stored but leave visibility unchanged. Each child must exist,
        /// since Find returns null otherwise.
        /// </summary>
        int CurStep
        {
            get { return mCurStep; }
            set
            {
                mCurStep = value;
                switch (mCurStep)
                {
                    case 0:
                        transform.Find("Stage1").gameObject.SetActive(true);
                        transform.Find("Stage2").gameObject.SetActive(false);
                        transform.Find("Stage3").gameObject.SetActive(false);
                        break;
                    case 1:
                        transform.Find("Stage1").gameObject.SetActive(false);
                        transform.Find("Stage2").gameObject.SetActive(true);
                        transform.Find("Stage3").gameObject.SetActive(false);
                        break;
                    case 2:
                        transform.Find("Stage1").gameObject.SetActive(false);
                        transform.Find("Stage2").gameObject.SetActive(false);
                        transform.Find("Stage3").gameObject.SetActive(true);
                        break;
                }
            }
        }
        #region 初始化 & 销毁
        bool isConnect;
        /// <summary>
        /// Written by ARM_CONNECT notifications; while false, arm servo IDs are ignored.
        /// </summary>
        bool isArmConnect;
        void Awake()
        {
            mControl = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.SimulatorRobot : ConnectMode.Robot);
            mControl.AddListener(BRIRERELKeys.ROBOT_CONNECT, OnRobotConnect, this);
            mControl.AddListener(BRIRERELKeys.ARM_CONNECT, OnArmConnect, this);
            mControl.AddListener(BRIRERELKeys.SERVO_ONLINE_MODULES, OnServoOnlineModules, this);
            mControl.AddListener(BRIRERELKeys.ARM_SERVOS_ID, OnArmServoID, this);
            // Runs after the listeners are registered, so the wizard always opens on Stage1.
            CurStep = 0;
        }

        private void OnDestroy()
        {
            mControl.RemoveListener(BRIRERELKeys.ROBOT_CONNECT, OnRobotConnect, this);
            mControl.RemoveListener(BRIRERELKeys.ARM_CONNECT, OnArmConnect, this);
            mControl.RemoveListener(BRIRERELKeys.SERVO_ONLINE_MODULES, OnServoOnlineModules, this);
            mControl.RemoveListener(BRIRERELKeys.ARM_SERVOS_ID, OnArmServoID, this);
        }
        #endregion

        void OnRobotConnect(params object[] args)
        {
            // This local variable shadows the field of the same name, so the field is not updated
            // here. Only a false value acts: the view closes and the disconnect prompt is shown.
            bool isConnect = (bool)args[0];
            if (isConnect == false)
            {
                Quit();
                InfoShow.ShowPrompt(Languages.GetTextByKey("motor_address_disconnect_info"));
            }
        }

        void OnArmConnect(params object[] args)
        {
            bool isConnect = (bool)args[0];
            isArmConnect = isConnect;
        }

        void OnServoOnlineModules(params object[] args)
        {
            // The list object is kept by reference, and both the Stage2 toggles and the Stage3
            // items are rebuilt from it. For example, with {1,3}, toggles 1 and 3 become
            // non-interactable and 2 and 4 interactable, all switched off; test items 1 and 3 get
            // status 2 and items 2 and 4 get status 3.
            List<int> onlineIDs = (List<int>)args[0];
            OnlineIDs = onlineIDs;
            ResetAllSelectItems();
            ReSetALlTestItems();
        }


        /// <summary>
        /// The arm's main and vice servo IDs are made unselectable in Stage2. A later online-module
        /// notification re-enables them if they are not in OnlineIDs.
        /// </summary>
        void OnArmServoID(params object[] args)
        {
            if (!isArmConnect)
                return;
            BRIRERELArmServoIDParamValue paramValue = (BRIRERELArmServoIDParamValue)args[0];
            if (transform.Find("Stage2/ItemsPanel/Item" + paramValue.MainServoID) != null)
            {
                transform.Find("Stage2/ItemsPanel/Item" + paramValue.MainServoID).GetComponent<Toggle>().interactable = false;
            }
            if (transform.Find("Stage2/ItemsPanel/Item" + paramValue.ViceServoID) != null)
            {
                transform.Find("Stage2/ItemsPanel/Item" + paramValue.ViceServoID).GetComponent<Toggle>().interactable = false;
            }
        }

        public void OnBackButtonClick()
        {
            // If the user accepts, End is sent without waiting for a reply and the view closes at
            // once.
            InfoShow.ShowSelectPrompt(Languages.GetTextByKey("setting_system_servor_address_quit_desc"), () =>
            {
                EndAddress(null);
                Quit();
            });
        }

        public void OnStartAddressButtonClick()
        {
            // The stage changes immediately; the Start result is not awaited.
            StartAddress(null);
            CurStep = 1;
        }

        public void OnConfirmIDButtonClick()
        {
            if (OnlineIDs.Count <= 0)
            {
                InfoShow.ShowPrompt(Languages.GetTextByKey("setting_system_servo_address_hint_desc1"));
                return;
            }
            // 100 is a sentinel outside 1..MAXID meaning nothing was chosen. If several toggles
            // are on and interactable, the highest wins: with 2 and 4 on, selectID becomes 4.
            byte selectID = 100;
            for (byte i = 1; i <= MAXID; i++)
            {
                Transform itemTransform = transform.Find("Stage2/ItemsPanel/Item" + i);
                if (itemTransform != null)
                {
                    if (itemTransform.GetComponent<Toggle>().interactable && itemTransform.GetComponent<Toggle>().isOn)
                    {
                        selectID = (byte)i;
                    }
                }
            }
            if (selectID != 100)
            {
                SetServoID(selectID, (res) =>
                {
                    if (res)
                    {
                        if (transform.Find("Stage2/ItemsPanel/Item" + selectID) != null)
                        {
                            // The assigned ID is locked and cleared so it cannot be chosen twice
                            // in this session.
                            transform.Find("Stage2/ItemsPanel/Item" + selectID).GetComponent<Toggle>().interactable = false;
                            transform.Find("Stage2/ItemsPanel/Item" + selectID).GetComponent<Toggle>().isOn = false;
                        }
                        InfoShow.ShowPrompt(Languages.GetTextByKey("setting_system_servo_address_hint_desc2"));
                        // After 0.3 s addressing starts again so the next servo can receive an ID.
                        Singleton<ClockMachine>.It.CreateClock(0.3f, () =>
                        {
                            StartAddress(null);
                        });
                    }
                    else
                    {
                        Toast.MakeMessage(Languages.GetTextByKey("setting_system_servo_address_hint_desc3"), ToastSheme.Error);
                    }
                });
            }
            else
            {
                Toast.MakeMessage(Languages.GetTextByKey("setting_system_servo_address_hint_desc4"), ToastSheme.Warning);
            }
        }

        public void OnOkButtonClick()
        {
            // Stage3 is shown before End is sent, and the result of End is ignored.
            CurStep = 2;
            EndAddress(null);
        }

        public void OnTestItem1()
        {
            TestItem(1);
        }
        public void OnTestItem2()
        {
            TestItem(2);
        }
        public void OnTestItem3()
        {
            TestItem(3);
        }
        public void OnTestItem4()
        {
            TestItem(4);
        }
        /// <summary>
        /// SendLightOn calls back true right after sending whenever mControl is set, so the item is
        /// marked lit without waiting for a device reply. It stays lit until the next online-module
        /// notification resets it to status 2.
        /// </summary>
        private void TestItem(int id)
        {
            SendLightOn(id, (res) =>
            {
                if (res)
                {
                    SetTestItemStatus(id, 1);
                }
            });
        }

        public void OnReAddressButtonClick()
        {
            EndAddress(null);
            CurStep = 0;
            // The module is closed and then opened again through events, rather than just
            // returning to Stage1 in place.
            EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_ServoAddress);
            EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_ServoAddress);
        }

        public void OnCompleteButtonClick()
        {
            // The view closes only when End reports success. On false it stays open with no
            // message.
            EndAddress((res) =>
            {
                if (res)
                {
                    Quit();
                }
            });
        }

        void Quit()
        {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_ServoAddress);
        }

        /// <summary>
        /// StartAddress, SetServoID and EndAddress send the same servo addressing message with a
        /// different Step, plus the ID for Address. If mControl is null, nothing is sent and the
        /// callback is never invoked.
        /// </summary>
        void StartAddress(Action<bool> callback)
        {
            if (mControl != null)
            {
                BRIRERELAddressingParamValue paramValue = new BRIRERELAddressingParamValue();
                paramValue.Step = BRIRERELAddressingStep.Start;
                mControl.SendAddressing(BRIRERELRobotDeviceType.Servo, paramValue, callback);
            }
        }

        void SetServoID(byte id, Action<bool> callback)
        {
            if (mControl != null)
            {
                BRIRERELAddressingParamValue paramValue = new BRIRERELAddressingParamValue();
                paramValue.Step = BRIRERELAddressingStep.Address;
                paramValue.ID = id;
                mControl.SendAddressing(BRIRERELRobotDeviceType.Servo, paramValue, callback);
            }
        }

        void EndAddress(Action<bool> callback)
        {
            if (mControl != null)
            {
                BRIRERELAddressingParamValue paramValue = new BRIRERELAddressingParamValue();
                paramValue.Step = BRIRERELAddressingStep.End;
                mControl.SendAddressing(BRIRERELRobotDeviceType.Servo, paramValue, callback);
            }
        }

        /// <summary>
        /// Sends flashing green to the servo with this device ID, then after 3 s sends steady green
        /// to the same device. The later send fetches the controller from the factory at that
        /// moment instead of using mControl.
        /// </summary>
        void SendLightOn(int id, Action<bool> callback)
        {
            if (mControl != null)
            {
                DJILEDColorParamValue m1LightVale = new DJILEDColorParamValue();
                m1LightVale.deviceID = id;
                m1LightVale.R = 0x00;
                m1LightVale.G = 0xFF;
                m1LightVale.B = 0x00;
                m1LightVale.flashMode = DJILEDFlashMode.flashing;
                m1LightVale.loopCount = 0;
                m1LightVale.time1 = 0;
                m1LightVale.time2 = 0;
                mControl.SendDeviceLEDColor(BRIRERELRobotDeviceType.Servo, m1LightVale);
                Singleton<ClockMachine>.It.CreateClock(3f, () =>
                {
                    DJILEDColorParamValue m1LightVale1 = new DJILEDColorParamValue();
                    m1LightVale1.deviceID = id;
                    m1LightVale1.R = 0x00;
                    m1LightVale1.G = 0xFF;
                    m1LightVale1.B = 0x00;
                    m1LightVale1.flashMode = DJILEDFlashMode.keepOn;
                    m1LightVale1.loopCount = 0;
                    m1LightVale1.time1 = 0;
                    m1LightVale1.time2 = 0;
                    IControl control = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.SimulatorRobot : ConnectMode.Robot);
                    control.SendDeviceLEDColor(BRIRERELRobotDeviceType.Servo, m1LightVale1);
                });
                // The callback fires as soon as the flash command and timer are issued, before the
                // 3 s switch to steady green.
                if (callback != null)
                    callback(true);
            }
        }

        /// <summary>
        /// For each of IDs 1 to 4, the toggle is enabled only if the ID is not online, and every
        /// toggle is switched off. Arm servo IDs disabled earlier are re-enabled here unless they
        /// are online.
        /// </summary>
        void ResetAllSelectItems()
        {
            for (int i = 1; i <= 4; i++)
            {
                if (OnlineIDs.Contains(i))
                {
                    if (transform.Find("Stage2/ItemsPanel/Item" + i) != null)
                    {
                        transform.Find("Stage2/ItemsPanel/Item" + i).GetComponent<Toggle>().interactable = false;
                    }
                }
                else
                {
                    if (transform.Find("Stage2/ItemsPanel/Item" + i) != null)
                    {
                        transform.Find("Stage2/ItemsPanel/Item" + i).GetComponent<Toggle>().interactable = true;
                    }
                }
                if (transform.Find("Stage2/ItemsPanel/Item" + i) != null)
                {
                    transform.Find("Stage2/ItemsPanel/Item" + i).GetComponent<Toggle>().isOn = false;
                }
            }
        }

        void SetSelectItemsStatus(int id, bool status)
        {
            if (transform.Find("Stage2/ItemsPanel/Item" + id) != null)
            {
                transform.Find("Stage2/ItemsPanel/Item" + id).GetComponent<Toggle>().interactable = status;
            }
        }
        /// <summary>
        /// Online IDs show as dark but clickable (status 2). All others show as not connected and
        /// not clickable (status 3).
        /// </summary>
        void ReSetALlTestItems()
        {
            for (int i = 1; i <= 4; i++)
            {
                if (OnlineIDs.Contains(i))
                {
                    SetTestItemStatus(i, 2);
                }
                else
                {
                    SetTestItemStatus(i, 3);
                }
            }
        }

        /// <summary>
        /// Status 1 is lit, 2 is dark and 3 is not connected; any other value leaves the item
        /// unchanged. A missing item is skipped, but its Bgs and Lights children must exist.
        /// </summary>
        void SetTestItemStatus(int id, int status)
        {
            Transform itemTransform = transform.Find("Stage3/ItemsPanel/Item" + id);
            if (itemTransform != null)
            {
                switch (status)
                {
                    case 1: // 亮灯
                        itemTransform.Find("Bgs/LightBg").gameObject.SetActive(true);
                        itemTransform.Find("Bgs/DarkBg").gameObject.SetActive(false);
                        itemTransform.Find("Lights/LightOn").gameObject.SetActive(true);
                        itemTransform.Find("Lights/LightOff").gameObject.SetActive(false);
                        itemTransform.Find("Lights/LightNormal").gameObject.SetActive(false);
                        itemTransform.GetComponent<Button>().interactable = true;
                        break;
                    case 2: // 关灯
                        itemTransform.Find("Bgs/LightBg").gameObject.SetActive(false);
                        itemTransform.Find("Bgs/DarkBg").gameObject.SetActive(true);
                        itemTransform.Find("Lights/LightOn").gameObject.SetActive(false);
                        itemTransform.Find("Lights/LightOff").gameObject.SetActive(true);
                        itemTransform.Find("Lights/LightNormal").gameObject.SetActive(false);
                        itemTransform.GetComponent<Button>().interactable = true;
                        break;
                    case 3: // 未连接
                        itemTransform.Find("Bgs/LightBg").gameObject.SetActive(false);
                        itemTransform.Find("Bgs/DarkBg").gameObject.SetActive(true);
                        itemTransform.Find("Lights/LightOn").gameObject.SetActive(false);
                        itemTransform.Find("Lights/LightOff").gameObject.SetActive(false);
                        itemTransform.Find("Lights/LightNormal").gameObject.SetActive(true);
                        itemTransform.GetComponent<Button>().interactable = false;
                        break;
                }
            }
        }
    }
}
