using UnityEngine;
using BRIREREL.Foundations;

namespace Module.LoginAndRegister.View
{
    /// <summary>
    /// The privacy policy the login screen shows on first run, until it is agreed to: agreeing keeps
    /// the "PrivacyPolicy" pref and closes the view; declining quits the app.
    /// </summary>
    public class ViewPrivacyPolicy : MonoBehaviour
    {
        public void OnAgreeButtonClick()
        {
            BRIRERELPlayerPrefs.SetInt("PrivacyPolicy", 1);
            BRIRERELPlayerPrefs.Save();
            Destroy(gameObject);
        }

        public void OnDisagreeButtonClick()
        {
            Application.Quit();
        }
    }
}
