/*
 * Wraps the user-center account calls (login, registration, password reset, SMS code checks, token
 * validation and profile query and update) as static methods. Each method builds a string
 * parameter dictionary and passes it to doAccountRequest. doAccountRequest AES-encrypts the fields
 * listed for that endpoint in apiNeedsEncryptParam, adds a set of headers signed with HMAC-SHA1,
 * and hands the request and callbacks to DalmeriaManager. Init must run first to fill that table;
 * until it does, no parameter is encrypted and no Encrypted-Mc header is sent. A successful login
 * or registration stores the sign-in profile and then chains queryUserProfile, which caches and
 * saves the profile and raises account events before the caller's success callback runs.
 * verifyCodeRandomKey is shared state: fetchVerifyCodeImage sets it, and every call that takes a
 * verification code sends it back as srandom.
 */
namespace Base.AppService
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;

    using COMMON;

    using BRIREREL.Robot.Service;

    using Newtonsoft.Json.Linq;

    using UnityEngine;
    using UnityEngine.UI;

    using BRIREREL.Base.Service;
    using BRIREREL.Foundations;

/// <summary>
/// Every member is static. State lives in the two static fields below and in the AccountManager
/// singleton, which most calls read for the login flag and the token.
/// </summary>
public class UserCenterManager
    {
        #region 属性

        [HideInInspector]

        public static string verifyCodeRandomKey;

        [HideInInspector]

        public static List<Dictionary<string, object>> apiNeedsEncryptParam = new List<Dictionary<string, object>>();

        #endregion

        #region 公开方法

        public static void Init()
        {
            // Each call appends six more entries. A second call duplicates them; lookups still
            // return the first match, but the list keeps growing.
            InitapiNeedsEncryptParam();
        }

        #endregion

        #region 初始化

        /// <summary>
        /// Inits the apineeds encrypt param.
        /// </summary>
        private static void InitapiNeedsEncryptParam()
        {
            // Every name listed for an endpoint must be a key that the matching method really
            // adds. encryptParamOfApi indexes the parameter dictionary with each name and throws
            // KeyNotFoundException if one is missing.
            var passwordStr = "password";
            var confirmPasswordStr = "confirmPassword";
            var passwordParamKeys = new List<string>();
            passwordParamKeys.Add(passwordStr);
            passwordParamKeys.Add(confirmPasswordStr);
            var loginByPhoneParams = new List<string>();
            loginByPhoneParams.Add(passwordStr);
            var loginByEmailParams = new List<string>();
            loginByEmailParams.Add(passwordStr);
            var registerParams = new List<string>();
            registerParams.Add(passwordStr);
            registerParams.Add(confirmPasswordStr);
            var registerByEmailParams = new List<string>();
            registerByEmailParams.Add(passwordStr);
            registerByEmailParams.Add(confirmPasswordStr);
            var verifyPasswordParams = new List<string>();
            verifyPasswordParams.Add(passwordStr);
            var UserCenterResetPasswordByPhone = new Dictionary<string, object>()
            {
                { CommonNetConsts.UserCenter_Key_EncryptApi,BRIRERELServerURL.UserCenterResetPasswordByPhone },
                { CommonNetConsts.UserCenter_Key_EncryptParamsKey,passwordParamKeys }
            };
            var UserCenterLoginByPhone = new Dictionary<string, object>()
            {
                { CommonNetConsts.UserCenter_Key_EncryptApi,BRIRERELServerURL.UserCenterLoginByPhone },
                { CommonNetConsts.UserCenter_Key_EncryptParamsKey,loginByPhoneParams }
            };
            var UserCenterLoginByEmail = new Dictionary<string, object>()
            {
                { CommonNetConsts.UserCenter_Key_EncryptApi,BRIRERELServerURL.UserCenterLoginByEmail },
                { CommonNetConsts.UserCenter_Key_EncryptParamsKey,loginByEmailParams }
            };
            var UserCenterRegisterByPhone = new Dictionary<string, object>()
            {
                { CommonNetConsts.UserCenter_Key_EncryptApi,BRIRERELServerURL.UserCenterRegisterByPhone },
                { CommonNetConsts.UserCenter_Key_EncryptParamsKey,registerParams }
            };
            var UserCenterRegisterByEmail = new Dictionary<string, object>()
            {
                { CommonNetConsts.UserCenter_Key_EncryptApi,BRIRERELServerURL.UserCenterRegisterByEmail},
                { CommonNetConsts.UserCenter_Key_EncryptParamsKey,registerByEmailParams }
            };
            var UserCenterCheckWeakPassword = new Dictionary<string, object>()
            {
                { CommonNetConsts.UserCenter_Key_EncryptApi,BRIRERELServerURL.UserCenterCheckWeakPassword},
                { CommonNetConsts.UserCenter_Key_EncryptParamsKey,verifyPasswordParams }
            };
            // Order only affects which entry encryptParamKeysOfApi finds first when an endpoint
            // appears more than once.
            apiNeedsEncryptParam.Add(UserCenterResetPasswordByPhone);
            apiNeedsEncryptParam.Add(UserCenterLoginByPhone);
            apiNeedsEncryptParam.Add(UserCenterLoginByEmail);
            apiNeedsEncryptParam.Add(UserCenterRegisterByPhone);
            apiNeedsEncryptParam.Add(UserCenterRegisterByEmail);
            apiNeedsEncryptParam.Add(UserCenterCheckWeakPassword);
        }

        #endregion

        #region 账号系统相关接口

        ///<summary>
        /// 账号登录
        ///</summary>
        public static void userLogin(string areaCode, string userName, string password, string verificationCode, Action<BRIRERELResponse> sucess, Action<DalmeriaError> failure)
        {
            var param = new Dictionary<string, string>();
            param.Add("userName", userName);
            param.Add("password", password);
            param.Add("areaCode", areaCode);
            // The verification code and srandom are always sent together. srandom is the digit
            // string that was appended to the URL of the most recently fetched verification image.
            if (!string.IsNullOrEmpty(verificationCode))
            {
                param.Add("verificationCode", verificationCode);
                param.Add("srandom", verifyCodeRandomKey);
            }
            doAccountRequest("POST", BRIRERELServerURL.UserCenterLogin, param, response =>
            {
                // Code 0 goes through OnLoginSucess, so success fires only after the profile query
                // finishes. Any other code reaches success with the raw response, so callers must
                // check code themselves. failure is passed to doAccountRequest unchanged.
                if (response.code == 0)
                {
                    OnLoginSucess(response, sucess, failure);
                }
                else
                {
                    if (sucess != null)
                    {
                        sucess(response);
                    }
                }
            }, failure);
        }

        ///<summary>
        /// 利用手机账号登录
        ///</summary>
        public static void loginWithPhone(string phone, string password, string verificationCode, Action<BRIRERELResponse> sucess, Action<DalmeriaError> failure)
        {
            var param = new Dictionary<string, string>();
            param.Add("phone", phone);
            param.Add("password", password);
            // Unlike userLogin, this method always sends the fixed areaCode "86" and takes none
            // from the caller.
            param.Add("areaCode", "86");
            if (!string.IsNullOrEmpty(verificationCode))
            {
                param.Add("verificationCode", verificationCode);
                param.Add("srandom", verifyCodeRandomKey);
            }
            doAccountRequest("POST", BRIRERELServerURL.UserCenterLoginByPhone, param, response =>
            {
                if (response.code == 0)
                {
                    OnLoginSucess(response, sucess, failure);
                }
                else
                {
                    if (sucess != null)
                    {
                        sucess(response);
                    }
                }
            }, failure);
        }

        ///<summary>
        /// 利用邮箱账号登录
        ///</summary>
        public static void loginWithEmail(string email, string password, string verificationCode, Action<BRIRERELResponse> sucess, Action<DalmeriaError> failure)
        {
            var param = new Dictionary<string, string>();
            param.Add("email", email);
            param.Add("password", password);
            // Email login sends no areaCode.
            if (!string.IsNullOrEmpty(verificationCode))
            {
                param.Add("verificationCode", verificationCode);
                param.Add("srandom", verifyCodeRandomKey);
            }
            doAccountRequest("POST", BRIRERELServerURL.UserCenterLoginByEmail, param, response =>
            {
                if (response.code == 0)
                {
                    OnLoginSucess(response, sucess, failure);
                }
                else
                {
                    if (sucess != null)
                    {
                        sucess(response);
                    }
                }
            }, failure);
        }

        ///<summary>
        /// 利用手机账号注册
        ///</summary>
        public static void registWithPhone(string phone, string password, string smsCode, bool ifSubscription, Action<BRIRERELResponse> sucess, Action<DalmeriaError> failure)
        {
            var param = new Dictionary<string, string>();
            param.Add("phone", phone);
            param.Add("password", password);
            // confirmPassword repeats password. Both names are listed for this endpoint, so both
            // are sent encrypted.
            param.Add("confirmPassword", password);
            param.Add("areaCode", "86");
            param.Add("smsCode", smsCode);
            // bool.ToString gives "True" or "False".
            param.Add("subscription", ifSubscription.ToString());
            doAccountRequest("POST", BRIRERELServerURL.UserCenterRegisterByPhone, param, response =>
            {
                if (response.code == 0)
                {
                    OnLoginSucess(response, sucess, failure);
                }
                else
                {
                    if (sucess != null)
                    {
                        sucess(response);
                    }
                }
            }, failure);
        }

        ///<summary>
        /// 利用邮箱账号注册
        ///</summary>
        public static void registWithEmail(string email, string password, string verificationCode, bool ifSubscription, Action<BRIRERELResponse> sucess, Action<DalmeriaError> failure)
        {
            var param = new Dictionary<string, string>();
            param.Add("email", email);
            param.Add("password", password);
            param.Add("confirmPassword", password);
            param.Add("subscription", ifSubscription.ToString());
            if (!string.IsNullOrEmpty(verificationCode))
            {
                param.Add("verificationCode", verificationCode);
                param.Add("srandom", verifyCodeRandomKey);
            }
            doAccountRequest("POST", BRIRERELServerURL.UserCenterRegisterByEmail, param, response =>
            {
                if (response.code == 0)
                {
                    OnLoginSucess(response, sucess, failure);
                }
                else
                {
                    if (sucess != null)
                    {
                        sucess(response);
                    }
                }
            }, failure);
        }

        ///<summary>
        /// 通过手机验证码进行重置密码操作
        ///</summary>
        public static void resetPassWithPhone(string phone, string password, string smsCode, Action<BRIRERELResponse> sucess, Action<DalmeriaError> failure)
        {
            var param = new Dictionary<string, string>();
            param.Add("areaCode", "86");
            param.Add("phone", phone);
            param.Add("password", password);
            param.Add("confirmPassword", password);
            param.Add("smsCode", smsCode);
            // This is passed straight through, so a successful reset does not touch login state or
            // raise events.
            doAccountRequest("POST", BRIRERELServerURL.UserCenterResetPasswordByPhone, param, sucess, failure);
        }

        ///<summary>
        /// 通过图形码验证码进行重置密码操作
        ///</summary>
        public static void resetPassWithEmail(string email, string verificationCode, Action<BRIRERELResponse> sucess, Action<DalmeriaError> failure)
        {
            var param = new Dictionary<string, string>();
            param.Add("email", email);
            // The backUrl value is fixed and does not depend on language or debug mode.
            param.Add("backUrl", "https://www.vendor.example");
            // Maps the UI language to a locale. For example, zhHant sends zh_TW, and any language
            // without its own case falls back to en_US.
            switch (Languages.CurrentLanguageType)
            {
                case BRIRERELLanguageType.zh:
                    {
                        param.Add("locale", "zh_CN");
                        break;
                    }
                case BRIRERELLanguageType.zhHant:
                    {
                        param.Add("locale", "zh_TW");
                        break;
                    }
                case BRIRERELLanguageType.en:
                    {
                        param.Add("locale", "en_US");
                        break;
                    }
                case BRIRERELLanguageType.ja:
                    {
                        param.Add("locale", "ja_JP");
                        break;
                    }
                default:
                    {
                        param.Add("locale", "en_US");
                        break;
                    }
            }
            if (!string.IsNullOrEmpty(verificationCode))
            {
                param.Add("verificationCode", verificationCode);
                param.Add("srandom", verifyCodeRandomKey);
            }
            // This endpoint has no entry in apiNeedsEncryptParam, so no parameter is encrypted and
            // no Encrypted-Mc header is added.
            doAccountRequest("POST", BRIRERELServerURL.UserCenterResetPasswordByEmail, param, sucess, failure);
        }

        ///<summary>
        /// 当前用户登出云端服务器
        ///</summary>
        public static void logout()
        {
            // The user id and token are read into param before local models are deleted below.
            // Reversing this order would send the values left after deletion.
            var param = new Dictionary<string, string>();
            param.Add("user_id", Singleton<AccountManager>.Instance.SignProfileModel.user_id);
            param.Add("token", Singleton<AccountManager>.Instance.SignProfileModel.token);
            // The request is fired with null callbacks and nothing waits on it. Local data is
            // cleared and User_Logout is raised whatever the server answers.
            doAccountRequest("POST", BRIRERELServerURL.UserCenterLogout, param, null, null);
            Singleton<AccountManager>.Instance.DeleteModelsInFileAndMemory();
            EventMachine.SendEvent(AccountEvent.User_Logout);
        }

        ///<summary>
        /// 验证密码
        ///</summary>
        public static void verifyPassword(string password, Action<BRIRERELResponse> sucess, Action<DalmeriaError> failure)
        {
            var param = new Dictionary<string, string>();
            param.Add("password", password);
            // This posts to the UserCenterCheckWeakPassword endpoint, whose table entry causes
            // password to be sent encrypted.
            doAccountRequest("POST", BRIRERELServerURL.UserCenterCheckWeakPassword, param, sucess, failure);
        }

        /// <summary>
        /// Checks the sms code.
        /// </summary>
        /// <param name="areaCode">Area code.</param>
        /// <param name="phone">Phone.</param>
        /// <param name="smsCode">Sms code.</param>
        /// <param name="smsType">Sms type.</param>
        /// <param name="sucess">Sucess.</param>
        /// <param name="failure">Failure.</param>
        public static void checkSMSCode(string areaCode, string phone, string smsCode, UserCenterSMSType smsType, Action<BRIRERELResponse> sucess, Action<DalmeriaError> failure)
        {
            var param = new Dictionary<string, string>();
            param.Add("areaCode", areaCode);
            param.Add("phone", phone);
            param.Add("smsCode", smsCode);
            // The enum is sent as its integer value in decimal text.
            param.Add("smsType", ((int)smsType).ToString());
            // This posts to the same endpoint as verifyPhone. The difference is that here areaCode
            // comes from the caller, while verifyPhone always sends "86".
            doAccountRequest("POST", BRIRERELServerURL.UserCenterGetVerifyCode, param, sucess, failure);
        }

        ///<summary>
        /// 验证当前用户Token有效性
        ///</summary>
        public static void verifyTokenValidity(Action<BRIRERELResponse> sucess, Action<DalmeriaError> failure)
        {
            // With no logged-in user, no request is made. failure gets a DalmeriaError that
            // carries only a message, and success never fires.
            if (!Singleton<AccountManager>.Instance.CheckIsLogin())
            {
                var error = new DalmeriaError();
                error.message = "无已登录用户";
                if (failure != null)
                {
                    failure(error);
                }
                return;
            }
            var param = new Dictionary<string, string>();
            var token = Singleton<AccountManager>.Instance.SignProfileModel.token;
            param.Add("token", token);
            doAccountRequest("POST", BRIRERELServerURL.UserCenterValidateToken, param, sucess, failure);
        }

        /// <summary>
        /// Verifies the phone.
        /// </summary>
        /// <param name="phone">Phone.</param>
        /// <param name="smsType">Sms type.</param>
        /// <param name="sucess">Sucess.</param>
        /// <param name="failure">Failure.</param>
        public static void verifyPhone(string phone, string smsCode, UserCenterSMSType smsType, Action<BRIRERELResponse> sucess, Action<DalmeriaError> failure)
        {
            var param = new Dictionary<string, string>();
            param.Add("phone", phone);
            param.Add("areaCode", "86");
            param.Add("smsCode", smsCode);
            param.Add("smsType", ((int)smsType).ToString());
            doAccountRequest("POST", BRIRERELServerURL.UserCenterGetVerifyCode, param, sucess, failure);
        }

        /// <summary>
        /// Retrives the sms code.
        /// </summary>
        /// <param name="phone">Phone.</param>
        /// <param name="smsType">Sms type.</param>
        /// <param name="sucess">Sucess.</param>
        /// <param name="failure">Failure.</param>
        public static void retriveSMSCode(string phone, UserCenterSMSType smsType,Action<BRIRERELResponse> sucess, Action<DalmeriaError> failure)
        {
            var param = new Dictionary<string, string>();
            param.Add("phone", phone);
            param.Add("areaCode", "86");
            // The SMS language is always zh_CN here, whatever Languages.CurrentLanguageType says.
            param.Add("lang", "zh_CN");
            param.Add("smsType", ((int)smsType).ToString());
            doAccountRequest("POST", BRIRERELServerURL.UserCenterSendVerifyCode, param, sucess, failure);
        }

        #endregion

        #region 验证码图片相关功能

        /// <summary>
        /// 从服务器获取验证码图片
        /// </summary>
        /// <param name="completion">请求成功回调</param>
        /// <param name="failure">请求失败回调</param>
        public static void fetchVerifyCodeImage(Action<Sprite> completion, Action<DalmeriaError> failure)
        {
            // Builds the random key for the verification image: 16 random bytes, each reduced
            // modulo 10 to one decimal digit. For example, byte 200 gives "0" and byte 43 gives
            // "3", so the key is always 16 digits long.
            var randomStringBuilder = new StringBuilder();
            var randomBytes = new byte[16];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(randomBytes);
            }
            for (int i = 0; i < 16; i++)
            {
                randomStringBuilder.Append(randomBytes[i] % 10);
            }
            // The key is stored before the image request is sent. A later fetch overwrites it, so
            // only the code from the newest image matches the srandom sent with it.
            verifyCodeRandomKey = randomStringBuilder.ToString();
            // The digits are appended to the end of the endpoint URL with no separator.
            string url = BRIRERELServerURLManager.defaultManager().GetURLString(BRIRERELServerURL.UserCenterSendRandomCode, NetworkConst.isDebug) + randomStringBuilder;
            // The image is fetched through DalmeriaManager, which passes a Sprite to completion or
            // an error to failure.
            TOOL.U3DSingleton<DalmeriaManager>.Instance.GetImage(url, completion, failure);
        }

        #endregion

        #region 用户资料相关方法

        ///<summary>
        /// 查询用户资料
        ///</summary>
        public static void queryUserProfile(Action<BRIRERELResponse> sucess, Action<DalmeriaError> failure)
        {
            if (!Singleton<AccountManager>.Instance.CheckIsLogin())
            {
                var error = new DalmeriaError();
                error.message = "User not login";
                if (failure != null)
                {
                    failure(error);
                }
                return;
            }
            // The token is read from SignProfileModel, so OnLoginSucess must set that model before
            // calling this method.
            var param = new Dictionary<string, string>() { { "token", Singleton<AccountManager>.Instance.SignProfileModel.token } };
            Debug.Log("queryUserProfile");
            doAccountRequest("POST", BRIRERELServerURL.UserCenterGetUserInfo, param, response =>
            {
                // This checks response.status, while the login methods check response.code. On
                // status 0, the local profile is rebuilt from response.data, its name is copied
                // into SignProfileModel.nick_name, both models are saved, and User_QueryProfile
                // and then User_UpdateProfile are raised before success runs.
                if (response.status == 0)
                {
                    Singleton<AccountManager>.Instance.SetDalmeriaProfileModel(new UserDalmeriaProfileModel(response.data));
                    Singleton<AccountManager>.Instance.SignProfileModel.nick_name = Singleton<AccountManager>.Instance.DalmeriaProfileModel.name;
                    Singleton<AccountManager>.Instance.SaveModelsToFile();
                    EventMachine.SendEvent(AccountEvent.User_QueryProfile);
                    EventMachine.SendEvent(AccountEvent.User_UpdateProfile);
                    if (sucess != null)
                    {
                        sucess(response);
                    }
                }
                else if (sucess != null)
                {
                    sucess(response);
                }
            }, failure);
        }

        ///<summary>
        /// 编辑用户资料
        ///</summary>
        public static void updateProfile(DalmeriaProfileModelTemp profile, Action<BRIRERELResponse> sucess, Action<DalmeriaError> failure)
        {
            if (!Singleton<AccountManager>.Instance.CheckIsLogin())
            {
                var error = new DalmeriaError();
                error.message = "无已登录用户";
                if (failure != null)
                {
                    failure(error);
                }
                return;
            }
            var param = new Dictionary<string, string>();
            // Only non-empty fields are added to the request, so the server receives just the
            // fields being changed plus the token.
            if (!string.IsNullOrEmpty(profile.name))
            {
                param.Add("nickname", profile.name);
            }
            if (!string.IsNullOrEmpty(profile.country_code))
            {
                param.Add("countryOrRegion", profile.country_code);
            }
            if (!string.IsNullOrEmpty(profile.gender))
            {
                param.Add("gender", profile.gender);
            }
            param.Add("token", Singleton<AccountManager>.Instance.SignProfileModel.token);
            Debug.Log("updateProfile");
            doAccountRequest("POST", BRIRERELServerURL.UserCenterUpdateUserInfo, param, response =>
            {
                // On status 0, the sign-in and profile models take their values from profile, are
                // written to file, and User_UpdateProfile is raised before success runs. On any
                // other status, nothing local changes.
                if (response.status == 0)
                {
                    Singleton<AccountManager>.Instance.SignProfileModel.nick_name = profile.name;
                    Singleton<AccountManager>.Instance.DalmeriaProfileModel.name = profile.name;
                    Singleton<AccountManager>.Instance.DalmeriaProfileModel.country_code = profile.country_code;
                    Singleton<AccountManager>.Instance.DalmeriaProfileModel.gender = profile.gender;
                    Singleton<AccountManager>.Instance.SaveModelsToFile();
                    EventMachine.SendEvent(AccountEvent.User_UpdateProfile);
                    if (sucess != null)
                    {
                        sucess(response);
                    }
                }
                else if (sucess != null)
                {
                    sucess(response);
                }
            }, failure);
        }

        ///<summary>
        /// 登录成功
        ///</summary>
        private static void OnLoginSucess(BRIRERELResponse response, Action<BRIRERELResponse> sucess, Action<DalmeriaError> failure)
        {
            var signProfileModel = new UserSignProfileModel(response.data);
            // The login flag and sign-in model must be set before queryUserProfile. That method
            // returns early unless CheckIsLogin passes, and it reads the token from
            // SignProfileModel.
            Singleton<AccountManager>.Instance.isLogin = true;
            Singleton<AccountManager>.Instance.SetSignProfileModel(signProfileModel);
            queryUserProfile(dalmeriaResponse =>
            {
                // User_Login is raised only when the profile query also succeeds. If it returns a
                // non-zero status, the sign-in state set above stays in place but User_Login is
                // not raised.
                if (dalmeriaResponse.status == 0)
                {
                    EventMachine.SendEvent(AccountEvent.User_Login);
                    if (sucess != null)
                    {
                        sucess(dalmeriaResponse);
                    }
                }
                else if (sucess != null)
                {
                    sucess(dalmeriaResponse);
                }
            }, failure);
        }

        ///<summary>
        /// 使用账户系统的API请求（搭载DJIRequest）
        ///</summary>
        ///<param name="method"> get post status </param>
        ///<param name="param"> 需要加密的已经处理完成参数</param>
        private static void doAccountRequest(string method, BRIRERELServerURL url, Dictionary<string, string> param, Action<BRIRERELResponse> sucess, Action<DalmeriaError> failure)
        {
            // encryptParamOfApi returns a new dictionary, so the caller's param is left unchanged.
            param = encryptParamOfApi(url, param);
            string URLString = BRIRERELServerURLManager.defaultManager().GetURLString(url, NetworkConst.isDebug);
            BRIRERELRequest requestBase = new BRIRERELRequest();
            requestBase.url = url;
            requestBase.URLString = URLString;
            requestBase.headers = new Dictionary<string, string>();
            requestBase.method = method;
            requestBase.parameters = param;
            // InvokeId-Mc is a new GUID and Timestamp-Mc is the current time in milliseconds, so
            // the signature differs on every request.
            var headParam = new Dictionary<string, string>()
            {
                {"ClientName-Mc",GetClientNameMC()},
                {"DeviceId-Mc",GetDeviceIdMC()},
                {"InvokeId-Mc",GetInvokeIdMC()},
                {"AppId-Mc",GetAppIdMC()},
                {"Timestamp-Mc",GetTimeStamp()}
            };
            foreach (var pair in headParam)
            {
                requestBase.headers.Add(pair.Key, pair.Value);
            }

            // The Encrypted-Mc header marks every endpoint that has an entry in
            // apiNeedsEncryptParam.
            if (encryptParamKeysOfApi(url) != null)
            {
                requestBase.headers.Add("Encrypted-Mc", "1");
            }
            // The signature covers only the five headers in headParam. It does not cover
            // Encrypted-Mc or the request parameters.
            var sign = sha1StringFromParam(headParam);
            requestBase.headers.Add("Sign-Mc", sign);

            var request = BRIRERELDalmeriaRequestObject.requestWithMethod(requestBase, (DalmeriaError)null);

            // The callbacks are passed through unchanged, and DalmeriaManager decides when success
            // or failure fires.
            TOOL.U3DSingleton<DalmeriaManager>.Instance.doAccountRequest(request,null, sucess, failure);
        }

        ///<summary>
        /// 使用sky pixel的API请求（搭载DJIRequest）
        ///</summary>
        ///<param name="method"> get post status </param>
        ///<param name="param"> 需要加密的已经处理完成参数</param>
        private static void doDalmeRiaRequest(string method, BRIRERELServerURL url, Dictionary<string, string> param, Action<BRIRERELResponse> sucess, Action<DalmeriaError> failure)
        {
            // Builds the same request as doAccountRequest but encrypts nothing and adds no
            // headers, so headers stays empty. It still goes through
            // DalmeriaManager.doAccountRequest.
            string URLString = BRIRERELServerURLManager.defaultManager().GetURLString(url, NetworkConst.isDebug);
            BRIRERELRequest requestBase = new BRIRERELRequest()
            {
                url = url,
                URLString = URLString,
                headers = new Dictionary<string, string>(),
                method = method,
                parameters = param
            };
            var request = BRIRERELDalmeriaRequestObject.requestWithMethod(requestBase, (DalmeriaError)null);

            TOOL.U3DSingleton<DalmeriaManager>.Instance.doAccountRequest(request,null, sucess, failure);
        }

        /// <summary>
        /// Keys the sha1 string from param.
        /// </summary>
        /// <returns>The sha1 string from param.</returns>
        /// <param name="dic">Dic.</param>
        public static string sha1StringFromParam(IDictionary<string, string> dic)
        {
            // Entries are sorted by key and each key is joined to its value with no separators.
            // For example, {"b":"2","a":"1"} gives "a1b2", which is then signed with HMAC-SHA1
            // under getUCSecretKey.
            var dicItor = dic.OrderBy(s => s.Key);
            var sb = new StringBuilder();
            foreach (var item in dicItor)
            {
                sb.Append(item.Key + item.Value);
            }
            return HmacSha1(getUCSecretKey(), sb.ToString());
        }

        private static string HmacSha1(String key, String input)
        {
            // Encoding.ASCII turns every non-ASCII character into '?', so such characters in
            // header values are signed as '?'. The 20-byte hash becomes a 28-character Base64
            // string.
            byte[] keyByte = Encoding.ASCII.GetBytes(key);
            byte[] messageBytes = Encoding.ASCII.GetBytes(input);
            HMACSHA1 hmacsha1 = new HMACSHA1(keyByte);
            byte[] hashmessage = hmacsha1.ComputeHash(messageBytes);
            return Convert.ToBase64String(hashmessage);
        }

        /// <summary>
        /// Encrypts the parameter of API.
        /// </summary>
        /// <returns>The parameter of API.</returns>
        /// <param name="url">URL.</param>
        /// <param name="paramDic">Parameter dic.</param>
        private static Dictionary<string, string> encryptParamOfApi(BRIRERELServerURL url, Dictionary<string, string> paramDic)
        {
            // Each listed field is replaced with its uppercase-hex AES ciphertext, using
            // getParamKey and getParamVector. Null names are skipped, and a name missing from
            // paramDic throws KeyNotFoundException.
            List<string> encryptParamKeys = encryptParamKeysOfApi(url);
            Dictionary<string, string> retVal = new Dictionary<string, string>(paramDic);
            if (encryptParamKeys != null)
            {
                foreach (string key in encryptParamKeys)
                {
                    if (key != null)
                    {
                        retVal[key] = AESCrypt.encryptAES(paramDic[key], getParamKey(), getParamVector(), true);
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Encrypts the parameter keys of API.
        /// </summary>
        /// <returns>The parameter keys of API.</returns>
        /// <param name="url">URL.</param>
        private static List<string> encryptParamKeysOfApi(BRIRERELServerURL url)
        {
            // Returns the list from the first entry whose URL matches, or null when no entry
            // matches or when Init has not run.
            foreach (Dictionary<string, object> dic in apiNeedsEncryptParam)
            {
                if ((BRIRERELServerURL)dic[CommonNetConsts.UserCenter_Key_EncryptApi] == url)
                {
                    return dic[CommonNetConsts.UserCenter_Key_EncryptParamsKey] as List<string>;
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the param key.
        /// </summary>
        /// <returns>The param key.</returns>
        private static string getParamKey()
        {
            // Returns at most the first 16 characters. A shorter value is returned as it is, and
            // AESCrypt zero-pads its bytes to 16.
            var appSecretKey = getUCSecretKey();
            if (appSecretKey.Length < 16)
            {
                return appSecretKey;
            }
            return appSecretKey.Substring(0, 16);
        }

        /// <summary>
        /// Gets the UC secret key.
        /// </summary>
        /// <returns>The UC secret key.</returns>
        private static string getUCSecretKey()
        {
            // The same NetworkConst.isDebug flag also chooses the URL in GetURLString. Debug mode
            // reads the UAT key-chain index, and other builds read the production one.
            if (NetworkConst.isDebug)
            {
                return BRIRERELRoboSecurity.GetSecurityKeyByKeyChainIndex(BRIRERELKeyChainIndex.DJIKEYChainIndexUserCenterUatAppSecretKey);
            }
            else
            {
                return BRIRERELRoboSecurity.GetSecurityKeyByKeyChainIndex(BRIRERELKeyChainIndex.DJIKEYChainIndexUserCenterAppSecretKey);
            }
        }

        /// <summary>
        /// Gets the param vector.
        /// </summary>
        /// <returns>The param vector.</returns>
        private static string getParamVector()
        {
            // This value is used for both debug and release. AESCrypt needs it to encode to 16
            // UTF-8 bytes.
            return BRIRERELRoboSecurity.GetSecurityKeyByKeyChainIndex(BRIRERELKeyChainIndex.DJIKEYChainIndexUserCenterAppSecretVector);
        }

        /// <summary>
        /// Queries the string pairs from dictionary.
        /// </summary>
        /// <returns>The string pairs from dictionary.</returns>
        /// <param name="key">Key.</param>
        /// <param name="dic">Dic.</param>
        private static Dictionary<string, string> QueryStringPairsFromDictionary(string key, Dictionary<string, string> dic)
        {
            // Wraps every key in brackets under a prefix. For example, key "user" with {"id":"7"}
            // gives {"user[id]":"7"}.
            Dictionary<string, string> retVal = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> kv in dic)
            {
                retVal.Add(key + "[" + kv.Key + "]", kv.Value);
            }
            return retVal;
        }

        /// <summary>
        /// Gets the time stamp.
        /// </summary>
        /// <returns>The time stamp.</returns>
        public static string GetTimeStamp()
        {
            // Gives milliseconds since the Unix epoch in UTC. For example, 1.5 seconds after the
            // epoch gives "1500".
            return Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalMilliseconds).ToString();
        }

        /// <summary>
        /// Gets the name of the client.
        /// </summary>
        /// <returns>The client name.</returns>
        public static string GetClientNameMC()
        {
            // Builds the client name from fixed positions in the space-split OS string, followed
            // by the app version. A string such as "Windows 10 (10.0.0) 64bit" with version 1.0
            // gives "Windows10-10.0.0-1.0". A string with fewer words than a branch reads throws
            // IndexOutOfRangeException. The prefix match ignores case.
            string os = SystemInfo.operatingSystem;

            StringBuilder sb = new StringBuilder();
            if (os.StartsWith("Windows", true, CultureInfo.CurrentCulture))
            {
                var arr = os.Split(new char[] { ' ' });
                sb.Append(arr[0]);
                sb.Append(arr[1]);
                sb.Append("-");
                sb.Append(arr[2].Trim(new char[] { '(', ')' }));
                sb.Append("-");
                sb.Append(GetAppVersion());
            }
            else if (os.StartsWith("Mac", true, CultureInfo.CurrentCulture))
            {
                var arr = os.Split(new char[] { ' ' });
                sb.Append(arr[0]);
                sb.Append(arr[1]);
                sb.Append(arr[2]);
                sb.Append("-");
                sb.Append(arr[3]);
                sb.Append("-");
                sb.Append(GetAppVersion());
            }
            else if (os.StartsWith("iPhone", true, CultureInfo.CurrentCulture))
            {
                var arr = os.Split(new char[] { ' ' });
                sb.Append(arr[0]);
                sb.Append(arr[1]);
                sb.Append("-");
                sb.Append(arr[2]);
                sb.Append("-");
                sb.Append(GetAppVersion());
            }
            else if (os.StartsWith("Android", true, CultureInfo.CurrentCulture))
            {
                var arr = os.Split(new char[] { ' ' });
                sb.Append(arr[0]);
                sb.Append(arr[1]);
                sb.Append("-");
                sb.Append(arr[2]);
                sb.Append("-");
                sb.Append(GetAppVersion());
            } else
            {
                // Any other OS gets this fixed string, which does not include the app version.
                return "IOS-11.2-1.1";
            }
            return sb.ToString();
        }

        /// <summary>
        /// Gets the device identifier MC.
        /// </summary>
        /// <returns>The device identifier MC.</returns>
        public static string GetDeviceIdMC()
        {
            // Unity's device identifier is sent on every request as DeviceId-Mc.
            return SystemInfo.deviceUniqueIdentifier;
        }

        /// <summary>
        /// Gets the invoke identifier MC.
        /// </summary>
        /// <returns>The invoke identifier MC.</returns>
        public static string GetInvokeIdMC()
        {
            // Each call produces a new random GUID in the default hyphenated format.
            Guid myuuid = new Guid();
            myuuid = Guid.NewGuid();
            return myuuid.ToString();
        }

        /// <summary>
        /// Gets the identifier MC.
        /// </summary>
        /// <returns>The identifier MC.</returns>
        public static string GetAppIdMC()
        {
            // Sent as AppId-Mc and included in the signed header set.
            return "robomaster_app";
        }

        /// <summary>
        /// Gets the app version.
        /// </summary>
        /// <returns>The app version.</returns>
        public static string GetAppVersion()
        {
            // This is Unity's application version, which ends every client name that
            // GetClientNameMC builds from OS fields.
            return Application.version;
        }

        #endregion

    }
}
