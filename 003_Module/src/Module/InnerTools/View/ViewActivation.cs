/*
 * Debug panel for activation. Awake fetches the activation controller, subscribes to its
 * offline-activation log changes and renders the current logs once. OnDestroy unsubscribes so the
 * controller keeps no handler on a destroyed view. Buttons clear the log through the controller or
 * request app deactivation through the service manager, which on success marks the button text and
 * resets the guidance-step statistic to 0.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using BRIREREL;
using COMMON;
using Base.TOOL;
using UI;
using Newtonsoft.Json;
using BRIREREL.Foundations;
namespace Module.InnerTools.View
{
    public class ViewActivation : UITool
    {
        public UnityEngine.UI.Text mOfflineActivateLogView;
        
        private BRIRERELActivationController mController;

        public override string GetName()
        {
            return "激活";
        }

        void Awake()
        {
            this.mController = BRIRERELControllerManager.Instance().GetActivationController();
            this.mController.OnOfflineActivateLogChanged += OnOfflineActivateLogChanged;
            this.OnOfflineActivateLogChanged(this.mController.GetOfflineActivateLogs());
        }

        void OnDestroy()
        {
            this.mController.OnOfflineActivateLogChanged -= OnOfflineActivateLogChanged;
        }

        public void OnDeactivateButtonClicked()
        {
            BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Command.performAction(
                BRIRERELKeys.ACTION_APP_DEACTIVATION,
                (BRIRERELResult result) =>
                {
                    if (result.Succeeded)
                    {
                        this.transform.Find("Viewport/Content/DeactivationActionNode/Button/Text").GetComponent<Text>().text = "成功";
                        StatisticManager.Set(StatisticType.GuidanceStep, 0);
                    }
                }
            );
        }

        public void OnClearButtonClicked()
        {
            this.mController.ClearOfflineActivateLog();
        }

        /// <summary>
        /// Each entry gets a trailing newline, e.g. [a, b] gives "a\nb\n"; an empty list shows N/A,
        /// and a null list would throw on Count.
        /// </summary>
        public void OnOfflineActivateLogChanged(List<string> logs)
        {
            if (logs.Count > 0)
            {
                string str = "";
                foreach (string log in logs)
                {
                    str += log + "\n";
                }
                this.mOfflineActivateLogView.text = str;
            }
            else
            {
                this.mOfflineActivateLogView.text = "N/A";
            }
        }
    }
}
