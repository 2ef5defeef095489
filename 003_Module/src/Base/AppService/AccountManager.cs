/*
 * Keeps the signed-in user's profile in memory and mirrors it to BRIRERELPlayerPrefs string
 * storage. InitAccount calls LoadModelsFromFile, which treats the presence of the token key as
 * being signed in and fills both profile models from the stored strings. SaveModelsToFile writes
 * the models back, and DeleteModelsInFileAndMemory clears memory and most keys. The public isLogin
 * flag is the shared state: each GetCurrent getter returns a fallback (null, -1 or 9) while it is
 * false. CheckIsTokenInvalid asks the server through AppServiceAccountManager whether the token
 * still holds and signs the user out after a prompt when the reply status is 504.
 */
using System;
using COMMON;
using BRIREREL.Foundations;
using UnityEngine;

namespace Base.AppService {
    /// <summary>
    /// Holds the signed-in user in memory and mirrors it to BRIRERELPlayerPrefs; isLogin gates
    /// every getter below.
    /// </summary>
    public class AccountManager : Singleton<AccountManager> {
        /// <summary>
        /// These strings are the keys values are already stored under, so changing one makes
        /// LoadModelsFromFile miss anything saved under the old text.
        /// </summary>
        static readonly string UserIDKey = "userID";
        static readonly string UserTokenKey = "userToken";
        static readonly string UserNameKey = "userName";
        static readonly string UserInnerEmailKey = "userInnerEamil";
        static readonly string UserEmailKey = "userEamil";
        static readonly string UserPhoneKey = "userPhone";
        static readonly string UserAvatarIDKey = "userAvatarID";
        static readonly string UserGenderKey = "userGender";
        static readonly string UserCountryCodeKey = "userCountryCode";

        /// <summary>
        /// Both models start as empty instances rather than null, so their string fields read as
        /// null until loaded or replaced.
        /// </summary>
        UserSignProfileModel _SignProfileModel = new UserSignProfileModel();
        UserDalmeriaProfileModel _DalmeriaProfileModel = new UserDalmeriaProfileModel();
        /// <summary>
        /// Kept apart from both models; SetSignAvatarId and SaveModelsToFile are what write it to
        /// storage.
        /// </summary>
        int avatarId = 0;

        /// <summary>
        /// Within this class only LoadModelsFromFile sets this to true and only
        /// DeleteModelsInFileAndMemory sets it to false; the model setters leave it unchanged.
        /// </summary>
        public bool isLogin = false;

        public UserSignProfileModel SignProfileModel { get { return _SignProfileModel; } }
        public UserDalmeriaProfileModel DalmeriaProfileModel { get { return _DalmeriaProfileModel; } }

        /// <summary>
        /// Swaps the reference without writing to storage; SaveModelsToFile must run afterwards for
        /// the change to survive a restart.
        /// </summary>
        public void SetSignProfileModel(UserSignProfileModel _signProfileModel) {
            this._SignProfileModel = _signProfileModel;
        }
        
        public void SetDalmeriaProfileModel(UserDalmeriaProfileModel _dalmeriaProfileModel) {
            this._DalmeriaProfileModel = _dalmeriaProfileModel;
        }

        /// <summary>
        /// Unlike the model setters, this writes to storage at once and broadcasts
        /// User_UpdateProfile, so every LoadModelsFromFile call also raises that event.
        /// </summary>
        public void SetSignAvatarId(int avatarID) {
            this.avatarId = avatarID;
        
            BRIRERELPlayerPrefs.SetString(UserAvatarIDKey,avatarId.ToString());   
            //广播消息
            COMMON.EventMachine.SendEvent(AccountEvent.User_UpdateProfile);
        }

        /// <summary>
        /// The callback gets (replyReceived, tokenValid): status 504 gives (true, false), any other
        /// status gives (true, true), and a request failure gives (false, true), so a network error
        /// never counts as an expired token. When isLogin is false no request is made and the
        /// callback is never called.
        /// </summary>
        public void CheckIsTokenInvalid( Action<bool,bool> callBack = null)
        {
            if (Singleton<AccountManager>.Instance.isLogin)
            {
                AppServiceAccountManager.verifyTokenValidity(response =>
                {
                    Debug.Log("AccountManager.CheckIsTokenInvalid--->response.status:" + response.status);
                    if (response.status == 504)
                    {
                        // The callback runs before the prompt is shown; clearing the account waits
                        // until InfoShow invokes the prompt's action.
                        if (callBack != null) callBack(true,false);
                        InfoShow.ShowPrompt(Languages.GetTextByKey("account_invaildtoken_popup_title"), (Action) (() =>
                        {
                            // Clearing comes before the event so listeners for
                            // Event_Logic_TokenInvalid already see isLogin as false.
                            Singleton<AccountManager>.Instance.DeleteModelsInFileAndMemory();
                         
                            COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_Logic_TokenInvalid);
                        }), Languages.GetTextByKey("common_popup_title_tip"), "");
                    }
                    else
                    {
                        if (callBack != null) callBack(true,true); 
                    }
                },error =>
                {
                    if (callBack != null) callBack(false,true); // error
                });
            }
        }

