/*
 * Drives the account screen, which has a profile page, an edit-profile page and a rank
 * ("masterboard") page, and keeps them in step with account, growth and native-screenshot
 * services. Awake caches widgets, registers event handlers, builds the 100 rank rows by cloning
 * the first row and hooks screenshot tracking; OnDestroy undoes each of those registrations. Start
 * fills the profile and growth statistics from cached data and asks for the rank data of type 0.
 * Choosing a rank type always goes through OnConfirmRankType, which shows a loading state and
 * fires a self-rank request and a top-rank request whose callbacks fill the rank page. The
 * callbacks test whether the view still exists, because they can arrive after it has been
 * destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Base.AppService;
using Base.TOOL;
using COMMON;
using BRIREREL;
using BRIREREL.Base.Service;
using BRIREREL.Foundations;
using UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngineEx;
using Object = UnityEngine.Object;

namespace Module.Account.View
{
    public class ViewAccount : UIView
    {
        /// <summary>
        /// Profile-page widgets, looked up once by path in InitUI; the methods below assume these
        /// paths exist in the prefab.
        /// </summary>
        private Text             nickNameText;
        private Image            avatarImage;
        private Image            countryRegionFlagImage;
        private Text             genderText;

        /// <summary>
        /// Rank-page copies of the same player info; UpdateProfileUI writes the name, avatar and
        /// flag to both sets so the two pages never disagree.
        /// </summary>
        private Text  nickNameTextRankPage;
        private Image avatarImageRankPage;
        private Image countryRegionFlagImageRankPage;
        /// <summary>
        /// Page name reported with screenshot analytics; switches between "account_page" and
        /// "masterboard_page" as the rank page is shown or hidden.
        /// </summary>
        private string CurrentPageName;
        /// <summary>
        /// 1-based position of the player in the latest top-rank reply, used to highlight the
        /// player's row and to scroll the list to it.
        /// </summary>
        private long selfRank;
        /// <summary>
        /// Rank type shown on the rank page. It is set only by OnConfirmRankType and read by the
        /// self-rank callback, so that callback always describes the latest selection.
        /// </summary>
        private UserGrowthDataType currentSelectedDataID;
        /// <summary>
        /// Number of rank rows built in Awake and filled by the top-rank callback; rows are named
        /// RankCell1 to RankCell100.
        /// </summary>
        private readonly int TopNum = 100;
        /// <summary>
        /// Highest rank still shown as a number in the self-rank description; ranks above it get a
        /// generic text.
        /// </summary>
        private readonly int ShowRankNum = 10000;

        #region Subview function

        void Awake()
        {
            // InitUI must run before any event can fire, because the profile-update handler writes
            // to the widgets it caches.
            InitUI();
            // EventMachine
            EventMachine.Register(AccountEvent.User_Logout,        OnUserLogout);
            // Each of these registrations is matched by an Unregister in OnDestroy; a handler left
            // registered would keep calling into a destroyed view.
            EventMachine.Register(AccountEvent.User_UpdateProfile, OnUserUpdateProfile);
            EventMachine.Register(CommonEventID.Event_Logic_StateEnter, OnLogicStateChange);

            // Paired with HideResidentMessage(false) in OnDestroy, so the resident message stays
            // hidden only while this view exists.
            Toast.HideResidentMessage(true);

            // Profile refresh is delayed by the coroutine instead of being called here.
            StartCoroutine(IQueryUserProfile());

            //Init RankCell
            GameObject rankCell1Obj = base.transform.Find("RankPage/RightPanel/RankPanel/DataList/Viewport/Content/RankCell1").gameObject;
            // RankCell1 is the template for every other row; it stays hidden until the top-rank
            // reply has data for it.
            rankCell1Obj.SetActive(false);

            Text regionNameText = base.transform.Find("RankPage/RightPanel/RankPanel/TopPanel/Head/RegionNameText").GetComponent<Text>();
            // The heading combines the localized region label with a fixed "/ID" suffix.
            regionNameText.text = Languages.GetTextByKey("growth_masterboard_area") + "/ID";

            // Two row colours alternate: odd indexes from 3 on get the first, even indexes the
            // second; RankCell1 keeps the colour it has in the prefab.
            Color RankCellBGColor1 = new Color(18f / 255f, 40f / 255f, 61f / 255f);
            Color RankCellBGColor2 = new Color(11f / 255f, 23f / 255f, 36f / 255f);
            // Clones start at 2 because RankCell1 already exists, giving exactly TopNum rows in
            // the same parent, in order.
            for (int index = 2; index <= TopNum; index++)
            {
                GameObject rankCellObj = Instantiate(rankCell1Obj,rankCell1Obj.transform.parent);
                rankCellObj.name = "RankCell" + index;

                // Example: RankCell4 is even and gets the darker RankCellBGColor2; RankCell5 gets
                // RankCellBGColor1.
                if (index % 2 == 1)
                {
                    rankCellObj.GetComponent<Image>().color = RankCellBGColor1;
                }
                else
                {
                    rankCellObj.GetComponent<Image>().color = RankCellBGColor2;
                }

                // Rows 2 and 3 start with the second and third medal images and no rank text;
                // later rows show their index as text. The top-rank callback sets these again from
                // the rank each entry carries.
                if (index == 2)
                {
                    rankCellObj.transform.Find("RankImage/RankImage1").gameObject.SetActive(false);
                    rankCellObj.transform.Find("RankImage/RankImage2").gameObject.SetActive(true);
                    rankCellObj.transform.Find("RankImage/RankImage3").gameObject.SetActive(false);

                    rankCellObj.transform.Find("RankText").gameObject.SetActive(false);
                }
                else if (index == 3)
                {
                    rankCellObj.transform.Find("RankImage/RankImage1").gameObject.SetActive(false);
                    rankCellObj.transform.Find("RankImage/RankImage2").gameObject.SetActive(false);
                    rankCellObj.transform.Find("RankImage/RankImage3").gameObject.SetActive(true);

                    rankCellObj.transform.Find("RankText").gameObject.SetActive(false);
                }
                else
                {
                    rankCellObj.transform.Find("RankImage/RankImage1").gameObject.SetActive(false);
                    rankCellObj.transform.Find("RankImage/RankImage2").gameObject.SetActive(false);
                    rankCellObj.transform.Find("RankImage/RankImage3").gameObject.SetActive(false);
                    rankCellObj.transform.Find("RankText").gameObject.SetActive(true);
                    rankCellObj.transform.Find("RankText").GetComponent<Text>().text = index + "";
                }

                // Clones stay hidden until the top-rank reply assigns them an entry.
                rankCellObj.gameObject.SetActive(false);
            }

            // The screen opens on the profile page, so screenshots are reported under this name
            // until the rank page is shown.
            CurrentPageName = "account_page";
            //Screenshot listen
            BRIRERELControllerManager.Instance().GetNativeController().ListenUserTakeScreenshot(true);
            // Screenshot listening is switched on and the handler added here; OnDestroy switches
            // it off and removes the handler.
            BRIRERELControllerManager.Instance().GetNativeController().OnUserTakeScreenshot += OnUserTakeScreenshot;

            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            dictionary.Add("type", "view_account");
            // Reports that the account screen was opened, using the same analytic event name as
            // the edit-profile and masterboard pages but a different "type".
            EventMachine.SendEvent(CommonEventID.Event_AnalyticEventWithDict, "rm_app_masterboard_page_view", dictionary);
        }

        void Start()
        {
            // Runs after Awake has cached the widgets; the profile and statistics come from
            // caches, so they can be shown at once without waiting for a reply.
            UpdateProfileUI();
            UpdateProfilePageDataInfoUI();
            // Type 0 is loaded so the rank page has data before it is first opened; ShowRankPage
            // later requests the current type again.
            OnConfirmRankType(0);
        }

        void OnDestroy()
        {
            // Must list exactly the events registered in Awake with the same handlers, or the
            // remaining ones would fire on a destroyed object.
            EventMachine.Unregister(AccountEvent.User_Logout,        OnUserLogout);
            EventMachine.Unregister(AccountEvent.User_UpdateProfile, OnUserUpdateProfile);
            EventMachine.Unregister(CommonEventID.Event_Logic_StateEnter, OnLogicStateChange);

            BRIRERELControllerManager.Instance().GetNativeController().ListenUserTakeScreenshot(false);
            BRIRERELControllerManager.Instance().GetNativeController().OnUserTakeScreenshot -= OnUserTakeScreenshot;

            Toast.HideResidentMessage(false);
        }
        
        /// <summary>
        /// Waits half a second, then asks the account service for the user profile; the success and
        /// error callbacks take no action.
        /// </summary>
        private IEnumerator IQueryUserProfile()
        {
            yield return new WaitForSeconds(0.5f);
            AppServiceAccountManager.queryUserProfile((response) =>
            {

            }, (error) =>
            {
      
            });
        }

        /// <summary>
        /// Fails with an exception at the first path missing from the prefab, since GetComponent is
        /// called on each Find result without a check.
        /// </summary>
        void InitUI()
        {
            nickNameText = transform.Find("ProfilePage/LeftPanel/NickNameText").GetComponent<Text>();
            avatarImage = transform.Find("ProfilePage/LeftPanel/Avatar/AvatarImage").GetComponent<Image>();
            countryRegionFlagImage = transform.Find("ProfilePage/LeftPanel/InfoList/Viewport/Content/Area/flagImage").GetComponent<Image>();


            nickNameTextRankPage = transform.Find("RankPage/LeftPanel/NickNameText").GetComponent<Text>();
            avatarImageRankPage = transform.Find("RankPage/LeftPanel/Avatar/AvatarImage").GetComponent<Image>();
            countryRegionFlagImageRankPage = transform.Find("RankPage/LeftPanel/flagImage").GetComponent<Image>();

            genderText = transform.Find("ProfilePage/LeftPanel/InfoList/Viewport/Content/Gender/text").GetComponent<Text>();
        }

        /// <summary>
        /// Called at start and on every profile update. It writes the name, avatar, flag and gender
        /// to both the profile and rank pages, falling back to defaults when data is missing.
        /// </summary>
        void UpdateProfileUI()
        {
            var    userName    = AccountManager.Instance.GetCurrentUserName();
            var    userAvatar  = AccountManager.Instance.GetCurrentUserAvatarId();
            var    gender      = AccountManager.Instance.GetCurrentUserSex();
            string countryCode = BRIRERELCountryCodeManager.defaultManager().CountryCode;

            // set default value
            if (string.IsNullOrEmpty(userName))
            {
                userName = "NONE";
            }

            // A negative avatar id is clamped to 0, so the path becomes "UIs/head0".
            if (userAvatar < 0)
            {
                userAvatar = 0;
            }

            // Flag sprites are looked up by lower-case country code, e.g. a code "US" loads
            // "UIs/flags/us".
            countryCode = countryCode.ToLower();

            // update local ui
            nickNameText.text = userName;
            nickNameTextRankPage.text = userName;

            // update avatar
            var avatarSprite = Resources.Load<Sprite>("UIs/head" + userAvatar);
            // When no avatar sprite exists for the id, both images keep whatever sprite they
            // already showed.
            if (avatarSprite != null)
            {
                avatarImage.sprite = avatarSprite;
                avatarImageRankPage.sprite = avatarSprite;
            }

            // update flag
            var flag = Resources.Load<Sprite>("UIs/flags/" + countryCode);
            // With no flag sprite for the country, both flag images are hidden and cleared instead
            // of showing a stale flag.
            if (flag != null)
            {
                countryRegionFlagImage.SetActive(true);
                countryRegionFlagImage.sprite = flag;

                countryRegionFlagImageRankPage.SetActive(true);
                countryRegionFlagImageRankPage.sprite = flag;
            }
            else
            {
                countryRegionFlagImage.SetActive(false);
                countryRegionFlagImage.sprite = null;

                countryRegionFlagImageRankPage.SetActive(false);
                countryRegionFlagImageRankPage.sprite = null;
            }

            genderText.text = AccountManager.Instance.GetGenderTextInLanguage(gender);
        }

        /// <summary>
        /// Fills the six statistic cells of the profile page from the growth cache, choosing units
        /// and formats so the numbers stay short.
        /// </summary>
        void UpdateProfilePageDataInfoUI()
        {
            Transform DataInfoUIRoot = base.transform.Find("ProfilePage/RightPanel/DataList/Viewport/Content");

            //Update Driving Mileage
            long drivingMileageData = BRIRERELUserGrowthManger.defaultManager().GetUserGrowthDataFromCache(UserGrowthDataType.DrivingMileage);
            // Mileage is treated as metres: up to 10000 it is shown as a whole number of metres;
            // above that it is shown in kilometres with two decimals, e.g. 25000 becomes "25.00".
            if (drivingMileageData <= 10000)
            {
                DataInfoUIRoot.Find("MileageCell/TittleText").GetComponent<Text>().text = Languages.GetTextByKey(
                    "growth_masterboard_drive_mileage") + "(" + Languages.GetTextByKey(
                    "growth_masterboard_meter") + ")";
                DataInfoUIRoot.Find("MileageCell/NumText").GetComponent<Text>().text = drivingMileageData + "";
            }
            else
            {
                DataInfoUIRoot.Find("MileageCell/TittleText").GetComponent<Text>().text = Languages.GetTextByKey(
                    "growth_masterboard_drive_mileage") + "(" + Languages.GetTextByKey(
                    "growth_masterboard_kilometer") + ")";

                float KillerNum = drivingMileageData * 1.0f / 1000.0f;
                string KillerNumStr = KillerNum.ToString("0.00");
                DataInfoUIRoot.Find("MileageCell/NumText").GetComponent<Text>().text = KillerNumStr;
            }

            //Update Driving Time
            long drivingTimeData = BRIRERELUserGrowthManger.defaultManager().GetUserGrowthDataFromCache(UserGrowthDataType.DrivingDuration);
            // Durations are treated as seconds: up to 36000 (ten hours) they are shown in minutes,
            // e.g. 36000 gives "600.00"; above that in hours, e.g. 45000 gives "12.50".
            if (drivingTimeData <= 36000)
            {
                DataInfoUIRoot.Find("DrivingTimeCell/TittleText").GetComponent<Text>().text = Languages.GetTextByKey(
                    "growth_masterboard_drive_duration") + "(" + Languages.GetTextByKey(
                    "growth_masterboard_minute") + ")";
                float minNum = drivingTimeData * 1.0f / 60.0f;
                string minNumStr = minNum.ToString("0.00");
                DataInfoUIRoot.Find("DrivingTimeCell/NumText").GetComponent<Text>().text = minNumStr;
            }
            else
            {
                DataInfoUIRoot.Find("DrivingTimeCell/TittleText").GetComponent<Text>().text = Languages.GetTextByKey(
                    "growth_masterboard_drive_duration") + "(" + Languages.GetTextByKey(
                    "growth_masterboard_hour") + ")";
                float minNum = drivingTimeData * 1.0f / 3600.0f;
                string minNumStr = minNum.ToString("0.00");
                DataInfoUIRoot.Find("DrivingTimeCell/NumText").GetComponent<Text>().text = minNumStr;
            }

            //Update Code Num
            DataInfoUIRoot.Find("CodeCell/TittleText").GetComponent<Text>().text = Languages.GetTextByKey(
                "growth_masterboard_run_code") + "(" + Languages.GetTextByKey(
                "growth_masterboard_line") + ")";
            // Line counts are shortened by ConvertLongToString, e.g. 2500 becomes "2.50k".
            DataInfoUIRoot.Find("CodeCell/NumText").GetComponent<Text>().text = ConvertLongToString(BRIRERELUserGrowthManger.defaultManager().GetUserGrowthDataFromCache(UserGrowthDataType.WriteCodeLineNumber));

            //Update Code Time
            long CodeTimeData = BRIRERELUserGrowthManger.defaultManager().GetUserGrowthDataFromCache(UserGrowthDataType.CodeDuration);
            // Uses the same ten-hour cut-off and minute/hour units as the driving time above.
            if (CodeTimeData <= 36000)
            {
                DataInfoUIRoot.Find("CodeTimeCell/TittleText").GetComponent<Text>().text = Languages.GetTextByKey(
                    "growth_masterboard_code_duration") + "(" + Languages.GetTextByKey(
                    "growth_masterboard_minute") + ")";
                float minNum = CodeTimeData * 1.0f / 60.0f;
                string minNumStr = minNum.ToString("0.00");
                DataInfoUIRoot.Find("CodeTimeCell/NumText").GetComponent<Text>().text = minNumStr;
            }
            else
            {
                DataInfoUIRoot.Find("CodeTimeCell/TittleText").GetComponent<Text>().text = Languages.GetTextByKey(
                    "growth_masterboard_code_duration") + "(" + Languages.GetTextByKey(
                    "growth_masterboard_hour") + ")";
                float minNum = CodeTimeData * 1.0f / 3600.0f;
                string minNumStr = minNum.ToString("0.00");
                DataInfoUIRoot.Find("CodeTimeCell/NumText").GetComponent<Text>().text = minNumStr;
            }

            //Update Master road
            DataInfoUIRoot.Find("RoadToMasteryCell/TittleText").GetComponent<Text>().text = Languages.GetTextByKey(
               "growth_masterboard_master_road_complete_level") + "(" + Languages.GetTextByKey(
               "growth_masterboard_level") + ")";

            DataInfoUIRoot.Find("RoadToMasteryCell/NumText").GetComponent<Text>().text = ConvertLongToString(BRIRERELUserGrowthManger.defaultManager().GetUserGrowthDataFromCache(UserGrowthDataType.MasterRoadCompleteLevel));

            //Update Target practice
            DataInfoUIRoot.Find("TargetPracticeCell/TittleText").GetComponent<Text>().text = Languages.GetTextByKey(
               "growth_masterboard_challenge_shoot") + "(" + Languages.GetTextByKey(
               "growth_masterboard_score") + ")";

            DataInfoUIRoot.Find("TargetPracticeCell/NumText").GetComponent<Text>().text = ConvertLongToString(BRIRERELUserGrowthManger.defaultManager().GetUserGrowthDataFromCache(UserGrowthDataType.ChallengeTargetPracticeScore));
        }

        /// <summary>
        /// Callback for the self-rank request. It fills the left panel of the rank page and the
        /// score-type heading for currentSelectedDataID, reading value and rank from the growth
        /// caches.
        /// </summary>
        private void UpdateRankPageDataInfoUI(GetUserGrowthDataSelfRankReturnEntity entity)
        {
            // Unity's overloaded equality makes this true once the view has been destroyed; the
            // reply can arrive after the screen is closed.
            if (this == null)
            {
                return;
            }

            // The type is read from the field, so it always matches the latest OnConfirmRankType
            // call.
            UserGrowthDataType dataID = currentSelectedDataID;

            Transform InfoListRoot = transform.Find("RankPage/LeftPanel/InfoList/Viewport/Content");
            Text TittleText = InfoListRoot.Find("Data/TittleText").GetComponent<Text>();
            Image IconImage = InfoListRoot.Find("Data/IconImage").GetComponent<Image>();
            Text DataText = InfoListRoot.Find("Data/NumText").GetComponent<Text>();
            Text DescText = InfoListRoot.Find("Desc/text").GetComponent<Text>();

            Image DataTypeImage = transform.Find("RankPage/RightPanel/RankPanel/TopPanel/Head/ScoreTypeText/IconImage").GetComponent<Image>();
            Text DataTypeText = transform.Find("RankPage/RightPanel/RankPanel/TopPanel/Head/ScoreTypeText").GetComponent<Text>();
          
            // Icons are named after the enum member, e.g. "UIs/ic-ranking-DrivingMileage"; the
            // same sprite is used in the left panel and in the list heading.
            Sprite iconSprite = Resources.Load<Sprite>("UIs/ic-ranking-" + dataID.ToString());
            IconImage.sprite = iconSprite;
            DataTypeImage.sprite = Resources.Load<Sprite>("UIs/ic-ranking-" + dataID.ToString());

            //Update Data
            long rankNum = BRIRERELUserGrowthManger.defaultManager().GetUserGrowthDataRankFromCache(dataID);

            // Three cases: rank up to 100 is inserted into the text in the highlight colour, up to
            // 10000 in white, and above that a text without a number is used. A rank of 0 or below
            // also takes the first case.
            if (rankNum <= TopNum)
            {
                DescText.text = Languages.GetTextByKey("growth_masterboard_rank_in_100_desc").Replace("XXX", "<color=#2fd2ebff>" + rankNum + "</color>");
            }
            else if (rankNum <= ShowRankNum)
            {
                DescText.text = Languages.GetTextByKey("growth_masterboard_rank_in_10000_desc").Replace("XXX","<color=#ffffff>" + rankNum + "</color>");
            }
            else
            {
                DescText.text = Languages.GetTextByKey("growth_masterboard_rank_out_10000_desc");
            }


            // Unlike the profile page, durations are always shown in minutes here and other values
            // unshortened; a type without a case leaves the title and value unchanged.
            switch (dataID)
            {
                case UserGrowthDataType.DrivingMileage:
                    TittleText.text = Languages.GetTextByKey("growth_masterboard_drive_mileage") + "(" + Languages.GetTextByKey("growth_masterboard_meter") + ")";
                    DataText.text = BRIRERELUserGrowthManger.defaultManager().GetUserGrowthDataFromCache(dataID).ToString();
                    break;

                case UserGrowthDataType.DrivingDuration:
                    TittleText.text = Languages.GetTextByKey("growth_masterboard_drive_duration") + "(" + Languages.GetTextByKey("growth_masterboard_minute") + ")";

                    float driveMinute = BRIRERELUserGrowthManger.defaultManager().GetUserGrowthDataFromCache(dataID) * 1.0f / 60.0f;
                    string driveMinuteStr = driveMinute.ToString("0.00");
                    DataText.text = driveMinuteStr;
                    break;

                case UserGrowthDataType.WriteCodeLineNumber:
                    TittleText.text = Languages.GetTextByKey("growth_masterboard_run_code") + "(" + Languages.GetTextByKey("growth_masterboard_line") + ")";
                    DataText.text = BRIRERELUserGrowthManger.defaultManager().GetUserGrowthDataFromCache(dataID).ToString();
                    break;

                case UserGrowthDataType.CodeDuration:
                    TittleText.text = Languages.GetTextByKey("growth_masterboard_code_duration") + "(" + Languages.GetTextByKey("growth_masterboard_minute") + ")";

                    float codeMinute = BRIRERELUserGrowthManger.defaultManager().GetUserGrowthDataFromCache(dataID) * 1.0f / 60.0f;
                    string codeMinuteStr = codeMinute.ToString("0.00");
                    DataText.text = codeMinuteStr;
                    break;

                case UserGrowthDataType.ChallengeTargetPracticeScore:
                    TittleText.text = Languages.GetTextByKey("growth_masterboard_challenge_shoot") + "(" + Languages.GetTextByKey("growth_masterboard_score") + ")";
                    DataText.text = BRIRERELUserGrowthManger.defaultManager().GetUserGrowthDataFromCache(dataID).ToString();
                    break;

                case UserGrowthDataType.MasterRoadCompleteLevel:
                    TittleText.text = Languages.GetTextByKey("growth_masterboard_master_road_complete_level") + "(" + Languages.GetTextByKey("growth_masterboard_level") + ")";
                    DataText.text = BRIRERELUserGrowthManger.defaultManager().GetUserGrowthDataFromCache(dataID).ToString();
                    break;
            }

            // The list heading repeats the title just set, so both always name the same score
            // type.
            DataTypeText.text = TittleText.text;
        }

        #endregion


        #region Observe Event

        /// <summary>
        /// On logout the account view is closed first, then the logic layer is told to log out.
        /// </summary>
        private void OnUserLogout(params object[] args)
        {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_Account);
            EventMachine.SendEvent(CommonEventID.Event_Logic_Logout);
        }

        private void OnUserUpdateProfile(params object[] args)
        {
            UpdateProfileUI();
        }
        
        /// <summary>
        /// Any logic state change closes the account view; the arguments are not examined.
        /// </summary>
        private void OnLogicStateChange(params object[] args)
        {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_Account);
        }

        #endregion


        #region UIElement Events
        
        public void OnCloseButtonClick()
        {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_Account);
        }

        /// <summary>
        /// Only hides the rank page; its rows and requests are left as they are, and the page name
        /// goes back so screenshots are reported against the profile page.
        /// </summary>
        public void OnRankPageBackButtonClick()
        {
            transform.Find("RankPage").gameObject.SetActive(false);
            CurrentPageName = "account_page";
        }

        /// <summary>
        /// Asks for confirmation; only the confirm callback logs out and shows the success toast,
        /// and the cancel callback is null.
        /// </summary>
        public void OnLogoutButtonClick()
        {
            InfoShow.ShowSelectPrompt(Languages.GetTextByKey("account_logout_popup_title"), () =>
            {
                AppServiceAccountManager.logout();
                Toast.MakeMessage(Languages.GetTextByKey("account_logout_topbar_btn"), ToastSheme.Sucess);
            }, null, Languages.GetTextByKey("common_popup_title_tip"),
                Languages.GetTextByKey("common_cancel"),
                Languages.GetTextByKey("account_logout_topbar_btn"));
        }

        public void OnEditProfileButtonClick()
        {
            transform.Find("EditProfilePage").gameObject.SetActive(true);

            // Reported under the same page-view event as the other pages, with type
            // "view_edit_profile".
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            dictionary.Add("type", "view_edit_profile");
            EventMachine.SendEvent(CommonEventID.Event_AnalyticEventWithDict, "rm_app_masterboard_page_view", dictionary);
        }

        /// <summary>
        /// The rank page is gated by the "MasteryTracker" setting in the "System" section. Once the
        /// player agrees in the privacy prompt, the setting is stored as true and saved to XML, so
        /// later clicks open the page directly.
        /// </summary>
        public void OnMasterButtonClick()
        {
            if (COMMON.SettingManager.GetValue<bool>("System", "MasteryTracker"))
            {
                ShowRankPage();
            }
            else
            {
                InfoShow.ShowSelectPrompt(Languages.GetTextByKey("growth_masterboard_privacy_popup_content"), () =>
                {
                    COMMON.SettingManager.SetValue(true, "System", "MasteryTracker");
                    COMMON.SettingManager.SaveSettingToXML();
                    ShowRankPage();
                }, null, null,
                    Languages.GetTextByKey("growth_masterboard_privacy_popup_disagree"),
                    Languages.GetTextByKey("growth_masterboard_privacy_popup_agree"));
            }
        }

        /// <summary>
        /// Requests the current rank type again on every opening, so the page shows fresh data
        /// rather than what was loaded at start.
        /// </summary>
        void ShowRankPage()
        {
            transform.Find("RankPage").gameObject.SetActive(true);
            OnConfirmRankType((int)currentSelectedDataID);
            CurrentPageName = "masterboard_page";

            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            dictionary.Add("type", "view_masterboard");
            EventMachine.SendEvent(CommonEventID.Event_AnalyticEventWithDict, "rm_app_masterboard_page_view", dictionary);
        }

        /// <summary>
        /// Scrolls the rank list so the player's row is in view. Visible rows = (UIViewRoot height
        /// − 524) / 132, where 132 is the row height. Example with a height of 1080: the list is
        /// 556 high and shows 4 rows; with 100 active rows the maximum offset is 100·132 − 556 =
        /// 12644. Rank 50 gives 49·132 = 6468 and rank 97 (≥ 96) gives 12644.
        /// </summary>
        private void SetDataListToRank()
        {
            long rank = selfRank;
            Transform DataListContent = transform.Find("RankPage/RightPanel/RankPanel/DataList/Viewport/Content");

            int activeChildObjNum = 0;
            for (int i = 0; i < DataListContent.childCount; i++)
            {
                // Only rows active in the hierarchy count, so rows hidden for missing entries do
                // not add to the scroll range.
                if (DataListContent.GetChild(i).gameObject.activeInHierarchy)
                {
                    activeChildObjNum++;
                }
            }

            float DataListHeight = GameObject.Find("UIViewRoot").GetComponent<RectTransform>().sizeDelta.y - 524;
            float gridViewCellSize = 132f;
            int showCellNum = (int)(DataListHeight / gridViewCellSize);

            float ContentHeight = (activeChildObjNum - DataListHeight / gridViewCellSize) * gridViewCellSize;
            float targetOffset = 0;
            // Rank 0 or a list that fits on screen stays at the top; ranks near the end use the
            // maximum offset so the list is not scrolled past its last row.
            if (rank == 0 || (activeChildObjNum <= showCellNum))
            {
                targetOffset = 0;
            }
            else if (rank >= (activeChildObjNum - showCellNum))
            {
                targetOffset = ContentHeight;
            }
            else
            {
                targetOffset = (rank - 1) * gridViewCellSize;
            }

            RectTransform rect = DataListContent.GetComponent<RectTransform>();
            Vector2 temp = rect.anchoredPosition;
            rect.anchoredPosition = new Vector2(temp.x, targetOffset);
        }

        /// <summary>
        /// The position of each option is cast straight to UserGrowthDataType, so this order has to
        /// match the enum's numeric values; the current type is passed as the preselected index.
        /// </summary>
        public void OnViewOtherRanksButtonClick()
        {
            List<string> showOptionsTextArray = new List<string>();
            showOptionsTextArray.Add(Languages.GetTextByKey("growth_masterboard_drive_mileage"));
            showOptionsTextArray.Add(Languages.GetTextByKey("growth_masterboard_drive_duration"));
            showOptionsTextArray.Add(Languages.GetTextByKey("growth_masterboard_run_code"));
            showOptionsTextArray.Add(Languages.GetTextByKey("growth_masterboard_code_duration"));
            showOptionsTextArray.Add(Languages.GetTextByKey("growth_masterboard_challenge_shoot"));

            InfoShow.ShowMultiSelectPrompt(showOptionsTextArray, (int)currentSelectedDataID, OnMultiSelectPromptRankTypeCall, null, Languages.GetTextByKey("growth_masterboard_select_rank_type_popup_tittle"),"","");
        }

        /// <summary>
        /// The analytic event reports the enum name of the type just set by OnConfirmRankType,
        /// which is why that call comes first.
        /// </summary>
        private void OnMultiSelectPromptRankTypeCall(int type)
        {
            OnConfirmRankType(type);

            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            dictionary.Add("type", currentSelectedDataID.ToString());
            EventMachine.SendEvent(CommonEventID.Event_AnalyticEventWithDict, "rm_app_masterboard_type_view", dictionary);
        }

        /// <summary>
        /// Sole entry point for changing rank type: it stores the type, shows the loading state and
        /// sends both requests. The two replies may arrive in either order, and a failed self-rank
        /// request has no handler.
        /// </summary>
        private void OnConfirmRankType(int type)
        {
            currentSelectedDataID = (UserGrowthDataType)type;

            SetDataListLoadingNetworkError(false, true, false);

            BRIRERELUserGrowthManger.defaultManager().GetUserGrowthDataSelfRank(currentSelectedDataID, UpdateRankPageDataInfoUI, null);
            BRIRERELUserGrowthManger.defaultManager().GetUserGrowthDataTopRank(currentSelectedDataID, OnGetTopRankSucessCallBack, OnGetTopRankFailCallBack);
        }

        /// <summary>
        /// Fills up to TopNum rows from the reply, hides rows with no entry, highlights the
        /// player's row and scrolls to it when it is among them. The scroll position is first reset
        /// to the top.
        /// </summary>
        private void OnGetTopRankSucessCallBack(GetUserGrowthDataTopRankReturnEntity dataTopRankReturnEntity)
        {
            if (this != null)
            {
                // Hides the loading indicator and shows the list and update time before the rows
                // are filled.
                SetDataListLoadingNetworkError(true, false, false);

                string dataType = dataTopRankReturnEntity.data.scoreType;

                Sprite dataImage = Resources.Load<Sprite>("UIs/ic-ranking-" + dataType);

                // Stored for SetDataListToRank, which runs at the end of this method only when the
                // player's row is found.
                selfRank = dataTopRankReturnEntity.data.userRank;

                // The reply timestamp is converted from Unix time and shown as "yyyy-MM-dd
                // HH:mm:ss" in place of "XXX".
                string time = BRIRERELHelper.DateTimeFromUnixTime((ulong)dataTopRankReturnEntity.data.timestamp).ToString("yyyy-MM-dd HH:mm:ss");
                transform.Find("RankPage/RightPanel/RankPanel/RankUpdateTimeText").GetComponent<Text>().text =
                    Languages.GetTextByKey("growth_masterboard_update_at").Replace("XXX",time);

                Transform RankCellsContent = transform.Find("RankPage/RightPanel/RankPanel/DataList/Viewport/Content");

                RectTransform rect = RankCellsContent.GetComponent<RectTransform>();
                Vector2 temp = rect.anchoredPosition;
                rect.anchoredPosition = new Vector2(temp.x, 0);

                bool selfIsInTop100 = false;

                for (int index = 1; index <= TopNum; index++)
                {
                    Transform RankCellObj = RankCellsContent.Find("RankCell" + index);
                    if (RankCellObj != null)
                    {
                        // Entries are taken in list order, so row N shows entry N−1; with 30
                        // entries, RankCell31 onward is hidden.
                        if (index <= dataTopRankReturnEntity.data.ranks.Count)
                        {
                            RankCellObj.Find("NameText").GetComponent<Text>().text = dataTopRankReturnEntity.data.ranks[index-1].account;

                            // The score type arrives as a string and is compared with enum names.
                            // Only the two duration types are divided by 60 and shown in minutes,
                            // e.g. 150 becomes "2.50".
                            if (dataType == UserGrowthDataType.DrivingDuration.ToString() ||
                                dataType == UserGrowthDataType.CodeDuration.ToString())
                            {
                                float minNum = dataTopRankReturnEntity.data.ranks[index-1].score * 1.0f /60.0f;
                                string minNumStr = minNum.ToString("0.00");
                                RankCellObj.Find("DataText").GetComponent<Text>().text = minNumStr;
                            }
                            else
                            {
                                RankCellObj.Find("DataText").GetComponent<Text>().text = dataTopRankReturnEntity.data.ranks[index-1].score.ToString();
                            }

                            // Country flags are loaded by the code as sent, with no lower-casing,
                            // unlike the player's own flag in UpdateProfileUI.
                            var flag = Resources.Load<Sprite>("UIs/flags/" + dataTopRankReturnEntity.data.ranks[index-1].country);
                            if (flag != null)
                            {
                                RankCellObj.Find("flagImage").gameObject.SetActive(true);
                                RankCellObj.Find("flagImage").GetComponent<Image>().sprite = flag;

                            }
                            else
                            {
                                RankCellObj.Find("flagImage").gameObject.SetActive(false);
                                RankCellObj.Find("flagImage").GetComponent<Image>().sprite = null;

                            }

                            // The highlight compares the row position with selfRank, not the rank
                            // value the entry carries.
                            if (index == selfRank)
                            {
                                RankCellObj.Find("SelfBg").gameObject.SetActive(true);
                                selfIsInTop100 = true;
                            }
                            else
                            {
                                RankCellObj.Find("SelfBg").gameObject.SetActive(false);
                            }

                            // Medals follow the rank value the entry carries rather than the row
                            // position; for example, two entries both sent with rank 1 both show
                            // the first medal.
                            long rankIndex = dataTopRankReturnEntity.data.ranks[index-1].rank;
                            if (rankIndex == 1)
                            {
                                RankCellObj.Find("RankImage/RankImage1").gameObject.SetActive(true);
                                RankCellObj.Find("RankImage/RankImage2").gameObject.SetActive(false);
                                RankCellObj.Find("RankImage/RankImage3").gameObject.SetActive(false);

                                RankCellObj.Find("RankText").gameObject.SetActive(false);
                            }
                            else if (rankIndex == 2)
                            {
                                RankCellObj.Find("RankImage/RankImage1").gameObject.SetActive(false);
                                RankCellObj.Find("RankImage/RankImage2").gameObject.SetActive(true);
                                RankCellObj.Find("RankImage/RankImage3").gameObject.SetActive(false);

                                RankCellObj.Find("RankText").gameObject.SetActive(false);
                            }
                            else if (rankIndex == 3)
                            {
                                RankCellObj.Find("RankImage/RankImage1").gameObject.SetActive(false);
                                RankCellObj.Find("RankImage/RankImage2").gameObject.SetActive(false);
                                RankCellObj.Find("RankImage/RankImage3").gameObject.SetActive(true);

                                RankCellObj.Find("RankText").gameObject.SetActive(false);
                            }
                            else
                            {
                                RankCellObj.Find("RankImage/RankImage1").gameObject.SetActive(false);
                                RankCellObj.Find("RankImage/RankImage2").gameObject.SetActive(false);
                                RankCellObj.Find("RankImage/RankImage3").gameObject.SetActive(false);
                                RankCellObj.Find("RankText").gameObject.SetActive(true);
                                RankCellObj.Find("RankText").GetComponent<Text>().text = rankIndex + "";
                            }

                            RankCellObj.gameObject.SetActive(true);
                        }
                        else
                        {
                            RankCellObj.gameObject.SetActive(false);
                        }

                    }
                }

                if (selfIsInTop100)
                {
                    SetDataListToRank();
                }
            }
        }

        /// <summary>
        /// On failure only the network-error panel is shown; the list and loading indicator are
        /// hidden, and the rows keep their old contents.
        /// </summary>
        private void OnGetTopRankFailCallBack()
        {
            if (this != null)
            {
                SetDataListLoadingNetworkError(false, false, true);
            }
        }

        /// <summary>
        /// Sets the rank panel to one of three states: the list with its update time, loading, or
        /// network error. Callers pass exactly one flag as true.
        /// </summary>
        private void SetDataListLoadingNetworkError(bool datalist, bool loading, bool networkError)
        {
            if (this == null)
            {
                return;
            }

            Transform RankPanel = transform.Find("RankPage/RightPanel/RankPanel");
            if (RankPanel != null)
            {
                RankPanel.Find("DataList").gameObject.SetActive(datalist);
                RankPanel.Find("RankUpdateTimeText").gameObject.SetActive(datalist);
                RankPanel.Find("LoadingImage").gameObject.SetActive(loading);
                RankPanel.Find("NetworkError").gameObject.SetActive(networkError);
            }
        }

        /// <summary>
        /// Shortens a count with two decimals: above 1,000,000 with "m", above 1000 with "k",
        /// otherwise as is. For example 1,500,000 gives "1.50m", 2500 gives "2.50k" and 1000 gives
        /// "1000". N2 uses the current culture's separators.
        /// </summary>
        private string ConvertLongToString(long data)
        {
            long hegithData = 1000 * 1000;
            long threshold = 1000;
            if (data > hegithData)
            {
                float result = data * 1.0f / hegithData;
                return string.Format("{0:N2}", result) + "m";
            }

            if (data > threshold)
            {
                float result = data * 1.0f / threshold;
                return string.Format("{0:N2}", result) + "k";
            }

            return data.ToString();
        }


        /// <summary>
        /// Sends the name of the page open when the screenshot was taken, as kept in
        /// CurrentPageName.
        /// </summary>
        private void OnUserTakeScreenshot()
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            dictionary.Add("page", CurrentPageName); 
            EventMachine.SendEvent(CommonEventID.Event_AnalyticEventWithDict, "rm_app_screen_capture_page", dictionary);
        }
		
		#endregion
    }
}
