/*
 * Static account API that forwards each call, with its arguments and callbacks, to
 * UserCenterManager, which does the real work. Callers get a BRIRERELResponse on success and a
 * DalmeriaError on failure, except fetchVerifyCodeImage, which yields a Sprite. The same file
 * holds the plain models that hold the signed-in user: UserSignProfileModel for the sign-in reply
 * and UserDalmeriaProfileModel for the profile, each with a constructor that copies known keys
 * from a parsed reply dictionary. AccountManager keeps one instance of each and saves them to
 * storage.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using BRIREREL;
using BRIREREL.Foundations;


namespace Base.AppService {
    /// <summary>
    /// The methods add no checks, retries or state of their own; whatever UserCenterManager does
    /// with the arguments is the result.
    /// </summary>
    public class AppServiceAccountManager : AppService {

        public static void userLogin(string areaCode, string userName, string password, 
        string verificationCode, Action<BRIRERELResponse> sucess, Action<DalmeriaError> failure) {
            UserCenterManager.userLogin(areaCode, userName, password, verificationCode, sucess, failure);
        }

        public static void loginWithPhone(string phone, string password, Action<BRIRERELResponse> sucess, Action<DalmeriaError> failure) {
            // Passes null as the third argument to UserCenterManager.loginWithPhone, so this
            // wrapper never sends a value in that position.
            UserCenterManager.loginWithPhone(phone, password, null, sucess, failure);
        }

        public static void loginWithEmail(string email, string password, string verificationCode, Action<BRIRERELResponse> sucess, Action<DalmeriaError> failure) {
            UserCenterManager.loginWithEmail(email, password, verificationCode, sucess, failure);
        }

        public static void registWithPhone(string phone, string password, string smsCode, bool ifSubscription, Action<BRIRERELResponse> sucess, Action<DalmeriaError> failure) {
             UserCenterManager.registWithPhone(phone, password, smsCode, ifSubscription, sucess, failure);
        }

         public static void registWithEmail(string email, string password, string verificationCode, bool ifSubscription, Action<BRIRERELResponse> sucess, Action<DalmeriaError> failure) {
              UserCenterManager.registWithEmail(email, password, verificationCode, ifSubscription, sucess, failure);
         }

        public static void resetPassWithPhone(string phone, string password, string smsCode, Action<BRIRERELResponse> sucess, Action<DalmeriaError> failure) {
            UserCenterManager.resetPassWithPhone(phone, password, smsCode, sucess, failure);
        }

        public static void resetPassWithEmail(string email, string verificationCode, Action<BRIRERELResponse> sucess, Action<DalmeriaError> failure) {
            UserCenterManager.resetPassWithEmail(email, verificationCode, sucess, failure);
        }

        /// <summary>
        /// Takes no callbacks, so callers learn nothing about the outcome from this call.
        /// </summary>
        public static void logout() {
            UserCenterManager.logout();
        }

        public static void verifyPassword(string password, Action<BRIRERELResponse> sucess, Action<DalmeriaError> failure) {
            UserCenterManager.verifyPassword(password, sucess, failure);
        }

         public static void checkSMSCode(string areaCode, string phone, string smsCode, UserCenterSMSType smsType, Action<BRIRERELResponse> sucess, Action<DalmeriaError> failure) {
            UserCenterManager.checkSMSCode(areaCode, phone, smsCode, smsType, sucess, failure);
        }

        /// <summary>
        /// AccountManager.CheckIsTokenInvalid calls this and treats a reply status of 504 as an
        /// expired token.
        /// </summary>
        public static void verifyTokenValidity(Action<BRIRERELResponse> sucess, Action<DalmeriaError> failure)
        {
            UserCenterManager.verifyTokenValidity(sucess, failure);
        }

        public static void verifyPhone(string phone, string smsCode, UserCenterSMSType smsType, Action<BRIRERELResponse> sucess, Action<DalmeriaError> failure) {
            UserCenterManager.verifyPhone(phone, smsCode, smsType, sucess, failure);
        }

        public static void retriveSMSCode(string phone, UserCenterSMSType smsType, Action<BRIRERELResponse> sucess, Action<DalmeriaError> failure) {
            UserCenterManager.retriveSMSCode(phone, smsType, sucess, failure);
        }

        /// <summary>
        /// Completion receives a Sprite rather than a BRIRERELResponse, so callers handle image
        /// results apart from JSON replies.
        /// </summary>
        public static void fetchVerifyCodeImage(Action<Sprite> completion, Action<DalmeriaError> failure) {
            UserCenterManager.fetchVerifyCodeImage(completion, failure);
        }

        public static void queryUserProfile(Action<BRIRERELResponse> sucess, Action<DalmeriaError> failure) {
            UserCenterManager.queryUserProfile(sucess, failure);
        }

        /// <summary>
        /// Sends the separate DalmeriaProfileModelTemp payload, not the UserDalmeriaProfileModel
        /// that AccountManager holds.
        /// </summary>
        public static void updateProfile(DalmeriaProfileModelTemp profile, Action<BRIRERELResponse> sucess, Action<DalmeriaError> failure) {
            UserCenterManager.updateProfile(profile, sucess, failure);
        }
    }

    /// <summary>
    /// Shared names for the encryption-related parameter keys; the fields are static but not
    /// readonly, so any code can reassign them.
    /// </summary>
    public class CommonNetConsts {

        public static string UserCenter_Key_EncryptApi = "api";
        public static string UserCenter_Key_EncryptParamsKey = "paramKey";

    }

    /// <summary>
    /// Sign-in reply fields, all kept as strings; a field whose key was absent stays null.
    /// </summary>
    public class UserSignProfileModel {
        public string nick_name { get; set; }
        public string email { get; set; }
        public string token { get; set; }
        public string user_id{ get; set; }
        public string register_phone{ get; set; }
        public string area_code{ get; set; }
        public string inner_email{ get; set; }

        /// <summary>
        /// Copies each known key that is present via ToString, so a numeric user_id of 42 becomes
        /// "42". The dictionary must be non-null, and a key present with a null value throws at
        /// ToString.
        /// </summary>
        public UserSignProfileModel(Dictionary<string, object> data) {
            if (data.ContainsKey("nick_name"))
            {
                nick_name = data["nick_name"].ToString();
            }
            if (data.ContainsKey("email"))
            {
                email = data["email"].ToString();
            }
            if (data.ContainsKey("token"))
            {
                token = data["token"].ToString();
            }
            if (data.ContainsKey("register_phone"))
            {
                register_phone = data["register_phone"].ToString();
            }
            if (data.ContainsKey("area_code"))
            {
                area_code = data["area_code"].ToString();
            }
            // inner_email is later compared with the exact text "True" by
            // AccountManager.GetCurrentAccount, so its ToString form matters here.
            if (data.ContainsKey("inner_email"))
            {
                inner_email = data["inner_email"].ToString();
            }
            if (data.ContainsKey("user_id")) {
                user_id = data["user_id"].ToString();
            }
        }

        /// <summary>
        /// Parameterless form used by AccountManager for its empty starting and cleared models.
        /// </summary>
        public UserSignProfileModel(){
        }
    }

    /// <summary>
    /// Profile fields as strings; name mirrors nick_name, and avatar is never filled by the
    /// dictionary constructor.
    /// </summary>
    public class UserDalmeriaProfileModel {
        public string nick_name{ get; set; }
        public string name{ get; set; }
        public string country{ get; set; }
        public string country_code{ get; set; }
        public string gender{ get; set; }
        public string phone{ get; set; }
        public string avatar{ get; set; }

        /// <summary>
        /// nick_name fills both nick_name and name, so AccountManager.GetCurrentUserName returns
        /// the nickname from this reply.
        /// </summary>
        public UserDalmeriaProfileModel(Dictionary<string, object> data) {
            if (data.ContainsKey("nick_name"))
            {
                nick_name = data["nick_name"].ToString();
                name = data["nick_name"].ToString();
            }
            if (data.ContainsKey("country"))
            {
                country = data["country"].ToString();
            }
            if (data.ContainsKey("country_code"))
            {
                country_code = data["country_code"].ToString();
            }
            if (data.ContainsKey("phone"))
            {
                phone = data["phone"].ToString();
            }
            // Gender stays as text such as "1", which AccountManager.GetGenderIdByString turns
            // into a UserGender value.
            if (data.ContainsKey("gender"))
            {
                gender = data["gender"].ToString();
            }
        }

        public UserDalmeriaProfileModel(){
        }
        
    }

}
