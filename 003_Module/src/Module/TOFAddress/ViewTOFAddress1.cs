/*
 * Runs a three-stage TOF addressing screen that assigns IDs one module at a time and then lets the
 * user test them. Stage1's start button sends AddressingStart and opens Stage2, where toggles
 * Item1 to Item4 choose the ID. Each successful AddressingSet disables that toggle and sends
 * AddressingStart again 0.3 s later for the next module. OK sends AddressingEnd and opens Stage3,
 * whose test buttons follow the latest online-module report and light a module when clicked. Awake
 * registers the controller listeners that OnDestroy removes, and readdressing closes and reopens
 * the whole view.
 */
using Base.CONTROL;
using COMMON;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Base.TOOL;
using BRIREREL;
using UnityEngine.UI;
namespace Module.TOFAddress
{
    public class ViewTOFAddress1 : MonoBehaviour
    {
        //盒子个数
        private List<int> OnlineIDs = new List<int>();
        //允许的盒子最大个数
        private int MAXID = 4;
        
        private IControl mControl;

        private int mCurStep;
        bool isConnect = false;
        
        /// <summary>
        /// Values 0, 1 and 2 show only Stage1, Stage2 or Stage3. Other values are stored without
        /// changing panels, and all three children must exist.
        /// </summary>
        private int CurStep
        {
            get
            {
                return mCurStep;
            }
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

        private void Awake()
        {
            // The controller comes from the global simulator flag. Listeners are registered with
            // this as owner so OnDestroy can remove the same key, handler and owner pairs.
            mControl = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.Simulation : ConnectMode.Reality);
            mControl.AddListener(BRIRERELKeys.Connect , OnRobotConnect , this);
            mControl.AddListener(BRIRERELKeys.TOFOnlineModules, OnTOFOnlineModules, this);
            CurStep = 0;
        }
        void OnDestroy()
        {
            mControl.RemoveListener(BRIRERELKeys.Connect, OnRobotConnect, this);
            mControl.RemoveListener(BRIRERELKeys.TOFOnlineModules, OnTOFOnlineModules, this);
        }

        /// <summary>
        /// 机器人连接成功
        /// </summary>
        /// <param name="args"></param>
        private void OnRobotConnect(params object[] args)
        {
            // This local hides the field of the same name. Only a disconnect acts: the view closes
            // and a prompt appears. This Quit sends no AddressingEnd.
            var isConnect = (bool)args[0];
            if (isConnect == false)
            {
                Quit();
                InfoShow.ShowPrompt(Languages.GetTextByKey("motor_address_disconnect_info"));
            }
        }
        
        /// <summary>
        /// 接收设备ID信息
        /// </summary>
        /// <param name="args"></param>
        private void OnTOFOnlineModules(params object[] args)
        {
            List<int> ids = (List<int>) args[0];
            // Every report replaces the list and refreshes all four Stage3 test items, whatever
            // the current step. The test buttons therefore always reflect the latest report.
            OnlineIDs = ids;
            ReSetALlTestItems();
        }
        
        public void OnBackButtonClick()
        {
            // AddressingEnd and closing both happen only after the user accepts the prompt.
            InfoShow.ShowSelectPrompt(Languages.GetTextByKey("setting_system tof_address_quit_desc"), () =>{
                EndAddress(null);
                Quit();
            });
        }

        public void OnStartAddressButtonClick()
        {
            // The callback is null, so Stage2 opens at once without waiting for the controller's
            // answer.
            StartAddress(null);
            CurStep = 1;
        }
        
