/*
 * Declares the shared service vocabulary. It holds the UI languages, whose numbers also key the
 * per-language Extras in the URL table, and the endpoints that BRIRERELServerURLCollection maps to
 * addresses. INetwork is a read-only view of connectivity state with change events. The Internal
 * namespace adds the kinds of source a country code can come from.
 */
namespace BRIREREL.Base.Service
{
using System;
using System.Collections.Generic;
    public enum BRIRERELServerLanguage
    {
        /// <summary>
        /// The URL table keys its Extras entries 0, 1 and 2 to match these values, so reordering
        /// the members would pair a language with another language's entry.
        /// </summary>
        Chinese = 0,
        English,
        Japanese
    };
    /// <summary>
    /// Every member here needs a matching entry in BRIRERELServerURLCollection, or GetURLInfo
    /// returns null for it.
    /// </summary>
    public enum BRIRERELServerURL
    {
        /// <summary>
        /// Only the first member is numbered and the rest count up from 0. A member inserted in the
        /// middle therefore shifts every later value, while appending one keeps existing values.
        /// </summary>
        RobotActivation = 0,
        GamePadActivation,
        ActivationTermOfUse,
        CountryCode,
        FirmwareAddress,
            UserCenterLogin,
            UserCenterLoginByPhone,
            UserCenterLoginByEmail,
            UserCenterLogout,
            UserCenterRegisterByPhone,
            UserCenterRegisterByEmail,
            UserCenterResetPasswordByPhone,
            UserCenterResetPasswordByEmail,
            UserCenterCheckWeakPassword,
            UserCenterGetVerifyCode,
            UserCenterSendVerifyCode,
            UserCenterSendRandomCode,
            UserCenterValidateToken,
            UserCenterGetUserInfo,
            UserCenterUpdateUserInfo,
            UserCenterTermOfUse,
            UserCenterPrivacyPolicy,
        CloudeControl,
        RoboAcademyVideoCourses,
        RoboAcademyBlockGuide,
        RoboAcademyPythonAPIDoc,
        AfterSaleProductSupport,
        AfterSaleFixSupport,
        AfterSaleInstruction,
        AfterSaleMarkerDownload,
        AfterSaleOnlineService,
        AfterSaleTeachingVideos,
        AfterSaleForum,
        Questionnaire,
        BRIRERELServiceUserUpdateScore,
        BRIRERELServiceUserGetScore,
        BRIRERELServiceUserGetRank,
        BRIRERELServiceUserGetTopRank,
        BRIRERELServiceUserDeleteScore,
        // The EDU robot's pages (from the second URL table, 003_Module/src/Internal).
        RoboAcademyVideoCourses_EDU,
        RoboAcademyBlockGuide_EDU,
        AfterSaleProductSupport_EDU,
        AfterSaleFixSupport_EDU,
        AfterSaleInstruction_EDU,
        AfterSaleMarkerDownload_EDU,
        AfterSaleOnlineService_EDU,
        AfterSaleTeachingVideos_EDU,
        AfterSaleForum_EDU
    };

    public interface INetwork
    {
        event Action<string> OnSSIDChanged;
        event Action<bool> OnReachabilityChanged;

        bool InternetReachable { get; }
        bool NetworkTesting { get; }
        string SSID { get; }
        string BSSID { get; }
        List<string> IPv4 { get; }
    }
}

namespace BRIREREL.Base.Service.Internal
{
    /// <summary>
    /// Custom is pinned to 0 and the rest follow in declared order, ending with Unknown at 5.
    /// </summary>
    public enum BRIRERELCountryCodeSource
    {
        Custom = 0,
        GPS,
        SIMCard,
        Network,
        LocalCache,
        Unknown,
    }
}
