/*
 * Drives a chassis debug panel with three switchable pages: manual-speed and follow-speed
 * controls, a parameter page, and a live readout of four motors. Awake caches every slider,
 * dropdown and text by hierarchy path, so the prefab layout must match those paths. Start then
 * subscribes to four motor status keys and writes each update into that motor's pair of texts. The
 * speed and follow modes share one rule: at most one runs at a time, and each start, stop or
 * resend packs that mode's three sliders into one 32-bit frame. OnDestroy removes the
 * subscriptions registered with this object as owner.
 */
using UnityEngine;
using UnityEngine.UI;
using BRIREREL;
using BRIREREL.Foundations;
using COMMON;

namespace Module.InnerTools.View
{
    public class ViewChassis : UITool
    {
        /// <summary>
        /// Selects which slider trio is read or reset and which key a frame goes to: speed uses the
        /// speed sliders and MC_ChassisSetting_UpdateSpeed, follow uses the follow sliders and
        /// MC_ChassisSetting_UpdateSpeed_FPV.
        /// </summary>
        public enum ChassisSettingMode
        {
            speed,
            follow
        }

        /// <summary>
        /// Run flags for the two modes; setCarSpeedRunning and setCarFollowRunning keep them from
        /// both being true, and bit 0 of each sent frame comes from the flag of that frame's mode.
        /// </summary>
        private bool isSpeedRunning = false;
        private bool isFollowRunning = false;

        /// <summary>
        /// Slider values are multiplied by ten and truncated toward zero before packing, so only
        /// one decimal place reaches the frame; 0.19 and 0.1 both send 1.
        /// </summary>
        private Slider speedXSlider;
        private Slider speedYSlider;
        private Slider speedZSlider;

        private Slider followSpeedXSlider;
        private Slider followSpeedYSlider;
        private Slider followSpeedZSlider;

        private Dropdown controlMode;

        private GameObject modeNode;
        private GameObject paramNode;
        private GameObject electronicNode;

        /// <summary>
        /// Readouts for motor 1; each listener in ListeningEscInfo fills one Angular/Angle pair.
        /// </summary>
        private Text motorAngular1Text;
        private Text motorAngle1Text;

        private Text motorAngular2Text;
        private Text motorAngle2Text;

        private Text motorAngular3Text;
        private Text motorAngle3Text;

        private Text motorAngular4Text;
        private Text motorAngle4Text;

        private Slider paramSpeedXMaxSlider;
        private Slider paramSpeedYMaxSlider;
        private Slider paramSpeedZMaxSlider;

        private Slider paramSlopeXSlider;
        private Slider paramSlopeYSlider;
        private Slider paramSlopeZSlider;

        private Slider paramSlopeBreakXSlider;
        private Slider paramSlopeBreakYSlider;
        private Slider paramSlopeBreakZSlider;
        public override string GetName()
        {
            return "底盘";
        }
        
        /// <summary>
        /// Lookups run in Awake, which Unity calls before Start, so the fields exist before Start
        /// registers listeners whose callbacks write to the motor texts.
        /// </summary>
        private void Awake()
        {
            FindUIComponent();
            FindParamUIComponent();
            GetParamCurrentValue();
        }

        private void OnDestroy()
        {
            // Passes the same owner object that ListeningEscInfo gave to StartListeningOnKey.
            BRIRERELServiceManager.Instance.Command.StopListening(this);
        }
        /// <summary>
        /// Each Find path is relative to this panel; a renamed or moved node makes Find return
        /// null, the following GetComponent call throws, and the remaining lookups in this method
        /// are skipped.
        /// </summary>
        private void FindUIComponent()
        {
            modeNode = transform.Find("modeScrollView").gameObject;
            paramNode = transform.Find("paramScrollView").gameObject;
            electronicNode = transform.Find("electronicScrollView").gameObject;

            speedXSlider = transform.Find("modeScrollView/Viewport/Content/speedXNode/speedXSlider").GetComponent<Slider>();
            speedYSlider = transform.Find("modeScrollView/Viewport/Content/speedYNode/speedYSlider").GetComponent<Slider>();
            speedZSlider = transform.Find("modeScrollView/Viewport/Content/speedZNode/speedZSlider").GetComponent<Slider>();

            followSpeedXSlider = transform.Find("modeScrollView/Viewport/Content/followSpeedXNode/followSpeedXSlider").GetComponent<Slider>();
            followSpeedYSlider = transform.Find("modeScrollView/Viewport/Content/followSpeedYNode/followSpeedYSlider").GetComponent<Slider>();
            followSpeedZSlider = transform.Find("modeScrollView/Viewport/Content/followSpeedZNode/followSpeedZSlider").GetComponent<Slider>();

            controlMode = transform.Find("modeScrollView/Viewport/Content/ControlCarModeNode/Dropdown").GetComponent<Dropdown>();

            motorAngular1Text = transform.Find("electronicScrollView/Viewport/Content/motorAngular1/Text").GetComponent<Text>();
            motorAngle1Text = transform.Find("electronicScrollView/Viewport/Content/motorAngle1/Text").GetComponent<Text>();

            motorAngular2Text = transform.Find("electronicScrollView/Viewport/Content/motorAngular2/Text").GetComponent<Text>();
            motorAngle2Text = transform.Find("electronicScrollView/Viewport/Content/motorAngle2/Text").GetComponent<Text>();

            motorAngular3Text = transform.Find("electronicScrollView/Viewport/Content/motorAngular3/Text").GetComponent<Text>();
            motorAngle3Text = transform.Find("electronicScrollView/Viewport/Content/motorAngle3/Text").GetComponent<Text>();

            motorAngular4Text = transform.Find("electronicScrollView/Viewport/Content/motorAngular4/Text").GetComponent<Text>();
            motorAngle4Text = transform.Find("electronicScrollView/Viewport/Content/motorAngle4/Text").GetComponent<Text>();

        }

