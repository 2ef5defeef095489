/*
 * Debug panel with one button that flips the static mSWDebugEnabled flag and sends the new state
 * to BRIRERELUnityBridge as an RDK DebugInfo event.
 */
using BRIREREL;
using BRIREREL.Foundations;
using BRIREREL.Robot.Service.Internal;
using UnityEngine;
using UnityEngine.UI;


namespace Module.InnerTools.View
{
    public class ViewRDKDebug : UITool
    {
        private static bool mSWDebugEnabled = false;

        private Text mEnableButtonText;

        public override string GetName()
        {
            return "RDK Debug";
        }

        private void Awake()
        {
            mEnableButtonText = transform.Find("Viewport/Content/SWLinkDebugSwitchNode/Button/Text").GetComponent<Text>();
            // The button text names the action a click will take: "OFF" while enabled and "ON"
            // while disabled.
            mEnableButtonText.text = mSWDebugEnabled ? "OFF" : "ON";
        }

        public void OnSWDebugEnableButtonClicked()
        {
            mSWDebugEnabled = !mSWDebugEnabled;
            mEnableButtonText.text = mSWDebugEnabled ? "OFF" : "ON";
            // The event's value argument is 1 when enabled and 0 when disabled.
            ulong enableCode = mSWDebugEnabled? 1UL : 0UL;
            BRIRERELUnityEvent vision_debug = new BRIRERELUnityEvent(BRIRERELUnityEventType.RDK, (uint)BRIRERELUnityEventInfoType.DebugInfo);
            BRIRERELUnityBridge.Instance().SendEvent(vision_debug, enableCode, 0);
        }
    }
}