        public void OnConfirmIDButtonClick()
        {
            if (OnlineIDs.Count <= 0)
            {
                InfoShow.ShowPrompt(Languages.GetTextByKey("setting_system_tof_address_hint_desc1"));
                return;
            }

            // 100 means no choice. The loop over Item1 to Item4 keeps the last toggle that is both
            // interactable and checked, so with Item2 and Item3 on, 3 is sent.
            byte confirmedId = 100;
            for (byte i = 1; i <= 4; i++)
            {
                var Items = transform.Find("Stage2/ItemsPanel/Item" + i);
                if (Items != null && Items.GetComponent<Toggle>().interactable && Items.GetComponent<Toggle>().isOn)
                {
                    confirmedId = i;
                }
            }
            
            if (confirmedId != 100)
            {
                SetTOFID(confirmedId, res =>
                {
                    if (res)
                    {
                        // The lambda captures confirmedId. The toggle for the ID just written is
                        // disabled and unchecked, so that ID cannot be chosen again in this
                        // session.
                        if (transform.Find("Stage2/ItemsPanel/Item" + confirmedId) != null)
                        {
                            transform.Find("Stage2/ItemsPanel/Item" + confirmedId).GetComponent< Toggle>().interactable =
                                false;
                            transform.Find("Stage2/ItemsPanel/Item" + confirmedId).GetComponent< Toggle>().isOn = false;
                        }
                        InfoShow.ShowPrompt(Languages.GetTextByKey("setting_system_tof_address_hint_desc2"));
                        // AddressingStart is sent again 0.3 s after the success prompt, readying
                        // the next module without leaving Stage2. On failure the toggles are
                        // unchanged and an error toast appears.
                        Singleton<ClockMachine>.It.CreateClock(0.3f, () =>
                        {
                            StartAddress(null);
                        });
                    }
                    else
                    {
                        Toast.MakeMessage(Languages.GetTextByKey("setting_system_tof_address_hint_desc3"), ToastSheme.Error);
                    }
                });
            }
            else
            {
                Toast.MakeMessage(Languages.GetTextByKey("setting_system_tof_address_hint_desc4"), ToastSheme.Warning);
            }
            
        }

        public void OnOkButtonClick()
        {
            // Stage3 is shown before AddressingEnd is sent, and its result is not awaited.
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
        private void TestItem(int id)
        {
            // The item is marked lit (status 1) only when SendLightOn reports true. SendLightOn
            // calls back synchronously with true whenever mControl is set, so the mark appears as
            // soon as the commands are sent.
            SendLightOn(id, res =>
            {
                if (res)
                {
                    SetTestItemStatus(id, 1);
                }
            });
        }
        
        public void OnReAddressButtonClick()
        {
            // After AddressingEnd and a reset to Stage1, the view is closed and then reopened
            // through the event system.
            EndAddress(null);
            CurStep = 0;

            EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_TOFAddress);
            EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_TOFAddress);
        }
        
        public void OnCompleteButtonClick()
        {
            // Quit runs only when the controller reports that AddressingEnd succeeded. On false,
            // or when mControl is null and no callback comes, the screen stays open.
            EndAddress(res =>
            {
                if (res)
                {
                    Quit();
                }
            });
        }
        
