/*
 * Edits the multiplayer judge and skill settings stored in ConfigurationManager from an advanced
 * settings panel. ResetView reads each stored value into the panel's sliders and gun switch,
 * converting units on the way. Milliseconds become seconds for time and cooldowns, stored speed is
 * divided by 1000, and overheat rates become 2000 divided by the stored value. Each OnSet handler
 * is a UI callback that writes the control value back with the inverse conversion. OnEnable and
 * OnRestoreDefault refresh the view, and OnDone sends the done event and destroys the panel.
 */
using Base.TOOL;
using COMMON;
using UnityEngine;
using UnityEngine.UI;

namespace Module.Battle.View
{
    public class ViewBattleAdvanced : MonoBehaviour
    {
        void OnEnable()
        {
            ResetView();
        }

        void ResetView()
        {
            Debug.LogWarning("-------------> ResetView !");
            Transform trans;
            trans = transform.Find("Background/AdvancedView/Viewport/Content");
            // The switch is on when Gun is stored as 0, matching OnSetGun, which writes Gun 0 when
            // the switch is true.
            trans.Find("GunNode/SwitchButton").GetComponent<ButtonSwitch>().isOn=ConfigurationManager.GetValue<int>("MultiPlayerConfigurationData", "JudgeConfiguration", "Gun", "value") == 0;
            // Integer division drops fractional seconds: a stored 90500 shows as 90, and OnSetTime
            // then writes back 90000.
            trans.Find("TimeNode/Slider").GetComponent<Slider>().value =ConfigurationManager.GetValue<int>("MultiPlayerConfigurationData", "JudgeConfiguration", "Time", "value") / 1000;
            trans.Find("MaxHPNode/Slider").GetComponent<Slider>().value =ConfigurationManager.GetValue<int>("MultiPlayerConfigurationData", "JudgeConfiguration", "MaxHP", "value");
            trans.Find("BulletATKNode/Slider").GetComponent<Slider>().value =ConfigurationManager.GetValue<int>("MultiPlayerConfigurationData", "JudgeConfiguration", "Hit", "value");
            // Divides by 1000f, so fractions stay: a stored 1500 shows as 1.5, and OnSetMaxSpeed
            // writes (int)(1.5*1000) = 1500.
            trans.Find("MaxSpeedNode/Slider").GetComponent<Slider>().value =ConfigurationManager.GetValue<int>("MultiPlayerConfigurationData", "JudgeConfiguration", "MaxSpeed", "value") / 1000f;
            trans.Find("BulletFrequencyNode/Slider").GetComponent<Slider>().value =ConfigurationManager.GetValue<int>("MultiPlayerConfigurationData", "JudgeConfiguration", "ShootingFrequency", "value");
            // Shown as 2000 divided by the stored rate: a stored 40 shows as 50, and
            // OnSetOverheatIncrease writes 2000/50 = 40. A stored 0 gives infinity, not an
            // exception, since this is float division.
            trans.Find("OverheatNode/Slider").GetComponent<Slider>().value = 2000f /ConfigurationManager.GetValue<int>("MultiPlayerConfigurationData", "JudgeConfiguration", "OverheatIncrease", "value");
            trans.Find("OverheatRestoreNode/Slider").GetComponent<Slider>().value = 2000f /ConfigurationManager.GetValue<int>("MultiPlayerConfigurationData", "JudgeConfiguration", "OverheatCool1", "value");
            trans.Find("OverheatCoolNode/Slider").GetComponent<Slider>().value = 2000f /ConfigurationManager.GetValue<int>("MultiPlayerConfigurationData", "JudgeConfiguration", "OverheatCool2", "value");

            // Each skill node has a CDSlider read from SkillConfiguration and a BuffSlider read
            // from buffConfiguration under the same skill key.
            trans = transform.Find("Background/AdvancedView/Viewport/Content/SkillsNode");
            // Integer division to whole seconds, e.g. a stored 2500 shows as 2.
            trans.Find("Vertigo/CDSlider").GetComponent<Slider>().value =ConfigurationManager.GetValue<int>("MultiPlayerConfigurationData", "SkillConfiguration", "Vertigo", "cd") / 1000;
            trans.Find("Vertigo/BuffSlider").GetComponent<Slider>().value =ConfigurationManager.GetValue<int>("MultiPlayerConfigurationData", "buffConfiguration", "Vertigo", "cd") / 1000;
            trans.Find("Blindness/CDSlider").GetComponent<Slider>().value =ConfigurationManager.GetValue<int>("MultiPlayerConfigurationData", "SkillConfiguration", "Blindness", "cd") / 1000;
            trans.Find("Blindness/BuffSlider").GetComponent<Slider>().value =ConfigurationManager.GetValue<int>("MultiPlayerConfigurationData", "buffConfiguration", "Blindness", "cd") / 1000;
            trans.Find("Invincible/CDSlider").GetComponent<Slider>().value =ConfigurationManager.GetValue<int>("MultiPlayerConfigurationData", "SkillConfiguration", "Invincible", "cd") / 1000;
            trans.Find("Invincible/BuffSlider").GetComponent<Slider>().value =ConfigurationManager.GetValue<int>("MultiPlayerConfigurationData", "buffConfiguration", "Invincible", "cd") / 1000;
            trans.Find("SpeedUp/CDSlider").GetComponent<Slider>().value =ConfigurationManager.GetValue<int>("MultiPlayerConfigurationData", "SkillConfiguration", "SpeedUp", "cd") / 1000;
            trans.Find("SpeedUp/BuffSlider").GetComponent<Slider>().value =ConfigurationManager.GetValue<int>("MultiPlayerConfigurationData", "buffConfiguration", "SpeedUp", "cd") / 1000;
        }
        public void OnDone()
        {
            EventMachine.It.Send(BattleEventID.EventID_UIConfigurationDone);
            // The event is sent before the panel is destroyed, so its listeners run while the
            // panel still exists.
            Destroy(gameObject);
        }
        public void OnRestoreDefault()
        {
            EventMachine.It.Send(BattleEventID.EventID_UIConfigurationRestore);
            // ResetView runs after the restore event, so values written by a listener that handles
            // the event at once are what the view reads back.
            ResetView();
        }
        
