/*
 * Maps each BRIRERELServerURL key to a URLInfo that holds a debug-server string, a release-server
 * string and, for some keys, extras keyed by LocaleController language constants. GetURLInfo is
 * the only public entry point. It calls Load, which fills the table from literals the first time,
 * and then returns the stored object, or null for an unregistered key. The class never chooses
 * between debug and release and never joins a base with an extra; it only hands back the URLInfo
 * for the caller to use.
 */
using System.Collections.Generic;

namespace Internal {

	/// <summary>
	/// Holds one lazily built lookup table. Entries are added only inside Load, so after the first
	/// lookup the set of keys is fixed for the life of the instance.
	/// </summary>
	public class BRIRERELServerURLCollection {
		/// <summary>
		/// Stays null until the first GetURLInfo call. Load uses the null value as its "not built
		/// yet" flag, so nothing else should assign this field.
		/// </summary>
		private Dictionary<BRIRERELServerURL, URLInfo> m_urlDict;

		/// <summary>
		/// Returns the object stored in the table, not a fresh one. URLInfo is a reference type, so
		/// a caller that edits the result, for example by adding to Extras, changes what every
		/// later lookup of the same key sees.
		/// </summary>
		public URLInfo GetURLInfo (BRIRERELServerURL url) {
			Load ();
			// A key missing from Load's registrations returns null instead of letting the indexer
			// throw KeyNotFoundException, so every caller must null-check the result.
			if (!m_urlDict.ContainsKey (url)) {
				return null;
			}

			// The key is known to be present here, so the indexer cannot throw.
			return m_urlDict [url];
		}

