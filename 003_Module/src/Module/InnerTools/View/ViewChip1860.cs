/*
 * Backs a device debug panel that shows two transfer-speed readouts, appends incoming log lines
 * for the flight controller and, when switched on, for the 1860, MC and gimbal channels, and sends
 * a few one-shot commands. Awake caches the texts and toggle and subscribes to the video speed
 * event and three command keys; OnDestroy undoes both. A coroutine started in Start polls each
 * enabled log channel once a second, while activeTesting and cancelTesting flip the channel flags.
 * Each log line becomes a new Text cloned from a template node and placed first in its list, so
 * the newest entry is on top.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using BRIREREL;
using BRIREREL.Foundations;
using COMMON;

namespace Module.InnerTools.View
{
    public class ViewChip1860 : UITool
    {
        //1860 0 MC 1 Gimbal 2

        private Text bitRateTexture;
        /// <summary>
        /// Filled from the VideoTransferSpeed key's string value by the listener in StartListen.
        /// </summary>
        private Text wifiRateTeture;
        private UInt32 mListenID;

        /// <summary>
        /// Per-channel poll switches that the coroutine reads on each pass; changed only through
        /// activeTesting and cancelTesting.
        /// </summary>
        private bool testing1860;
        private bool testingGimbal;
        private bool testingMC;

        private Toggle mReturnEnableToggle;

        public override string GetName()
        {
            return "1860";
        }
        
        /// <summary>
        /// StartListen runs after FindComponent so the callbacks find their texts and toggle, and
        /// before Start, so subscriptions exist before polling begins.
        /// </summary>
        private void Awake()
        {
            FindComponent();
            StartListen();
            testing1860 = false;
            testingGimbal = false;
            testingMC = false;
        }

        private void OnDestroy()
        {
            StopListen();
        }

        private void Start()
        {
            // The coroutine runs for as long as this component lives; Unity stops it when the
            // GameObject is destroyed or deactivated.
            StartCoroutine(GetChassisCarMotorData());
        }

        /// <summary>
        /// Each pass issues one request per enabled channel and then waits one second, so a channel
        /// enabled mid-wait is first polled on the next pass; each successful reply is appended as
        /// one log line.
        /// </summary>
        IEnumerator GetChassisCarMotorData()
        {
            while (true)
            {
                if (testing1860)
                {
                    BRIRERELServiceManager.Instance.Command.GetValueForKey(BRIRERELKeys.Chip1860Log, (BRIRERELResult result) =>
                    {
                        if (result.Succeeded)
                        {
                            onUpdate1860Rece(result.Value.StringValue);
                        }

                    });
                }
                if (testingGimbal)
                {
                    BRIRERELServiceManager.Instance.Command.GetValueForKey(BRIRERELKeys.GimbalLog, (BRIRERELResult result) =>
                    {
                        if (result.Succeeded)
                        {
                            onUpdateGimbalRece(result.Value.StringValue);
                        }

                    });
                }
                if (testingMC)
                {
                    BRIRERELServiceManager.Instance.Command.GetValueForKey(BRIRERELKeys.MCLog, (BRIRERELResult result) =>
                    {
                        if (result.Succeeded)
                        {
                            onUpdateMCRece(result.Value.StringValue);
                        }

                    });
                }
                yield return new WaitForSeconds(1);
            }
        }

        /// <summary>
        /// Index follows the mapping in the class comment: 0 enables 1860, 1 enables MC, 2 enables
        /// gimbal; other values change nothing, and enabling an already enabled channel has no
        /// extra effect.
        /// </summary>
        public void activeTesting(int index)
        {
            if(index == 0)
            {
                testing1860 = true;
                return;
            }
            if(index == 1)
            {
                testingMC = true;
                return;
            }
            if(index == 2)
            {
                testingGimbal = true;
            }
        }

        /// <summary>
        /// Same mapping as activeTesting; a request already sent still has its reply appended,
        /// because the callback checks only Succeeded, not the flag.
        /// </summary>
        public void cancelTesting(int index)
        {
            if (index == 0)
            {
                testing1860 = false;
                return;
            }
            if (index == 1)
            {
                testingMC = false;
                return;
            }
            if (index == 2)
            {
                testingGimbal = false;
            }
        }

        /// <summary>
        /// Paths are relative to this panel; a missing node makes the GetComponent call throw.
        /// </summary>
        private void FindComponent()
        {
            bitRateTexture = transform.Find("Viewport/Content/bitRateNode/Text").GetComponent<Text>();
            wifiRateTeture = transform.Find("Viewport/Content/wifiNode/Text").GetComponent<Text>();
            mReturnEnableToggle = transform.Find("Viewport/Content/ReturnEnableNode/Toggle").GetComponent<Toggle>();
        }

        /// <summary>
        /// The video speed feed arrives as an int event and the other three as keyed results; the
        /// flight controller log is pushed through its listener rather than polled, so it has no
        /// testing flag.
        /// </summary>
        private void StartListen()
        {
            BRIRERELServiceManager.Instance.Video.mVideoTransferSpeed += onUpdateBitRate;

            BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.VideoTransferSpeed, this, (BRIRERELResult result) =>
            {
                if (result.Succeeded)
                {
                    // Unity's bool conversion is false for a destroyed Text, so an update arriving
                    // after teardown skips the write.
                    if(wifiRateTeture)
                       wifiRateTeture.text = result.Value.StringValue;
                }
              
            }, true);

            BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.FlightControllerLog, this, (BRIRERELResult result) =>
            {
                if (result.Succeeded)
                {
                 
                    // Clones the template Text into its own parent, activates the clone
                    // (Instantiate copies the template's active state), and moves it to sibling
                    // index 0 so the newest line is shown first; the template itself is left
                    // unchanged.
                    var node = transform.Find("Viewport/Content/FlightControllerLogNode/ScrollView/Viewport/Content/Text").gameObject;
                    Text text = GameObject.Instantiate(node, node.transform.parent).GetComponent<Text>();
                    text.text = result.Value.StringValue;
                    text.gameObject.SetActive(true);
                    text.transform.SetSiblingIndex(0);
                }

            }, true);

            BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.FPVReturnEnable, this, (BRIRERELResult result) =>
            {
                if (result.Succeeded)
                {
                    // Updates the toggle only when the device value differs from what it shows;
                    // assigning isOn raises the toggle's onValueChanged event.
                    if (result.Value.BoolValue != mReturnEnableToggle.isOn)
                        mReturnEnableToggle.isOn = result.Value.BoolValue;
                }
            }, true);
        }

        private void StopListen()
        {
            BRIRERELServiceManager.Instance.Video.mVideoTransferSpeed -= onUpdateBitRate;

            BRIRERELServiceManager.Instance.Command.StopListening(this);
        }

        /// <summary>
        /// Divides by 1024 and shows one decimal: 51200 gives 50.0KB/S.
        /// </summary>
        private void onUpdateBitRate(int bitRate)
        {
            if(bitRateTexture)
                bitRateTexture.text = (bitRate / 1024f).ToString("F1") + "KB/S";
        }

        private void onUpdateWifiMessage(BRIRERELKeys key, object message)
        {
            if(wifiRateTeture)
                wifiRateTeture.text = message.ToString();
        }

        /// <summary>
        /// Same clone-and-prepend step as the flight controller listener, under the 1860 list; the
        /// MC and gimbal handlers below differ only in their template path.
        /// </summary>
        private void onUpdate1860Rece(string message)
        {

            var node = transform.Find("Viewport/Content/1860Node/ScrollView/Viewport/Content/Text").gameObject;
            Text text = GameObject.Instantiate(node, node.transform.parent).GetComponent<Text>();
            text.text = message;
            text.gameObject.SetActive(true);
            text.transform.SetSiblingIndex(0);
        }

        private void onUpdateMCRece(string message)
        {

            var node = transform.Find("Viewport/Content/MCNode/ScrollView/Viewport/Content/Text").gameObject;
            Text text = GameObject.Instantiate(node, node.transform.parent).GetComponent<Text>();
            text.text = message;
            text.gameObject.SetActive(true);
            text.transform.SetSiblingIndex(0);
        }

        private void onUpdateGimbalRece(string message)
        {

            var node = transform.Find("Viewport/Content/gimbalNode/ScrollView/Viewport/Content/Text").gameObject;
            Text text = GameObject.Instantiate(node, node.transform.parent).GetComponent<Text>();
            text.text = message;
            text.gameObject.SetActive(true);
            text.transform.SetSiblingIndex(0);
        }

        /// <summary>
        /// Sends the toggle state under FPVReturnEnable; the result is only logged, so after a
        /// failed write the toggle keeps the requested value until the listener reports otherwise.
        /// </summary>
        public void OnReturnEnableValueChanged(bool enable)
        {
            var param = new BRIRERELBoolParamValue(enable);   
            BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.FPVReturnEnable, param, result =>
            {
                if (result.Succeeded)
                {
                    Debug.Log("Set Return Enable Succeeded");
                }
                else
                {
                    Debug.Log("Set Return Enable Failed: " + result.ErrorDesc);
                }
            });
        }

        /// <summary>
        /// Starts the armor ID reset action; success or failure is only logged.
        /// </summary>
        public void OnStartResetArmorButtonClicked()
        {
            BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.DEF_CMD_Reset_Armor_ID_startup, result =>
            {
                if (result.Succeeded)
                {
                    Debug.Log("Start Reset Armor ID Succeeded!" );
                }
                else
                {
                    Debug.Log("Start Reset Armor ID Failed!");
                }
            });
        }
        
        /// <summary>
        /// Cancels the armor ID reset action; the result is only logged.
        /// </summary>
        public void OnCancelResetArmorButtonClicked()
        {
            BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.DEF_CMD_Reset_Armor_ID_cancel, result =>
            {
                if (result.Succeeded)
                {
                    Debug.Log("Cancel Reset Armor ID Succeeded!" );
                }
                else
                {
                    Debug.Log("Cancel Reset Armor ID Failed!");
                }
            });
        }

        /// <summary>
        /// Sends the chosen value as the ID for the WAITING_RING step of Speaker addressing. The
        /// cast to byte keeps only the low eight bits, so 300 would send 44. The prompt shows the
        /// ID on success or the error description on failure.
        /// </summary>
        public void OnAddressingDropDownValueChanged(int value)
        {
            Debug.Log("Addressing Value Changed: " + value);
            var param = new BRIRERELAddressingParamValue(BRIRERELExternalAccessoryType.Speaker, BRIRERELAddressingStep.WAITING_RING, (byte)value);
            BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.DEF_CMD_SET_ADDRESSING_PARAM, param, result =>
            {
                if (result.Succeeded)
                {
                    Debug.Log("Addressing Addressing ID = " + value + " Succeeded!");
                    InfoShow.ShowPrompt("ID = "+ value, null, "编址成功", "OK");
                }
                else
                {
                    Debug.Log("Addressing Addressing ID = " + value + " Failed!");
                    InfoShow.ShowPrompt(result.ErrorDesc, null, "编址失败", "OK");
                }
            });
        }
        /// <summary>
        /// Sends the Speaker addressing command with ID 0 and the START_ADDRESSING step; the prompt
        /// carries only a title.
        /// </summary>
        public void OnAddressingBeginBttuonClicked()
        {
            Debug.Log("Addressing OnAddressingBeginBttuonClicked" );
            BRIRERELAddressingParamValue nom = new BRIRERELAddressingParamValue(BRIRERELExternalAccessoryType.Speaker, BRIRERELAddressingStep.START_ADDRESSING, 0);
            BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.DEF_CMD_SET_ADDRESSING_PARAM, nom, result =>
            {
                if (result.Succeeded)
                {
                    InfoShow.ShowPrompt("", null, "开始编址成功", "OK");
                }
                else
                {
                    InfoShow.ShowPrompt("", null, "开始编址失败", "OK");
                }
            });
        }

        /// <summary>
        /// Same as the begin handler but with the END_ADDRESSING step.
        /// </summary>
        public void OnAddressingEndButtonClicked()
        {
            Debug.Log("Addressing OnAddressingEndButtonClicked");
            BRIRERELAddressingParamValue nom = new BRIRERELAddressingParamValue(BRIRERELExternalAccessoryType.Speaker, BRIRERELAddressingStep.END_ADDRESSING, 0);
            BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.DEF_CMD_SET_ADDRESSING_PARAM, nom, result =>
            {
                if (result.Succeeded)
                {
                    InfoShow.ShowPrompt("", null, "完成编址成功", "OK");
                }
                else
                {
                    InfoShow.ShowPrompt("", null, "完成编址失败", "OK");
                }
            });
        }

    }
}