        public void OnSetMode(float value)
        {
            // The slider value is truncated, e.g. 2.7 is stored as 2.
            ConfigurationManager.SetValue((int)value, "MultiPlayerConfigurationData", "JudgeConfiguration", "Mode", "value");
        }
        public void OnSetTime(float value)
        {
            // Casts before multiplying, so 90.6 becomes 90 and then 90000.
            ConfigurationManager.SetValue((int)value*1000, "MultiPlayerConfigurationData", "JudgeConfiguration", "Time", "value");
        }
        public void OnSetGun(bool value)
        {
            Debug.Log("OnSetGun:" + value.ToString());
            // ArmorEnable and Gun are always written as opposites: a true switch stores
            // ArmorEnable 1 and Gun 0.
            ConfigurationManager.SetValue( value? 1:0, "MultiPlayerConfigurationData", "JudgeConfiguration", "ArmorEnable", "value");
            ConfigurationManager.SetValue(value? 0:1, "MultiPlayerConfigurationData", "JudgeConfiguration", "Gun", "value");
        }
        public void OnSetMaxHP(float value)
        {
            ConfigurationManager.SetValue((int)value, "MultiPlayerConfigurationData", "JudgeConfiguration", "MaxHP", "value");
        }
        public void OnSetHit(float value)
        {
            ConfigurationManager.SetValue((int)value, "MultiPlayerConfigurationData", "JudgeConfiguration", "Hit", "value");
        }
        public void OnSetMaxSpeed(float value)
        {
            // Multiplies before casting, so 1.25 is stored as 1250, matching the division by 1000f
            // in ResetView.
            ConfigurationManager.SetValue((int)(value*1000), "MultiPlayerConfigurationData", "JudgeConfiguration", "MaxSpeed", "value");
        }
        public void OnSetShootingFrequency(float value)
        {
            ConfigurationManager.SetValue((int)value, "MultiPlayerConfigurationData", "JudgeConfiguration", "ShootingFrequency", "value");
        }
        public void OnSetOverheatIncrease(float value)
        {
            // The inverse of ResetView's 2000/x, e.g. a slider value of 50 is stored as 40.
            ConfigurationManager.SetValue((int)(2000f/value) , "MultiPlayerConfigurationData", "JudgeConfiguration", "OverheatIncrease", "value");
        }
        public void OnSetOverheatCool1(float value)
        {
            ConfigurationManager.SetValue((int)(2000f / value), "MultiPlayerConfigurationData", "JudgeConfiguration", "OverheatCool1", "value");
        }
        public void OnSetOverheatCool2(float value)
        {
            ConfigurationManager.SetValue((int)(2000f / value), "MultiPlayerConfigurationData", "JudgeConfiguration", "OverheatCool2", "value");
        }
        //Skill
        public void OnSetSkillVertigo(float cd)
        {
            // Casts before multiplying, so cooldowns are whole seconds: 3.9 is stored as 3000.
            ConfigurationManager.SetValue((int)cd * 1000, "MultiPlayerConfigurationData", "SkillConfiguration", "Vertigo", "cd");
        }
        /// <summary>
        /// Buff durations use the same key as the skill but are written to buffConfiguration, which
        /// ResetView reads into BuffSlider.
        /// </summary>
        public void OnSetBuffVertigo(float cd)
        {
            ConfigurationManager.SetValue((int)cd * 1000, "MultiPlayerConfigurationData", "buffConfiguration", "Vertigo", "cd");
        }

        public void OnSetSkillBlindness(float cd)
        {
            ConfigurationManager.SetValue((int)cd * 1000, "MultiPlayerConfigurationData", "SkillConfiguration", "Blindness", "cd");
        }
        public void OnSetBuffBlindness(float cd)
        {
            ConfigurationManager.SetValue((int)cd * 1000, "MultiPlayerConfigurationData", "buffConfiguration", "Blindness", "cd");
        }

        public void OnSetSkillInvincible(float cd)
        {
            ConfigurationManager.SetValue((int)cd * 1000, "MultiPlayerConfigurationData", "SkillConfiguration", "Invincible", "cd");
        }
        public void OnSetBuffInvincible(float cd)
        {
            ConfigurationManager.SetValue((int)cd * 1000, "MultiPlayerConfigurationData", "buffConfiguration", "Invincible", "cd");
        }
        public void OnSetSkillSpeedUp(float cd)
        {
            ConfigurationManager.SetValue((int)cd * 1000, "MultiPlayerConfigurationData", "SkillConfiguration", "SpeedUp", "cd");
        }
        public void OnSetBuffSpeedUp(float cd)
        {
            ConfigurationManager.SetValue((int)cd * 1000, "MultiPlayerConfigurationData", "buffConfiguration", "SpeedUp", "cd");
        }
    }
}