        public bool CheckNetwork() {
            return true;
        }

        /// <summary>
        ///  <userID userToken userName userInnerEamil userEamil  userPhone   userAvatarID  userGender userCountryCode>
        /// </summary>
        public void LoadModelsFromFile() {
            // The token key alone decides login; the stored name fills both nick_name and name,
            // and area_code and country are not restored.
            if (BRIRERELPlayerPrefs.HasKey(UserTokenKey)) {
                this.isLogin = true;
                this._SignProfileModel.user_id = BRIRERELPlayerPrefs.GetString(UserIDKey);
                this._SignProfileModel.token = BRIRERELPlayerPrefs.GetString(UserTokenKey);
                this._SignProfileModel.nick_name = BRIRERELPlayerPrefs.GetString(UserNameKey);
                this._DalmeriaProfileModel.name = BRIRERELPlayerPrefs.GetString(UserNameKey);
                
                this._SignProfileModel.inner_email = BRIRERELPlayerPrefs.GetString(UserInnerEmailKey);
                this._SignProfileModel.email = BRIRERELPlayerPrefs.GetString(UserEmailKey);
                this._SignProfileModel.register_phone = BRIRERELPlayerPrefs.GetString(UserPhoneKey);
                
                this._DalmeriaProfileModel.gender = BRIRERELPlayerPrefs.GetString(UserGenderKey);
                this._DalmeriaProfileModel.country_code = BRIRERELPlayerPrefs.GetString(UserCountryCodeKey);

                Debug.Log("读取用户信息成功");
            }

            // The avatar id is read whether or not a token exists; a missing or non-numeric value
            // leaves TryParse's 0, so an empty string gives avatar 0, which SetSignAvatarId then
            // writes back and broadcasts.
            int avaid = 0;
            int.TryParse(BRIRERELPlayerPrefs.GetString(UserAvatarIDKey), out avaid);
            SetSignAvatarId(avaid);

         

        }

        /// <summary>
        /// Persists every stored field plus avatarId; nick_name, area_code and country are not
        /// saved, so after a restart GetCurrentUserCountryName returns null until the model is
        /// replaced.
        /// </summary>
        public void SaveModelsToFile() {
            BRIRERELPlayerPrefs.SetString(UserIDKey, this._SignProfileModel.user_id);
            BRIRERELPlayerPrefs.SetString(UserTokenKey, this._SignProfileModel.token);
            BRIRERELPlayerPrefs.SetString(UserNameKey, this._DalmeriaProfileModel.name);
            BRIRERELPlayerPrefs.SetString(UserInnerEmailKey, this._SignProfileModel.inner_email);
            BRIRERELPlayerPrefs.SetString(UserEmailKey, this._SignProfileModel.email);
            BRIRERELPlayerPrefs.SetString(UserPhoneKey, this._SignProfileModel.register_phone);
            BRIRERELPlayerPrefs.SetString(UserGenderKey, this._DalmeriaProfileModel.gender);
            BRIRERELPlayerPrefs.SetString(UserCountryCodeKey, this._DalmeriaProfileModel.country_code);
            BRIRERELPlayerPrefs.SetString(UserAvatarIDKey,this.avatarId.ToString());
     
            Debug.Log("存储用户信息成功");
        }

        /// <summary>
        /// New empty models replace the old ones rather than having their fields cleared, so any
        /// caller still holding the old instance keeps the old values.
        /// </summary>
        public void DeleteModelsInFileAndMemory() {

            this.isLogin = false;
            this._SignProfileModel = new UserSignProfileModel();
            this._DalmeriaProfileModel = new UserDalmeriaProfileModel();


            BRIRERELPlayerPrefs.DeleteKey(UserIDKey);
            BRIRERELPlayerPrefs.DeleteKey(UserNameKey);
            BRIRERELPlayerPrefs.DeleteKey(UserTokenKey);
            BRIRERELPlayerPrefs.DeleteKey(UserInnerEmailKey);
            BRIRERELPlayerPrefs.DeleteKey(UserEmailKey);
            BRIRERELPlayerPrefs.DeleteKey(UserPhoneKey);
            BRIRERELPlayerPrefs.DeleteKey(UserGenderKey);
            // The avatar key is not deleted, so avatarId and its stored value outlive sign-out;
            // GetCurrentUserAvatarId still hides it because isLogin is false.
            BRIRERELPlayerPrefs.DeleteKey(UserCountryCodeKey);

        }


