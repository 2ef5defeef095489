/*
 * Server error codes for login and registration, and SMS purpose codes for the user center. Values
 * are explicit and out of numeric order, and several meanings map to more than one code, such as
 * ExistedEmail1 at 306 and ExistedEmail2 at 509, so a caller matching a meaning must check every
 * member that carries it.
 */
namespace Base.AppService
{
    public enum LoginAndRegisterErrorCode
    {
        /// <summary>
        /// Ten codes from 100 to 506 share one generic server-error meaning and differ only in
        /// their numbers.
        /// </summary>
        ucLoginErrCode_ServerError1 = 100,
        ucLoginErrCode_ServerError2 = 101,
        ucLoginErrCode_ServerError3 = 200,
        ucLoginErrCode_ServerError4 = 201,
        ucLoginErrCode_ServerError5 = 301,
        ucLoginErrCode_ServerError6 = 302,
        ucLoginErrCode_ServerError7 = 303,
        ucLoginErrCode_ServerError8 = 304,
        ucLoginErrCode_ServerError9 = 315,
        ucLoginErrCode_ServerError10 = 506,
        ucLoginErrCode_WrongAccountOrPassword = 305,
        ucLoginErrCode_ExistedEmail1 = 306,
        ucLoginErrCode_ExistedEmail2 = 509,
        ucLoginErrCode_ExistedAccount1 = 307,
        ucLoginErrCode_ExistedAccount2 = 501,
        ucLoginErrCode_EmailAlreadyActivated = 312,
        ucLoginErrCode_EmailNotActivated = 313,
        ucLoginErrCode_EmailLinkExpired = 316,
        ucLoginErrCode_InvalidEmail = 400,
        ucLoginErrCode_NotLoggedIn = 503,
        /// <summary>
        /// Both 504 and 505 mean an expired token.
        /// </summary>
        ucLoginErrCode_TokenExpired = 504,
        ucLoginErrCode_TokenExpired2 = 505,
        ucLoginErrCode_SMSTimeInterval = 507, 
        ucLoginErrCode_SMSDailyLimit = 508,
        ucLoginErrCode_ExistedPhone = 510,
        ucLoginErrCode_InvalidPhone = 512,
        ucLoginErrCode_InvalidSMS = 513,
        ucLoginErrCode_SendEmailFailed = 511,
        ucLoginErrCode_IllegalOperation1 = 514,
        ucLoginErrCode_IllegalOperation2 = 515,
        ucLoginErrCode_IllegalOperation3 = 516,
        ucLoginErrCode_IllegalOperation4 = 517,
        ucLoginErrCode_PhoneHadBindToEmail = 518,
        ucLoginErrCode_EmailHadBindToPhone = 519,
        ucLoginErrCode_FunctionNotOpen = 520,
        ucLoginErrCode_NeedVerification = 526,
        ucLoginErrCode_WrongVerifyCode = 524,
        ucLoginErrCode_WeakPassword = 522,
        /// <summary>
        /// Four codes, 502, 308, 311 and 314, all mean the account does not exist.
        /// </summary>
        ucLoginErrCode_AccountNotExist = 502,
        ucLoginErrCode_AccountNotExist2 = 308,
        ucLoginErrCode_AccountNotExist3 = 311,
        ucLoginErrCode_AccountNotExist4 = 314,
        ucLoginErrCode_AutoFreezedAccount = 521,
        ucLoginErrCode_ManualFreezedAccount = 523,
        ucLoginErrCode_ConfirmedPasswordWrong = 525,
        ucLoginErrCode_EmailDailyLimit = 527,

        /// <summary>
        /// A profile code of 2, well below the login range that starts at 100, so it cannot collide
        /// with those codes.
        /// </summary>
        ucDalmeria_ProfileNeedLogin = 2
    }

    /// <summary>
    /// SMS purposes are numbered from 1; 0 is not a member.
    /// </summary>
    public enum UserCenterSMSType
    {
        UserCenterSMSType_Bind = 1,
        UserCenterSMSType_Register = 2,
        UserCenterSMSType_ResetPass = 3
    }
}
