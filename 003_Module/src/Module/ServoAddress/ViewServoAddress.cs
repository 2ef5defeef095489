/*
 * Runs a three-stage servo addressing screen: Stage1 shows a start button that fades in after 3
 * seconds, Stage2 waits for a new servo to appear online, and Stage3 lets the user pick an ID for
 * it with toggles. Awake registers four controller listeners with this view as owner, and
 * OnDestroy removes the same four. Starting sends the Start_IDLE addressing step and snapshots the
 * online IDs; after a fixed 3 seconds the view moves to Stage2. When a longer online list arrives
 * in Stage2, the ID missing from the snapshot is preselected in Stage3. Confirming sends SET_ENTRY
 * with the chosen ID, and on success the view exits idle mode and closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Base;
using Base.CONTROL;
using Base.MOVE;
using Base.TOOL;
using COMMON;
using DG.Tweening;
using BRIREREL;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
namespace Module.ServoAddress
{
    public class ViewServoAddress : MonoBehaviour
    {

        /// <summary>
        /// Controller chosen by GlobeValue.IsSimulator; every addressing command and listener in
        /// this view goes through it.
        /// </summary>
        IControl mControl;
        int mCurStep = 0;
        /// <summary>
        /// The setter shows exactly one of the Stage1–Stage3 children for values 0–2; any other
        /// value is stored but leaves visibility unchanged.
        /// </summary>
        int CurStep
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
                    case 0: //初始化
                        transform.Find("Stage1").gameObject.SetActive(true);
                        transform.Find("Stage2").gameObject.SetActive(false);
                        transform.Find("Stage3").gameObject.SetActive(false);
                        break;              
                    case 1: //开始对码
                        transform.Find("Stage1").gameObject.SetActive(false);
                        transform.Find("Stage2").gameObject.SetActive(true);
                        transform.Find("Stage3").gameObject.SetActive(false);
                        break;
                    case 2: //确认ID
                        transform.Find("Stage1").gameObject.SetActive(false);
                        transform.Find("Stage2").gameObject.SetActive(false);
                        transform.Find("Stage3").gameObject.SetActive(true);
                        break;
                }
            }
        }

        int MAXID = (int)ServoID.SERVO_4;
        /// <summary>
        /// Latest list of online servo IDs from ServoOnlineModules, replaced whole on each event;
        /// it is empty until the first event arrives.
        /// </summary>
        List<int> OnlineIDs = new List<int>();
        bool isConnect;
        bool isArmConnect;
        void Awake()
        {
            mControl = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.Simulator : ConnectMode.Robot);
            // Each listener is registered with this view as owner, and OnDestroy must pass the
            // same key, handler and owner to remove it.
            mControl.AddListener(BRIRERELKeys.RobotConnect, OnRobotConnect, this);
            mControl.AddListener(BRIRERELKeys.ArmConnect, OnArmConnect, this);
            mControl.AddListener(BRIRERELKeys.ServoOnlineModules, OnServoOnlineModules, this);
            mControl.AddListener(BRIRERELKeys.DJIKEY_ARM_SERVO_ID, OnArmServoID, this);

            CurStep = 0;
            // The start button begins fully transparent and fades to opaque over 0.3 s once the
            // 3-second coroutine fires.
            transform.Find("Stage1/StartButton").GetComponent<CanvasGroup>().alpha = 0.0f;

            CreateClock(3f, () =>
            {
                transform.Find("Stage1/StartButton").GetComponent<CanvasGroup>().DOFade(1, 0.3f);
            });



        }

        void OnDestroy()
        {
            mControl.RemoveListener(BRIRERELKeys.RobotConnect, OnRobotConnect, this);
            mControl.RemoveListener(BRIRERELKeys.ArmConnect, OnArmConnect, this);
            mControl.RemoveListener(BRIRERELKeys.ServoOnlineModules, OnServoOnlineModules, this);
            mControl.RemoveListener(BRIRERELKeys.DJIKEY_ARM_SERVO_ID, OnArmServoID, this);
        }


        void OnRobotConnect(params object[] args)
        {
            // args[0] must be a bool; only a false flag acts, closing the view and then telling
            // the user the connection was lost.
            bool flag = (bool)args[0];
            if (!flag) 
            {
                Quit();
                InfoShow.ShowPrompt(Languages.GetTextByKey("motor_address_disconnect_info"), null, "", "");
            }
        }

        void OnArmConnect(params object[] args)
        {
            bool flag = (bool)args[0];
            isArmConnect = flag;
        }

        /// <summary>
        /// A new servo is detected only in Stage2 and only when the incoming list is longer than
        /// the previous one. Example: snapshot {1,2}, event {1,2,3}: 3 &gt; 2, so newId is 3,
        /// Stage3 shows with Item3 on, and Item1 and Item2 are cleared and disabled.
        /// </summary>
        void OnServoOnlineModules(params object[] args) 
        {
            List<int> ids = (List<int>)args[0];
            if (CurStep == 1 && ids.Count > OnlineIDs.Count)
            {
                CurStep = 2;
                // The code treats the first ID not online at start as the new servo and assumes the list is not empty.
                // Because 4 is excluded here, ServoID.SERVO_4 is treated as having the value 4.
                int newId = ids[0];
                for (int i = 0; i < ids.Count; i++)
                {
                    if (!startAddressIDs.Contains(ids[i]))
                    {
                        newId = ids[i];
                        break;
                    }
                }
                if (newId != 4)
                {
                    SetSelectItemsSelected(newId,true);
                }
                // If every ID was already in the snapshot, newId falls back to ids[0]; removing it
                // here keeps its toggle from being disabled by the loop below.
                if (startAddressIDs.Contains(newId))
                {
                    startAddressIDs.Remove(newId);
                }
                // IDs that were already online when addressing started, other than newId, are
                // cleared and disabled so they cannot be chosen.
                for (int i = 0; i < startAddressIDs.Count; i++) 
                {
                    SetSelectItemsStatus(startAddressIDs[i],false);
                }
            }
            // Assigned after the comparison so the count check above uses the previous list.
            OnlineIDs = ids;
        }

        void OnArmServoID(params object[] args)
        {
        }

        public void OnBackButtonClick()
        {
            // Cancelling the prompt leaves the view as it is; confirming exits idle mode and
            // closes the view.
            InfoShow.ShowSelectPrompt(Languages.GetTextByKey("setting_system_servor_address_quit_desc"), () =>
            {
                RemoveServoSlience(null);
                Quit();
            }, null, "", "", "");
        }

        /// <summary>
        /// The snapshot taken here is the baseline OnServoOnlineModules compares against to find
        /// the new servo. The Start_IDLE result is not awaited; Stage2 opens after a fixed 3
        /// seconds.
        /// </summary>
        public void OnStartAddressButtonClick()
        {
            Waitting.ShowWaitting(Languages.GetTextByKey("setting_system_servo_address_dispose"));
            startAddressIDs = OnlineIDs;
            SetServoSilience(null);
            CreateClock(3f, () =>
            {
                Waitting.CloseWitting();
                CurStep = 1;
            });
        }


        public void OnConfirmIDButtonClick()
        {
            // With no servo online there is nothing to address, so a hint is shown and no command
            // is sent.
            if (OnlineIDs.Count <= 0)
            {
                InfoShow.ShowPrompt(Languages.GetTextByKey("setting_system_servo_address_hint_desc1"), null, "", "");
                return;
            }
            // 100 marks "nothing selected". The loop keeps the last toggle that is both
            // interactable and on, so if Item2 and Item3 are both on, select ends as 3.
            byte select = 100;
            for (byte i = (byte)ServoID.SERVO_1; i <= (byte)ServoID.SERVO_4; i++)
            {
                Transform current = transform.Find("Stage3/ItemsPanel/Item" + i);
                if (current != null)
                {
                    if (current.GetComponent<Toggle>().interactable)
                        if (current.GetComponent<Toggle>().isOn) 
                        {
                            select = i;
                        }
                }
            }

            if (select != 100)
            {
                // On success the view closes at once through Quit, and another Exit_IDLE is
                // scheduled 0.1 s later; on failure an error toast is shown and Stage3 stays open
                // for a retry.
                SetServoID(select, (res) =>
                {
                    if (res)
                    {
                        ClockMachine.It.CreateClock(0.1f, () =>
                        {
                            RemoveServoSlience(null);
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



        /// <summary>
        /// Shared exit path for disconnect, back confirmation and successful addressing: it leaves
        /// idle mode, then raises the close event for MT_ServoAddress.
        /// </summary>
        void Quit()
        {
            RemoveServoSlience(null);
            COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_UIView_Close, ModuleType.MT_ServoAddress);
        }



        /// <summary>
        /// Each addressing helper builds a param value with one step and sends it under the
        /// ADDRESSSING device type. When mControl is null, nothing is sent and the callback is
        /// never invoked.
        /// </summary>
        void SetServoSilience(System.Action<bool> callback)
        {
            if (mControl != null)
            {
                BRIRERELAddressingParamValue addressingParamValue = new BRIRERELAddressingParamValue();
                addressingParamValue.Step = BRIRERELAddressingStep.Start_IDLE;
                mControl.SendAddressing(BRIRERELRobotDeviceType.ADDRESSSING, addressingParamValue, callback);
            }
        }

        void SetServoID(byte id, System.Action<bool> callback)
        {
            if (mControl != null)
            {
                BRIRERELAddressingParamValue addressingParamValue = new BRIRERELAddressingParamValue();
                // SET_ENTRY is the only step here that also carries an ID, the servo number chosen
                // in Stage3.
                addressingParamValue.Step = BRIRERELAddressingStep.SET_ENTRY;
                addressingParamValue.ID = id;
                mControl.SendAddressing(BRIRERELRobotDeviceType.ADDRESSSING, addressingParamValue, callback);
            }
        }

        void RemoveServoSlience(System.Action<bool> callback)
        {
            if (mControl != null)
            {
                BRIRERELAddressingParamValue addressingParamValue = new BRIRERELAddressingParamValue();
                addressingParamValue.Step = BRIRERELAddressingStep.Exit_IDLE;
                mControl.SendAddressing(BRIRERELRobotDeviceType.ADDRESSSING, addressingParamValue, callback);
            }
        }

        void SendLightOn(int id, System.Action<bool> callback)
        {
            if (mControl != null)
            {
                DJILEDColorParamValue ledParam = new DJILEDColorParamValue();
                ledParam.deviceID = id;
                ledParam.R = 0;
                ledParam.G = 255;
                ledParam.B = 0;
                ledParam.flashMode = DJILEDFlashMode.Constant;
                ledParam.loopCount = 0;
                ledParam.time1 = 0;
                ledParam.time2 = 0;

                mControl.SendDeviceLEDColor(BRIRERELRobotDeviceType.ADDRESSSING, ledParam);

                ClockMachine.It.CreateClock(3f, () =>
                {
                    DJILEDColorParamValue ledParam1 = new DJILEDColorParamValue();
                    ledParam1.deviceID = id;
                    ledParam1.R = 0;
                    ledParam1.G = 255;
                    ledParam1.B = 0;
                    ledParam1.flashMode = DJILEDFlashMode.Slow;
                    ledParam1.loopCount = 0;
                    ledParam1.time1 = 0;
                    ledParam1.time2 = 0;

                    ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.Simulator : ConnectMode.Robot).SendDeviceLEDColor(BRIRERELRobotDeviceType.ADDRESSSING, ledParam1);
                });
                if (callback != null)
                {
                    callback(true);
                }
            }
        }

        /// <summary>
        /// Items that do not exist are ignored. Disabling first clears isOn, so a disabled toggle
        /// can never count as selected.
        /// </summary>
        void SetSelectItemsStatus(int id,bool status) 
        {
            if (transform.Find("Stage3/ItemsPanel/Item" + id) != null)
            {
                if (!status) 
                {
                     transform.Find("Stage3/ItemsPanel/Item" + id).GetComponent<Toggle>().isOn = false;
                }
                transform.Find("Stage3/ItemsPanel/Item" + id).GetComponent<Toggle>().interactable = status;
            }
        }

        /// <summary>
        /// Enables the toggle and sets its state, except for the SERVO_4 item, which this method
        /// never changes.
        /// </summary>
        void SetSelectItemsSelected(int id, bool status)
        {
            if (transform.Find("Stage3/ItemsPanel/Item" + id) != null)
            {
                if (id != (int)ServoID.SERVO_4)
                {
                    transform.Find("Stage3/ItemsPanel/Item" + id).GetComponent<Toggle>().interactable = true;
                    transform.Find("Stage3/ItemsPanel/Item" + id).GetComponent<Toggle>().isOn = status;
                }
            }
        }

        /// <summary>
        /// Baseline of IDs online when addressing started; after detection it holds only the IDs
        /// whose toggles are disabled.
        /// </summary>
        List<int> startAddressIDs = new List<int>();
        /// <summary>
        /// Runs on this MonoBehaviour's coroutine, so the action is dropped if the object is
        /// deactivated or destroyed before the delay ends; a null action is allowed.
        /// </summary>
        void CreateClock(float duration, Action action)
        {
            StartCoroutine(ICreateClock(duration, action));
        }

        IEnumerator ICreateClock(float duration, Action action)
        {
            yield return new WaitForSeconds(duration);
            if (action != null)
                action();
        }
    }
}
