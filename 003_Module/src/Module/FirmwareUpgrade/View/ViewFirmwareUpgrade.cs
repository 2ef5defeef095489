/*
 * Drives the firmware upgrade screen from events. Awake looks up every page and widget under this
 * transform, then registers ten handlers on COMMON.EventMachine, and OnDestroy removes the same
 * ten. State-change events choose which single page is visible through ShowPage, which remembers
 * that page in mLastPage so the next state can hide it. Info and progress events carry version,
 * byte size, date and release note in object arrays and fill the text labels of the matching page
 * through SetContent or SetChangeCallback. Button handlers only send events back out, and the
 * upgrade result arrives as a popup whose open state suppresses the network-error prompt.
 */
using UnityEngine;
using UnityEngine.UI;
using COMMON;
using UI;
using System;

namespace Module.FirmwareUpgrade.View
{
    using InfoShow = COMMON.InfoShow;
    /// <summary>
    /// A UIView whose pages are child objects found by path. Its only state is the visible page,
    /// the last state shown and the popup flag.
    /// </summary>
    public class ViewFirmwareUpgrade : UIView
    {
        public Sprite mPopupError;
        public Sprite mPopupSucced;

        /// <summary>
        /// Last state shown. It only means something once m_hasState is true: before the first
        /// event it holds the enum's default value, and a first event carrying that same value
        /// would otherwise be ignored.
        /// </summary>
        FirmwareUpgradeState m_currentState;
        bool m_hasState;

        GameObject mPageChecking;
        GameObject mPageLastVersion;
        GameObject mPageWaitDown;
        GameObject mPageDowning; GameObject mPageWaitInstall;
        GameObject mPageTranslatting;
        GameObject mPageInstalling;
        GameObject mPageUpdateFailed;
        GameObject mPageUpdateSuccess;
        GameObject mPageCheckFailed;

        Button mExitBtn;
        GameObject mConnectRoot;
        UISpriteAnimation mCheckUISpriteAnim;

        #region PageLastVersion
        TextLanguages mLastVersionText;
        GameObject mLastVersionRoot;
        GameObject mHadDownRoot;
        TextLanguages mLastVersionVersion;
        TextLanguages mLastVersionSize;
        TextLanguages mLastVersionTime;
        FirmwareUpgradeTipsTextStyle mLastVersionReleaseNote;
        #endregion
        #region PageWaitDown
        TextLanguages mWaitDownVersion;
        TextLanguages mWaitDownSize;
        TextLanguages mWaitDownTime;
        FirmwareUpgradeTipsTextStyle mWaitDownReleaseNote;
        #endregion

        Slider mDownLoadSlider;
        TextLanguages mDownVersion;
        TextLanguages mDownSize;
        TextLanguages mDownTime;
        FirmwareUpgradeTipsTextStyle mDownReleaseNote;
        TextLanguages mDownProgress;

        TextLanguages mWaitInstallVersion;
        TextLanguages mWaitInstallSize;
        TextLanguages mWaitInstallTime;
        FirmwareUpgradeTipsTextStyle mWaitInstallReleaseNote;
        Button mWaitInstallBtn;
        TextLanguages WaitInstallTips;

        TextLanguages mTransTitle;
        TextLanguages mTransVersion;
        TextLanguages mTransSize;
        TextLanguages mTransTime;
        FirmwareUpgradeTipsTextStyle mTransReleaseNote;
        Slider mTransSlider;
        TextLanguages mTransProgress;

        /// <summary>
        /// The page currently active, which ShowPage hides before switching the next one on. It is
        /// null until the first page is shown, so the first switch hides nothing.
        /// </summary>
        GameObject mLastPage = null;
       
        /// <summary>
        /// True while the upgrade-result popup from OnUpgradeStatus is open. ShowPage checks it so
        /// a failed config check does not open a second prompt, and every popup callback clears it.
        /// </summary>
        private bool isShowUpgradeStatus;

