/*
 * Runs a three-stage screen that assigns an ID to a TOF module. Stage1 shows a start button that
 * fades in after three seconds. Pressing it snapshots the online IDs, sends AddressingStart and
 * opens Stage2 three seconds later. In Stage2, a report listing more modules than before opens
 * Stage3 with the first reported ID preselected. Confirming sends AddressingSet, and success, a
 * disconnect or backing out sends AddressingEnd and closes the view.
 */
using Base.CONTROL;
using COMMON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Base.TOOL;
using BRIREREL;
using UnityEngine.UI;
namespace Module.TOFAddress
{
    public class ViewTOFAddress : MonoBehaviour
    {
        //盒子个数
        private List<int> OnlineIDs = new List<int>();
        //允许的盒子最大个数
        private int MAXID = 4;
        
        private IControl mControl;

        private int mCurStep;
        bool isConnect = false;
        //传感器是否连接的标志
        bool isArmConnect = false;
        /// <summary>
        /// Setting the step stores it and shows only the matching Stage1, Stage2 or Stage3 child
        /// for 0, 1 or 2. Other values are stored without touching the panels. All three children
        /// must exist, or .gameObject on a null Find result throws.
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
            // The global simulator flag picks the simulated or real controller. Listeners are
            // registered with this as owner, and OnDestroy removes exactly the same key, handler
            // and owner pairs.
            mControl = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.Simulation : ConnectMode.Reality);
            mControl.AddListener(BRIRERELKeys.Connect , OnRobotConnect , this);
            mControl.AddListener(BRIRERELKeys.TOFOnlineModules, OnTOFOnlineModules, this);
            
            CurStep = 0;
            
