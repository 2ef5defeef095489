/*
 * Shows and drives referee-system test data for a robot. Start fills the six armor hit counters
 * from stored prefs, subscribes to HP, armor-hit, ability-attack and shooting keys on the BRIREREL
 * command service, and writes each update into named Text nodes under Viewport/Content. It also
 * reads the role and color configs once to preset their sliders. Button handlers read sliders and
 * send actions or config values back through the same service. Every listener is registered with
 * this component as owner, and OnDestroy releases them with one StopListening(this) call.
 */
using System;
using BRIREREL.Foundations;
using UnityEngine;
using UnityEngine.UI;
using BRIREREL;
using Base.TOOL;
using COMMON;

namespace Module.InnerTools.View
{
    //裁判系统
    public class ViewJudge : UITool
    {
        public override string GetName()
        {
            return "裁判系统";
        }

        // Use this for initialization
        void Start()
        {
            // Labels show the stored counts before any hit arrives; the armor-hit listener below
            // calls this same method again after each hit.
            OnGetArmorAttackedNum();
            // Failed results are ignored, so the label keeps its last text; IntValue is appended
            // as a whole number, e.g. 80 shows as 当前血量: 80.
            BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.CurrentHp, this, result =>
            {
                if (result.Succeeded)
                {
                    transform.Find("Viewport/Content/SendHPNode/currentHP").GetComponent<Text>().text = "当前血量: " + result.Value.IntValue;
                }
            }, true);
            BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.TotalHp, this, result =>
            {
                if (result.Succeeded)
                {
                    transform.Find("Viewport/Content/SendHPNode/totalHP").GetComponent<Text>().text = "总血量: " + result.Value.IntValue;
                }
            }, true);
            // The cast to BRIRERELArmorUnderAttackParamValue is used without a null check, so a
            // value of another type would throw inside the callback.
            BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.MobileAppDataArmorUnderAttack, this, result =>
            {
                if (result.Succeeded)
                {
                    BRIRERELArmorUnderAttackParamValue armorUnderAttackParamValue = result.Value as BRIRERELArmorUnderAttackParamValue;
                    string HitType = "水弹";
                    // The attack type picks one of three labels: waterBomb and collision each get
                    // their own, and every other type falls into the last branch.
                    if (armorUnderAttackParamValue.attackType == BRIRERELArmorUnderAttackType.waterBomb)
                    {
                        HitType = "水弹";

                    }
                    else if (armorUnderAttackParamValue.attackType == BRIRERELArmorUnderAttackType.collision)
                    {
                        HitType = "碰撞";
                    }
                    else
                    {
                        HitType = "手敲";
                    }

                    transform.Find("Viewport/Content/HitTypeNode/Text").GetComponent<Text>().text = HitType;
                    // The armor index is prefixed with "ID = ", e.g. index 3 shows ID = 3.
                    transform.Find("Viewport/Content/HitedArmorNode/Text").GetComponent<Text>().text = "ID = " + armorUnderAttackParamValue.index;
                    transform.Find("Viewport/Content/MICPowerNode/Text").GetComponent<Text>().text = armorUnderAttackParamValue.micValue.ToString();
                    transform.Find("Viewport/Content/ACCNode/Text").GetComponent<Text>().text = armorUnderAttackParamValue.accValue.ToString();
                    transform.Find("Viewport/Content/TeamID/Text").GetComponent<Text>().text = armorUnderAttackParamValue.teamID.ToString();
                    transform.Find("Viewport/Content/RoleID/Text").GetComponent<Text>().text = armorUnderAttackParamValue.playerID.ToString();
                    transform.Find("Viewport/Content/Damage/Text").GetComponent<Text>().text = armorUnderAttackParamValue.damage.ToString();
                    // Hands OnGetArmorAttackedNum to ClockMachine with 0.5f, so after each
                    // successful hit report the six counters are redrawn from the armor_N prefs
                    // rather than inside this callback.
                    Base.TOOL.Singleton<ClockMachine>.It.CreateClock(0.5f, new Action(OnGetArmorAttackedNum));
                }
            }, true);
            BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.MobileAppDataSystemAbilitiesAttack, this, result =>
            {
                if (result.Succeeded)
                {
                    // Shows the robot, skill and device IDs carried by an incoming ability attack
                    // as plain numbers.
                    BRIRERELAbilitiesAttackParamValue attackParamValue = result.Value as BRIRERELAbilitiesAttackParamValue;
                    transform.Find("Viewport/Content/ReveiveRobotIDNode/Text").GetComponent<Text>().text = attackParamValue.playerID.ToString();
                    transform.Find("Viewport/Content/ReveiveSkillIDNode/Text").GetComponent<Text>().text = attackParamValue.skillID.ToString();
                    transform.Find("Viewport/Content/ReveiveDeviceIDNode/Text").GetComponent<Text>().text = attackParamValue.deviceID.ToString();
                }
            }, true);
            BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.ShootInfoSpeed, this, result =>
            {
                if (result.Succeeded)
                {
                    // Speed is a float shown with an m/s suffix, e.g. 12.5 becomes 12.5m/s; the
                    // frequency handler below appends Hz to an int.
                    transform.Find("Viewport/Content/ShootSpeedNode/Text").GetComponent<Text>().text = result.Value.FloatValue + "m/s";
                }
            }, true);
            BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.ShootInfoFrequency, this, result =>
            {
                if (result.Succeeded)
                {
                    transform.Find("Viewport/Content/ShootFrequencyNode/Text").GetComponent<Text>().text = result.Value.IntValue + "Hz";
                }
            }, true);
            // These are one-time reads rather than subscriptions. The sliders are preset to the
            // current config so the send buttons start from existing values, and no listener in
            // this class moves them afterwards.
            BRIRERELServiceManager.Instance.Command.GetValueForKey(BRIRERELKeys.GameRoleConfig, result =>
            {
                if (result.Succeeded)
                {
                    BRIRERELGameRoleConfigParamValue gameRoleConfigParamValue = result.Value as BRIRERELGameRoleConfigParamValue;
                    // numberOfTeams fills the team slider, and OnSendTeamIDAndRoleIDClicked reads
                    // that slider back into numberOfTeams, so the two stay symmetric.
                    transform.Find("Viewport/Content/SendTeamIDNode/slider").GetComponent<Slider>().value = gameRoleConfigParamValue.numberOfTeams;
                    transform.Find("Viewport/Content/SendRoleIDNode/slider").GetComponent<Slider>().value = gameRoleConfigParamValue.playerID;
                }
            });
            BRIRERELServiceManager.Instance.Command.GetValueForKey(BRIRERELKeys.GameColorConfig, result =>
            {
                if (result.Succeeded)
                {
                    BRIRERELGameColorConfigParamValue gameColorConfigParamValue = result.Value as BRIRERELGameColorConfigParamValue;
                    transform.Find("Viewport/Content/SendColorRNode/slider").GetComponent<Slider>().value = gameColorConfigParamValue.R;
                    transform.Find("Viewport/Content/SendColorGNode/slider").GetComponent<Slider>().value = gameColorConfigParamValue.G;
                    transform.Find("Viewport/Content/SendColorBNode/slider").GetComponent<Slider>().value = gameColorConfigParamValue.B;
                }
            });
        }

        /// <summary>
        /// Builds an ability-attack command from three sliders and sends it. Any exception, such as
        /// a missing slider node, is caught and logged instead of reaching the UI event.
        /// </summary>
        public void OnSendSkillButtonClicked()
        {
            try
            {
                Slider robotId = transform.Find("Viewport/Content/RobotIDNode/slider").GetComponent<Slider>();
                Slider skillId = transform.Find("Viewport/Content/SkillIDNode/slider").GetComponent<Slider>();
                Slider deviceId = transform.Find("Viewport/Content/DeviceIDNode/slider").GetComponent<Slider>();

                // Slider floats are truncated by the int cast, e.g. 2.9 becomes 2.
                int robotID = (int)robotId.value;
                int skillID = (int)skillId.value;

                // Constructor order is device, skill, robot, which differs from the order the
                // sliders are read; keep that order when editing.
                BRIRERELAbilitiesAttackParamValue paramValue = new BRIRERELAbilitiesAttackParamValue((int)deviceId.value, skillID, robotID);

                // The callback only logs the outcome; nothing in the UI changes on success or
                // failure.
                BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.SenderSystemAbilitiesAttack, paramValue, result =>
                {
                    if (result.Succeeded)
                    {
                        Debug.Log("RM: BRIRERELRobomasterSystemAbilitiesAttack Succeeded!");
                    }
                    else
                    {
                        Debug.Log("RM: BRIRERELRobomasterSystemAbilitiesAttack Failed! ");
                    }
                });

            }
            catch (Exception e) { Debug.Log("OnSendSkillButtonClicked " + e); }
        }

        public void OnHPResetButtonClicked()
        {
            // No callback is given, so the result is not observed here; this class writes the HP
            // labels only in the CurrentHp and TotalHp listeners.
            BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.ResetHp, (Action<BRIRERELResult>)null);
        }

        public void OnKillButtonClicked()
        {
            BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.Die, (Action<BRIRERELResult>)null);
        }

        public void OnSyncHPValueChanged(float value)
        {

        }
        /// <summary>
        /// Zeroes both the stored counters armor_1 to armor_6 and their labels, keeping prefs and
        /// display in step; indices run 1 to 6 inclusive to match the node names
        /// armorAttackedNode_1 to armorAttackedNode_6.
        /// </summary>
        public void ClearArmorAttackCnt()
        {
            for (int index = 1; index <= 6; index++)
            {
                BRIRERELPlayerPrefs.SetInt("armor_"+index, 0);
                transform.Find("Viewport/Content/armorAttackedNode_" + index + "/Text").GetComponent<Text>().text = 0.ToString();
            }
        }
        private void OnGetArmorAttackedNum()
        {
            for (int index = 1; index <= 6; index++)
            {
                // A missing key reads as 0 through the default argument.
                int attackCnt =  BRIRERELPlayerPrefs.GetInt("armor_"+ index, 0);
                transform.Find("Viewport/Content/armorAttackedNode_" + index + "/Text").GetComponent<Text>().text = attackCnt.ToString();
            }
            
        }

        public void OnSendTeamIDAndRoleIDClicked()
        {
            BRIRERELGameRoleConfigParamValue paramValue = new BRIRERELGameRoleConfigParamValue();
            // Slider values are truncated to int before sending, and the null callback means
            // success or failure is not reported.
            paramValue.numberOfTeams = (int)transform.Find("Viewport/Content/SendTeamIDNode/slider").GetComponent<Slider>().value;
            paramValue.playerID = (int)transform.Find("Viewport/Content/SendRoleIDNode/slider").GetComponent<Slider>().value;

            BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.GameRoleConfig, paramValue, null);
        }

        public void OnSendColorClicked()
        {
            BRIRERELGameColorConfigParamValue paramValue = new BRIRERELGameColorConfigParamValue();
            paramValue.R = (int)transform.Find("Viewport/Content/SendColorRNode/slider").GetComponent<Slider>().value;
            paramValue.G = (int)transform.Find("Viewport/Content/SendColorGNode/slider").GetComponent<Slider>().value;
            paramValue.B = (int)transform.Find("Viewport/Content/SendColorBNode/slider").GetComponent<Slider>().value;

            BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.GameColorConfig, paramValue, null);
        }
        private void OnDestroy()
        {
            // StopListening receives the same owner object that was passed to all six
            // StartListeningOnKey calls in Start.
            BRIRERELServiceManager.Instance.Command.StopListening(this);
        }
    }
}