        void Awake()
        {
            // Init has to run before the registrations because the handlers dereference the
            // widgets it looks up. Its chained Find and GetComponent calls throw if a child path
            // is missing from the hierarchy.
            Init();

            // Each registration here is matched by an Unregister in OnDestroy, so adding a handler
            // means adding both lines.
            COMMON.EventMachine.Register(FUEventID.Event_UIChangeState, OnStateChange);
            COMMON.EventMachine.Register(FUEventID.Event_UILastVersionInfo, OnUpdatedLastVersionInfo);
            COMMON.EventMachine.Register(FUEventID.Event_UIUpdateWaitDownInfo, OnUpdateWaitDownInfo);
            COMMON.EventMachine.Register(FUEventID.Event_UIUpdateWaitDownTips, OnUpdateWaitDownTips);
            COMMON.EventMachine.Register(FUEventID.Event_DownlaodProgress, OnUpdateDownProgress);
            COMMON.EventMachine.Register(FUEventID.Event_UIUpdateWaitInstallInfo, OnUpdateWaitInstallInfo);
            COMMON.EventMachine.Register(FUEventID.Event_UploadProgress, OnUpdateUploadProgress);
            COMMON.EventMachine.Register(FUEventID.Event_DeviceReBootProgress, OnRebootProgress);
			COMMON.EventMachine.Register(FUEventID.Event_UpgradeProgress, OnUpgradeProgress);
			COMMON.EventMachine.Register(FUEventID.Event_UpgradeStatus, OnUpgradeStatus);
			
            // Paired with the HideResidentMessage(false) call in OnDestroy, so the argument flips
            // as the view opens and closes.
            COMMON.Toast.HideResidentMessage(true);
            
        }

        void OnDestroy()
        {
            COMMON.EventMachine.Unregister(FUEventID.Event_UIChangeState, OnStateChange);
            COMMON.EventMachine.Unregister(FUEventID.Event_UILastVersionInfo, OnUpdatedLastVersionInfo);
            COMMON.EventMachine.Unregister(FUEventID.Event_UIUpdateWaitDownInfo, OnUpdateWaitDownInfo);
            COMMON.EventMachine.Unregister(FUEventID.Event_UIUpdateWaitDownTips, OnUpdateWaitDownTips);
            COMMON.EventMachine.Unregister(FUEventID.Event_DownlaodProgress, OnUpdateDownProgress);
            COMMON.EventMachine.Unregister(FUEventID.Event_UIUpdateWaitInstallInfo, OnUpdateWaitInstallInfo);
            COMMON.EventMachine.Unregister(FUEventID.Event_UploadProgress, OnUpdateUploadProgress);
            COMMON.EventMachine.Unregister(FUEventID.Event_DeviceReBootProgress, OnRebootProgress);
			COMMON.EventMachine.Unregister(FUEventID.Event_UpgradeProgress, OnUpgradeProgress);
			COMMON.EventMachine.Unregister(FUEventID.Event_UpgradeStatus, OnUpgradeStatus);
			
            COMMON.Toast.HideResidentMessage(false);
        }

        /// <summary>
        /// OnExit, OnClickDown and OnClickUpdate do no work here; each only broadcasts an event for
        /// another part of the program to act on.
        /// </summary>
        public void OnExit()
        {
            COMMON.EventMachine.SendEvent(FUEventID.Event_UI2Exit);
        }
        public void OnClickDown()
        {
            COMMON.EventMachine.SendEvent(FUEventID.Event_UIClickDown);
        }
        public void OnClickUpdate()
        {
            COMMON.EventMachine.SendEvent(FUEventID.Event_UIClickUpdate);
        }
        /// <summary>
        /// Only hides the failed page. It sends no event, so nothing else is started from here.
        /// </summary>
        public void OnReTryUpgrade()
        {
            if (mPageUpdateFailed)
            {
                mPageUpdateFailed.SetActive(false);
            }
        }

        public void OnConectDevice()
        {
            // Asks the common UI layer to open the connection module, passing the module type as
            // the event argument.
            COMMON.EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_RMConnection);
        }