		/// <summary>
		/// Builds the whole table on the first call only; afterwards the null check skips
		/// everything. Dictionary.Add throws ArgumentException on a key that is already present, so
		/// each BRIRERELServerURL value may be registered once.
		/// </summary>
		private void Load () {
			// A second instance of this class builds its own separate table. The null check only
			// prevents rebuilding within one instance.
			if (m_urlDict == null) {
				// One variable is reused for every entry. Each block assigns it a new URLInfo
				// before registering it, so no two keys share an object, even when their strings
				// are identical.
				URLInfo urlInfo = null;
				// The field is assigned before any Add runs. If a later Add throws on a duplicate
				// key, the field is already non-null, so later calls skip the build and see only
				// the entries added before the failure.
				m_urlDict = new Dictionary<BRIRERELServerURL, URLInfo> ();

				//RobotActivation
				urlInfo = new URLInfo {
					//debug调试服URL（只在开发时使用）
					DebugURL = "https://staging-api.example/api/v3/security/activation",
					//release正式服URL
					ReleaseURL = "https://activation.example/api/v3/security/activation",
				};
				// Here the debug and release strings point at different hosts. GetURLInfo gives
				// back both, so the choice depends entirely on which property the caller reads.
				m_urlDict.Add (BRIRERELServerURL.RobotActivation, urlInfo);

				//GamePadActivation
				urlInfo = new URLInfo {
					//debug调试服URL（只在开发时使用）
					DebugURL = "https://staging-service.example/verify",
					//release正式服URL
					ReleaseURL = "https://activation.example/verify",
				};
				// Registered with no extras, like every other entry that has no Extras.Add lines.
				m_urlDict.Add (BRIRERELServerURL.GamePadActivation, urlInfo);

				//激活协议
				urlInfo = new URLInfo {
					//debug调试服URL（只在开发时使用）
					DebugURL = "https://content.example/agreement/robomaster/",
					//release正式服URL
					ReleaseURL = "https://content.example/agreement/robomaster/",
				};
				// Each of these extras is a bare file name, not a full URL. It only becomes a
				// usable address when combined with the directory-style base, whose debug and
				// release strings are identical.
				urlInfo.Extras.Add (LocaleController.ZH_ZH_LANGUAGE, "products-term-of-use-cn.html");
				urlInfo.Extras.Add (LocaleController.EN_US_LANGUAGE, "products-term-of-use-en.html");
				urlInfo.Extras.Add (LocaleController.JA_JP_LANGUAGE, "products-term-of-use-jp.html");
				// A locale absent from these three entries has no file name here. ZH_TW_LANGUAGE
				// is one example; among all registrations it appears only for
				// AfterSaleOnlineService_EDU.
				m_urlDict.Add (BRIRERELServerURL.ActivationTermOfUse, urlInfo);

				//国家所属大洲
				urlInfo = new URLInfo {
					//debug调试服URL（只在开发时使用）
					DebugURL = "https://flight-service.example/api/v2/geocoder_service/geoip",
					//release正式服URL
					ReleaseURL = "https://flight-service.example/api/v2/geocoder_service/geoip",
				};
				// The debug and release strings are identical, so switching server mode does not
				// change the target for this key.
				m_urlDict.Add (BRIRERELServerURL.CountryCode, urlInfo);

				//固件下载地址
				urlInfo = new URLInfo {
					//debug调试服URL（只在开发时使用）
					DebugURL = "https://firmware-dev.example/loadconfig/geturl",
					//release正式服URL
					ReleaseURL = "https://flight-service.example/loadconfig/geturl",
				};
				// Debug and release differ in host here and nowhere else in the path.
				m_urlDict.Add (BRIRERELServerURL.FirmwareAddress, urlInfo);

				//登录-账号密码
				urlInfo = new URLInfo {
					//debug调试服URL（只在开发时使用）
					DebugURL = "https://account-staging.example/apis/apprest/v1/user_login",
					//release正式服URL
					ReleaseURL = "https://account-api.example/apis/apprest/v1/user_login",
				};
				// The UserCenter entries from here down to UserCenterUpdateUserInfo all follow one
				// pattern: one staging host for debug and one production host for release, with
				// the same path on both. Adding a new account endpoint means repeating that
				// pairing.
				m_urlDict.Add (BRIRERELServerURL.UserCenterLogin, urlInfo);

				//登录-短信
				urlInfo = new URLInfo {
					//debug调试服URL（只在开发时使用）
					DebugURL = "https://account-staging.example/apis/apprest/v1/phone_login",
					//release正式服URL
					ReleaseURL = "https://account-api.example/apis/apprest/v1/phone_login",
				};
				m_urlDict.Add (BRIRERELServerURL.UserCenterLoginByPhone, urlInfo);

				//登录-邮箱
				urlInfo = new URLInfo {
					//debug调试服URL（只在开发时使用）
					DebugURL = "https://account-staging.example/apis/apprest/v1/email_login",
					//release正式服URL
					ReleaseURL = "https://account-api.example/apis/apprest/v1/email_login",
				};
				m_urlDict.Add (BRIRERELServerURL.UserCenterLoginByEmail, urlInfo);

				//账号注销
				urlInfo = new URLInfo {
					//debug调试服URL（只在开发时使用）
					DebugURL = "https://account-staging.example/apis/apprest/v1/logout",
					//release正式服URL
					ReleaseURL = "https://account-api.example/apis/apprest/v1/logout",
				};
				m_urlDict.Add (BRIRERELServerURL.UserCenterLogout, urlInfo);

				//注册-短信
				urlInfo = new URLInfo {
					//debug调试服URL（只在开发时使用）
					DebugURL = "https://account-staging.example/apis/apprest/v1/phone_register_with_login",
					//release正式服URL
					ReleaseURL = "https://account-api.example/apis/apprest/v1/phone_register_with_login",
				};
				m_urlDict.Add (BRIRERELServerURL.UserCenterRegisterByPhone, urlInfo);

				//注册-邮箱
				urlInfo = new URLInfo {
					//debug调试服URL（只在开发时使用）
					DebugURL = "https://account-staging.example/apis/apprest/v1/email_register_with_login",
					//release正式服URL
					ReleaseURL = "https://account-api.example/apis/apprest/v1/email_register_with_login",
				};
				m_urlDict.Add (BRIRERELServerURL.UserCenterRegisterByEmail, urlInfo);

				//重置密码-短信
				urlInfo = new URLInfo {
					//debug调试服URL（只在开发时使用）
					DebugURL = "https://account-staging.example/apis/apprest/v1/phone_reset",
					//release正式服URL
					ReleaseURL = "https://account-api.example/apis/apprest/v1/phone_reset",
				};
				m_urlDict.Add (BRIRERELServerURL.UserCenterResetPasswordByPhone, urlInfo);

				//重置密码-邮箱
				urlInfo = new URLInfo {
					//debug调试服URL（只在开发时使用）
					DebugURL = "https://account-staging.example/apis/apprest/v1/send_reset_email",
					//release正式服URL
					ReleaseURL = "https://account-api.example/apis/apprest/v1/send_reset_email",
				};
				m_urlDict.Add (BRIRERELServerURL.UserCenterResetPasswordByEmail, urlInfo);

				//检查是否为弱密码
				urlInfo = new URLInfo {
					//debug调试服URL（只在开发时使用）
					DebugURL = "https://account-staging.example/apis/apprest/v1/check_weak_password",
					//release正式服URL
					ReleaseURL = "https://account-api.example/apis/apprest/v1/check_weak_password",
				};
				m_urlDict.Add (BRIRERELServerURL.UserCenterCheckWeakPassword, urlInfo);

				//校验验证码
				urlInfo = new URLInfo {
					//debug调试服URL（只在开发时使用）
					DebugURL = "https://account-staging.example/apis/apprest/v1/check_code",
					//release正式服URL
					ReleaseURL = "https://account-api.example/apis/apprest/v1/check_code",
				};
				// Go by the path rather than the key name: the path registered here is the
				// check-code endpoint. The send-code path is registered separately under
				// UserCenterSendVerifyCode.
				m_urlDict.Add (BRIRERELServerURL.UserCenterGetVerifyCode, urlInfo);

				//发送短信验证码-获取短信验证码
				urlInfo = new URLInfo {
					//debug调试服URL（只在开发时使用）
					DebugURL = "https://account-staging.example/apis/apprest/v1/send_code",
					//release正式服URL
					ReleaseURL = "https://account-api.example/apis/apprest/v1/send_code",
				};
				// Keeps the same staging/production host pairing as the other UserCenter entries.
				m_urlDict.Add (BRIRERELServerURL.UserCenterSendVerifyCode, urlInfo);

				//获取随机字符验证码
				urlInfo = new URLInfo {
					//debug调试服URL（只在开发时使用）
					DebugURL = "https://account-staging.example/apis/apprest/v1/vcode?srandom=",
					//release正式服URL
					ReleaseURL = "https://account-api.example/apis/apprest/v1/vcode?srandom=",
				};
				// Both strings end with a query key and an equals sign but no value. As stored,
				// neither is a complete request until something supplies that value.
				m_urlDict.Add (BRIRERELServerURL.UserCenterSendRandomCode, urlInfo);

				//校验token是否有效
				urlInfo = new URLInfo {
					//debug调试服URL（只在开发时使用）
					DebugURL = "https://account-staging.example/apis/apprest/v1/validate_token",
					//release正式服URL
					ReleaseURL = "https://account-api.example/apis/apprest/v1/validate_token",
				};
				m_urlDict.Add (BRIRERELServerURL.UserCenterValidateToken, urlInfo);

				//获取个人信息
				urlInfo = new URLInfo {
					//debug调试服URL（只在开发时使用）
					DebugURL = "https://account-staging.example/apis/apprest/v1/token",
					//release正式服URL
					ReleaseURL = "https://account-api.example/apis/apprest/v1/token",
				};
				// The key name refers to user info, but the path ends in a token segment. Use the
				// string as registered.
				m_urlDict.Add (BRIRERELServerURL.UserCenterGetUserInfo, urlInfo);

				//更新个人信息
				urlInfo = new URLInfo {
					//debug调试服URL（只在开发时使用）
					DebugURL = "https://account-staging.example/apis/apprest/v2/update-user-info",
					//release正式服URL
					ReleaseURL = "https://account-api.example/apis/apprest/v2/update-user-info",
				};
				// This path is under a v2 prefix, while the other UserCenter paths use v1. Only
				// this endpoint differs in version.
				m_urlDict.Add (BRIRERELServerURL.UserCenterUpdateUserInfo, urlInfo);

				//App用户服务条款
				urlInfo = new URLInfo {
					//debug调试服URL（只在开发时使用）
					DebugURL = "https://content.example/agreement/robomaster/",
					//release正式服URL
					ReleaseURL = "https://content.example/agreement/robomaster/",
				};
				// This base ends with a slash, like the device terms base above, and both
				// take file-name suffixes.
				urlInfo.Extras.Add (LocaleController.ZH_ZH_LANGUAGE, "app-term-of-use-cn.html");
				// These suffixes are registered for the same three locales as the device terms
				// above, and under the same locale constants.
				urlInfo.Extras.Add (LocaleController.EN_US_LANGUAGE, "app-term-of-use-en.html");
				urlInfo.Extras.Add (LocaleController.JA_JP_LANGUAGE, "app-term-of-use-en.html");
				m_urlDict.Add (BRIRERELServerURL.UserCenterTermOfUse, urlInfo);

				//App隐私权政策
				urlInfo = new URLInfo {
					//debug调试服URL（只在开发时使用）
					DebugURL = "",
					//release正式服URL
					ReleaseURL = "",
				};
				// Debug and release are empty strings here, and each extra is a complete absolute
				// URL. The same layout appears for AfterSaleOnlineService, AfterSaleForum and
				// their _EDU variants, so for these keys the base strings alone give nothing
				// usable.
				urlInfo.Extras.Add (LocaleController.ZH_ZH_LANGUAGE, "https://www.product-site.example/cn/policy?site=brandsite&from=footer");
				urlInfo.Extras.Add (LocaleController.EN_US_LANGUAGE, "https://content.example/agreement/robomaster/privacy-policy-en.html");
				urlInfo.Extras.Add (LocaleController.JA_JP_LANGUAGE, "https://content.example/agreement/robomaster/privacy-policy-jp.html");
				m_urlDict.Add (BRIRERELServerURL.UserCenterPrivacyPolicy, urlInfo);

				//云控
				urlInfo = new URLInfo {
					//debug调试服URL（只在开发时使用）
					DebugURL = "https://staging-config.example/api/cloudcontrol/config",
					//release正式服URL
					ReleaseURL = "https://api.service.example/api/cloudcontrol/config",
				};
				// The key is spelled CloudeControl in BRIRERELServerURL, and lookups must use it
				// as spelled.
				m_urlDict.Add (BRIRERELServerURL.CloudeControl, urlInfo);

				//AcadmeyVideoCourse
				urlInfo = new URLInfo {
					//debug调试服URL（只在开发时使用）
					DebugURL = "https://www.product-site.example/robomaster-s1/video-courses",
					//release正式服URL
					ReleaseURL = "https://www.product-site.example/robomaster-s1/video-courses",
				};
				// The academy and after-sale keys from here on have identical debug and release
				// strings, so server mode makes no difference for them.
				m_urlDict.Add (BRIRERELServerURL.RoboAcademyVideoCourses, urlInfo);

				// Starting here, many keys come in pairs: a plain key and an _EDU key, each with
				// its own strings. Registering one does not register the other, so a missing _EDU
				// entry makes GetURLInfo return null for it.
				urlInfo = new URLInfo {
					//调试服URL
					DebugURL = "https://www.product-site.example/cn/robomaster-ep/video",
					//release正式服URL
					ReleaseURL = "https://www.product-site.example/cn/robomaster-ep/video",
				};
				// Like every _EDU variant, this entry has its own separate URLInfo object, even
				// where its text matches the plain key's.
				m_urlDict.Add (BRIRERELServerURL.RoboAcademyVideoCourses_EDU, urlInfo);

				//AcadmeyPythonAPI
				urlInfo = new URLInfo {
					//调试服URL
					DebugURL = "https://www.product-site.example/robomaster-s1/python-api",
					//release正式服URL
					ReleaseURL = "https://www.product-site.example/robomaster-s1/python-api",
				};
				m_urlDict.Add (BRIRERELServerURL.RoboAcademyPythonAPIDoc, urlInfo);

				//AcadmeyBlockGuide
				urlInfo = new URLInfo {
					//调试服URL
					DebugURL = "https://www.product-site.example/robomaster-s1/programming-guide",
					//release正式服URL
					ReleaseURL = "https://www.product-site.example/robomaster-s1/programming-guide",
				};
				m_urlDict.Add (BRIRERELServerURL.RoboAcademyBlockGuide, urlInfo);

				// The _EDU entry here points at a downloads page rather than a programming guide,
				// so the paired keys do not always lead to the same kind of page.
				urlInfo = new URLInfo {
					//调试服URL
					DebugURL = "https://www.product-site.example/robomaster-ep/downloads",
					//release正式服URL
					ReleaseURL = "https://www.product-site.example/robomaster-ep/downloads",
				};
				m_urlDict.Add (BRIRERELServerURL.RoboAcademyBlockGuide_EDU, urlInfo);

				//AfterSale
				urlInfo = new URLInfo {
					//调试服URL
					DebugURL = "https://www.product-site.example/support/product/robomaster-s1",
					//release正式服URL
					ReleaseURL = "https://www.product-site.example/support/product/robomaster-s1",
				};
				// All three locales are registered with empty strings. A lookup by any of these
				// locales finds an entry, but the entry adds nothing to the base.
				urlInfo.Extras.Add (LocaleController.ZH_ZH_LANGUAGE, "");
				urlInfo.Extras.Add (LocaleController.EN_US_LANGUAGE, "");
				urlInfo.Extras.Add (LocaleController.JA_JP_LANGUAGE, "");
				m_urlDict.Add (BRIRERELServerURL.AfterSaleProductSupport, urlInfo);

				urlInfo = new URLInfo {
					//调试服URL
					DebugURL = "https://www.product-site.example/support/product/robomaster-ep",
					//release正式服URL
					ReleaseURL = "https://www.product-site.example/support/product/robomaster-ep",
				};
				urlInfo.Extras.Add (LocaleController.ZH_ZH_LANGUAGE, "");
				urlInfo.Extras.Add (LocaleController.EN_US_LANGUAGE, "");
				urlInfo.Extras.Add (LocaleController.JA_JP_LANGUAGE, "");
				m_urlDict.Add (BRIRERELServerURL.AfterSaleProductSupport_EDU, urlInfo);

				// The fix-support pair shares identical strings and identical extras. Only the key
				// tells the two apart.
				urlInfo = new URLInfo {
					//调试服URL
					DebugURL = "https://repair.example/repair/index",
					//release正式服URL
					ReleaseURL = "https://repair.example/repair/index",
				};
				// Unlike the file-name extras above, these extras are query strings that begin
				// with a question mark, so the base is used exactly as written, with no trailing
				// slash.
				urlInfo.Extras.Add (LocaleController.ZH_ZH_LANGUAGE, "?lang=cn");
				urlInfo.Extras.Add (LocaleController.EN_US_LANGUAGE, "?lang=en");
				urlInfo.Extras.Add (LocaleController.JA_JP_LANGUAGE, "?lang=jp");
				m_urlDict.Add (BRIRERELServerURL.AfterSaleFixSupport, urlInfo);

				// The _EDU copy repeats the plain key's base and query-string extras exactly.
				urlInfo = new URLInfo {
					//调试服URL
					DebugURL = "https://repair.example/repair/index",
					//release正式服URL
					ReleaseURL = "https://repair.example/repair/index",
				};
				urlInfo.Extras.Add (LocaleController.ZH_ZH_LANGUAGE, "?lang=cn");
				urlInfo.Extras.Add (LocaleController.EN_US_LANGUAGE, "?lang=en");
				urlInfo.Extras.Add (LocaleController.JA_JP_LANGUAGE, "?lang=jp");
				m_urlDict.Add (BRIRERELServerURL.AfterSaleFixSupport_EDU, urlInfo);

				urlInfo = new URLInfo {
					//调试服URL
					DebugURL = "https://www.product-site.example/robomaster-s1/downloads",
					//release正式服URL
					ReleaseURL = "https://www.product-site.example/robomaster-s1/downloads",
				};
				urlInfo.Extras.Add (LocaleController.ZH_ZH_LANGUAGE, "");
				urlInfo.Extras.Add (LocaleController.EN_US_LANGUAGE, "");
				urlInfo.Extras.Add (LocaleController.JA_JP_LANGUAGE, "");
				m_urlDict.Add (BRIRERELServerURL.AfterSaleInstruction, urlInfo);

				urlInfo = new URLInfo {
					//调试服URL
					DebugURL = "https://www.product-site.example/robomaster-ep/downloads",
					//release正式服URL
					ReleaseURL = "https://www.product-site.example/robomaster-ep/downloads",
				};
				urlInfo.Extras.Add (LocaleController.ZH_ZH_LANGUAGE, "");
				urlInfo.Extras.Add (LocaleController.EN_US_LANGUAGE, "");
				urlInfo.Extras.Add (LocaleController.JA_JP_LANGUAGE, "");
				m_urlDict.Add (BRIRERELServerURL.AfterSaleInstruction_EDU, urlInfo);

				urlInfo = new URLInfo {
					//调试服URL
					DebugURL = "https://www.product-site.example/robomaster-s1/downloads",
					//release正式服URL
					ReleaseURL = "https://www.product-site.example/robomaster-s1/downloads",
				};
				urlInfo.Extras.Add (LocaleController.ZH_ZH_LANGUAGE, "");
				urlInfo.Extras.Add (LocaleController.EN_US_LANGUAGE, "");
				urlInfo.Extras.Add (LocaleController.JA_JP_LANGUAGE, "");
				m_urlDict.Add (BRIRERELServerURL.AfterSaleMarkerDownload, urlInfo);

				urlInfo = new URLInfo {
					//调试服URL
					DebugURL = "https://www.product-site.example/robomaster-ep/downloads",
					//release正式服URL
					ReleaseURL = "https://www.product-site.example/robomaster-ep/downloads",
				};
				urlInfo.Extras.Add (LocaleController.ZH_ZH_LANGUAGE, "");
				urlInfo.Extras.Add (LocaleController.EN_US_LANGUAGE, "");
				urlInfo.Extras.Add (LocaleController.JA_JP_LANGUAGE, "");
				m_urlDict.Add (BRIRERELServerURL.AfterSaleMarkerDownload_EDU, urlInfo);

				// Another entry with empty bases. The complete per-locale links are in the extras
				// below.
				urlInfo = new URLInfo {
					//调试服URL
					DebugURL = "",
					//release正式服URL
					ReleaseURL = "",
				};
				// The Japanese link points at a different host and carries its own query
				// parameters, so the extras do not all follow one template.
				urlInfo.Extras.Add (LocaleController.ZH_ZH_LANGUAGE, "https://repair.example/EchatRobotWeb/cn/ECHATROBOT/echat?pro=robomaster");
				urlInfo.Extras.Add (LocaleController.EN_US_LANGUAGE, "https://repair.example/EchatRobotWeb/en/ECHATROBOT/echat?pro=robomaster");
				urlInfo.Extras.Add (LocaleController.JA_JP_LANGUAGE, "https://chat-jp.example/visitor/support/chat.html?companyId=37&echatTag=JP_RoboMaster_S1&lan=ja");
				m_urlDict.Add (BRIRERELServerURL.AfterSaleOnlineService, urlInfo);

				urlInfo = new URLInfo {
					//调试服URL
					DebugURL = "",
					//release正式服URL
					ReleaseURL = "",
				};
				urlInfo.Extras.Add (LocaleController.ZH_ZH_LANGUAGE, "https://repair.example/EchatRobotWeb/cn/ECHATROBOT/echat?pro=robomaster");
				// This is the only registration with ZH_TW_LANGUAGE. It gives this entry four
				// locales, while every other entry that has extras has three.
				urlInfo.Extras.Add (LocaleController.ZH_TW_LANGUAGE, "https://repair.example/EchatRobotWeb/zh-tw/ECHATROBOT/echat?pro=robomaster");
				urlInfo.Extras.Add (LocaleController.EN_US_LANGUAGE, "https://repair.example/EchatRobotWeb/en/ECHATROBOT/echat?pro=robomaster");
				urlInfo.Extras.Add (LocaleController.JA_JP_LANGUAGE, "https://chat-en.example/visitor/support/chat.html?companyId=26&echatTag=JP_RoboMaster_S1&lan=ja");
				m_urlDict.Add (BRIRERELServerURL.AfterSaleOnlineService_EDU, urlInfo);

				urlInfo = new URLInfo {
					//调试服URL
					DebugURL = "https://www.product-site.example/cn/robomaster-s1/video",
					//release正式服URL
					ReleaseURL = "https://www.product-site.example/cn/robomaster-s1/video",
				};
				urlInfo.Extras.Add (LocaleController.ZH_ZH_LANGUAGE, "");
				urlInfo.Extras.Add (LocaleController.EN_US_LANGUAGE, "");
				urlInfo.Extras.Add (LocaleController.JA_JP_LANGUAGE, "");
				m_urlDict.Add (BRIRERELServerURL.AfterSaleTeachingVideos, urlInfo);

				urlInfo = new URLInfo {
					//调试服URL
					DebugURL = "https://www.product-site.example/robomaster-ep/video",
					//release正式服URL
					ReleaseURL = "https://www.product-site.example/robomaster-ep/video",
				};
				urlInfo.Extras.Add (LocaleController.ZH_ZH_LANGUAGE, "");
				urlInfo.Extras.Add (LocaleController.EN_US_LANGUAGE, "");
				urlInfo.Extras.Add (LocaleController.JA_JP_LANGUAGE, "");
				m_urlDict.Add (BRIRERELServerURL.AfterSaleTeachingVideos_EDU, urlInfo);

				urlInfo = new URLInfo {
					//调试服URL
					DebugURL = "",
					//release正式服URL
					ReleaseURL = "",
				};
				// The English and Japanese extras hold the same link, so only the Chinese locale
				// leads to a different forum.
				urlInfo.Extras.Add (LocaleController.ZH_ZH_LANGUAGE, "https://bbs.example/forum.php?mod=forumdisplay&fid=2&filter=typeid&typeid=322");
				urlInfo.Extras.Add (LocaleController.EN_US_LANGUAGE, "https://forum.example/forum.php?mod=forumdisplay&fid=129&filter=typeid&typeid=702");
				urlInfo.Extras.Add (LocaleController.JA_JP_LANGUAGE, "https://forum.example/forum.php?mod=forumdisplay&fid=129&filter=typeid&typeid=702");
				m_urlDict.Add (BRIRERELServerURL.AfterSaleForum, urlInfo);

				urlInfo = new URLInfo {
					//调试服URL
					DebugURL = "",
					//release正式服URL
					ReleaseURL = "",
				};
				urlInfo.Extras.Add (LocaleController.ZH_ZH_LANGUAGE, "https://bbs.example/forum.php?mod=forumdisplay&fid=2&filter=typeid&typeid=322");
				urlInfo.Extras.Add (LocaleController.EN_US_LANGUAGE, "https://forum.example/forum.php?mod=forumdisplay&fid=129&filter=typeid&typeid=702");
				urlInfo.Extras.Add (LocaleController.JA_JP_LANGUAGE, "https://forum.example/forum.php?mod=forumdisplay&fid=129&filter=typeid&typeid=702");
				m_urlDict.Add (BRIRERELServerURL.AfterSaleForum_EDU, urlInfo);

				//问卷调查
				urlInfo = new URLInfo {
					//debug调试服URL（只在开发时使用）
					DebugURL = "https://games-dev.example/api",
					//release正式服URL
					ReleaseURL = "https://games.example/api",
				};
				// Debug and release differ in host only. The path is the same on both.
				m_urlDict.Add (BRIRERELServerURL.Questionnaire, urlInfo);

				//游戏及编程用户成长积分上报
				urlInfo = new URLInfo {
					//debug调试服URL（只在开发时使用）
					DebugURL = "https://staging-api.example/api/v2/user/score",
					//release正式服URL
					ReleaseURL = "https://api.service.example/api/v2/user/score",
				};
				// Update, get and delete score are three keys with identical debug and release
				// strings. GetURLInfo returns the same text for all three, so anything that tells
				// these operations apart is not in this table.
				m_urlDict.Add (BRIRERELServerURL.BRIRERELServiceUserUpdateScore, urlInfo);

				//查询游戏及编程用户成长积分
				urlInfo = new URLInfo {
					//debug调试服URL（只在开发时使用）
					DebugURL = "https://staging-api.example/api/v2/user/score",
					//release正式服URL
					ReleaseURL = "https://api.service.example/api/v2/user/score",
				};
				// Each key still gets its own URLInfo instance even though the strings match the
				// update-score entry.
				m_urlDict.Add (BRIRERELServerURL.BRIRERELServiceUserGetScore, urlInfo);

				//查询游戏及编程用户周榜累计积分和排名
				urlInfo = new URLInfo {
					//debug调试服URL（只在开发时使用）
					DebugURL = "https://staging-api.example/api/v2/rank/user",
					//release正式服URL
					ReleaseURL = "https://api.service.example/api/v2/rank/user",
				};
				m_urlDict.Add (BRIRERELServerURL.BRIRERELServiceUserGetRank, urlInfo);

				//查询游戏及编程用户周榜Top积分链表
				urlInfo = new URLInfo {
					//debug调试服URL（只在开发时使用）
					DebugURL = "https://staging-api.example/api/v2/rank/top_rank",
					//release正式服URL
					ReleaseURL = "https://api.service.example/api/v2/rank/top_rank",
				};
				m_urlDict.Add (BRIRERELServerURL.BRIRERELServiceUserGetTopRank, urlInfo);

				//删除游戏及编程用户积分
				urlInfo = new URLInfo {
					//debug调试服URL（只在开发时使用）
					DebugURL = "https://staging-api.example/api/v2/user/score",
					//release正式服URL
					ReleaseURL = "https://api.service.example/api/v2/user/score",
				};
				// This is the last registration. Because Load runs only once per instance, any
				// entry added below this line must sit inside the same null-check block to be
				// reachable through GetURLInfo.
				m_urlDict.Add (BRIRERELServerURL.BRIRERELServiceUserDeleteScore, urlInfo);
			}
		}
	}
}
