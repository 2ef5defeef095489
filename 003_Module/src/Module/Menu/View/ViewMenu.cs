/*
 * Builds and drives the main menu screen. Awake fades the canvas in, clones one entry button for
 * each module type numbered 100 or more, and subscribes to version, firmware, account and view
 * open/close events. It then fires a login or logout event so the same handlers set up the profile
 * area. A stack of open overlay views decides whether Escape offers to quit, and the click
 * handlers open views or enter modules through EventMachine. OnDestroy removes every subscription
 * made in Awake.
 */
using System;
using System.Collections.Generic;
using Base.AppService;
using Base.TOOL;
using COMMON;
using DG.Tweening;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace Module.Menu.View
{
    public class ViewMenu : UIView
    {
        /// <summary>
        /// Holds one entry per open overlay of the types listed in OnUIViewOpen; only its count is
        /// read, and Escape offers to quit only when it is empty.
        /// </summary>
        private Stack<ModuleType> viewStack = new Stack<ModuleType>();
        private void Awake()
        {
            CanvasGroup cg = this.GetComponent<CanvasGroup>();
            cg.alpha = 0;
            // Alpha is forced to 0 first, so the DOTween fade runs from fully transparent to
            // opaque over half a second.
            cg.DOFade(1, 0.5f);

            // Enum.GetValues returns values sorted by value, and each clone is added as the last
            // child, so buttons appear in ascending module order.
            foreach (ModuleType type in Enum.GetValues(typeof(ModuleType)))
            {
                if ((int) type >= 100) // 大于100的表示模块
                    CreateModulesEnter(type);
            }
            
            // 观察当前版本的注册
            COMMON.EventMachine.Register(MenuEventID.Event_UpdateVersion, OnUpdateVersion);

            // 观察固件升级状态注册
            COMMON.EventMachine.Register(MenuEventID.Event_UpdateFirmVersion, OnUpdateFirmVersion);

            // 事件监听
            AccountManager.Instance.LoadModelsFromFile();
            COMMON.EventMachine.Register(AccountEvent.User_Login, OnUserLogin);
            COMMON.EventMachine.Register(AccountEvent.User_Logout, OnUserLogout);
            COMMON.EventMachine.Register(AccountEvent.User_UpdateProfile, OnUserUpdateProgile);
            COMMON.EventMachine.Register(CommonEventID.Event_UIView_Open, OnUIViewOpen);
            COMMON.EventMachine.Register(CommonEventID.Event_UIView_Close, OnUIViewClose);
            
            // Sent after the handlers above are registered and the account models are loaded, so
            // OnUserLogin or OnUserLogout runs now and the profile button shows the right state
            // from the start.
            COMMON.EventMachine.SendEvent(AccountManager.Instance.CheckIsLogin()? AccountEvent.User_Login : AccountEvent.User_Logout);

            //打开多点触控
            Input.multiTouchEnabled = true;

            //屏蔽开发用的信息
            transform.Find("version").gameObject.SetActive(false);
            // The version labels stay hidden, but OnUpdateVersion and OnUpdateFirmVersion still
            // write their text.
            transform.Find("FirmVersion").gameObject.SetActive(false);
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // While any counted overlay is open, Escape does nothing here.
                if (viewStack.Count == 0)
                {
                    InfoShow.ShowSelectPrompt(Languages.GetTextByKey("menu_popup_quit_desc"), () =>
                        {
                            Debug.Log("press quit programe button");
                            // 加延时，主要是让手机上的小红心飞轮动画显示完整
                            ClockMachine.It.CreateClock(0.3f, () =>
                            {
                                Debug.Log("quit programe");
                                Application.Quit();
                            });
                        }, () =>
                        {
                            // nothing to do 
                        }, Languages.GetTextByKey("common_popup_title_tip"), Languages.GetTextByKey("common_cancel"), Languages.GetTextByKey("common_confirm"));
                }
            }
        }

        /// <summary>
        /// Unregisters the seven handlers registered in Awake, using the same delegates.
        /// </summary>
        private void OnDestroy()
        {
            COMMON.EventMachine.Unregister(MenuEventID.Event_UpdateVersion, OnUpdateVersion);
            COMMON.EventMachine.Unregister(MenuEventID.Event_UpdateFirmVersion, OnUpdateFirmVersion);
            COMMON.EventMachine.Unregister(AccountEvent.User_Login, OnUserLogin);
            COMMON.EventMachine.Unregister(AccountEvent.User_Logout, OnUserLogout);
            COMMON.EventMachine.Unregister(AccountEvent.User_UpdateProfile, OnUserUpdateProgile);
            COMMON.EventMachine.Unregister(CommonEventID.Event_UIView_Open, OnUIViewOpen);
            COMMON.EventMachine.Unregister(CommonEventID.Event_UIView_Close, OnUIViewClose);
        }

        private void CreateModulesEnter(ModuleType type)
        {
            // The template button is looked up on each call, and every clone is placed under the
            // template's parent in the scroll content.
            var posNode = transform.Find("Scroll View/Viewport/Content/ButtonEnter").gameObject;
            var enterButton = Instantiate(posNode, posNode.transform.parent).GetComponent<Button>();
            // A type named MT_X yields the object name ButtonEnterX and the text key
            // mainnenu_X_desc.
            var btnName = type.ToString().Replace("MT_", "");
            enterButton.gameObject.name = "ButtonEnter" + btnName;
            
            enterButton.transform.Find("Text").GetComponent<TextLanguages>().Key = "mainnenu_" + btnName + "_desc";
            enterButton.gameObject.SetActive(true);
            enterButton.onClick.AddListener(() =>
            {
                // Any nonzero VersionComparison blocks entry and raises
                // Event_Logic_VersionComparisonInfoShow with false instead.
                if (GlobeValue.VersionComparison != 0)
                {
                    COMMON.EventMachine.SendEvent(CommonEventID.Event_Logic_VersionComparisonInfoShow, false);
                    return;
                }
                
                enterButton.GetComponent<Animator>().Play("Selected");
                Waitting.ShowWaitting();
                // The Selected animation and the waiting overlay run for 0.5 seconds; then the
                // overlay closes and the module is entered with the captured type.
                ClockMachine.It.CreateClock(0.5f, () =>
                {
                    Waitting.CloseWitting();
                    COMMON.EventMachine.SendEvent(CommonEventID.Event_Logic_EnterModule, type);
                });
            });
        }

        // 点击进入Setting界面
        public void OnClickSettingButton()
        {
            COMMON.EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_Setting);
        }

        // 点击进入RMConnection界面
        public void OnClickRMConnectionButton()
        {
            COMMON.EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_RMConnection);
        }

        // 点击进入AccountPop界面
        public void OnClickAccountButton()
        {
            // Does nothing when no user is logged in.
            if (AccountManager.Instance.CheckIsLogin())
            {
                COMMON.EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_Account);
            }
        }

        public void OnUpdateVersion(params object[] args)
        {
            transform.Find("version").GetComponent<Text>().text = (string)args[0];
        }

        public void OnUpdateFirmVersion(params object[] args)
        {
            // SystemMenu sends "00.00.00" when the config check failed while connected; that value
            // hides FirmwareUpgradeStateInfo, and any other string, including "N/A", shows it.
            string version = (string)args[0];
            
            // 只有全升级才提示显示更新中
            transform.Find("FirmwareUpgradeStateInfo").gameObject.SetActive(version != "00.00.00");
            transform.Find("FirmVersion").GetComponent<Text>().text = (string)args[0];
        }

        // MKV-479号拆分：主菜单界面用户名字右侧图标的显示简化为“已经登录”和“没有登录”
        // 是否登录的显示就是根据accountmanager里的UserProfile是否存在来决定的。
        public void OnUserLogin(params object[] args) // 显示用户信息
        {
            // A white tint marks the logged-in state; OnUserLogout greys the same image.
            transform.Find("customButton/Image").GetComponent<Image>().color = Color.white;
            
            var nickname = AccountManager.Instance.DalmeriaProfileModel.name;
            var avatarId = AccountManager.Instance.GetCurrentUserAvatarId();
            // The sprite path is built from the avatar id, so id 3 loads "UIs/head3" from
            // Resources.
            var sprite = Resources.Load<Sprite>("UIs/head" + avatarId);
            var path = transform.Find("customButton/Image").GetComponent<Image>();
            path.sprite = sprite;
            
            
            var text = transform.Find("customButton/Text").GetComponent<Text>();
            text.text = nickname;
        }

        public void OnUserLogout(params object[] args)
        {
            transform.Find("customButton/Image").GetComponent<Image>().color = Color.gray;
            
            var path = transform.Find("customButton/Image").GetComponent<Image>();
            // Only the image is reset; the nickname text keeps whatever OnUserLogin last wrote.
            path.sprite = Resources.Load<Sprite>("UIs/Common/profile@2x");
        }

        /// <summary>
        /// Same steps as OnUserLogin, without changing the image tint.
        /// </summary>
        public void OnUserUpdateProgile(params object[] args)
        {
            var nickname = AccountManager.Instance.DalmeriaProfileModel.name;
            var avatarId = AccountManager.Instance.GetCurrentUserAvatarId();
            var sprite = Resources.Load<Sprite>("UIs/head" + avatarId);
            var path = transform.Find("customButton/Image").GetComponent<Image>();
            path.sprite = sprite;
            
            var text = transform.Find("customButton/Text").GetComponent<Text>();
            text.text = nickname;
        }

        private void OnUIViewOpen(params object[] args)
        {
            // The overlay types below are pushed; any other type, such as MT_Menu sent by
            // SystemMenu or MT_Tutorial opened here, is not counted.
            ModuleType type = (ModuleType)args[0];
            switch (type)
            {
                case ModuleType.MT_Account:
                case ModuleType.MT_Support:
                case ModuleType.MT_RMConnection:
                case ModuleType.MT_Setting:
                case ModuleType.MT_InfoShow:
                case ModuleType.MT_Waitting:
                case ModuleType.MT_Bulletin:
                    viewStack.Push(type);
                    break;
            }
        }
        private void OnUIViewClose(params object[] args)
        {
            ModuleType type = (ModuleType)args[0];
            switch (type)
            {
                case ModuleType.MT_Account:
                case ModuleType.MT_Support:
                case ModuleType.MT_RMConnection:
                case ModuleType.MT_Setting:
                case ModuleType.MT_InfoShow:
                case ModuleType.MT_Waitting:
                case ModuleType.MT_Bulletin:
                    // Pops by count only, not by matching the type, and skips when the stack is
                    // empty so extra close events cannot throw.
                    if (viewStack.Count > 0)
                        viewStack.Pop();
                    break;
            }
        }
        public void OnClickAcademyButton()
        {
            // Enters MT_Drama directly, without the version check and delay used by the generated
            // entry buttons.
            COMMON.EventMachine.SendEvent(CommonEventID.Event_Logic_EnterModule, ModuleType.MT_Drama);
        }

        public void OnClickMediaLibrary()
        {
            COMMON.EventMachine.SendEvent(CommonEventID.Event_Logic_EnterModule, ModuleType.MT_MediaLibrary);
        }

        public void OnClickFeedbackButton()
        {
            COMMON.EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_Support);
        }

        public void OnClickTutorialButton()
        {
            COMMON.EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_Tutorial);
        }
    }
}