        /// <summary>
        /// args[0] must be a boxed FirmwareUpgradeState or the cast throws. A repeat of the current
        /// state is dropped, so the page is not shown again. The very first event always goes
        /// through. For example, LastVersion, LastVersion, Downloading switches the page only
        /// twice.
        /// </summary>
        public void OnStateChange(params object[] args)
        {
            FirmwareUpgradeState state = (FirmwareUpgradeState)(args[0]);
            if (!m_hasState || state != m_currentState)
            {
                m_hasState = true;
                m_currentState = state;
                ShowPage(m_currentState, true);
            }
        }

        void Init()
        {
            // Every path below is relative to this view's transform and must match the child
            // hierarchy exactly, including the nested Root, ScrollView and Viewport names.
            mCheckUISpriteAnim = transform.Find("PageChecking/Image").GetComponent<UISpriteAnimation>();
            mPageChecking = transform.Find("PageChecking").gameObject;
            mPageLastVersion = transform.Find("PageLastVersion").gameObject;
            mPageWaitDown = transform.Find("PageWaitDown").gameObject;
            mPageDowning = transform.Find("PageDowning").gameObject;
            mPageWaitInstall = transform.Find("PageWaitInstall").gameObject;
            mPageTranslatting = transform.Find("PageTranslatting").gameObject;
            mPageInstalling = transform.Find("PageInstalling").gameObject;
            mPageUpdateFailed = transform.Find("PageUpdateFailed").gameObject;
            mPageUpdateSuccess = transform.Find("PageUpdateSuccess").gameObject;
            mPageCheckFailed = transform.Find("PageCheckFailed").gameObject;

            // Pages start hidden so that only the one ShowPage activates is visible.
            mPageChecking.SetActive(false);
            mPageLastVersion.SetActive(false);
            mPageWaitDown.SetActive(false);
            mPageDowning.SetActive(false);
            mPageWaitInstall.SetActive(false);
            mPageTranslatting.SetActive(false);
            mPageUpdateFailed.SetActive(false);
            mPageUpdateSuccess.SetActive(false);
            mPageCheckFailed.SetActive(false);

            // ShowPage toggles these two top-bar widgets during the stages that transfer data to
            // the device.
            mExitBtn = transform.Find("TopBar").Find("BackButton").GetComponent<Button>();
            mConnectRoot = transform.Find("TopBar").Find("RobotInfoNode").gameObject;

            #region PageLastVersion
            // PageLastVersion has two alternative roots, switched by OnUpdatedLastVersionInfo:
            // LastVersion holds a single text line and HadDownRoot holds the full details.
            mLastVersionRoot = transform.Find("PageLastVersion/LastVersion").gameObject;
            mHadDownRoot = transform.Find("PageLastVersion/HadDownRoot").gameObject;

            mLastVersionText = transform.Find("PageLastVersion/LastVersion/text").GetComponent<TextLanguages>();
            mLastVersionVersion = transform.Find("PageLastVersion/HadDownRoot/version").GetComponent<TextLanguages>();
            mLastVersionSize = transform.Find("PageLastVersion/HadDownRoot/size").GetComponent<TextLanguages>();
            mLastVersionTime = transform.Find("PageLastVersion/HadDownRoot/time").GetComponent<TextLanguages>();
            mLastVersionReleaseNote = transform.Find("PageLastVersion/HadDownRoot/ScrollView/Viewport/viewcontent").GetComponent<FirmwareUpgradeTipsTextStyle>();
            #endregion
            #region PageWaitDown
            // Each information page repeats the same version, size, date and release-note layout
            // under its own Root child.
            mWaitDownVersion = transform.Find("PageWaitDown/Root/version").GetComponent<TextLanguages>();
            mWaitDownSize = transform.Find("PageWaitDown/Root/size").GetComponent<TextLanguages>();
            mWaitDownTime = transform.Find("PageWaitDown/Root/time").GetComponent<TextLanguages>();
            mWaitDownReleaseNote = transform.Find("PageWaitDown/Root/ScrollView/Viewport/viewcontent").GetComponent<FirmwareUpgradeTipsTextStyle>();
            #endregion

            // PageDowning and PageTranslatting each have a slider and a "downing" label, filled by
            // the download and upload progress handlers.
            mDownLoadSlider = transform.Find("PageDowning/Root").Find("Slider").GetComponent<Slider>();
            mDownVersion = transform.Find("PageDowning/Root/version").GetComponent<TextLanguages>();
            mDownSize = transform.Find("PageDowning/Root/size").GetComponent<TextLanguages>();
            mDownTime = transform.Find("PageDowning/Root/time").GetComponent<TextLanguages>();
            mDownReleaseNote = transform.Find("PageDowning/Root/ScrollView/Viewport/viewcontent").GetComponent<FirmwareUpgradeTipsTextStyle>();
            mDownProgress = transform.Find("PageDowning/Root/downing").GetComponent<TextLanguages>();

            // The OK button is kept so OnUpdateWaitInstallInfo can enable or disable it based on
            // battery level.
            mWaitInstallBtn = transform.Find("PageWaitInstall/Root/ButtonOK").GetComponent<Button>();
            mWaitInstallVersion = transform.Find("PageWaitInstall/Root/version").GetComponent<TextLanguages>();
            mWaitInstallSize = transform.Find("PageWaitInstall/Root/size").GetComponent<TextLanguages>();
            mWaitInstallTime = transform.Find("PageWaitInstall/Root/time").GetComponent<TextLanguages>();
            mWaitInstallReleaseNote = transform.Find("PageWaitInstall/Root/ScrollView/Viewport/viewcontent").GetComponent<FirmwareUpgradeTipsTextStyle>();
            WaitInstallTips = transform.Find("PageWaitInstall/Root/desc").GetComponent<TextLanguages>();

            mTransSlider = transform.Find("PageTranslatting/Root").Find("Slider").GetComponent<Slider>();
            mTransVersion = transform.Find("PageTranslatting/Root/version").GetComponent<TextLanguages>();
            mTransSize = transform.Find("PageTranslatting/Root/size").GetComponent<TextLanguages>();
            mTransTime = transform.Find("PageTranslatting/Root/time").GetComponent<TextLanguages>();
            mTransReleaseNote = transform.Find("PageTranslatting/Root/ScrollView/Viewport/viewcontent").GetComponent<FirmwareUpgradeTipsTextStyle>();
            mTransProgress = transform.Find("PageTranslatting/Root/downing").GetComponent<TextLanguages>();
        }

