/*
 * Reacts to country-code changes and to login and logout events for push notification setup. In
 * the code here, each handler only records the login token or writes a log line. Start registers
 * the three handlers and runs UpdatePushParams once. OnDestroy removes the same three, so none of
 * them fire on a destroyed object.
 */
using Base.AppService;
using COMMON;
using BRIREREL.Base.Service;
using BRIREREL.Foundations;
using Newtonsoft.Json;
using UnityEngine;

namespace BRIREREL.Features
{
    public class BRIRERELPushNotificationManager : MonoBehaviour
    {
        private string mCurrentToken;
        
        private void Start()
        {
            BRIRERELCountryCodeManager.defaultManager().OnCountryCodeChanged += OnCountryCodeChanged;
            EventMachine.Register(CommonEventID.Event_Logic_LoginSucess, OnUserLogin);
            EventMachine.Register(CommonEventID.Event_Logic_Logout, OnUserLogout);
            UpdatePushParams();
        }

        private void OnDestroy()
        {
            BRIRERELCountryCodeManager.defaultManager().OnCountryCodeChanged -= OnCountryCodeChanged;
            EventMachine.Unregister(CommonEventID.Event_Logic_LoginSucess, OnUserLogin);
            EventMachine.Unregister(CommonEventID.Event_Logic_Logout, OnUserLogout);
        }

        private void OnCountryCodeChanged(string cc)
        {
            UpdatePushParams();
        }
        
        private void OnUserLogin(params object[] args)
        {
            // mCurrentToken is never cleared here, so after one login that stored a token, every
            // later logout logs.
            mCurrentToken = Singleton<AccountManager>.Instance.SignProfileModel.token;
            if (!string.IsNullOrEmpty(mCurrentToken))
            {
                Debug.Log("[DPush] Set User Login, UserID = " + Singleton<AccountManager>.Instance.SignProfileModel.user_id);
            }
        }

        private void OnUserLogout(params object[] args)
        {
            if (!string.IsNullOrEmpty(mCurrentToken))
            {
                Debug.Log("[DPush] Set User Logout");
            }
        }
        
        private void UpdatePushParams()
        {
            var countryCode = BRIRERELCountryCodeManager.defaultManager().CountryCode;
            // Nothing is logged until a country code is known; OnCountryCodeChanged calls this
            // again when the code changes.
            if (string.IsNullOrEmpty(countryCode))
            {   
                return;
            }

            var language = Application.systemLanguage.ToString();
            Debug.LogFormat("[DPush] Set Params, Language = {0}, Country = {1}, UserID = {2}", language, countryCode, Singleton<AccountManager>.Instance.SignProfileModel.user_id);
        }
    }
}