        public bool CheckIsLogin() {
            return this.isLogin;
        }

        /// <summary>
        /// 获取用户名
        /// </summary>
        /// <returns>The current user name.</returns>
        public string GetCurrentUserName() {
            if (CheckIsLogin()) {
                return DalmeriaProfileModel.name;
            }

            return null;
        }

        /// <summary>
        /// 获取手机号或者邮箱
        /// </summary>
        /// <returns>The current account.</returns>
        public string GetCurrentAccount() {
            if (CheckIsLogin()) {
                // inner_email holds text, and only the exact string "True" selects the phone
                // number; it must be non-null while signed in, since Equals is called on it.
                if (SignProfileModel.inner_email.Equals("True")) {
                    return SignProfileModel.register_phone;
                } else {
                    return SignProfileModel.email;
                }
            }

            return null;
        }

        /// <summary>
        /// 获取头像ID
        /// </summary>
        /// <returns>The current user avatar I.</returns>
        public int GetCurrentUserAvatarId() {
            if (CheckIsLogin()) {
                return this.avatarId;
            }

            // -1 marks "not signed in", apart from the 0 a missing stored avatar gives.
            return -1;
        }

        /// <summary>
        /// 获取性别Int
        /// </summary>
        /// <returns>The current user sex.</returns>
        public int GetCurrentUserSex() {
            if (CheckIsLogin()) {
                // Converts the stored gender text, so a profile with gender "2" returns the Female
                // value.
                return this.GetGenderIdByString(DalmeriaProfileModel.gender);
            }

            // 9 is returned when signed out; GetGenderIdByString also returns 9 for text it does
            // not recognise.
            return 9;
        }

        public string GetCurrentUserCountryCode() {
            if (CheckIsLogin()) {
                return DalmeriaProfileModel.country_code;
            }

            return null;
        }

        public string GetCurrentUserCountryName() {
            if (CheckIsLogin()) {
                return this.DalmeriaProfileModel.country;
            }

            return null;
        }

        public string GetCurrentToken() {
            if (CheckIsLogin()) {
                return this.SignProfileModel.token;
            }

            return null;
        }

        public string GetCurrentUserID() {
            if (CheckIsLogin()) {
                return this.SignProfileModel.user_id;
            }

            return null;
        }

        /// <summary>
        /// Only logs the debug flag and loads stored data; it sends no request, so a stored token
        /// is not checked here.
        /// </summary>
        public void InitAccount() {
            Debug.Log("InitAccount:" + NetworkConst.isDebug);
            LoadModelsFromFile();
        }

        public void Release() {
        }


        /// <summary>
        /// Encodes the gender value as stored text: Male gives "1", Female "2", and Unknown or any
        /// other id gives "9", the forms GetGenderIdByString reads back.
        /// </summary>
        public string GetGenderStringById(int id) {
            switch (id) {
                case (int) UserGender.Male:
                    return "1";
                
                case (int) UserGender.Female:
                    return "2";
                    
                case (int) UserGender.Unknown:
                    return "9";
                    
                default:
                    return "9";
                
            }
        }

        /// <summary>
        /// Null or empty text gives Unknown, and text outside "1", "2" and "9", such as "3", falls
        /// through to the literal 9.
        /// </summary>
        public int GetGenderIdByString(string gender) {
            if (String.IsNullOrEmpty(gender)) {
                return (int) UserGender.Unknown;
            }
            else if (gender.Equals("1")) {
                return (int) UserGender.Male;
            }else if(gender.Equals("2")) {
                return (int) UserGender.Female;
            }else if(gender.Equals("9")) {
                return (int) UserGender.Unknown;
            }

            return 9;
        }
        
        /// <summary>
        /// Any id that is neither Male nor Female gets the same text as Unknown.
        /// </summary>
        public string GetGenderTextInLanguage(int id) {
            switch (id) {
                case (int) UserGender.Male:
                    return Languages.GetTextByKey("account_male_btn");
                
                case (int) UserGender.Female:
                    return Languages.GetTextByKey("account_female_btn");
                
                case (int) UserGender.Unknown:
                    return Languages.GetTextByKey("account_confidentiality_btn");
                
                default:
                    return Languages.GetTextByKey("account_confidentiality_btn");
                
            }
        }

    }
}