        /// <summary>
        /// Every case except LoadCheckCfgFailed hides mLastPage, activates one page and records it.
        /// The exit button and connection node are first reset to visible and enabled, so states
        /// that disable them affect only their own stage. Without this reset, moving on from the
        /// upload stage would leave exit disabled.
        /// </summary>
        void ShowPage(FirmwareUpgradeState state, bool pShow)
        {
            mExitBtn.interactable = true;
            mExitBtn.gameObject.SetActive(true);
            mConnectRoot.gameObject.SetActive(true);

			switch (state)
            {
                case FirmwareUpgradeState.LoadCheckingCfg:

                    if (mLastPage)
                    {
                        mLastPage.SetActive(false);
                    }
                     
                    mPageChecking.SetActive(true);
                    mLastPage = mPageChecking;
                    if (mCheckUISpriteAnim != null)
                    {
                        // PlayReverse is called each time this state is entered. OnStateChange's
                        // duplicate filter keeps repeated checking events from calling it again.
                        mCheckUISpriteAnim.PlayReverse();
                    }
                    
                    break;

                case FirmwareUpgradeState.LastVersion:
                    if (mLastPage)
                    {
                        mLastPage.SetActive(false);
                    }
                    mPageLastVersion.SetActive(true);
                    mLastPage = mPageLastVersion;

                    break;

                case FirmwareUpgradeState.LoadCheckCfgFailed:
                    // No page change happens here: the current page stays under the prompt. The
                    // prompt is skipped while an upgrade-result popup is open, and its callback
                    // exits the view.
                    if (!isShowUpgradeStatus)
                    {   
                    InfoShow.ShowPrompt(Languages.GetTextByKey("firmware_upgrade_network_error"), () => { OnExit(); }, Languages.GetTextByKey("common_popup_title_tip"), Languages.GetTextByKey("common_return_btn"));
                    }
                    break;

                case FirmwareUpgradeState.HaveNewCfgDown:
                    if (mLastPage)
                    {
                        mLastPage.SetActive(false);
                    }

                    mPageWaitDown.SetActive(true);
                    mLastPage = mPageWaitDown;

                    break;

                case FirmwareUpgradeState.Downloading:
                    if (mLastPage)
                    {
                        mLastPage.SetActive(false);
                    }
                    mPageDowning.SetActive(true);
                    mLastPage = mPageDowning;
                    break;

                case FirmwareUpgradeState.WaitInstall:
                    if (mLastPage)
                    {
                        mLastPage.SetActive(false);
                    }
                    mPageWaitInstall.SetActive(true);
                    mLastPage = mPageWaitInstall;
                    break;

                case FirmwareUpgradeState.UpLoadtoDevice:
                    // While data goes to the device, the exit button stays visible but cannot be
                    // clicked, and the connection node is hidden.
                    mExitBtn.interactable = false;
                    mConnectRoot.gameObject.SetActive(false);

                    if (mLastPage)
                    {
                        mLastPage.SetActive(false);
                    }
                    mPageTranslatting.SetActive(true);
                    mLastPage = mPageTranslatting;
                    break;

				case FirmwareUpgradeState.DeviceUpgradeing:
					mExitBtn.interactable = false;
					mConnectRoot.gameObject.SetActive(false);

                    if (mLastPage)
                    {
                        mLastPage.SetActive(false);
                    }

                    mPageInstalling.SetActive(true);
                    mLastPage = mPageInstalling;
                    break;
                // Reboot reuses the installing page and disables exit. Unlike the two stages
                // above, it keeps the connection node shown, because the reset at the top turned
                // it back on.
                case FirmwareUpgradeState.WaitDeviceReboot:
                    mExitBtn.interactable = false;
                    if (mLastPage)
                    {
                        mLastPage.SetActive(false);
                    }

                    mPageInstalling.SetActive(true);
                    mLastPage = mPageInstalling;
                    break;
                // Any state not listed above falls back to the last-version page.
                default:

                    if (mLastPage)
                    {
                        mLastPage.SetActive(false);
                    }
                    mPageLastVersion.SetActive(true);
                    mLastPage = mPageLastVersion;
                    break;
            }
        }