            // The button starts fully transparent and fades to opaque over 0.3 s when the
            // three-second clock fires. That clock is a coroutine on this component, so it does
            // not fire if the object is disabled or destroyed first.
            transform.Find("Stage1/StartButton").GetComponent<CanvasGroup>().alpha = 0;
            CreateClock(3.0f, () => {
                transform.Find("Stage1/StartButton").GetComponent<CanvasGroup>().DOFade(1f, 0.3f);
            });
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
            // This local hides the field of the same name. Only false acts: Quit sends
            // AddressingEnd and closes the view, then the disconnect prompt appears.
            var isConnect = (bool)args[0];
            if (isConnect == false)
            {
                Quit();
                InfoShow.ShowPrompt(Languages.GetTextByKey("motor_address_disconnect_info"));
            }
        }

        private void OnArmConnect(params object[] args)
        {
            bool isConnect = (bool)args[0];
            isArmConnect = isConnect;
        }
        
        /// <summary>
        /// 接收设备ID信息
        /// </summary>
        /// <param name="args"></param>
        private void OnTOFOnlineModules(params object[] args)
        {
            List<int> ids = (List<int>) args[0];
            // A report advances the flow only in Stage2 and only when it holds more IDs than the
            // previous report. Example: previous [1,3], snapshot [1,3], new report [4,1,3]. Stage3
            // opens and Item4 is enabled and checked. 4 is not in the snapshot, so nothing is
            // removed, and Item1 and Item3 are unchecked and disabled.
            if (CurStep == 1)
            {
                if (ids.Count > OnlineIDs.Count)
                {
                    CurStep = 2;
                    SetSelectItemsSelected(ids[0], true);
                    if (startAddressIDs.Contains(ids[0]))
                    {
                        startAddressIDs.Remove(ids[0]);
                    }

                    for (int i = 0; i < startAddressIDs.Count; i++)
                    {
                        SetSelectItemsStatus(startAddressIDs[i], false);
                    }
                }
            }
            OnlineIDs = ids;
        }
        
        public void OnBackButtonClick()
        {
            // Both AddressingEnd and Quit run only after the user accepts the prompt.
            InfoShow.ShowSelectPrompt(Languages.GetTextByKey("setting_system_tof_address_quit_desc"), () =>{
                RemoveTOFSlience(null);
                Quit();
            });
        }

        public void OnStartAddressButtonClick()
        {
            Waitting.ShowWaitting(Languages.GetTextByKey("setting_system_servo_address_dispose"));
            // This stores a reference to the current list object, not a copy. Later reports
            // replace the OnlineIDs field but leave this reference unchanged.
            startAddressIDs = OnlineIDs;
            SetTOFSilience(null);
            // Stage2 is entered only after three seconds. Reports that arrive earlier are stored
            // as the baseline but cannot advance to Stage3.
            CreateClock(3.0f, () =>
            {
                Waitting.CloseWitting();
                CurStep = 1;
            });
        }
        
        public void OnConfirmIDButtonClick()
        {
            if (OnlineIDs.Count <= 0)
            {
                InfoShow.ShowPrompt(Languages.GetTextByKey("setting_system_tof_address_hint_desc1"));
                return;
            }

            // 100 means no toggle chosen. The loop checks Item1 to Item4 and keeps the last toggle
            // that is both enabled and checked, so with Item2 and Item4 on, 4 is sent.
            byte confirmedId = 100;
            for (byte i = 1; i <= 4; i++)
            {
                var Items = transform.Find("Stage3/ItemsPanel/Item" + i);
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
                        // On success, Quit sends AddressingEnd at once and closes the view, and
                        // the ClockMachine sends it again 0.1 s later. On failure the screen stays
                        // in Stage3 and shows an error toast.
                        Singleton<ClockMachine>.It.CreateClock(0.1f, () =>
                        {
                            RemoveTOFSlience(null);
                        });
                        Quit();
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
        
        public void OnCompleteButtonClick()
        {
        }
        
        private void Quit()
        {
            RemoveTOFSlience(null);
            
            EventMachine.SendEvent(CommonEventID.Event_UIView_Close , ModuleType.MT_TOFAddress);
        }

        /// <summary>
        /// 开始静默
        /// </summary>
        private void SetTOFSilience(System.Action<bool> callback)
        {
            if (mControl != null)
            {
                BRIRERELAddressingParamValue value = new BRIRERELAddressingParamValue();
                value.Step = BRIRERELAddressingStep.AddressingStart;
                // None of the three addressing helpers sends anything or invokes callback when
                // mControl is null.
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
        /// 结束静默
        /// </summary>
        /// <param name="callback"></param>
        private void RemoveTOFSlience(System.Action<bool> callback)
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
                value.G = 0xFF;
                value.B = 0x00;
                value.flashMode = DJILEDFlashMode.OneTime;
                value.loopCount = 0;
                value.time1 = 0;
                value.time2 = 0;

                // A OneTime flash is sent now, and three seconds later an AlwaysOn command with
                // the same colour goes through a controller fetched again from the factory.
                // callback(true) runs right after the first send, not on a device reply.
                mControl.SendDeviceLEDColor(BRIRERELRobotDeviceType.TOF, value);
                
                Singleton<ClockMachine>.It.CreateClock(3.0f, () =>
                {
                    DJILEDColorParamValue val = new DJILEDColorParamValue();
                    val.deviceID = id;
                    val.R = 0x00;
                    val.G = 0xFF;
                    val.B = 0x00;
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

        private void SetSelectItemsStatus(int id, bool status)
        {
            if (transform.Find("Stage3/ItemsPanel/Item" + id) != null)
            {
                // Disabling unchecks the toggle first, so a disabled item never stays selected.
                // Enabling leaves the checked state as it was.
                if (status == false)
                {
                    transform.Find("Stage3/ItemsPanel/Item" + id).GetComponent<Toggle >().isOn = status;
                }

                transform.Find("Stage3/ItemsPanel/Item" + id).GetComponent<Toggle>().interactable = status;
            }
        }
        private void SetSelectItemsSelected(int id, bool status)
        {
            if (transform.Find("Stage3/ItemsPanel/Item" + id) != null)
            {
                // The toggle is always made interactable before being checked, so
                // OnConfirmIDButtonClick accepts the preselected ID.
                transform.Find("Stage3/ItemsPanel/Item" + id).GetComponent<Toggle>().interactable = true;
                transform.Find("Stage3/ItemsPanel/Item" + id).GetComponent<Toggle > ().isOn = status;
            }
        }
        #region 协程
        /// <summary>
        /// 创建时钟
        /// </summary>
        /// <param name="duration"></param>
        /// <param name="action"></param>
        private void CreateClock(float duration, System.Action action)
        {
            StartCoroutine(ICreateClock(duration, action));
        }

        IEnumerator ICreateClock(float duration, System.Action action)
        {
            // WaitForSeconds uses scaled game time, and a null action is skipped.
            yield return new WaitForSeconds(duration);
            if (action != null)
            {
                action();
            }
        }
        #endregion
        
        /// <summary>
        /// Holds the IDs that were online when addressing started. OnTOFOnlineModules removes the
        /// newly selected ID from it and disables the toggles for the IDs that remain.
        /// </summary>
        private List<int> startAddressIDs = new List<int>();
    }
}