        private void Quit()
        {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Close , ModuleType.MT_TOFAddress);
        }

        /// <summary>
        /// 进入id分配
        /// </summary>
        private void StartAddress(System.Action<bool> callback)
        {
            if (mControl != null)
            {
                BRIRERELAddressingParamValue value = new BRIRERELAddressingParamValue();
                value.Step = BRIRERELAddressingStep.AddressingStart;
                mControl.SendAddressing(BRIRERELRobotDeviceType.TOF, value, callback);
            }
        }
        /// <summary>
        /// 开始id分配
        /// </summary>
        private void SetTOFID(byte id, System.Action<bool> callback)
        {
            if (mControl != null)
            {
                BRIRERELAddressingParamValue value = new BRIRERELAddressingParamValue();
                value.Step = BRIRERELAddressingStep.AddressingSet;
                value.ID = id;
                mControl.SendAddressing(BRIRERELRobotDeviceType.TOF, value, callback);
            }
        }
        /// <summary>
        /// 结束分配id
        /// </summary>
        /// <param name="callback"></param>
        private void EndAddress(System.Action<bool> callback)
        {
            if (mControl != null)
            {
                BRIRERELAddressingParamValue value = new BRIRERELAddressingParamValue();
                value.Step = BRIRERELAddressingStep.AddressingEnd;
                mControl.SendAddressing(BRIRERELRobotDeviceType.TOF, value, callback);
            }
        }
        
        /// <summary>
        /// 亮灯功能
        /// </summary>
        /// <param name="id"></param>
        private void SendLightOn(int id, System.Action<bool> callback)
        {
            if (mControl != null)
            {
                DJILEDColorParamValue value = new DJILEDColorParamValue();
                value.deviceID = id;
                value.R = 0x00;
                value.G = 0x7F;
                value.B = 0x46;
                value.flashMode = DJILEDFlashMode.OneTime;
                value.loopCount = 0;
                value.time1 = 0;
                value.time2 = 0;

                // The first command flashes once. Three seconds later an AlwaysOn command with the
                // same colour values goes through a controller fetched again from the factory.
                // callback(true) is invoked right after the first send and is never invoked when
                // mControl is null.
                mControl.SendDeviceLEDColor(BRIRERELRobotDeviceType.TOF, value);
                
                Singleton<ClockMachine>.It.CreateClock(3.0f, () =>
                {
                    DJILEDColorParamValue val = new DJILEDColorParamValue();
                    val.deviceID = id;
                    val.R = 0x00;
                    val.G = 0x7F;
                    val.B = 0x46;
                    val.flashMode = DJILEDFlashMode.AlwaysOn;
                    val.loopCount = 0;
                    val.time1 = 0;
                    val.time2 = 0;
                    IControl control = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.Simulation : ConnectMode.Reality);
                    control.SendDeviceLEDColor(BRIRERELRobotDeviceType.TOF, val);
                });

                if (callback != null)
                {
                    callback(true);
                }
            }
        }

        private void ResetAllSelectItems()
        {
            // For each ID from 1 to 4, online IDs get disabled toggles and the others enabled
            // ones, then every existing toggle is unchecked. Example: OnlineIDs [2] leaves Item2
            // disabled and Item1, Item3 and Item4 selectable, none checked.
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
                    transform.Find("Stage2/ItemsPanel/Item" + i).GetComponent< Toggle>().isOn = false;
                }
            }
        }

        private void SetSelectItemsStatus(int id, bool status)
        {
            if (transform.Find("Stage2/ItemsPanel/Item" + id) != null)
            {
                // Only interactable changes; the checked state is kept.
                transform.Find("Stage2/ItemsPanel/Item" + id).GetComponent<Toggle>().interactable = status;
            }
        }
        
        /// <summary>
        /// 重置测试标签
        /// </summary>
        private void ReSetALlTestItems()
        {
            // Example: with OnlineIDs [1,4], Item1 and Item4 get status 2 and stay clickable.
            // Item2 and Item3 get status 3, which disables their buttons.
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

        private void SetTestItemStatus(int id, int status)
        {
            Transform testItem = transform.Find("Stage3/ItemsPanel/Item" + id);
            if (testItem != null)
            {
                // Status 1 shows LightBg and LightOn. Status 2 shows DarkBg and LightOff. Status 3
                // shows DarkBg and LightNormal and disables the Button, while 1 and 2 keep it
                // clickable. Any other status changes nothing, and every named child under the
                // item must exist.
                switch (status)
                {
                    //亮
                    case 1:
                        testItem.Find("Bgs/LightBg").gameObject.SetActive(true);
                        testItem.Find("Bgs/DarkBg").gameObject.SetActive(false);
                        testItem.Find("Lights/LightOn").gameObject.SetActive(true);
                        testItem.Find("Lights/LightOff").gameObject.SetActive(false);
                        testItem.Find("Lights/LightNormal").gameObject.SetActive(false);
                        testItem.GetComponent<Button>().interactable = true;
                        break;
                    case 2:
                        testItem.Find("Bgs/LightBg").gameObject.SetActive(false);
                        testItem.Find("Bgs/DarkBg").gameObject.SetActive(true);
                        testItem.Find("Lights/LightOn").gameObject.SetActive(false);
                        testItem.Find("Lights/LightOff").gameObject.SetActive(true);
                        testItem.Find("Lights/LightNormal").gameObject.SetActive(false);
                        testItem.GetComponent<Button>().interactable = true;
                        break;
                    case 3:
                        testItem.Find("Bgs/LightBg").gameObject.SetActive(false);
                        testItem.Find("Bgs/DarkBg").gameObject.SetActive(true);
                        testItem.Find("Lights/LightOn").gameObject.SetActive(false);
                        testItem.Find("Lights/LightOff").gameObject.SetActive(false);
                        testItem.Find("Lights/LightNormal").gameObject.SetActive(true);
                        testItem.GetComponent<Button>().interactable = false;
                        break;
                }
            }
        }

        private List<int> startAddressIDs = new List<int>();
    }
}