        /// <summary>
        /// Argument layout: rate as a float fraction, version string, size in bytes as int, date
        /// string with '/' separators, and release note. Unboxing casts need the exact type, so a
        /// boxed double or long in the array throws.
        /// </summary>
        void OnUpdateDownProgress(params object[] args)
        {
            float rate = (float)args[0];
            if (mDownLoadSlider)
            {
                mDownLoadSlider.value = rate;
            }
            string tmpVer = (string)args[1];
            int tmpSize = (int)args[2];
            string tmpTime = (string)args[3];
            string tmpNote = (string)args[4];
            // Size is bytes divided by 1048576 and shown with F formatting, and each '/' in the
            // date becomes '.'. For example, version 1.2.3, 3145728 bytes and date a/b/c give
            // "V1.2.3 | 3.00MB | a.b.c" where the culture's default is two decimals.
            SetContent(mDownVersion, string.Format("V{0} | {1:F}MB | {2}", tmpVer, tmpSize / 1048576.0f, tmpTime.Replace('/', '.')));
            if (mDownReleaseNote)
                mDownReleaseNote.SetContext(tmpNote);

            // The value is truncated, not rounded. A rate of 0.456 gives 45 and 0.999 gives 99, so
            // 100% appears only when the rate reaches 1.0. Float error can also drop one point, as
            // with 0.29 giving 28.
            int pecent = (int)( rate * 100);

            if (mDownProgress)
            {
                // The percent is captured in the closure, and the text is written through
                // TextLanguages' callback rather than directly, the same way SetContent handles
                // the other labels.
                mDownProgress.SetChangeCallback(() => {
                    mDownProgress.GetComponent<Text>().text = string.Format("{0}%", pecent);
                });
            }
        }