        private void Start()
        {
            ListeningEscInfo();
        }

        /// <summary>
        /// Registers one listener per motor, keyed MC_EscInfo_M1 to M4. Each success casts the
        /// value to BRIRERELChassisEscParamValue and shows speed with default formatting and degree
        /// to one decimal, so a degree of 90.26 shows as 90.3; a failed result leaves the texts
        /// unchanged.
        /// </summary>
        private void ListeningEscInfo()
        {
            BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.MC_EscInfo_M1, this, (BRIRERELResult result) =>
            {
                if (result.Succeeded)
                {
                    BRIRERELChassisEscParamValue value = result.Value as BRIRERELChassisEscParamValue;

                    motorAngular1Text.text = value.speed.ToString();
                    motorAngle1Text.text = value.degree.ToString("F1");
                }
                    
            }, true);
            BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.MC_EscInfo_M2, this, (BRIRERELResult result) =>
            {
                if (result.Succeeded)
                {
                    BRIRERELChassisEscParamValue value = result.Value as BRIRERELChassisEscParamValue;
                    motorAngular2Text.text = value.speed.ToString();
                    motorAngle2Text.text = value.degree.ToString("F1");
                }

            }, true);
            BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.MC_EscInfo_M3, this, (BRIRERELResult result) =>
            {
                if (result.Succeeded)
                {
                    BRIRERELChassisEscParamValue value = result.Value as BRIRERELChassisEscParamValue;
                    motorAngular3Text.text = value.speed.ToString();
                    motorAngle3Text.text = value.degree.ToString("F1");
                }

            }, true);
            BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.MC_EscInfo_M4, this, (BRIRERELResult result) =>
            {
                if (result.Succeeded)
                {
                    BRIRERELChassisEscParamValue value = result.Value as BRIRERELChassisEscParamValue;
                    motorAngular4Text.text = value.speed.ToString();
                    motorAngle4Text.text = value.degree.ToString("F1");
                }

            }, true);
        }

        /// <summary>
        /// Shows exactly one page for index 0 (mode), 1 (param) or 2 (electronic); any other index
        /// hides all three.
        /// </summary>
        public void chooseViewActice(int index)
        {
            modeNode.SetActive(index == 0);
            paramNode.SetActive(index == 1);
            electronicNode.SetActive(index == 2);
        }

        /// <summary>
        /// Sends the dropdown's selected index as a long under MC_ChassisCarControlMode; the null
        /// callback means the outcome is not observed here.
        /// </summary>
        public void SetCarControlMode()
        {
            var param = new BRIRERELLongParamValue(controlMode.value);
            BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.MC_ChassisCarControlMode, param, null);
        }

        /// <summary>
        /// Returns early when the requested state is already in effect, so repeated calls send
        /// nothing. Stopping zeroes the speed sliders first, so the stop frame carries flag 0 with
        /// zeroed sliders. Starting while follow runs stops follow first, which sends its own stop
        /// frame, so the follow stop goes out before the speed start.
        /// </summary>
        public void setCarSpeedRunning(bool shouldRun)
        {
            if (shouldRun == isSpeedRunning)
            {
                return;
            }
            if (!shouldRun)
            {
                resetSliderValue(ChassisSettingMode.speed);
            }
            else if(isFollowRunning)
            {
                setCarFollowRunning(false);
            }

            isSpeedRunning = shouldRun;
            sendSpeedAndFollow(ChassisSettingMode.speed);
        }

        /// <summary>
        /// Mirror of setCarSpeedRunning for the follow mode. The nested setCarSpeedRunning(false)
        /// takes only the stop path, which never calls back here, so the two methods cannot
        /// recurse.
        /// </summary>
        public void setCarFollowRunning(bool shouldRun)
        {
            if (shouldRun == isFollowRunning)
            {
                return;
            }
            if (!shouldRun)
            {
                resetSliderValue(ChassisSettingMode.follow);
            }
            else if(isSpeedRunning)
            {
                setCarSpeedRunning(false); 
            }
            isFollowRunning = shouldRun;
            sendSpeedAndFollow(ChassisSettingMode.follow);
        }

        /// <summary>
        /// Resends the running mode's frame with the current slider positions; when neither mode
        /// runs it sends nothing, so slider moves while stopped reach the device only at the next
        /// start.
        /// </summary>
        public void updateModeSliderValue()
        {
            if (isSpeedRunning)
            {
                sendSpeedAndFollow(ChassisSettingMode.speed);
            }
            else if (isFollowRunning)
            {
                sendSpeedAndFollow(ChassisSettingMode.follow);
            }
        }

        /// <summary>
        /// Packs one frame: bit 0 is the mode's run flag, bit 1 stays zero, bits 2 to 8 hold
        /// X*10+35, bits 9 to 15 hold Y*10+35, and bits 16 up hold Z*10+3600. X and Y stay in their
        /// own bits only while those sums lie in 0..127. Example, speed running with X=1.0, Y=0,
        /// Z=0: 1 | 45&lt;&lt;2 (180) | 35&lt;&lt;9 (17920) | 3600&lt;&lt;16 (235929600) =
        /// 235947701.
        /// </summary>
        private void sendSpeedAndFollow(ChassisSettingMode mode)
        {
            if (mode == ChassisSettingMode.speed)
            {
                uint value = (uint)(isSpeedRunning ? 1 : 0);
                value |= (uint)(((int)(speedXSlider.value*10) + 35)<<2);
                value |= (uint)(((int)(speedYSlider.value * 10) + 35) << 9);
                value |= (uint)(((int)(speedZSlider.value * 10) + 3600) << 16);
                BRIRERELServiceManager.Instance.Command.directSendValue(BRIRERELKeys.MC_ChassisSetting_UpdateSpeed, value);
            }
            else
            {
                uint value = (uint)(isFollowRunning ? 1 : 0);
                value |= (uint)(((int)(followSpeedXSlider.value * 10) + 35) << 2);
                value |= (uint)(((int)(followSpeedYSlider.value * 10) + 35) << 9);
                value |= (uint)(((int)(followSpeedZSlider.value * 10) + 3600) << 16);
                BRIRERELServiceManager.Instance.Command.directSendValue(BRIRERELKeys.MC_ChassisSetting_UpdateSpeed_FPV, value);
            }
        }

        /// <summary>
        /// Zeroes the chosen trio; a zeroed slider packs to its offset alone (35, 35, 3600), not to
        /// an all-zero field.
        /// </summary>
        private void resetSliderValue(ChassisSettingMode mode)
        {
            if (mode == ChassisSettingMode.speed)
            {
                speedXSlider.value = 0;
                speedYSlider.value = 0;
                speedZSlider.value = 0;
            }
            else
            {
                followSpeedXSlider.value = 0;
                followSpeedYSlider.value = 0;
                followSpeedZSlider.value = 0;
            }
        }

        /// <summary>
        /// Same path rule as FindUIComponent, here under paramScrollView.
        /// </summary>
        private void FindParamUIComponent()
        {
            paramSpeedXMaxSlider = transform.Find("paramScrollView/Viewport/Content/speedXMaxNode/speedXSlider").GetComponent<Slider>();
            paramSpeedYMaxSlider = transform.Find("paramScrollView/Viewport/Content/speedYMaxNode/speedYSlider").GetComponent<Slider>();
            paramSpeedZMaxSlider = transform.Find("paramScrollView/Viewport/Content/speedZMaxNode/speedZSlider").GetComponent<Slider>();

            paramSlopeXSlider = transform.Find("paramScrollView/Viewport/Content/slopeXNode/slopeXSlider").GetComponent<Slider>();
            paramSlopeYSlider = transform.Find("paramScrollView/Viewport/Content/slopeYNode/slopeYSlider").GetComponent<Slider>();
            paramSlopeZSlider = transform.Find("paramScrollView/Viewport/Content/slopeZNode/slopeZSlider").GetComponent<Slider>();

            paramSlopeBreakXSlider = transform.Find("paramScrollView/Viewport/Content/slopeBreakXNode/slopeBreakXSlider").GetComponent<Slider>();
            paramSlopeBreakYSlider = transform.Find("paramScrollView/Viewport/Content/slopeBreakYNode/slopeBreakYSlider").GetComponent<Slider>();
            paramSlopeBreakZSlider = transform.Find("paramScrollView/Viewport/Content/slopeBreakZNode/slopeBreakZSlider").GetComponent<Slider>();
        }

        private void GetParamCurrentValue()
        {
        }


        public void SendAllParam()
        {
        }
    }
}
