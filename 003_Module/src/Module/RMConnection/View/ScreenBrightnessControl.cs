/*
 * While enabled, sets the native screen brightness to BrightnessWanted. On enable the current
 * brightness is saved in old_brightness, and on disable it is written back, so each disable
 * restores the value read by the latest enable.
 */
using UnityEngine;
using BRIREREL;

namespace Module.RMConnection.View
{
    public class ScreenBrightnessControl : MonoBehaviour
    {
        private int old_brightness;
        private int BrightnessWanted = 80;

        private void OnEnable()
        {
            old_brightness = BRIRERELControllerManager.Instance().GetNativeController().GetBrightness();
            BRIRERELControllerManager.Instance().GetNativeController().SetBrightness(BrightnessWanted);
            Debug.Log("ScreenBrightnessControl: old_brightness:" + old_brightness);
        }

        private void OnDisable()
        {
            BRIRERELControllerManager.Instance().GetNativeController().SetBrightness(old_brightness);
            Debug.Log("ScreenBrightnessControl: reset:" + old_brightness);
        }

    }
}