        /// <summary>
        /// Layout: has-new flag, version, size in bytes, date, note. A null or empty version or
        /// date is replaced before use, so a missing date later shows as 0.0.0. Size and note are
        /// passed on unchanged.
        /// </summary>
        void OnUpdatedLastVersionInfo(params object[] args)
        {
            bool isHadNew = (bool)args[0];
            string tmpVer = (string)args[1];
            int tmpSize = (int)args[2];
            string tmpTime = (string)args[3];
            string tmpNote = (string)args[4];

            if (string.IsNullOrEmpty(tmpVer))
			{
                tmpVer = "0.0.0";
			}

            if (string.IsNullOrEmpty(tmpTime))
			{
                tmpTime = "0/0/0";
			}

            // True shows only the LastVersion line: the localized description, a space, then the
            // version. False shows HadDownRoot with the formatted size, date and note.
            if(isHadNew)
            {
                mLastVersionRoot.SetActive(true);
                mHadDownRoot.SetActive(false);
                if (mLastVersionText)
                {
                    mLastVersionText.SetChangeCallback(() =>
                    {
                        mLastVersionText.GetComponent<Text>().text = Languages.GetTextByKey("firmware_upgrade_lastversion_desc") + String.Format(" {0}", tmpVer);
                    });
                }
            }
            else
            {
                mLastVersionRoot.SetActive(false);
                mHadDownRoot.SetActive(true);
                SetContent(mLastVersionVersion, string.Format("V{0} | {1:F}MB | {2}", tmpVer, tmpSize / 1048576.0f, tmpTime.Replace('/', '.')));
                if (mLastVersionReleaseNote)
                    mLastVersionReleaseNote.SetContext(tmpNote);
            }
        }

        /// <summary>
        /// Same layout as the download event without the leading rate: version, size in bytes,
        /// date, note.
        /// </summary>
        void OnUpdateWaitDownInfo(params object[] args)
        {
            string tmpVer = (string)args[0];
            int tmpSize = (int)args[1];
            string tmpTime = (string)args[2];
            string tmpNote = (string)args[3];
            SetContent(mWaitDownVersion, string.Format("V{0} | {1:F}MB | {2}", tmpVer, tmpSize / 1048576.0f, tmpTime.Replace('/', '.')));
            if (mWaitDownReleaseNote)
                mWaitDownReleaseNote.SetContext(tmpNote);
        }

        void OnUpdateWaitDownTips(params object[] args)
        {
        }

        /// <summary>
        /// args[0] is a battery level as int. The other four follow the usual order of version,
        /// size, date and note.
        /// </summary>
        void OnUpdateWaitInstallInfo(params object[] args)
        {
            int battery = (int)(args[0]);
            if (WaitInstallTips)
            {
                // The cutoff is 50. At 50 or more the tip uses the first colour and the install
                // button is enabled; at 49 or less the tip turns red and the button is disabled.
                // The button is only changed when the tip label exists.
                if (battery >= 50)
                {
                    WaitInstallTips.SetChangeCallback(() =>
                    {
                        WaitInstallTips.GetComponent<Text>().text = string.Format("<color=#607280FF>{0}</color>", Languages.GetTextByKey("firmware_upgrade_install_upgrade_battery_tips"));
                    });
                    mWaitInstallBtn.interactable = true;
                }
                else
                {
                    WaitInstallTips.SetChangeCallback(() =>
                    {
                        WaitInstallTips.GetComponent<Text>().text = string.Format("<color=#FF0000FF>{0}</color>", Languages.GetTextByKey("firmware_upgrade_install_upgrade_battery_tips"));
                    });
                    mWaitInstallBtn.interactable = false;
                }
            }

            string tmpVer = (string)args[1];
            int tmpSize = (int)args[2];
            string tmpTime = (string)args[3];
            string tmpNote = (string)args[4];
            SetContent(mWaitInstallVersion, string.Format("V{0} | {1:F}MB | {2}", tmpVer, tmpSize / 1048576.0f, tmpTime.Replace('/', '.')));
            if (mWaitInstallReleaseNote)
                mWaitInstallReleaseNote.SetContext(tmpNote);
        }

