/*
 * Handles armour-hit and vision-detection requests from the page. "attacked" listens for
 * armour-hit values, and each hit calls the page's continueCallback with "attacked_" followed by
 * the index. "dection" enables face, body or gesture detection. Stop removes the hit listener and,
 * when connected, sends the ALL type to SendDetectionEnable.
 */
using BRIREREL;

namespace Virtual
{
    public class VisualEventAbstraction : VirtualMessageAbstraction
    {
        public override void Stop(params object[] args)
        {
            mControl.RemoveListener(BRIRERELKeys.BRIRERELArmorUnderAttackParamValue, OnTriggerUnderAttack, this);
            if (mControl.IsConnect())
            {
                mControl.SendDetectionEnable(BRIRERELDetectionType.ALL, null);
            }
        }

		public override void OnReceivedMessage(VirtualWebMessage msg)
		{
            if (msg.Path == "attacked")
			{
				if (mControl.IsConnect())
				{
					mControl.AddListener(BRIRERELKeys.BRIRERELArmorUnderAttackParamValue, OnTriggerUnderAttack, this);
				}
			} else if (msg.Path == "dection") {
				// The type arrives as an integer string; any value other than Face or Human
				// selects gesture detection.
				VisualDectionHumanType type = (VisualDectionHumanType)int.Parse(msg.Args["type"]);
				BRIRERELDetectionType detectionType;
                if (type == VisualDectionHumanType.Face)
                {
                    detectionType = BRIRERELDetectionType.FACE;
                }
                else if (type == VisualDectionHumanType.Human)
                {
					detectionType = BRIRERELDetectionType.HUMAN_BODY;
                }
                else
                {
					detectionType = BRIRERELDetectionType.GESTURE;
                }

				if (mControl.IsConnect())
				{
					mControl.SendDetectionEnable(detectionType , null);
				}
			}
		}

		private void OnTriggerUnderAttack(params object[] args)
		{
            // Hits that arrive before a web view is assigned are dropped.
            if (webView == null) {
                return;
            }
			var index = (int)args[0];
			UnityEngine.Debug.Log("BRIRERELArmorUnderAttackParamValue web index: " + index);
            webView.EvaluateJS("continueCallback('attacked_" + index + "');");
		}
    }
}
