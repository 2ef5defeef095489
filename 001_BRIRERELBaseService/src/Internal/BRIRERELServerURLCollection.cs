/*
 * Maps each BRIRERELServerURL member to a URLInfo holding a debug address, a release address and
 * per-language extras. GetURLInfo builds the whole table on first use through Load, then answers
 * from the same dictionary and returns null for a member without an entry. Entries take three
 * shapes: a debug/release pair alone, a shared base whose extras are suffixes, or empty bases
 * whose extras are complete addresses. Callers receive the stored URLInfo objects themselves, so
 * changing one alters what every later lookup returns.
 */
namespace BRIREREL.Base.Service.Internal
{
    using System.Collections.Generic;

    /// <summary>
    /// Save url info as per some dimension, especially for uri contains types ...
    /// </summary>
    public class URLInfo
    {
        /// <summary>
        /// Define debug uri
        /// </summary>
        public string DebugURL { get; set; }

        /// <summary>
        /// Define production uri
        /// </summary>
        public string ReleaseURL { get; set; }

        /// <summary>
        /// Define extra uri as per different dimension
        /// </summary>
        public Dictionary<int, string> Extras;

        /// <summary>
        /// Constructor
        /// </summary>
        public URLInfo()
        {
            // Creating Extras here means an entry with no per-language data still holds an empty
            // dictionary rather than null.
            this.Extras = new Dictionary<int, string>();

        }
    }
    /// <summary>
    /// Lazily built table of debug and release addresses for each BRIRERELServerURL.
    /// </summary>
    public class BRIRERELServerURLCollection
    {
        /// <summary>
        /// Null until the first Load. It holds at most one URLInfo per member, because
        /// Dictionary.Add throws on a repeated key.
        /// </summary>
        private Dictionary<BRIRERELServerURL, URLInfo> m_urlDict;
        /// <summary>
        /// Every lookup passes through Load first, so the first lookup of any member pays for
        /// building the complete table.
        /// </summary>
        public URLInfo GetURLInfo(BRIRERELServerURL url)
        {
            Load();
            if (!m_urlDict.ContainsKey(url))
            {
                // Reached by any member that has no Add in Load, including a member added to the
                // enum later without a matching entry.
                return null;
            }
            else
            {
                return m_urlDict[url];
            }
        }
        private void Load()
        {
            // The table is built in one pass on first use; nothing in this class clears or
            // rebuilds it afterwards.
            if (m_urlDict == null)
            {
                URLInfo urlInfo = null;
                // The dictionary is assigned before any entry is added. If an Add throws on a
                // duplicate key, the partly filled table stays in place and later calls never
                // retry the build.
                m_urlDict = new Dictionary<BRIRERELServerURL, URLInfo>();

                // Activation Robot
                urlInfo = new URLInfo();
                // Activation uses different hosts for the two flavors, so choosing DebugURL or
                // ReleaseURL changes which server is contacted.
                urlInfo.DebugURL = "https://flight-staging.example/api/v3/security/activation";
                urlInfo.ReleaseURL = "https://activation.example/api/v3/security/activation";
                m_urlDict.Add(BRIRERELServerURL.RobotActivation, urlInfo);
                // Activation GamePad
                urlInfo = new URLInfo();
                urlInfo.DebugURL = "https://staging-service.example/verify";
                urlInfo.ReleaseURL = "https://activation.example/verify";
                m_urlDict.Add(BRIRERELServerURL.GamePadActivation, urlInfo);
                //Activation TermOfUse
                urlInfo = new URLInfo();
                // Both flavors share one base here; the page differs only through the
                // language-keyed file names added below.
                urlInfo.DebugURL = "https://content.example/agreement/robomaster";
                urlInfo.ReleaseURL = "https://content.example/agreement/robomaster";
                // Extras keys follow BRIRERELServerLanguage: 0 Chinese, 1 English, 2 Japanese.
                // Here they are file names appended to the base address.
                urlInfo.Extras.Add(0, "products-term-of-use-cn.html");
                urlInfo.Extras.Add(1, "products-term-of-use-en.html");
                urlInfo.Extras.Add(2, "products-term-of-use-jp.html");
                m_urlDict.Add(BRIRERELServerURL.ActivationTermOfUse, urlInfo);
                // CountryCode
                urlInfo = new URLInfo();
                // One address serves both flavors. BRIRERELNetworkContext also requests it as its
                // reachability probe, so a change here alters when the app counts as online.
                urlInfo.DebugURL = "https://flight.example/api/v2/geocoder_service/geoip";
                urlInfo.ReleaseURL = "https://flight.example/api/v2/geocoder_service/geoip";
                m_urlDict.Add(BRIRERELServerURL.CountryCode, urlInfo);
                // FirmwareAddress
                urlInfo = new URLInfo();
                // The firmware lookup is one of the entries whose debug and release hosts differ.
                urlInfo.DebugURL = "https://firmware-rd.example/loadconfig/geturl";
                urlInfo.ReleaseURL = "https://flight.example/loadconfig/geturl";
                m_urlDict.Add(BRIRERELServerURL.FirmwareAddress, urlInfo);
                // UserCenterLogin
                urlInfo = new URLInfo();
                // The user-center entries from login through profile update share one pattern.
                // Debug and release each have their own host, and the path after the host is
                // identical for both.
                urlInfo.DebugURL = "https://account-staging.example/apis/apprest/v1/user_login";
                urlInfo.ReleaseURL = "https://account-api.example/apis/apprest/v1/user_login";
                m_urlDict.Add(BRIRERELServerURL.UserCenterLogin, urlInfo);
                // UserCenterLoginByPhone
                urlInfo = new URLInfo();
                urlInfo.DebugURL = "https://account-staging.example/apis/apprest/v1/phone_login";
                urlInfo.ReleaseURL = "https://account-api.example/apis/apprest/v1/phone_login";
                m_urlDict.Add(BRIRERELServerURL.UserCenterLoginByPhone, urlInfo);
                // UserCenterLoginByEmail
                urlInfo = new URLInfo();
                urlInfo.DebugURL = "https://account-staging.example/apis/apprest/v1/email_login";
                urlInfo.ReleaseURL = "https://account-api.example/apis/apprest/v1/email_login";
                m_urlDict.Add(BRIRERELServerURL.UserCenterLoginByEmail, urlInfo);
                // UserCenterLogout
                urlInfo = new URLInfo();
                urlInfo.DebugURL = "https://account-staging.example/apis/apprest/v1/logout";
                urlInfo.ReleaseURL = "https://account-api.example/apis/apprest/v1/logout";
                m_urlDict.Add(BRIRERELServerURL.UserCenterLogout, urlInfo);
                // UserCenterRegisterByPhone
                urlInfo = new URLInfo();
                urlInfo.DebugURL = "https://account-staging.example/apis/apprest/v1/phone_register_with_login";
                urlInfo.ReleaseURL = "https://account-api.example/apis/apprest/v1/phone_register_with_login";
                m_urlDict.Add(BRIRERELServerURL.UserCenterRegisterByPhone, urlInfo);
                // UserCenterRegisterByEmail
                urlInfo = new URLInfo();
                urlInfo.DebugURL = "https://account-staging.example/apis/apprest/v1/email_register_with_login";
                urlInfo.ReleaseURL = "https://account-api.example/apis/apprest/v1/email_register_with_login";
                m_urlDict.Add(BRIRERELServerURL.UserCenterRegisterByEmail, urlInfo);
                // Reset Password By Phone
                urlInfo = new URLInfo();
                // The phone and email reset entries point at different paths; only the email one
                // names a reset mail.
                urlInfo.DebugURL = "https://account-staging.example/apis/apprest/v1/phone_reset";
                urlInfo.ReleaseURL = "https://account-api.example/apis/apprest/v1/phone_reset";
                m_urlDict.Add(BRIRERELServerURL.UserCenterResetPasswordByPhone, urlInfo);
                // Reset Password By Email
                urlInfo = new URLInfo();
                urlInfo.DebugURL = "https://account-staging.example/apis/apprest/v1/send_reset_email";
                urlInfo.ReleaseURL = "https://account-api.example/apis/apprest/v1/send_reset_email";
                m_urlDict.Add(BRIRERELServerURL.UserCenterResetPasswordByEmail, urlInfo);
                // UserCenterCheckWeakPassword
                urlInfo = new URLInfo();
                urlInfo.DebugURL = "https://account-staging.example/apis/apprest/v1/check_weak_password";
                urlInfo.ReleaseURL = "https://account-api.example/apis/apprest/v1/check_weak_password";
                m_urlDict.Add(BRIRERELServerURL.UserCenterCheckWeakPassword, urlInfo);
                //UserCenterGetVerifyCode 
                urlInfo = new URLInfo();
                // The member names say get and send, while the paths say check and send, so the
                // mapping is fixed by these entries rather than by the names.
                urlInfo.DebugURL = "https://account-staging.example/apis/apprest/v1/check_code";
                urlInfo.ReleaseURL = "https://account-api.example/apis/apprest/v1/check_code";
                m_urlDict.Add(BRIRERELServerURL.UserCenterGetVerifyCode, urlInfo);
                // UserCenterSendVerifyCode
                urlInfo = new URLInfo();
                urlInfo.DebugURL = "https://account-staging.example/apis/apprest/v1/send_code";
                urlInfo.ReleaseURL = "https://account-api.example/apis/apprest/v1/send_code";
                m_urlDict.Add(BRIRERELServerURL.UserCenterSendVerifyCode, urlInfo);
                // UserCenterSendRandomCode
                urlInfo = new URLInfo();
                // This address ends with an empty query parameter. A caller must append the value,
                // or the request goes out with that parameter empty.
                urlInfo.DebugURL = "https://account-staging.example/apis/apprest/v1/vcode?srandom=";
                urlInfo.ReleaseURL = "https://account-api.example/apis/apprest/v1/vcode?srandom=";
                m_urlDict.Add(BRIRERELServerURL.UserCenterSendRandomCode, urlInfo);
                //UserCenterValidateToken
                urlInfo = new URLInfo();
                urlInfo.DebugURL = "https://account-staging.example/apis/apprest/v1/validate_token";
                urlInfo.ReleaseURL = "https://account-api.example/apis/apprest/v1/validate_token";
                m_urlDict.Add(BRIRERELServerURL.UserCenterValidateToken, urlInfo);
                // UserCenterGetUserInfo
                urlInfo = new URLInfo();
                urlInfo.DebugURL = "https://account-staging.example/apis/apprest/v1/token";
                urlInfo.ReleaseURL = "https://account-api.example/apis/apprest/v1/token";
                m_urlDict.Add(BRIRERELServerURL.UserCenterGetUserInfo, urlInfo);
                // UserCenterUpdateUserInfo
                urlInfo = new URLInfo();
                // The only user-center entry on a v2 path; all the others use v1.
                urlInfo.DebugURL = "https://account-staging.example/apis/apprest/v2/update-user-info";
                urlInfo.ReleaseURL = "https://account-api.example/apis/apprest/v2/update-user-info";
                m_urlDict.Add(BRIRERELServerURL.UserCenterUpdateUserInfo, urlInfo);
                // UserCenterTermOfUse
                urlInfo = new URLInfo();
                // The extras below are file names, as in the activation terms entry. Key 2 uses
                // the same file as key 1.
                urlInfo.DebugURL = "https://content.example/agreement/robomaster/";
                urlInfo.ReleaseURL = "https://content.example/agreement/robomaster/";
                urlInfo.Extras.Add(0, "app-term-of-use-cn.html");
                urlInfo.Extras.Add(1, "app-term-of-use-en.html");
                urlInfo.Extras.Add(2, "app-term-of-use-en.html");
                m_urlDict.Add(BRIRERELServerURL.UserCenterTermOfUse, urlInfo);
                // UserCenterPrivacyPolicy
                urlInfo = new URLInfo();
                // Empty base addresses mean the extras carry complete addresses, so the language
                // key alone selects the page.
                urlInfo.DebugURL = "";
                urlInfo.ReleaseURL = "";
                urlInfo.Extras.Add(0, "https://site.example/cn/policy?site=brandsite&from=footer");
                urlInfo.Extras.Add(1, "https://content.example/agreement/robomaster/privacy-policy-en.html");
                urlInfo.Extras.Add(2, "https://content.example/agreement/robomaster/privacy-policy-jp.html");
                m_urlDict.Add(BRIRERELServerURL.UserCenterPrivacyPolicy, urlInfo);
                // Cloud control
                urlInfo = new URLInfo();
                // Debug and release use different hosts here as well.
                urlInfo.DebugURL = "https://dsapi-staging.example/api/cloudcontrol/config";
                urlInfo.ReleaseURL = "https://api.example/api/cloudcontrol/config";
                m_urlDict.Add(BRIRERELServerURL.CloudeControl, urlInfo);
                // RoboAcademyVideoCourses
                urlInfo = new URLInfo();
                // The academy entries have no extras, so the same page comes back whatever the
                // language.
                urlInfo.DebugURL = "https://site.example/robomaster-s1/video-courses";
                urlInfo.ReleaseURL = "https://site.example/robomaster-s1/video-courses";
                m_urlDict.Add(BRIRERELServerURL.RoboAcademyVideoCourses, urlInfo);
                // RoboAcademyPythonAPIDoc
                urlInfo = new URLInfo();
                // Added before BlockGuide although the enum declares it after. Load order does not
                // matter because entries are keyed by member.
                urlInfo.DebugURL = "https://site.example/robomaster-s1/python-api";
                urlInfo.ReleaseURL = "https://site.example/robomaster-s1/python-api";
                m_urlDict.Add(BRIRERELServerURL.RoboAcademyPythonAPIDoc, urlInfo);
                // RoboAcademyBlockGuide
                urlInfo = new URLInfo();
                urlInfo.DebugURL = "https://site.example/robomaster-s1/programming-guide";
                urlInfo.ReleaseURL = "https://site.example/robomaster-s1/programming-guide";
                m_urlDict.Add(BRIRERELServerURL.RoboAcademyBlockGuide, urlInfo);
                // AfterSaleProductSupport
                urlInfo = new URLInfo();
                urlInfo.DebugURL = "https://site.example/support/product/robomaster-s1";
                urlInfo.ReleaseURL = "https://site.example/support/product/robomaster-s1";
                // Empty-string extras exist for all three language keys. A per-language lookup
                // therefore finds its key but adds nothing, leaving the base address as it is.
                urlInfo.Extras.Add(0, "");
                urlInfo.Extras.Add(1, "");
                urlInfo.Extras.Add(2, "");
                m_urlDict.Add(BRIRERELServerURL.AfterSaleProductSupport, urlInfo);
                // AfterSaleFixSupport
                urlInfo = new URLInfo();
                urlInfo.DebugURL = "https://repair.example/repair/index";
                urlInfo.ReleaseURL = "https://repair.example/repair/index";
                // Here the extras are query strings that select the page language, keyed the same
                // way as the other entries.
                urlInfo.Extras.Add(0, "?lang=cn");
                urlInfo.Extras.Add(1, "?lang=en");
                urlInfo.Extras.Add(2, "?lang=jp");
                m_urlDict.Add(BRIRERELServerURL.AfterSaleFixSupport, urlInfo);
                // AfterSaleInstruction
                urlInfo = new URLInfo();
                // The instruction and marker download entries point at the same downloads page.
                urlInfo.DebugURL = "https://site.example/robomaster-s1/downloads";
                urlInfo.ReleaseURL = "https://site.example/robomaster-s1/downloads";
                urlInfo.Extras.Add(0, "");
                urlInfo.Extras.Add(1, "");
                urlInfo.Extras.Add(2, "");
                m_urlDict.Add(BRIRERELServerURL.AfterSaleInstruction, urlInfo);
                // AfterSaleMarkerDownload
                urlInfo = new URLInfo();
                urlInfo.DebugURL = "https://site.example/robomaster-s1/downloads";
                urlInfo.ReleaseURL = "https://site.example/robomaster-s1/downloads";
                urlInfo.Extras.Add(0, "");
                urlInfo.Extras.Add(1, "");
                urlInfo.Extras.Add(2, "");
                m_urlDict.Add(BRIRERELServerURL.AfterSaleMarkerDownload, urlInfo);
                // AfterSaleOnlineService
                urlInfo = new URLInfo();
                // Online service uses empty bases with complete chat addresses per language. Key 2
                // points at a different host from keys 0 and 1.
                urlInfo.DebugURL = "";
                urlInfo.ReleaseURL = "";
                urlInfo.Extras.Add(0, "https://repair.example/EchatRobotWeb/cn/ECHATROBOT/echat?pro=robomaster");
                urlInfo.Extras.Add(1, "https://repair.example/EchatRobotWeb/en/ECHATROBOT/echat?pro=robomaster");
                urlInfo.Extras.Add(2, "https://livechat.example/visitor/vendor/chat.html?companyId=37&echatTag=JP_RoboMaster_S1&lan=ja");
                m_urlDict.Add(BRIRERELServerURL.AfterSaleOnlineService, urlInfo);
                // AfterSaleTeachingVideos
                urlInfo = new URLInfo();
                // One address serves both flavors, and its empty extras leave it unchanged for
                // every language.
                urlInfo.DebugURL = "https://site.example/cn/robomaster-s1/video";
                urlInfo.ReleaseURL = "https://site.example/cn/robomaster-s1/video";
                urlInfo.Extras.Add(0, "");
                urlInfo.Extras.Add(1, "");
                urlInfo.Extras.Add(2, "");
                m_urlDict.Add(BRIRERELServerURL.AfterSaleTeachingVideos, urlInfo);
                // AfterSaleForum
                urlInfo = new URLInfo();
                // Keys 1 and 2 share one complete forum address, while key 0 uses another.
                urlInfo.DebugURL = "";
                urlInfo.ReleaseURL = "";
                urlInfo.Extras.Add(0, "https://bbs.example/forum.php?mod=forumdisplay&fid=2&filter=typeid&typeid=322");
                urlInfo.Extras.Add(1, "https://forum.example/forum.php?mod=forumdisplay&fid=129&filter=typeid&typeid=702");
                urlInfo.Extras.Add(2, "https://forum.example/forum.php?mod=forumdisplay&fid=129&filter=typeid&typeid=702");
                m_urlDict.Add(BRIRERELServerURL.AfterSaleForum, urlInfo);
                // Questionnaire
                urlInfo = new URLInfo();
                // The questionnaire entry has separate debug and release hosts and no extras.
                urlInfo.DebugURL = "https://games-dev.example/api";
                urlInfo.ReleaseURL = "https://games.example/api";
                m_urlDict.Add(BRIRERELServerURL.Questionnaire, urlInfo);
                // BRIRERELServiceUserUpdateScore
                urlInfo = new URLInfo();
                // The update, get and delete score entries hold identical addresses, so the
                // address alone does not tell these operations apart.
                urlInfo.DebugURL = "https://flight-staging.example/api/v2/user/score";
                urlInfo.ReleaseURL = "https://api.example/api/v2/user/score";
                m_urlDict.Add(BRIRERELServerURL.BRIRERELServiceUserUpdateScore, urlInfo);
                // BRIRERELServiceUserGetScore
                urlInfo = new URLInfo();
                urlInfo.DebugURL = "https://flight-staging.example/api/v2/user/score";
                urlInfo.ReleaseURL = "https://api.example/api/v2/user/score";
                m_urlDict.Add(BRIRERELServerURL.BRIRERELServiceUserGetScore, urlInfo);
                // BRIRERELServiceUserGetRank
                urlInfo = new URLInfo();
                // Rank and top-rank use their own paths on the same hosts as the score entries.
                urlInfo.DebugURL = "https://flight-staging.example/api/v2/rank/user";
                urlInfo.ReleaseURL = "https://api.example/api/v2/rank/user";
                m_urlDict.Add(BRIRERELServerURL.BRIRERELServiceUserGetRank, urlInfo);
                // BRIRERELServiceUserGetTopRank
                urlInfo = new URLInfo();
                urlInfo.DebugURL = "https://flight-staging.example/api/v2/rank/top_rank";
                urlInfo.ReleaseURL = "https://api.example/api/v2/rank/top_rank";
                m_urlDict.Add(BRIRERELServerURL.BRIRERELServiceUserGetTopRank, urlInfo);
                // BRIRERELServiceUserDeleteScore
                urlInfo = new URLInfo();
                urlInfo.DebugURL = "https://flight-staging.example/api/v2/user/score";
                urlInfo.ReleaseURL = "https://api.example/api/v2/user/score";
                m_urlDict.Add(BRIRERELServerURL.BRIRERELServiceUserDeleteScore, urlInfo);
                // RoboAcademyVideoCourses_EDU
                urlInfo = new URLInfo();
                // The _EDU entries follow the non-EDU entries of the same name but point at their
                // own product pages. Fix support, online service and forum reuse the non-EDU
                // addresses, except the key-2 online-service address.
                urlInfo.DebugURL = "https://www.product-site.example/cn/robomaster-ep/video";
                urlInfo.ReleaseURL = "https://www.product-site.example/cn/robomaster-ep/video";
                m_urlDict.Add(BRIRERELServerURL.RoboAcademyVideoCourses_EDU, urlInfo);
                // RoboAcademyBlockGuide_EDU
                urlInfo = new URLInfo();
                // The EDU block guide points at the EDU downloads page, the same address used by
                // the EDU instruction and marker download entries.
                urlInfo.DebugURL = "https://www.product-site.example/robomaster-ep/downloads";
                urlInfo.ReleaseURL = "https://www.product-site.example/robomaster-ep/downloads";
                m_urlDict.Add(BRIRERELServerURL.RoboAcademyBlockGuide_EDU, urlInfo);
                // AfterSaleProductSupport_EDU
                urlInfo = new URLInfo();
                // Empty extras for every language leave the EDU product support address unchanged.
                urlInfo.DebugURL = "https://www.product-site.example/support/product/robomaster-ep";
                urlInfo.ReleaseURL = "https://www.product-site.example/support/product/robomaster-ep";
                urlInfo.Extras.Add(0, "");
                urlInfo.Extras.Add(1, "");
                urlInfo.Extras.Add(2, "");
                m_urlDict.Add(BRIRERELServerURL.AfterSaleProductSupport_EDU, urlInfo);
                // AfterSaleFixSupport_EDU
                urlInfo = new URLInfo();
                // Identical to the non-EDU fix-support entry, including its language query
                // strings.
                urlInfo.DebugURL = "https://repair.example/repair/index";
                urlInfo.ReleaseURL = "https://repair.example/repair/index";
                urlInfo.Extras.Add(0, "?lang=cn");
                urlInfo.Extras.Add(1, "?lang=en");
                urlInfo.Extras.Add(2, "?lang=jp");
                m_urlDict.Add(BRIRERELServerURL.AfterSaleFixSupport_EDU, urlInfo);
                // AfterSaleInstruction_EDU
                urlInfo = new URLInfo();
                urlInfo.DebugURL = "https://www.product-site.example/robomaster-ep/downloads";
                urlInfo.ReleaseURL = "https://www.product-site.example/robomaster-ep/downloads";
                urlInfo.Extras.Add(0, "");
                urlInfo.Extras.Add(1, "");
                urlInfo.Extras.Add(2, "");
                m_urlDict.Add(BRIRERELServerURL.AfterSaleInstruction_EDU, urlInfo);
                // AfterSaleMarkerDownload_EDU
                urlInfo = new URLInfo();
                urlInfo.DebugURL = "https://www.product-site.example/robomaster-ep/downloads";
                urlInfo.ReleaseURL = "https://www.product-site.example/robomaster-ep/downloads";
                urlInfo.Extras.Add(0, "");
                urlInfo.Extras.Add(1, "");
                urlInfo.Extras.Add(2, "");
                m_urlDict.Add(BRIRERELServerURL.AfterSaleMarkerDownload_EDU, urlInfo);
                // AfterSaleOnlineService_EDU
                urlInfo = new URLInfo();
                // Keys 0 and 1 repeat the non-EDU chat addresses; key 2 uses its own complete
                // address.
                urlInfo.DebugURL = "";
                urlInfo.ReleaseURL = "";
                urlInfo.Extras.Add(0, "https://repair.example/EchatRobotWeb/cn/ECHATROBOT/echat?pro=robomaster");
                urlInfo.Extras.Add(1, "https://repair.example/EchatRobotWeb/en/ECHATROBOT/echat?pro=robomaster");
                urlInfo.Extras.Add(2, "https://chat-en.example/visitor/support/chat.html?companyId=26&echatTag=JP_RoboMaster_S1&lan=ja");
                m_urlDict.Add(BRIRERELServerURL.AfterSaleOnlineService_EDU, urlInfo);
                // AfterSaleTeachingVideos_EDU
                urlInfo = new URLInfo();
                // Both flavors share one EDU video address, and its empty extras leave it
                // unchanged for every language.
                urlInfo.DebugURL = "https://www.product-site.example/robomaster-ep/video";
                urlInfo.ReleaseURL = "https://www.product-site.example/robomaster-ep/video";
                urlInfo.Extras.Add(0, "");
                urlInfo.Extras.Add(1, "");
                urlInfo.Extras.Add(2, "");
                m_urlDict.Add(BRIRERELServerURL.AfterSaleTeachingVideos_EDU, urlInfo);
                // AfterSaleForum_EDU
                urlInfo = new URLInfo();
                // Same complete forum addresses per language as the non-EDU forum entry.
                urlInfo.DebugURL = "";
                urlInfo.ReleaseURL = "";
                urlInfo.Extras.Add(0, "https://bbs.example/forum.php?mod=forumdisplay&fid=2&filter=typeid&typeid=322");
                urlInfo.Extras.Add(1, "https://forum.example/forum.php?mod=forumdisplay&fid=129&filter=typeid&typeid=702");
                urlInfo.Extras.Add(2, "https://forum.example/forum.php?mod=forumdisplay&fid=129&filter=typeid&typeid=702");
                m_urlDict.Add(BRIRERELServerURL.AfterSaleForum_EDU, urlInfo);

            }
        }
    }
}