        /// <summary>
        /// Unlike download progress, args[0] here is an int percent from 0 to 100. A value of 37
        /// sets the slider to 0.37 and the label to 37%.
        /// </summary>
        void OnUpdateUploadProgress(params object[] args)
        {
            var pecent = (int)(args[0]);
            if (mTransSlider)
            {
                mTransSlider.value = pecent / 100.0f;
            }
            string tmpVer = (string)args[1];
            int tmpSize = (int)args[2];
            string tmpTime = (string)args[3];
            string tmpNote = (string)args[4];
            SetContent(mTransVersion, string.Format("V{0} | {1:F}MB | {2}", tmpVer, tmpSize / 1048576.0f, tmpTime.Replace('/', '.')));
            if (mTransReleaseNote)
                mTransReleaseNote.SetContext(tmpNote);

            if (mTransProgress)
            {
                mTransProgress.SetChangeCallback(() => {
                    mTransProgress.GetComponent<Text>().text = string.Format("{0}%", pecent);
                });
            }
        }

        /// <summary>
        /// Skips a null or destroyed label. The formatted string is captured in the closure and
        /// written to the Text component on the same object when TextLanguages runs the callback.
        /// </summary>
        void SetContent(TextLanguages pText, string content)
        {
            if (pText)
            {
                pText.SetChangeCallback(() => {
                    pText.GetComponent<Text>().text = content;
                });
            }
        }

        void OnUpgradeProgress(params object[] args)
        {
        }

        void OnRebootProgress(params object[] args)
        {
        }

		/// <summary>
		/// args[0] must be a boxed int. Exactly 1 means success; any other value, including 0 or 2,
		/// is treated as failure. The flag is set before either popup opens, and every popup
		/// callback clears it.
		/// </summary>
		void OnUpgradeStatus(params object[] args)
		{
			int upState = (int)args[0];
			bool ret = (upState == 1);
			
			isShowUpgradeStatus = true;
            if (ret)
            {
                //打开弹窗
                InfoShow.ShowPrompt(Languages.GetTextByKey("firmware_upgrade_suc_desc"), () => {
                    // Success has one path: clear the flag, then leave the view through the same
                    // Event_UI2Exit event as the back button.
                    isShowUpgradeStatus = false;
                    OnExit(); 
                }, Languages.GetTextByKey("common_popup_title_tip"), Languages.GetTextByKey("common_confirm"));
            }
            else
            {
                //打开弹窗
                InfoShow.ShowSelectPrompt(
                    Languages.GetTextByKey("firmware_upgrade_faild_desc"),
                    () => { 
                        // The first callback only clears the flag and keeps the current page. The
                        // second also exits. Which button runs which callback depends on
                        // InfoShow.ShowSelectPrompt.
                        isShowUpgradeStatus = false; },
                    () => {
                        isShowUpgradeStatus = false; 
                        OnExit(); },
                    Languages.GetTextByKey("firmware_upgrade_faild_title"),
                    Languages.GetTextByKey("firmware_upgrade_faild_return_btn"),
                    Languages.GetTextByKey("firmware_upgrade_faild_retry_btn")
                    );
            }
		}
	}

}
