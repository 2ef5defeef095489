/*
 * Panel for switching the perception keypoint overlay. Start reads
 * IsPerceptionKeyPointsDisplayEnabled and turns on the matching on or off toggle. OnSwitchChange
 * writes a new value to that key, then creates or destroys the ViewDrawMark overlay under the
 * EffectScreen singleton. currentIsOn filters out repeated values so each change is handled once.
 */
using BRIREREL;
using Base.TOOL;
using BRIREREL.Foundations;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace Module.InnerTools.View
{
    public class ViewPerception : UITool
    {
        public Toggle onToggle;

        public Toggle offToggle;

        /// <summary>
        /// This starts at 0, so a first OnSwitchChange(0) returns without writing the key or
        /// touching the overlay.
        /// </summary>
        private int currentIsOn = 0;

        public override string GetName()
        {
            return "感知";
        }

        private void Start()
        {
            GetCurrentMarkState();
        }

        private void GetCurrentMarkState()
        {
            BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Command.GetValueForKey(BRIRERELKeys.IsPerceptionKeyPointsDisplayEnabled,
                result =>
                {
                    if (result.Succeeded)
                    {
                        // Only exactly 1 counts as enabled; any other value, for example 2,
                        // selects the off toggle.
                        if (result.Value.IntValue == 1)
                        {
                            onToggle.isOn = true;
                        }
                        else
                        {
                            offToggle.isOn = true;
                        }
                    }
                });
        }

        /// <summary>
        /// Any value other than 1 takes the removal branch. Creation needs an existing EffectScreen
        /// to parent under, and it is skipped when a ViewDrawMark already exists, so repeated calls
        /// with 1 leave a single overlay.
        /// </summary>
        private void OnSwitchMark(int value)
        {
            Debug.Log("OnSwitchMark value: " + value);
            // 开
            if (value == 1)
            {
                if (U3DSingleton<EffectScreen>.Instance == null)
                {
                    Debug.Log("FPV not exist!");
                    return;
                }
                if (U3DSingleton<ViewDrawMark>.Instance != null)
                {
                    Debug.Log("DrawMark exist!");
                    return;
                }
                Object.Instantiate(Resources.Load("ViewDrawMark"),
                    U3DSingleton<EffectScreen>.Instance.transform);
            }
            else
            {
                if (U3DSingleton<ViewDrawMark>.Instance == null)
                {
                    Debug.Log("DrawMark not exist!");
                    return;
                }
                // Unity's Object.Destroy takes effect at the end of the current frame, not
                // immediately.
                Object.Destroy(U3DSingleton<ViewDrawMark>.Instance.gameObject);
            }
        }

        public void OnSwitchChange(int isOn)
        {
            if (currentIsOn == isOn)
            {
                return;
            }
            currentIsOn = isOn;
            // The key is written before OnSwitchMark runs, with a null callback, so it changes
            // even when the overlay step returns early, for example when there is no EffectScreen.
            BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Command.SetValueForKey(
                BRIRERELKeys.IsPerceptionKeyPointsDisplayEnabled, (long)isOn, null);
            OnSwitchMark(isOn);
        }
    }
}
