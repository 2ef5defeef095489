/*
 * Drives a Wi-Fi setup panel in steps: Step 1 collects and validates an SSID and password and
 * sends them, and Step 2 hides the inputs and shows a reboot prompt. Confirming that prompt calls
 * OnOK again, which now sends the reboot command, and then hides the view. OnChannelSelect
 * switches to a Step3 panel.
 */
using System.Text.RegularExpressions;
using COMMON;
using Base.CONTROL;
using BRIREREL;
using UnityEngine;
using UnityEngine.UI;
using Base.TOOL;

namespace Module.Setting.View
{
    public class WifiInfoView : MonoBehaviour
    {
        /// <summary>
        /// Starts at 1, but the setter only runs when Step is assigned, so the panels keep their
        /// scene state until then.
        /// </summary>
        int mStep = 1;

		int Step {
			get {
				return mStep;
			}
			set {
                mStep = value;
                switch (mStep)
                {
                    case 1:
                        transform.Find("Step1").gameObject.SetActive(true);
                        transform.Find("Step2").gameObject.SetActive(false);

                        // Focuses the SSID field so the user can type straight away.
                        transform.Find("Step1/SSIDInput").GetComponent<InputField>().ActivateInputField();
                        break;
                    case 2:
                        transform.Find("Step1").gameObject.SetActive(false);
                        transform.Find("Step2").gameObject.SetActive(false);
                        InfoShow.ShowPrompt(Languages.GetTextByKey("setting_connect_ap_set_wifi_reboot_tips"), () =>
                        {
                            // Step is 2 at this point, so OnOK takes its else branch and sends the
                            // reboot before the view is hidden.
                            OnOK();
                            gameObject.SetActive(false);
                        }, Languages.GetTextByKey("common_popup_normal"), "");
                        break;
                    case 3:
                        transform.Find("Step1").gameObject.SetActive(false);
                        transform.Find("Step2").gameObject.SetActive(false);
                        transform.Find("Step3").gameObject.SetActive(true);
                        break;
                }
			}
		}
        string mSSID = "";
        string mPassword = "";  

        /// <summary>
        /// Unlike SetSSIDAndPassword, this also returns to Step 1, showing the input panel and
        /// focusing the SSID field.
        /// </summary>
        public void SetInitSSIDAndPassword(string ssid, string password)
        {
            Step = 1;
            transform.Find("Step1/SSIDInput").GetComponent<InputField>().text = ssid;
            transform.Find("Step1/PasswordInput").GetComponent<InputField>().text = password;
        }

        public void SetSSIDAndPassword(string ssid, string password) 
		{
            transform.Find("Step1/SSIDInput").GetComponent<InputField>().text = ssid;
            transform.Find("Step1/PasswordInput").GetComponent<InputField>().text = password;
        }

        public void OnOK()
        {
            IControl control = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.Simulator : ConnectMode.Robot);
            if (Step == 1)
            {
                string ssid = transform.Find("Step1/SSIDInput").GetComponent<InputField>().text;

                // The SSID must be 1–32 characters of ASCII letters, digits, '-' or '_'. The regex
                // matches any other character, so "Home_5G" passes and "my wifi" fails on the
                // space.
                if (ssid.Length < 1 || ssid.Length > 32 || Regex.IsMatch(ssid, "[^-_a-zA-Z0-9]"))
                {
                    InfoShow.ShowPrompt(global::COMMON.Languages.GetTextByKey("setting_connect_ap_set_wifi_popup_name_waring"), null, global::COMMON.Languages.GetTextByKey("common_popup_normal"), "");
                    return;
                }
                string password = transform.Find("Step1/PasswordInput").GetComponent<InputField>().text;

                // The password may contain any characters and must be 8–16 long inclusive:
                // "abc12345" (8) passes, "abc1234" (7) fails.
                if (password.Length <8 || password.Length > 16)
                {
                    InfoShow.ShowPrompt(global::COMMON.Languages.GetTextByKey("setting_connect_ap_set_wifi_popup_password_waring"), null, global::COMMON.Languages.GetTextByKey("common_popup_normal"), "");
                    return;
                }
                // Both values are sent without waiting for a result, and setting Step to 2
                // immediately raises the reboot prompt.
                control.SendWifiSSID(ssid);
                control.SendWifiPassword(password);
                Step = 2;
            }
            else
            {
                // Any step other than 1 sends the reboot command.
                control.SendWifiReboot();
            }
        }

        public void OnChannelSelect()
        {
            Step = 3;
        }
    }
}
