/*
 * Runs one account screen with an entrance page, an email-and-password login page, two
 * registration flows that both end on a shared profile page, and a forgotten-password flow by
 * phone or by email. Each page is a child object that the public click handlers show and hide with
 * SetActive. Awake caches every child by hierarchy path in InitUI, and Start then reads the avatar
 * sprites and wires the sex picker, so those lookups have to succeed before any handler runs. Text
 * typed on earlier pages is copied into string fields that later pages, OnRegisterSucess and
 * OnAutoLogin read back. Each server request goes through AppServiceAccountManager with a success
 * and an error callback, and the login, email-registration and email-reset requests turn on an
 * image captcha once a reply carries code 526.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UI;
using COMMON;
using System;
using Base.AppService;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using DG.Tweening;
using System.Text.RegularExpressions;
using BRIREREL.Foundations;
using UnityEngineEx;
using Base.TOOL;
using BRIREREL.Base.Service;

namespace Module.LoginAndRegister.View
{
    /// <summary>
    /// All page state lives in instance fields, so one instance serves the whole session. When a
    /// page is reopened, its handler has to clear the fields it depends on, because nothing resets
    /// them automatically.
    /// </summary>
    public class ViewLoginAndRegister : UIView
    {
        #region 布局定义
        #region 入口界面布局参数

        /// <summary>
        /// Landing page with the Login and Register buttons. Each flow hides it on entry, and the
        /// first-page back buttons show it again.
        /// </summary>
        private GameObject Entrance;

        /// <summary>
        /// Entrance login button. The login request also disables it while the request is in flight
        /// and turns it back on in every callback.
        /// </summary>
        private Button LoginButton;

        private Button RegisterButton;
        #endregion


        #region 登录界面布局参数

        /// <summary>
        /// Parent of the login page. The forgotten-password pages sit under it at
        /// LoginRoot/ForgetPassword, so hiding it hides them too.
        /// </summary>
        private GameObject LoginRoot;

        private GameObject LoginStep1;
        private Button LoginStep1BackButton;
        private InputField LoginStep1MailInputField;
        private InputField LoginStep1PasswordInputField;
        private Button LoginStep1LoginButton;
        private Button LoginStep1ForgetPasswordButton;
        /// <summary>
        /// Login captcha image. Its parent cell is shown or hidden according to
        /// isLoginNeedCodeFlag.
        /// </summary>
        private Image LoginStep1CodeImage;
        private InputField LoginStep1CodeImageInputField;
        #endregion


        #region 注册界面布局参数

        private GameObject RegisterRoot;

        /// <summary>
        /// Holds the China and Other first-step variants. OnRegisterButtonClick makes exactly one
        /// of them active.
        /// </summary>
        private GameObject RegisterStep1;

        //中国地区注册流程
        private GameObject RegisterStep1China;

        //非中国地区注册流程
        private GameObject RegisterStep1Other;

        //中国地区注册第一页
        private GameObject RegisterStep1ChinaPage1;
        //非中国地区注册第一页
        private GameObject RegisterStep1OtherPage1;
        /// <summary>
        /// Email-and-password page used outside China. Its values are copied into the
        /// RegisterStep1OtherPage1 text fields on Next.
        /// </summary>
        private Button RegisterStep1OtherPage1BackBtn;
        private InputField RegisterStep1OtherPage1MailInputField;
        private InputField RegisterStep1OtherPage1PasswordInputField;
        private Button RegisterStep1OtherPage1NextBtn;

        /// <summary>
        /// China page 1 collects the phone number and the SMS code together. Page 3 then asks for
        /// the password.
        /// </summary>
        private Button RegisterStep1ChinaPage1BackBtn;
        private InputField RegisterStep1ChinaPage1PhoneInputField;
        private Button RegisterStep1ChinaPage1NextBtn;

        private Button RegisterStep1ChinaPage1SendVerificationCodeButton;
        private InputField RegisterStep1ChinaPage1VerificationCode;

        //中国地区注册第三页
        private GameObject RegisterStep1ChinaPage3;
        private Button RegisterStep1ChinaPage3BackBtn;
        private InputField RegisterStep1ChinaPage3PasswordInputField;
        private Button RegisterStep1ChinaPage3NextBtn;

        #endregion

        #region 完成注册界面布局参数

        /// <summary>
        /// Profile page shared by both registration paths, with avatar, nickname, sex, terms toggle
        /// and an optional image captcha.
        /// </summary>
        private GameObject RegisterStep2;
        private Button RegisterStep2BackButton;
        /// <summary>
        /// Avatar picker. A selectID of -1 is treated as no selection; any other value indexes
        /// AvatarsList.
        /// </summary>
        private ToggleGroupSelect RegisterStep2AvatarsToggleGroup;
        private InputField RegisterStep2NameInputField;
        private ToggleGroupSelect RegisterStep2SexToggleGroup;
        /// <summary>
        /// Country cell button. Its handlers OnCountryButtonClick and
        /// OnCountrySelectGroupPanelClcik have empty bodies.
        /// </summary>
        private Button CountryButton;
        private Image RegisterStep2CodeImage;
        private InputField RegisterStep2CodeImageInputField;
        /// <summary>
        /// Terms toggle. Both registration branches require it to be on before sending, and a
        /// per-language hint label under it is chosen in InitUI.
        /// </summary>
        private Toggle RegisterStep2IsAgreeToggle;
        private Button RegisterStep2OKbutton;
        #endregion

        #region 忘记密码界面布局参数

        private GameObject ForgetPasswordRoot;
        /// <summary>
        /// Choice page between resetting by phone and resetting by email.
        /// </summary>
        private GameObject ForgetPasswordStep1;

        private GameObject ForgetPasswordStep2;
        //通过
        private GameObject ForgetPasswordStep2Phone;
        /// <summary>
        /// Email reset page, which has only a Page1. Its captcha cell follows
        /// isResetEmailNeedCodeFLag.
        /// </summary>
        private GameObject ForgetPasswordStep2Email;

        /// <summary>
        /// Phone reset runs from Page1 (phone plus SMS code) to Page3 (new password twice).
        /// </summary>
        private GameObject ForgetPasswordStep2PhonePage1;

        private InputField ForgetPasswordStep2PhonePage1PhoneInputField;
        private Button ForgetPasswordStep2PhonePage1NextButton;
        private InputField ForgetPasswordStep2PhonePage1VerificationCode;
        private Button ForgetPasswordStep2PhonePage1SendVerificationCodeButton;
        private GameObject ForgetPasswordStep2PhonePage3;
        private InputField ForgetPasswordStep2PhonePage3PasswordInputField;
        private InputField ForgetPasswordStep2PhonePage3ConfirmPasswordInputField;
        private Button ForgetPasswordStep2PhonePage3OkButton;

        /// <summary>
        /// Email reset inputs. The captcha answer is sent only when isResetEmailNeedCodeFLag is
        /// true.
        /// </summary>
        private InputField ForgetPasswordStep2EmailPage1MailInputField;
        private Image ForgetPasswordStep2EmailPage1CodeImage;
        private InputField ForgetPasswordStep2EmailPage1CodeImageInputField;
        #endregion

        #region 布局创建
        #region 入口界面布局
        #endregion

        #region 登录界面布局
        /// <summary>
        /// Number of avatar cells read in Start, at the paths Avatar0 to Avatar7. If a cell is
        /// missing, Find returns null and GetComponent throws.
        /// </summary>
        int AvatarsCount = 8;

        /// <summary>
        /// Sprites kept in cell order, so a toggle's selectID maps straight to its sprite.
        /// </summary>
        List<Sprite> AvatarsList = new List<Sprite>();

        /// <summary>
        /// Localized sex labels indexed by the sex toggle group's selectID: 0 is the male text, 1
        /// the female text, 2 the confidentiality text.
        /// </summary>
        List<string> SexNamesList = new List<string>();

        #endregion
        #endregion

        #region 变量声明
        #region 登录变量
        /// <summary>
        /// Starts true, so the login captcha is shown and required on the first open. A login reply
        /// with code 526 also sets it true, and nothing here sets it back to false.
        /// </summary>
        bool isLoginNeedCodeFlag = true;
        #endregion

        #region 注册变量

        /// <summary>
        /// Light grey used for the send-code label during the countdown. EnableTextColor is
        /// restored when the countdown ends.
        /// </summary>
        Color DisableTextColor = new Color(0.7411765f, 0.7411765f, 0.7411765f,1.0f);
        Color EnableTextColor = new Color(0.1843137f, 0.8235294f, 0.9215687f,1.0f);

        /// <summary>
        /// -1 means no avatar has been confirmed, and OnRegisterStep2OKButtonClick rejects that
        /// value. tempAvatarID keeps the previous choice so Cancel can restore it.
        /// </summary>
        int RegisterAvatarID = -1;
        int tempAvatarID = -1;

        /// <summary>
        /// Copies of the email page inputs taken on Next. The final registration request and
        /// OnAutoLogin read them back.
        /// </summary>
        string RegisterStep1OtherPage1MailInputFieldText;
        string RegisterStep1OtherPage1PasswordInputFieldText;

        /// <summary>
        /// Last countdown started by either send-code button. The registration and reset buttons
        /// share this one field.
        /// </summary>
        IEnumerator StartSendVerificationCodeButtonCountDownCoroutine = null;

        /// <summary>
        /// Phone, SMS code and password captured on the China pages. registWithPhone and
        /// OnAutoLogin consume them.
        /// </summary>
        string RegisterStep1ChinaPage1PhoneInputFieldText;
        string RegisterStep1ChinaPage2VerificationCodeString;
        string RegisterStep1ChinaPage3PasswordInputFieldText;

        /// <summary>
        /// Whether email registration needs the image captcha. It is set false each time
        /// registration opens and true on a 526 reply.
        /// </summary>
        bool isRegisterNeedCode = false;
        #endregion

        #region 忘记密码界面变量

        /// <summary>
        /// Phone and SMS code from reset Page1, kept so resetPassWithPhone can use them after
        /// Page3.
        /// </summary>
        string ForgetPasswordStep2PhonePage1PhoneInputFieldText;
        string ForgetPasswordStep2PhonePage2VerificationCodeText;

        /// <summary>
        /// Plays the same role as isLoginNeedCodeFlag for the email reset page, but starts false.
        /// </summary>
        bool isResetEmailNeedCodeFLag = false;

        /// <summary>
        /// Set from the device country code when registration opens. It is always read through the
        /// choice isTest ? isTestInChina : isInChina.
        /// </summary>
        public bool isInChina;

        /// <summary>
        /// Driven by the entrance test toggles. While isTest is true, isTestInChina replaces
        /// isInChina in every region choice; for example, isTest true with isTestInChina false
        /// sends a CN device down the email path.
        /// </summary>
        public bool isTest;
        public bool isTestInChina;

        #endregion
        #endregion
        #endregion

        #region Unity life cycle

        /// <summary>
        /// Runs before Start. It disables the logo button and hides the test toggle, then caches
        /// all page references through InitUI so Start and the handlers can use them.
        /// </summary>
        private void Awake()
        {
            // The entrance test toggle stays hidden from here on, so isTest can change only if
            // that object is activated again by other means.
            base.transform.Find("Entrance/LogoImage").GetComponent<Button>().enabled = false;
            base.transform.Find("Entrance/IsTestToggle").gameObject.SetActive(false);
             InitUI();
            // Hides the resident toast message while this view exists. OnDestroy makes the
            // matching call with false.
            Toast.HideResidentMessage(true);
        }

        /// <summary>
        /// Runs after Awake, so the cached toggle groups are already set when the listener and the
        /// sprite reads below use them.
        /// </summary>
        private void Start()
        {
            InitListeners();
            for (int i = 0; i < AvatarsCount; i++)
            {
                // Each sprite comes from cell Avatar{i}; for example, i = 3 reads Scroll
                // View/Viewport/Content/Avatar3/BgImage/Image. This keeps list order equal to
                // toggle order.
                Sprite AvatarMat = RegisterStep2AvatarsToggleGroup.transform.Find("Scroll View/Viewport/Content/Avatar"+i+"/BgImage/Image").GetComponent<Image>().sprite;

                AvatarsList.Add(AvatarMat);

            }

            //添加默认性别列表
            SexNamesList.Add(COMMON.Languages.GetTextByKey("account_male_btn"));
            // The order of these three labels has to match the order of the sex toggles, because
            // OnSexSelectGroupPanelClcik indexes this list by selectID.
            SexNamesList.Add(COMMON.Languages.GetTextByKey("account_female_btn"));
            SexNamesList.Add(COMMON.Languages.GetTextByKey("account_confidentiality_btn"));

            // If the PrivacyPolicy key was never saved, the policy prefab is created under this
            // view. Only when that key exists but PrivicayRequest is missing is the request event
            // sent instead, so at most one of the two happens per start.
            if (!BRIRERELPlayerPrefs.HasKey("PrivacyPolicy"))
            {
                Object.Instantiate(Resources.Load<GameObject>("ViewPrivacyPolicy"), transform);
            }
            else if (!BRIRERELPlayerPrefs.HasKey("PrivicayRequest"))
            {
                EventMachine.SendEvent(CommonEventID.Event_PrivicayRequest);
            }
        }
        private void OnDestroy()
        {
            Toast.HideResidentMessage(false);
        }
        public void OnGMButtonClick()
        {
        }

        #endregion
        #region 初始化界面布局
        /// <summary>
        /// Caches every page, button and field by hierarchy path. If a child is renamed or moved,
        /// Find returns null and the following GetComponent throws, which stops the rest of
        /// initialisation.
        /// </summary>
        private void InitUI()
        {
            // Test toggle listeners that only change flags. The new values take effect the next
            // time a region choice is made.
            base.transform.Find("Entrance/IsChinaToggle").GetComponent<Toggle>().onValueChanged.AddListener((arg0 => 
            {
                isTestInChina = arg0;
            }));
            // Turning test mode on shows the China toggle and turning it off hides it.
            // isTestInChina keeps its last value but is ignored while isTest is false.
            base.transform.Find("Entrance/IsTestToggle").GetComponent<Toggle>().onValueChanged.AddListener((arg0 =>
            {
                isTest = arg0;
                if (isTest)
                {
                    transform.Find("Entrance/IsChinaToggle").gameObject.SetActive(true);
                }
                else
                {
                    transform.Find("Entrance/IsChinaToggle").gameObject.SetActive(false);
                }
            }));
            // Paths here are relative to this view's transform, so they describe the expected
            // layout of the scene.
            Entrance = transform.Find("Entrance").gameObject;

            LoginButton = transform.Find("Entrance/LoginButton").GetComponent<Button>();
            RegisterButton = transform.Find("Entrance/RegisterButton").GetComponent<Button>();

            LoginRoot = transform.Find("LoginRoot").gameObject;
            LoginStep1 = transform.Find("LoginRoot/Step1").gameObject;
            LoginStep1BackButton = transform.Find("LoginRoot/Step1/TopBar/BackButton").GetComponent<Button>();
            LoginStep1MailInputField = transform.Find("LoginRoot/Step1/Mask/MoveRoot/CellList/MailInputField").GetComponent<InputField>();
            LoginStep1PasswordInputField = transform.Find("LoginRoot/Step1/Mask/MoveRoot/CellList/PasswordInputField").GetComponent<InputField>();
            LoginStep1LoginButton = transform.Find("LoginRoot/Step1/Mask/MoveRoot/CellList/LoginButton").GetComponent<Button>();
            LoginStep1ForgetPasswordButton = transform.Find("LoginRoot/Step1/TopBar/ForgetPasswordBtn").GetComponent<Button>();
            // 验证码布局
            LoginStep1CodeImage = transform.Find("LoginRoot/Step1/Mask/MoveRoot/CellList/CodeImageCell/CodeImage").GetComponent<Image>();
            LoginStep1CodeImageInputField = transform.Find("LoginRoot/Step1/Mask/MoveRoot/CellList/CodeImageCell/CodeImageInputField").GetComponent<InputField>();

            // The registration tree nests Step1 with China and Other variants, then Step2, the
            // profile page, which both variants lead to.
            RegisterRoot = transform.Find("RegisterRoot").gameObject;
            RegisterStep1 = transform.Find("RegisterRoot/Step1").gameObject;
            RegisterStep1Other = transform.Find("RegisterRoot/Step1/Other").gameObject;
            RegisterStep1OtherPage1 = transform.Find("RegisterRoot/Step1/Other/Page1").gameObject;
            RegisterStep1OtherPage1BackBtn = transform.Find("RegisterRoot/Step1/Other/Page1/TopBar/BackButton").GetComponent<Button>();
            RegisterStep1OtherPage1MailInputField = transform.Find("RegisterRoot/Step1/Other/Page1/Mask/MoveRoot/MailInputField").GetComponent<InputField>();
            RegisterStep1OtherPage1PasswordInputField = transform.Find("RegisterRoot/Step1/Other/Page1/Mask/MoveRoot/PasswordInputField").GetComponent<InputField>();
            RegisterStep1OtherPage1NextBtn = transform.Find("RegisterRoot/Step1/Other/Page1/Mask/MoveRoot/NextButton").GetComponent<Button>();

            RegisterStep1China = transform.Find("RegisterRoot/Step1/China").gameObject;
            
            RegisterStep1ChinaPage1 = transform.Find("RegisterRoot/Step1/China/Page1").gameObject;
            RegisterStep1ChinaPage1BackBtn = transform.Find("RegisterRoot/Step1/China/Page1/TopBar/BackButton").GetComponent<Button>();
            RegisterStep1ChinaPage1PhoneInputField = transform.Find("RegisterRoot/Step1/China/Page1/Mask/MoveRoot/PhoneInputField").GetComponent<InputField>();
            RegisterStep1ChinaPage1NextBtn = transform.Find("RegisterRoot/Step1/China/Page1/Mask/MoveRoot/NextButton").GetComponent<Button>();
            RegisterStep1ChinaPage1SendVerificationCodeButton = transform.Find("RegisterRoot/Step1/China/Page1/Mask/MoveRoot/SendVerificationCodeButton").GetComponent<Button>();
            RegisterStep1ChinaPage1VerificationCode = transform.Find("RegisterRoot/Step1/China/Page1/Mask/MoveRoot/VerificationCode").GetComponent<InputField>();
            
            RegisterStep1ChinaPage3 = transform.Find("RegisterRoot/Step1/China/Page3").gameObject;
            RegisterStep1ChinaPage3BackBtn = transform.Find("RegisterRoot/Step1/China/Page3/TopBar/BackButton").GetComponent<Button>();
            RegisterStep1ChinaPage3PasswordInputField = transform.Find("RegisterRoot/Step1/China/Page3/Mask/MoveRoot/PasswordInputField").GetComponent<InputField>();
            RegisterStep1ChinaPage3NextBtn = transform.Find("RegisterRoot/Step1/China/Page3/Mask/MoveRoot/NextButton").GetComponent<Button>();

            // Step2 toggle groups sit directly under Step2, outside the scrolling Mask, while the
            // text cells sit inside it.
            RegisterStep2 = transform.Find("RegisterRoot/Step2").gameObject;
            RegisterStep2BackButton = transform.Find("RegisterRoot/Step2/TopBar/BackButton").GetComponent<Button>();
            RegisterStep2NameInputField = transform.Find("RegisterRoot/Step2/Mask/MoveRoot/CellList/NameInputField").GetComponent<InputField>();
            RegisterStep2AvatarsToggleGroup = transform.Find("RegisterRoot/Step2/AvatarsGroup").GetComponent<ToggleGroupSelect>();
            RegisterStep2SexToggleGroup = transform.Find("RegisterRoot/Step2/SexToggleGroup").GetComponent<ToggleGroupSelect>();
            CountryButton = transform.Find("RegisterRoot/Step2/Mask/MoveRoot/CellList/CountryButton").GetComponent<Button>();
            // 验证码布局
            RegisterStep2CodeImage = transform.Find("RegisterRoot/Step2/Mask/MoveRoot/CellList/CodeImageCell/CodeImage").GetComponent<Image>();
            RegisterStep2CodeImageInputField = transform.Find("RegisterRoot/Step2/Mask/MoveRoot/CellList/CodeImageCell/CodeImageInputField").GetComponent<InputField>();

            RegisterStep2IsAgreeToggle = transform.Find("RegisterRoot/Step2/Mask/MoveRoot/SubscribeToggle").GetComponent<Toggle>();
            RegisterStep2OKbutton = transform.Find("RegisterRoot/Step2/Mask/MoveRoot/CellList/OkButton").GetComponent<Button>();

            // The forgotten-password pages are looked up under LoginRoot, not RegisterRoot.
            ForgetPasswordRoot = transform.Find("LoginRoot/ForgetPassword").gameObject;
            ForgetPasswordStep1 = transform.Find("LoginRoot/ForgetPassword/Step1").gameObject;
            ForgetPasswordStep2 = transform.Find("LoginRoot/ForgetPassword/Step2").gameObject;
            
            ForgetPasswordStep2Phone = transform.Find("LoginRoot/ForgetPassword/Step2/Phone").gameObject;
            ForgetPasswordStep2Email = transform.Find("LoginRoot/ForgetPassword/Step2/Email").gameObject;

            ForgetPasswordStep2PhonePage1 = transform.Find("LoginRoot/ForgetPassword/Step2/Phone/Page1").gameObject;

            ForgetPasswordStep2PhonePage3 = transform.Find("LoginRoot/ForgetPassword/Step2/Phone/Page3").gameObject;

            ForgetPasswordStep2PhonePage1PhoneInputField = transform.Find("LoginRoot/ForgetPassword/Step2/Phone/Page1/Mask/MoveRoot/PhoneInputField").GetComponent<InputField>();
            ForgetPasswordStep2PhonePage1VerificationCode = transform.Find("LoginRoot/ForgetPassword/Step2/Phone/Page1/Mask/MoveRoot/VerificationCode").GetComponent<InputField>();
            ForgetPasswordStep2PhonePage1SendVerificationCodeButton = transform.Find("LoginRoot/ForgetPassword/Step2/Phone/Page1/Mask/MoveRoot/SendVerificationCodeButton").GetComponent<Button>();

            ForgetPasswordStep2PhonePage3PasswordInputField = transform.Find("LoginRoot/ForgetPassword/Step2/Phone/Page3/Mask/MoveRoot/PasswordInputField").GetComponent<InputField>();
            ForgetPasswordStep2PhonePage3ConfirmPasswordInputField = transform.Find("LoginRoot/ForgetPassword/Step2/Phone/Page3/Mask/MoveRoot/ConfirmPasswordInputField").GetComponent<InputField>();

            ForgetPasswordStep2EmailPage1MailInputField = transform.Find("LoginRoot/ForgetPassword/Step2/Email/Page1/Mask/MoveRoot/MailInputField").GetComponent<InputField>();
            ForgetPasswordStep2EmailPage1CodeImage = transform.Find("LoginRoot/ForgetPassword/Step2/Email/Page1/Mask/MoveRoot/CodeImageCell/CodeImage").GetComponent<Image>();
            ForgetPasswordStep2EmailPage1CodeImageInputField = transform.Find("LoginRoot/ForgetPassword/Step2/Email/Page1/Mask/MoveRoot/CodeImageCell/CodeImageInputField").GetComponent<InputField>();

            // First hides every per-language hint label on the login page and under the terms
            // toggle, skipping languages that have no label, so that exactly one of each can be
            // shown next.
            foreach (BRIRERELLanguageType lanType in Enum.GetValues(typeof(BRIRERELLanguageType)))
            {
                Transform tfHintLabel = LoginStep1.transform.Find("HintLabels/HintLabel_" + lanType.ToString());
                if (tfHintLabel != null)
                {
                    tfHintLabel.gameObject.SetActive(false);
                }
                tfHintLabel = RegisterStep2IsAgreeToggle.transform.Find("HintLabel_" + lanType.ToString());
                if (tfHintLabel != null)
                {
                    tfHintLabel.gameObject.SetActive(false);
                }
            }
            // Shows the label for the current language, falling back to HintLabel_en when that
            // language has none. The fallback needs HintLabel_en to exist, or Find returns null
            // and this line throws.
            Transform tf = LoginStep1.transform.Find("HintLabels/HintLabel_" + Languages.CurrentLanguageType.ToString());
            if (tf != null)
            {
                tf.gameObject.SetActive(true);
            }
            else
            {
                LoginStep1.transform.Find("HintLabels/HintLabel_en").gameObject.SetActive(true);
            }

            tf = RegisterStep2IsAgreeToggle.transform.Find("HintLabel_" + Languages.CurrentLanguageType.ToString());
            if (tf != null)
            {
                tf.gameObject.SetActive(true);
            }
            else
            {
                RegisterStep2IsAgreeToggle.transform.Find("HintLabel_en").gameObject.SetActive(true);
            }

            // Forces an immediate layout pass so both containers size themselves to the newly
            // active label in this frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(LoginStep1.transform.Find("HintLabels").GetComponent<RectTransform>());
            LayoutRebuilder.ForceRebuildLayoutImmediate(RegisterStep2IsAgreeToggle.GetComponent<RectTransform>());
        }
        #endregion
        #region 初始化监听
        /// <summary>
        /// Picking any sex toggle runs OnSexSelectGroupPanelClcik at once, which writes the label
        /// and closes the picker. The callback argument is ignored, and selectID is read again
        /// there.
        /// </summary>
        private void InitListeners()
        {
            RegisterStep2SexToggleGroup.SetSelectAction((_) =>
            {
                OnSexSelectGroupPanelClcik();
            });
        }
        #endregion
        #region 登录界面监听
        /// <summary>
        /// Stays on the entrance when AccountManager reports no network. Otherwise it switches to
        /// the login page, clears its fields and requests a fresh captcha image.
        /// </summary>
        public void OnLoginButtonClick()
        {
            if (!AccountManager.Instance.CheckNetwork())
            {
                Toast.MakeMessage(Languages.GetTextByKey("account_nonetwork_toast"), ToastSheme.Error);
                return;
            }
            Entrance.SetActive(false);
            LoginRoot.SetActive(true);
            // The background starts fully transparent, and DOTween fades its alpha to 1 over 0.3
            // seconds.
            LoginStep1.transform.Find("BgImage").GetComponent<Image>().color = new Color(1, 1, 1, 0.0f);
            LoginStep1.transform.Find("BgImage").GetComponent<Image>().DOFade(1, 0.3f);
            // The email field gets focus before its text is cleared; both happen in the same
            // frame.
            LoginStep1MailInputField.ActivateInputField();
            LoginStep1MailInputField.text = "";
            LoginStep1PasswordInputField.text = "";

            LoginStep1CodeImageInputField.text = "";

            // The captcha cell follows the flag, and an image is fetched in either case, so a
            // picture is ready if a later 526 reply reveals the cell.
            if(isLoginNeedCodeFlag)
            {
                LoginStep1CodeImageInputField.transform.parent.gameObject.SetActive(true);
            }
            else
            {
                LoginStep1CodeImageInputField.transform.parent.gameObject.SetActive(false);
            }
            OnLoginStep1CodeImageButtonClick();
        }

        #endregion
        #region 注册界面监听

        /// <summary>
        /// Opens registration at step 1. It clears the passwords, SMS code, captcha answer, terms
        /// toggle and both toggle groups, while the email, phone and nickname fields keep their
        /// earlier text.
        /// </summary>
        public void OnRegisterButtonClick()
        {
            if (!AccountManager.Instance.CheckNetwork())
            {
                Toast.MakeMessage(Languages.GetTextByKey("account_nonetwork_toast"), ToastSheme.Error);
                return;
            }
            Entrance.SetActive(false);
            RegisterRoot.SetActive(true);

            RegisterStep1.SetActive(true);
            RegisterStep1.transform.Find("BgImage").GetComponent<Image>().color = new Color(1, 1, 1, 0.0f);
            RegisterStep1.transform.Find("BgImage").GetComponent<Image>().DOFade(1, 0.3f);
            RegisterStep1OtherPage1PasswordInputField.text = "";
            RegisterStep1ChinaPage1VerificationCode.text = "";
            RegisterStep1ChinaPage3PasswordInputField.text = "";

            // InitToggles is called on both groups each time registration opens. RegisterAvatarID
            // is not reset here, so an avatar confirmed earlier still counts.
            RegisterStep2AvatarsToggleGroup.InitToggles();
            RegisterStep2SexToggleGroup.InitToggles();

            RegisterStep2IsAgreeToggle.isOn = false;
            RegisterStep2CodeImageInputField.text = "";

            // The region comes from the device country code, compared without regard to case, so
            // "cn" and "CN" both count as China.
            if (String.Equals(BRIRERELCountryCodeManager.defaultManager().CountryCode,"CN",StringComparison.OrdinalIgnoreCase))
            {
                Debug.Log("login----->code:"+BRIRERELCountryCodeManager.defaultManager().CountryCode);
                isInChina = true;
            }
            else
            {
                Debug.Log("login----->code:"+BRIRERELCountryCodeManager.defaultManager().CountryCode);
                isInChina = false;
            }

            // Shows one step-1 variant and focuses its first field. Both branches hide the step-2
            // captcha cell and reset isRegisterNeedCode, so a captcha demand from an earlier
            // attempt does not carry over.
            if (isTest ? isTestInChina: isInChina)
            {
                RegisterStep1China.SetActive(true);
                RegisterStep1Other.SetActive(false);
                RegisterStep1ChinaPage1PhoneInputField.ActivateInputField();
                RegisterStep2CodeImage.transform.parent.gameObject.SetActive(false);
                isRegisterNeedCode = false;
            }
            else
            {
                RegisterStep1Other.SetActive(true);
                RegisterStep1China.SetActive(false);
                RegisterStep1OtherPage1MailInputField.ActivateInputField();
                RegisterStep2CodeImage.transform.parent.gameObject.SetActive(false);
                isRegisterNeedCode = false;
            }
        }

        #endregion

        #region 登录界面监听
        /// <summary>
        /// Returns to the entrance. The login fields keep their text until OnLoginButtonClick
        /// clears them.
        /// </summary>
        public void OnLoginStep1BackButtonClick()
        {
            LoginRoot.SetActive(false);
            Entrance.SetActive(true);
        }
        /// <summary>
        /// Asks the service for a new captcha sprite and puts it on the login page. An error only
        /// shows a toast and leaves the old image in place.
        /// </summary>
        public void OnLoginStep1CodeImageButtonClick()
        {
            AppServiceAccountManager.fetchVerifyCodeImage((sprite) => 
            {
                LoginStep1CodeImage.sprite = sprite;
            }, (error) => 
            {
                Toast.MakeMessage(error.message, ToastSheme.Error);
            });    
        }
        /// <summary>
        /// Same as the login version, but fills the profile-page captcha image.
        /// </summary>
        public void OnRegisterStep2CodeImageButtonClick()
        {
            AppServiceAccountManager.fetchVerifyCodeImage((sprite) => 
            {
                RegisterStep2CodeImage.sprite = sprite;
            }, (error) => 
            {
                Toast.MakeMessage(error.message, ToastSheme.Error);
            });    
        }
        /// <summary>
        /// Checks email, then password, then the captcha (only when it is required), and stops at
        /// the first empty value with a warning toast. Only the email is trimmed; the password is
        /// sent exactly as typed.
        /// </summary>
        public void OnLoginStep1LoginButtonClick()
        {   
            string email = LoginStep1MailInputField.text.Trim();
            string password = LoginStep1PasswordInputField.text;
            string codeImage = LoginStep1CodeImageInputField.text;
            if (string.IsNullOrEmpty(email))
            {
                Toast.MakeMessage(Languages.GetTextByKey("account_inputaccount_toast"), ToastSheme.Warning);
                return;
            }
            if (string.IsNullOrEmpty(password))
            {
                Toast.MakeMessage(Languages.GetTextByKey("account_inputpsw_toast"), ToastSheme.Warning);
                return;
            }
            if (isLoginNeedCodeFlag && string.IsNullOrEmpty(codeImage))
            {
                Toast.MakeMessage(Languages.GetTextByKey("account_verificationcode_none_toast"), ToastSheme.Warning);
                return;
            }
            // Disables the entrance LoginButton and raises the Waitting flag while the request
            // runs. Every callback branch restores both.
            LoginButton.GetComponent<Button>().interactable = false;
            Waitting.Value = true;
            // Sends the fixed string "86" first, and sends the captcha text only while
            // isLoginNeedCodeFlag is true, otherwise null.
            AppServiceAccountManager.userLogin("86", email, password, isLoginNeedCodeFlag ? codeImage : null,
                (response) =>
                {
                    // On code 0 this raises the login-success and questionnaire events, shows a
                    // toast and then sends the gender analytics event.
                    if (response.code == 0)
                    {
                        LoginButton.GetComponent<Button>().interactable = true;
                        Waitting.Value = false;
                        EventMachine.SendEvent(CommonEventID.Event_Logic_LoginSucess);
                        EventMachine.SendEvent(CommonEventID.Event_CheckHasQuestionnaire);
                        Toast.MakeMessage(Languages.GetTextByKey("account_login_sucess_toast"), ToastSheme.Sucess);

                        OnAnalyticsAfterLoginOrRegister();
                    }
                    else if (response.code == 526)
                    {
                        // Code 526 turns on the captcha requirement for the rest of this view's
                        // life and reveals the cell. As in the other failure paths, a fresh image
                        // is then fetched and the old answer cleared.
                        isLoginNeedCodeFlag = true;
                        LoginStep1CodeImage.transform.parent.gameObject.SetActive(true);
                        LoginButton.GetComponent<Button>().interactable = true;
                        Waitting.Value = false;
                        Toast.MakeMessage(response.ErrorMsg, ToastSheme.Error);
                        OnLoginStep1CodeImageButtonClick();
                        LoginStep1CodeImageInputField.text = "";
                    }
                    else
                    {
                        // Any other code shows the server message, then loads a new captcha image
                        // and clears the typed answer, just like the 526 branch minus the flag
                        // change.
                        LoginButton.GetComponent<Button>().interactable = true;
                        Waitting.Value = false;
                        Toast.MakeMessage(response.ErrorMsg, ToastSheme.Error);
                        OnLoginStep1CodeImageButtonClick();
                        LoginStep1CodeImageInputField.text = "";
                    }
                }, (error) =>
                {
                    // A transport error is handled like a rejected login: controls are restored, a
                    // toast is shown and the captcha is renewed.
                    LoginButton.GetComponent<Button>().interactable = true;
                    Waitting.Value = false;
                    Toast.MakeMessage(error.message, ToastSheme.Error);
                    OnLoginStep1CodeImageButtonClick();
                    LoginStep1CodeImageInputField.text = "";
                });
        }

        /// <summary>
        /// Opens the forgotten-password root on top of the login page. Whichever step was active
        /// inside it last time stays active.
        /// </summary>
        public void OnForgetPasswordBtnClick()
        {
            ForgetPasswordRoot.SetActive(true);
        }
        #endregion
        #region 注册界面监听

        public void OnRegisterStep1OtherPage1BackBtnClick()
        {
            Entrance.SetActive(true);

            RegisterRoot.SetActive(false);
        }
        /// <summary>
        /// Stores the email and password before validating, so the text fields hold the latest
        /// typed values even when a check fails. A valid email is then followed by the server's
        /// verifyPassword check before step 2 opens.
        /// </summary>
        public void OnRegisterStep1OtherPage1NextBtnClick()
        {
            string email = RegisterStep1OtherPage1MailInputField.text;
            string password = RegisterStep1OtherPage1PasswordInputField.text;
            RegisterStep1OtherPage1MailInputFieldText = email;
            RegisterStep1OtherPage1PasswordInputFieldText = password;
            // Neither value is trimmed here, so a trailing space makes the IsEmail match fail.
            if (string.IsNullOrEmpty(email) || !IsEmail(email))
            {
                Toast.MakeMessage(Languages.GetTextByKey("account_rightemail_toast"), ToastSheme.Warning);
                return;
            }
          
            if (string.IsNullOrEmpty(password))
            {
                Toast.MakeMessage(Languages.GetTextByKey("account_inputpsw_toast"), ToastSheme.Warning);
                return;
            }
            // Next stays disabled until one of the callbacks turns it back on, which blocks a
            // second submission in the meantime.
            RegisterStep1OtherPage1NextBtn.GetComponent<Button>().interactable = false;
            AppServiceAccountManager.verifyPassword(password, (response) =>
            {
                RegisterStep1OtherPage1NextBtn.GetComponent<Button>().interactable = true;
                if (response.code == 0)
                {
                    RegisterStep1.SetActive(false);
                    RegisterStep2.SetActive(true);
                }
                else
                {
                    // ?? "" keeps the toast from receiving null when the reply has no message.
                    Toast.MakeMessage(response.ErrorMsg ?? "", ToastSheme.Error);
                }
            }, (error) =>
            {
                RegisterStep1OtherPage1NextBtn.GetComponent<Button>().interactable = true;
                Toast.MakeMessage(error.message ?? "", ToastSheme.Error);
            });
        }

        public void OnRegisterStep1ChinaPage1BackBtnClick()
        {
            Entrance.SetActive(true);

            RegisterRoot.SetActive(false);
        }

        /// <summary>
        /// Back from Page3 returns to China Page1. The phone and code entries stay in their fields.
        /// </summary>
        public void OnRegisterStep1ChinaPage3BackBtnClick()
        {
            RegisterStep1ChinaPage1.SetActive(true);
            RegisterStep1ChinaPage3.SetActive(false);
        }

        /// <summary>
        /// Trims the phone and stores it, then starts the 60-second countdown before the request is
        /// made, so the button stays disabled even if sending fails.
        /// </summary>
        public void OnRegisterStep1ChinaPage1SendVerificationCodeButtonClick()
        {
            string phone = RegisterStep1ChinaPage1PhoneInputField.text.Trim();

            RegisterStep1ChinaPage1PhoneInputFieldText = phone;

            if (string.IsNullOrEmpty(phone))
            {
                Toast.MakeMessage(Languages.GetTextByKey("account_typephonenumber_text"), ToastSheme.Warning);
                return;
            }

            StartSendVerificationCodeButtonCountDown(RegisterStep1ChinaPage1SendVerificationCodeButton);
            
            // Requests an SMS with the registration type. Success and failure both only show a
            // toast; page changes happen on Next.
            AppServiceAccountManager.retriveSMSCode(phone, UserCenterSMSType.UserCenterSMSType_Register, (response) =>
            {
                if (response.code == 0)
                {
                   Toast.MakeMessage(Languages.GetTextByKey("account_verificationcode_sucess_toast"), ToastSheme.Sucess);
                }
                else
                {
                    Toast.MakeMessage(response.ErrorMsg, ToastSheme.Error);

                }
            }, (error) =>
            {
                 Toast.MakeMessage(error.message, ToastSheme.Error);
            });
        }

        /// <summary>
        /// Counts i from 60 down to 1, showing the localized resend text followed by 60s, 59s and
        /// so on, one step per second. After about 60 seconds it restores the button through
        /// ReSetSendVerificationCodeButtons.
        /// </summary>
        IEnumerator IStartSendVerificationCodeButtonCountDown(Button sendCodeButton)
        {
            sendCodeButton.interactable = false;
            int defaultTime = 60;
            for (int i = defaultTime; i > 0; i--)
            {
                // The label is looked up and recoloured on every tick, so a child named Text must
                // exist under the button.
                sendCodeButton.transform.Find("Text").GetComponent<Text>().text = Languages.GetTextByKey("account_resend") + " " + i + "s";
                sendCodeButton.transform.Find("Text").GetComponent<Text>().color = DisableTextColor;
                yield return new WaitForSeconds(1f);
            }
            ReSetSendVerificationCodeButtons(sendCodeButton);
            // This yield only ends the coroutine; nothing reads the value.
            yield return true;
        }
        
        /// <summary>
        /// Keeps the enumerator in the shared field before starting it.
        /// ReSetSendVerificationCodeButtons uses that field as its null check.
        /// </summary>
        void StartSendVerificationCodeButtonCountDown(Button sendCodeButton ) 
        {
            StartSendVerificationCodeButtonCountDownCoroutine = IStartSendVerificationCodeButtonCountDown(sendCodeButton);
            StartCoroutine(StartSendVerificationCodeButtonCountDownCoroutine);
        }

        /// <summary>
        /// Puts back interactivity, the send-code label and EnableTextColor. It does nothing if no
        /// countdown has been started yet.
        /// </summary>
        void ReSetSendVerificationCodeButtons(Button sendCodeButton) 
        {
            if (StartSendVerificationCodeButtonCountDownCoroutine != null)
            {
                sendCodeButton.interactable = true;
                sendCodeButton.transform.Find("Text").GetComponent<Text>().text = Languages.GetTextByKey("account_sendverificationcode_btn");
                sendCodeButton.transform.Find("Text").GetComponent<Text>().color = EnableTextColor;
            }
        }

        /// <summary>
        /// Checks the phone, then the SMS code, trims both and stores them for later pages, and
        /// asks the server to verify the pair with the registration type before Page3 opens.
        /// </summary>
        public void OnRegisterStep1ChinaPage1NextBtnClick()
        {
            string phone = RegisterStep1ChinaPage1PhoneInputField.text.Trim();

            RegisterStep1ChinaPage1PhoneInputFieldText = phone;

            if (string.IsNullOrEmpty(phone))
            {
                Toast.MakeMessage(Languages.GetTextByKey("account_typephonenumber_text"), ToastSheme.Warning);
                return;
            }

            string verificationCode = RegisterStep1ChinaPage1VerificationCode.text.Trim();
            RegisterStep1ChinaPage2VerificationCodeString = verificationCode;

            if (string.IsNullOrEmpty(verificationCode))
            {
                Toast.MakeMessage(Languages.GetTextByKey("account_verificationcode_none_toast"), ToastSheme.Warning);
                return;
            }

            // The Next button is looked up by path here rather than through
            // RegisterStep1ChinaPage1NextBtn. Both callbacks turn it back on.
            transform.Find("RegisterRoot/Step1/China/Page1/Mask/MoveRoot/NextButton").GetComponent<Button>().interactable = false;
            // Passes "86" and the stored phone field, which equals the trimmed phone just read.
            AppServiceAccountManager.checkSMSCode("86", RegisterStep1ChinaPage1PhoneInputFieldText, verificationCode, UserCenterSMSType.UserCenterSMSType_Register, (response) =>
             {
                 transform.Find("RegisterRoot/Step1/China/Page1/Mask/MoveRoot/NextButton").GetComponent<Button>().interactable = true;
                 if (response.code == 0)
                 {
                     // When the code is accepted, Page1 is replaced by the password page and its
                     // field gets focus.
                     RegisterStep1ChinaPage1.SetActive(false);
                     RegisterStep1ChinaPage3.SetActive(true);
                     RegisterStep1ChinaPage3PasswordInputField.ActivateInputField();
                 }
                 else
                 {
                     Toast.MakeMessage(response.ErrorMsg, ToastSheme.Error);
                 }
             }, (error) =>
             {
                 transform.Find("RegisterRoot/Step1/China/Page1/Mask/MoveRoot/NextButton").GetComponent<Button>().interactable = true;
                 Toast.MakeMessage(error.message, ToastSheme.Error);
             });
        }

        /// <summary>
        /// Stores the password, requires it to be non-empty, and runs the same server password
        /// check as the email flow before opening step 2.
        /// </summary>
        public void OnRegisterStep1ChinaPage3NextBtnClick()
        {
            string password = RegisterStep1ChinaPage3PasswordInputField.text;
            RegisterStep1ChinaPage3PasswordInputFieldText = password;
            if (string.IsNullOrEmpty(password))
            {
                Toast.MakeMessage(Languages.GetTextByKey("account_inputpwd_toast"), ToastSheme.Warning);
                return;
            }

            // Disabled during the check and turned back on first thing in both callbacks.
            transform.Find("RegisterRoot/Step1/China/Page3/Mask/MoveRoot/NextButton").GetComponent<Button>().interactable = false;

            AppServiceAccountManager.verifyPassword(password, (response) =>
            {
                transform.Find("RegisterRoot/Step1/China/Page3/Mask/MoveRoot/NextButton").GetComponent<Button>().interactable = true;
                if (response.code == 0)
                {
                    RegisterStep1.SetActive(false);
                    RegisterStep2.SetActive(true);
                }
                else
                {
                    Toast.MakeMessage(response.ErrorMsg ?? "", ToastSheme.Error);
                }
            }, (error) =>
            {
                transform.Find("RegisterRoot/Step1/China/Page3/Mask/MoveRoot/NextButton").GetComponent<Button>().interactable = true;
                Toast.MakeMessage(error.message, ToastSheme.Error);
            });
        }

        /// <summary>
        /// Returns to whichever step-1 variant was active, with its page state unchanged.
        /// </summary>
        public void OnRegisterStep2BackButtonClick()
        {
            RegisterStep2.SetActive(false);
            RegisterStep1.SetActive(true);
        }

        /// <summary>
        /// Opens the avatar picker and remembers the confirmed id so Cancel can restore it.
        /// </summary>
        public void OnAvatarButtonClick()
        {
            RegisterStep2AvatarsToggleGroup.gameObject.SetActive(true);
            tempAvatarID = RegisterAvatarID;
        }
        /// <summary>
        /// OK confirms only when a cell is selected; with selectID -1 the picker just closes and
        /// the earlier avatar stays. The preview image comes from AvatarsList at the same index, so
        /// selectID 2 shows the third sprite.
        /// </summary>
        public void OnAvatarSelectGroupOkButtonClcik()
        {
            if (RegisterStep2AvatarsToggleGroup.selectID != -1)
            {
                RegisterAvatarID = RegisterStep2AvatarsToggleGroup.selectID;
                RegisterStep2.transform.Find("Mask/MoveRoot/CellList/Avatar/Image").GetComponent<Image>().sprite = AvatarsList[RegisterStep2AvatarsToggleGroup.selectID];
            }

            RegisterStep2AvatarsToggleGroup.gameObject.SetActive(false);
        }

        /// <summary>
        /// Restores the id saved on open. The picker's own toggle selection is left as the user set
        /// it.
        /// </summary>
        public void OnAvatarSelectGroupCancelButtonClcik()
        {
            RegisterAvatarID = tempAvatarID;
            RegisterStep2AvatarsToggleGroup.gameObject.SetActive(false);
        }
        public void OnSexCellButtonClick()
        {
            RegisterStep2SexToggleGroup.gameObject.SetActive(true);
        }

        /// <summary>
        /// Writes the label for the chosen index (for example, selectID 1 shows the female text),
        /// or the localized select prompt when nothing is chosen, then closes the picker.
        /// </summary>
        public void OnSexSelectGroupPanelClcik()
        {
            if (RegisterStep2SexToggleGroup.selectID != -1)
            {
                RegisterStep2.transform.Find("Mask/MoveRoot/CellList/SexCell/Text").GetComponent<Text>().text = SexNamesList[RegisterStep2SexToggleGroup.selectID];
            }
            else
            {
                RegisterStep2.transform.Find("Mask/MoveRoot/CellList/SexCell/Text").GetComponent<Text>().text = Languages.GetTextByKey("common_select");
            }
            RegisterStep2SexToggleGroup.gameObject.SetActive(false);
        }

        #region 选择区域
        public void OnCountryButtonClick()
        {
        }
        public void OnCountrySelectGroupPanelClcik()
        {
        }

        #endregion

        /// <summary>
        /// Checks avatar, nickname and sex in that order, then branches on region: China registers
        /// by phone with the stored SMS code, everywhere else by email with an optional captcha.
        /// The terms toggle is checked after the region split, and in the email branch only after
        /// the captcha check.
        /// </summary>
        public void OnRegisterStep2OKButtonClick()
        {
            int avatarID = RegisterAvatarID;
            string nickname = RegisterStep2NameInputField.text;
            int sexID = RegisterStep2SexToggleGroup.selectID;
            bool isAgree = RegisterStep2IsAgreeToggle.isOn;

            if (avatarID == -1)
            {
                Toast.MakeMessage(Languages.GetTextByKey("account_avatar_none_toast"), ToastSheme.Warning);
                return;
            }
            if (string.IsNullOrEmpty(nickname))
            {
                Toast.MakeMessage(Languages.GetTextByKey("account_name_none_toast"), ToastSheme.Warning);
                return;
            }
            // Length counts UTF-16 code units, so 16 passes and 17 is rejected.
            if (nickname.Length > 16)
            {
                Toast.MakeMessage(Languages.GetTextByKey("account_name_too_long_toast"), ToastSheme.Warning);
                return;
            }
            if (sexID == -1)
            {
                Toast.MakeMessage(Languages.GetTextByKey("account_sex_none_toast"), ToastSheme.Warning);
                return;
            }
            // Logs the collected values before the region branch.
            Debug.Log($"login----->:头像ID:{avatarID},昵称:{nickname},性别:{sexID},是否同意:{isAgree}");

            if (isTest ? isTestInChina: isInChina)
            {
                if (!isAgree)
                {
                    Toast.MakeMessage(Languages.GetTextByKey("account_checkterms_toast"), ToastSheme.Warning);
                    return;
                }
                // Phone and password come from the stored fields, not the inputs, so they reflect
                // the last Send, Next or page 3 click.
                string phone = RegisterStep1ChinaPage1PhoneInputFieldText;
                string password = RegisterStep1ChinaPage3PasswordInputFieldText;
                RegisterStep2OKbutton.GetComponent<Button>().interactable = false; ;
                Waitting.Value = true;
                // Passes false as the fourth argument, where the email request passes isAgree.
                AppServiceAccountManager.registWithPhone(phone, password, RegisterStep1ChinaPage2VerificationCodeString, false, (response) =>
                {

                    if (response.code == 0)
                    {
                        RegisterStep2OKbutton.GetComponent<Button>().interactable = true;
                        // On success Waitting is cleared inside OnRegisterSucess rather than here.
                        OnRegisterSucess(phone);
                    }
                    else
                    {
                        RegisterStep2OKbutton.GetComponent<Button>().interactable = true;
                        Waitting.Value = false;
                        Toast.MakeMessage(response.ErrorMsg ?? "", ToastSheme.Error);
                    }
                }, (error) =>
                {
                    // The error path finds the OK button by path, the same object as
                    // RegisterStep2OKbutton.
                    transform.Find("RegisterRoot/Step2/Mask/MoveRoot/CellList/OkButton").GetComponent<Button>().interactable = true;
                    Waitting.Value = false;
                    Toast.MakeMessage(error.message, ToastSheme.Error);
                });
            }
            else
            {
                // Email and password are the copies stored when step 1 Next was pressed.
                string email = RegisterStep1OtherPage1MailInputFieldText;
                string password = RegisterStep1OtherPage1PasswordInputFieldText;
                string codeImage = RegisterStep2CodeImageInputField.text;

                // The captcha is required only after a 526 reply since registration was last
                // opened. Otherwise null is sent.
                if (isRegisterNeedCode && string.IsNullOrEmpty(codeImage))
                {
                    Toast.MakeMessage(Languages.GetTextByKey("account_verificationcode_none_toast"), ToastSheme.Warning);
                    return;
                }

                if (!isAgree)
                {
                    Toast.MakeMessage(Languages.GetTextByKey("account_checkterms_toast"), ToastSheme.Warning);
                    return;
                }

                transform.Find("RegisterRoot/Step2/Mask/MoveRoot/CellList/OkButton").GetComponent<Button>().interactable = false;
                Waitting.Value = true;

                // Passes the terms flag, which is always true by this point because of the check
                // above.
                AppServiceAccountManager.registWithEmail(email, password, isRegisterNeedCode ? codeImage : null, isAgree, (response) =>
                {
                    if (response.code == 0)
                    {
                        RegisterStep2OKbutton.GetComponent<Button>().interactable = true;
                        OnRegisterSucess(email);
                    }
                    else if (response.code == 526)
                    {
                        RegisterStep2OKbutton.GetComponent<Button>().interactable = true;
                        // Code 526 turns on the captcha requirement, reveals the cell and loads an
                        // image. The user has to press OK again with the answer.
                        isRegisterNeedCode = true;
                        RegisterStep2CodeImage.transform.parent.gameObject.SetActive(true);
                        Waitting.Value = false;
                        Toast.MakeMessage(response.ErrorMsg, ToastSheme.Error);
                        OnRegisterStep2CodeImageButtonClick();
                        RegisterStep2CodeImageInputField.text = "";
                    }
                    else
                    {
                        // Other codes leave the requirement as it was but still renew the image
                        // and clear the answer.
                        RegisterStep2OKbutton.GetComponent<Button>().interactable = true;
                        Waitting.Value = false;
                        Toast.MakeMessage(response.ErrorMsg ?? "", ToastSheme.Error);
                        OnRegisterStep2CodeImageButtonClick();
                        RegisterStep2CodeImageInputField.text = "";
                    }
                }, (error) =>
                {
                    transform.Find("RegisterRoot/Step2/Mask/MoveRoot/CellList/OkButton").GetComponent<Button>().interactable = true;
                    Waitting.Value = false;
                    Toast.MakeMessage(error.message, ToastSheme.Error);
                    OnRegisterStep2CodeImageButtonClick();
                    RegisterStep2CodeImageInputField.text = "";
                });
            }
        }
        #endregion

        #region 忘记密码界面
        
        /// <summary>
        /// Hides the whole reset area and returns to the login page underneath.
        /// </summary>
        public void OnForgetPasswordStep1BackButtonClick()
        {
            ForgetPasswordRoot.SetActive(false);
        }
        
        /// <summary>
        /// Opens the phone reset pages and clears all reset inputs, including the email field, so
        /// nothing from an earlier attempt is left.
        /// </summary>
        public void OnForgetPasswordStep1PhoneButtonClick()
        {
            ForgetPasswordStep1.SetActive(false);
            ForgetPasswordStep2.SetActive(true);
            ForgetPasswordStep2Phone.SetActive(true);
            ForgetPasswordStep2Email.SetActive(false);

            ForgetPasswordStep2PhonePage1PhoneInputField.text = "";
            ForgetPasswordStep2PhonePage1VerificationCode.text = "";
            ForgetPasswordStep2PhonePage3PasswordInputField.text = "";
            ForgetPasswordStep2PhonePage3ConfirmPasswordInputField.text = "";
            ForgetPasswordStep2EmailPage1MailInputField.text = "";

            ForgetPasswordStep2PhonePage1PhoneInputField.ActivateInputField();
        }
        
        /// <summary>
        /// Opens the email reset page. The captcha cell follows isResetEmailNeedCodeFLag, and an
        /// image is fetched either way.
        /// </summary>
        public void OnForgetPasswordStep1EmailButtonClick()
        {
            ForgetPasswordStep1.SetActive(false);
            ForgetPasswordStep2.SetActive(true);
            ForgetPasswordStep2Phone.SetActive(false);
            ForgetPasswordStep2Email.SetActive(true);
            

            ForgetPasswordStep2EmailPage1MailInputField.text = "";
            ForgetPasswordStep2EmailPage1MailInputField.ActivateInputField();

            if(isResetEmailNeedCodeFLag)
            {
                ForgetPasswordStep2EmailPage1CodeImage.transform.parent.gameObject.SetActive(true);
            }
            else
            {
                ForgetPasswordStep2EmailPage1CodeImage.transform.parent.gameObject.SetActive(false);
            }
            OnForgetPasswordStep2EmailPage1CodeImageButtonClick();
        }
        
        /// <summary>
        /// Returns to the choice page and clears the phone and email inputs. The active phone
        /// sub-page is not reset here, which is why the success path first calls the Page3 back
        /// handler.
        /// </summary>
        public void OnForgetPasswordStep2PhonePage1BackButtonClick()
        {
            ForgetPasswordStep1.SetActive(true);
            ForgetPasswordStep2.SetActive(false);

            ForgetPasswordStep2Phone.SetActive(false);

            ForgetPasswordStep2PhonePage1PhoneInputField.text = "";
            ForgetPasswordStep2PhonePage1VerificationCode.text = "";
            ForgetPasswordStep2PhonePage3PasswordInputField.text = "";
            ForgetPasswordStep2PhonePage3ConfirmPasswordInputField.text = "";
            ForgetPasswordStep2EmailPage1MailInputField.text = "";
        }

        /// <summary>
        /// Follows the same pattern as the registration send button, with the reset SMS type. The
        /// countdown shares the same coroutine field.
        /// </summary>
        public void OnForgetPasswordStep2PhonePage1SendVerificationCodeButtonClick()
        {
            string phone = ForgetPasswordStep2PhonePage1PhoneInputField.text.Trim();
            ForgetPasswordStep2PhonePage1PhoneInputFieldText = phone;
            if (string.IsNullOrEmpty(phone))
            {
                Toast.MakeMessage(Languages.GetTextByKey("account_typephonenumber_text"), ToastSheme.Warning);
                return;
            }

            StartSendVerificationCodeButtonCountDown(ForgetPasswordStep2PhonePage1SendVerificationCodeButton);
            AppServiceAccountManager.retriveSMSCode(phone, UserCenterSMSType.UserCenterSMSType_ResetPass, (response) =>
            {
                // Both callbacks turn the page's Next button back on.
                transform.Find("LoginRoot/ForgetPassword/Step2/Phone/Page1/Mask/MoveRoot/NextButton").GetComponent<Button>().interactable = true;
                if (response.code == 0)
                {
                    Toast.MakeMessage(Languages.GetTextByKey("account_verificationcode_sucess_toast"), ToastSheme.Sucess);
                }
                else
                {
                    Toast.MakeMessage(response.ErrorMsg, ToastSheme.Error);

                }
            }, (error) =>
            {
                transform.Find("LoginRoot/ForgetPassword/Step2/Phone/Page1/Mask/MoveRoot/NextButton").GetComponent<Button>().interactable = true;
                Toast.MakeMessage(error.message, ToastSheme.Error);
            });
        }

        /// <summary>
        /// Trims the phone but not the code, and stores both for the Page3 reset request before
        /// validating them.
        /// </summary>
        public void OnForgetPasswordStep2PhonePage1NextButtonClick()
        {
            string phone = ForgetPasswordStep2PhonePage1PhoneInputField.text.Trim();
            ForgetPasswordStep2PhonePage1PhoneInputFieldText = phone;
            string verificationCode = ForgetPasswordStep2PhonePage1VerificationCode.text;
            ForgetPasswordStep2PhonePage2VerificationCodeText = verificationCode;

            if (string.IsNullOrEmpty(phone))
            {
                Toast.MakeMessage(Languages.GetTextByKey("account_typephonenumber_text"), ToastSheme.Warning);
                return;
            }

            if (string.IsNullOrEmpty(verificationCode))
            {
                Toast.MakeMessage(Languages.GetTextByKey("account_verificationcode_none_toast"), ToastSheme.Warning);
                return;
            }

            // Disabled while the server checks the code with the reset type; both callbacks turn
            // it back on.
            transform.Find("LoginRoot/ForgetPassword/Step2/Phone/Page1/Mask/MoveRoot/NextButton").GetComponent<Button>().interactable = false;
            AppServiceAccountManager.checkSMSCode("86", ForgetPasswordStep2PhonePage1PhoneInputFieldText, verificationCode, UserCenterSMSType.UserCenterSMSType_ResetPass, (response) =>
             {
                 transform.Find("LoginRoot/ForgetPassword/Step2/Phone/Page1/Mask/MoveRoot/NextButton").GetComponent<Button>().interactable = true;
                 if (response.code == 0)
                 {
                     // When the code is accepted, Page1 gives way to the new-password page and its
                     // field gets focus.
                     ForgetPasswordStep2PhonePage1.SetActive(false);
                     ForgetPasswordStep2PhonePage3.SetActive(true);

                    ForgetPasswordStep2PhonePage3PasswordInputField.ActivateInputField();
                 }
                 else
                 {
                     Toast.MakeMessage(response.ErrorMsg, ToastSheme.Error);
                 }
             }, (error) =>
             {
                 transform.Find("LoginRoot/ForgetPassword/Step2/Phone/Page1/Mask/MoveRoot/NextButton").GetComponent<Button>().interactable = true;
                 Toast.MakeMessage(error.message, ToastSheme.Error);
             });
        }
        
        /// <summary>
        /// Back from Page3 to Page1; the phone and code entries are kept.
        /// </summary>
        public void OnForgetPasswordStep2PhonePage3BackButtonClick()
        {
            ForgetPasswordStep2PhonePage3.SetActive(false);
            ForgetPasswordStep2PhonePage1.SetActive(true);
        }

        /// <summary>
        /// Both entries must be non-empty and equal, and the empty case shows the same mismatch
        /// message. The server password check then runs, and only if it passes is
        /// resetPassWithPhone called with the stored phone and SMS code.
        /// </summary>
        public void OnForgetPasswordStep2PhonePage3OkButtonClick()
        {
            string newPassword = ForgetPasswordStep2PhonePage3PasswordInputField.text;
            string confirmPassword = ForgetPasswordStep2PhonePage3ConfirmPasswordInputField.text;



            if (string.IsNullOrEmpty(newPassword) || string.IsNullOrEmpty(confirmPassword))
            {
                Toast.MakeMessage(Languages.GetTextByKey("account_inconsistentpsw_toast"), ToastSheme.Warning);
                return;
            }

            if (!newPassword.Equals(confirmPassword))
            {
                Toast.MakeMessage(Languages.GetTextByKey("account_inconsistentpsw_toast"), ToastSheme.Warning);
                return;
            }

            // wheter the new password meet with backend strictness-------------
            transform.Find("LoginRoot/ForgetPassword/Step2/Phone/Page3/Mask/MoveRoot/OkButton").GetComponent<Button>().interactable = false;
            AppServiceAccountManager.verifyPassword(newPassword, (response) =>
            {
                transform.Find("LoginRoot/ForgetPassword/Step2/Phone/Page3/Mask/MoveRoot/OkButton").GetComponent<Button>().interactable = true;
                if (response.code == 0)
                {
                    // Nested request. The OK button has already been turned back on before this
                    // reset starts, so another click is possible while it runs.
                    AppServiceAccountManager.resetPassWithPhone(ForgetPasswordStep2PhonePage1PhoneInputFieldText, newPassword, ForgetPasswordStep2PhonePage2VerificationCodeText, (djiresponse) =>
                    {
                        if (djiresponse.code == 0)
                        {
                            Toast.MakeMessage(Languages.GetTextByKey("account_changepsw_sucess_toast"), ToastSheme.Sucess);
                            // Fills the login page with the phone and new password, then closes
                            // Page3, Page1, the choice page and the reset root in that order,
                            // leaving the login page visible.
                            LoginStep1MailInputField.text = ForgetPasswordStep2PhonePage1PhoneInputFieldText;
                            LoginStep1PasswordInputField.text = newPassword;

                            OnForgetPasswordStep2PhonePage3BackButtonClick();
                            OnForgetPasswordStep2PhonePage1BackButtonClick();
                            OnForgetPasswordStep1BackButtonClick();

                            //重置验证码输入框
                            OnLoginStep1CodeImageButtonClick();
                            LoginStep1CodeImageInputField.text = "";
                            
                        }
                        else
                        {
                            // A failed reset leaves the user on Page3 with their entries intact.
                            Toast.MakeMessage(djiresponse.ErrorMsg, ToastSheme.Error);
                        }
                    }, (error) =>
                    {
                        Toast.MakeMessage(error.message, ToastSheme.Error);
                    });
                }
                else
                {
                    Toast.MakeMessage(response.ErrorMsg ?? "", ToastSheme.Error);
                }
            }, (error) =>
            {
                transform.Find("LoginRoot/ForgetPassword/Step2/Phone/Page3/Mask/MoveRoot/OkButton").GetComponent<Button>().interactable = true;
                Toast.MakeMessage(error.message, ToastSheme.Error);
            });
        }

        /// <summary>
        /// Mirrors the phone back handler, but hides the email branch and also clears the captcha
        /// answer.
        /// </summary>
        public void OnForgetPasswordStep2EmailPage1BackButtonClick()
        {
            ForgetPasswordStep1.SetActive(true);
            ForgetPasswordStep2.SetActive(false);

            ForgetPasswordStep2Email.SetActive(false);
            

            ForgetPasswordStep2PhonePage1PhoneInputField.text = "";
            ForgetPasswordStep2PhonePage1VerificationCode.text = "";
            ForgetPasswordStep2PhonePage3PasswordInputField.text = "";
            ForgetPasswordStep2PhonePage3ConfirmPasswordInputField.text = "";
            ForgetPasswordStep2EmailPage1MailInputField.text = "";

            ForgetPasswordStep2EmailPage1CodeImageInputField.text = "";
        }
        
        /// <summary>
        /// Same as the login captcha fetch, but fills the email reset image.
        /// </summary>
        public void OnForgetPasswordStep2EmailPage1CodeImageButtonClick()
        {
            AppServiceAccountManager.fetchVerifyCodeImage((sprite) => 
            {
                ForgetPasswordStep2EmailPage1CodeImage.sprite = sprite;
            }, (error) => 
            {
                Toast.MakeMessage(error.message, ToastSheme.Error);
            });  
        }

        /// <summary>
        /// The email must be trimmed, non-empty and match IsEmail. The captcha is required only
        /// after a 526 reply.
        /// </summary>
        public void OnForgetPasswordStep2EmailPage1OkButtonClick()
        {
            string email = ForgetPasswordStep2EmailPage1MailInputField.text.Trim();
            if (string.IsNullOrEmpty(email) || !IsEmail(email))
            {
                Toast.MakeMessage(Languages.GetTextByKey("account_rightemail_toast"), ToastSheme.Warning);
                return;
            }
            string codeImage = ForgetPasswordStep2EmailPage1CodeImageInputField.text;

            if(isResetEmailNeedCodeFLag && string.IsNullOrEmpty(codeImage))
            {
                Toast.MakeMessage(Languages.GetTextByKey("account_verificationcode_none_toast"), ToastSheme.Warning);
                return;
            }

            transform.Find("LoginRoot/ForgetPassword/Step2/Email/Page1/Mask/MoveRoot/OkButton").GetComponent<Button>().interactable = false;
            // Sends the captcha text only while the flag is set, otherwise null.
            AppServiceAccountManager.resetPassWithEmail(email, isResetEmailNeedCodeFLag ? codeImage : null, (response) =>
             {
                 transform.Find("LoginRoot/ForgetPassword/Step2/Email/Page1/Mask/MoveRoot/OkButton").GetComponent<Button>().interactable = true;
                 // Success is read from response.status here, while the 526 branch reads
                 // response.code.
                 if (response.status == 0)
                 {
                     LoginStep1MailInputField.text = email;

                     // Replaces the XXX placeholder in the localized message with the email.
                     // Closing the prompt runs the callback, which returns to the login page with
                     // the email filled in and a new login captcha.
                     InfoShow.ShowPrompt(Languages.GetTextByKey("account_resetpswtoemail_sucess_toast").Replace("XXX", email), () =>
                     {
                         OnForgetPasswordStep2EmailPage1BackButtonClick();

                            OnForgetPasswordStep1BackButtonClick();

                         //重置验证码输入框
                         OnLoginStep1CodeImageButtonClick();
                         LoginStep1CodeImageInputField.text="";

                     }, Languages.GetTextByKey("common_popup_title_tip"), Languages.GetTextByKey("account_resetpswtoemail_sucess_relogin"));
                 }
                 else
                 {
                     if (response.code == 526)
                     {
                         // Turns on the reset captcha for later openings as well, since
                         // OnForgetPasswordStep1EmailButtonClick reads this flag.
                         isResetEmailNeedCodeFLag = true;
                         ForgetPasswordStep2EmailPage1CodeImage.transform.parent.gameObject.SetActive(true);
                         transform.Find("LoginRoot/ForgetPassword/Step2/Email/Page1/Mask/MoveRoot/OkButton").GetComponent<Button>().interactable = true;
                         Toast.MakeMessage(response.ErrorMsg, ToastSheme.Error);
                         OnForgetPasswordStep2EmailPage1CodeImageButtonClick();
                         ForgetPasswordStep2EmailPage1CodeImageInputField.text = "";
                     }
                     else
                     {
                         transform.Find("LoginRoot/ForgetPassword/Step2/Email/Page1/Mask/MoveRoot/OkButton").GetComponent<Button>().interactable = true;
                         Toast.MakeMessage(response.ErrorMsg, ToastSheme.Error);
                         OnForgetPasswordStep2EmailPage1CodeImageButtonClick();
                         ForgetPasswordStep2EmailPage1CodeImageInputField.text = "";
                     }
                 }
              }, (error) =>
              {
                  // A transport error keeps the page open, renews the image and clears the captcha
                  // answer.
                  transform.Find("LoginRoot/ForgetPassword/Step2/Email/Page1/Mask/MoveRoot/OkButton").GetComponent<Button>().interactable = true;
                  Toast.MakeMessage(error.message, ToastSheme.Error);
                  OnForgetPasswordStep2EmailPage1CodeImageButtonClick();
                  ForgetPasswordStep2EmailPage1CodeImageInputField.text = "";
              });

        }


        
        #endregion

        #region 注册成功后跳转主页面
        /// <summary>
        /// Builds a profile update from the step-2 inputs, with the country code from the country
        /// manager and gender text derived from the sex id. It clears Waitting, starts the delayed
        /// upload, then raises the questionnaire and login-success events.
        /// </summary>
        void OnRegisterSucess(string userName)
        {
            int avatarID = RegisterAvatarID;
            string nickname = RegisterStep2NameInputField.text;
            int sexID = RegisterStep2SexToggleGroup.selectID;
            // Only the nickname goes to the constructor; the other five arguments are null.
            DalmeriaProfileModelTemp temp = new DalmeriaProfileModelTemp(null, null, nickname, null, null, null);
            temp.country_code = BRIRERELCountryCodeManager.defaultManager().CountryCode;
            temp.gender = AccountManager.Instance.GetGenderStringById(sexID);

            Waitting.Value = false;
            // The coroutine runs on the UIViewRoot singleton, so its lifetime is tied to that
            // object rather than this view, and disabling or destroying this view after the events
            // below does not stop it.
            U3DSingleton<UIViewRoot>.Instance.StartCoroutine(IUpdateProfile(temp, avatarID));

            EventMachine.SendEvent(CommonEventID.Event_CheckHasQuestionnaire);
            EventMachine.SendEvent(CommonEventID.Event_Logic_LoginSucess);

        }
        /// <summary>
        /// Waits 0.2 seconds, shows the sign-up toast and sends the profile. Only on code 0 are the
        /// avatar id stored and the analytics sent; the error callback does nothing.
        /// </summary>
        IEnumerator IUpdateProfile(DalmeriaProfileModelTemp temp, int avatarID)
        {
            yield return new WaitForSeconds(0.2f);
            Toast.MakeMessage(Languages.GetTextByKey("account_signup_sucess_toast"), ToastSheme.Sucess);

            AppServiceAccountManager.updateProfile(temp, (response) =>
            {
                if (response.code == 0)
                {
                    AccountManager.Instance.SetSignAvatarId(avatarID);

                    OnAnalyticsAfterLoginOrRegister();

                }
            }, (error) =>
            {
            });
            // Ends the coroutine right after the request is issued; the callbacks run later on
            // their own.
            yield return null;
        }
        #endregion

        #region  背景登录监听

        /// <summary>
        /// Logs in with the credentials kept from registration step 1, chosen by the same region
        /// rule, then uploads the step-2 profile. The login events fire only after both requests
        /// return code 0, and every failure path clears Waitting and shows a toast.
        /// </summary>
        public void OnAutoLogin()
        {
            Toast.MakeMessage(Languages.GetTextByKey("account_autologin_toast"), ToastSheme.Warning);

            string password;
            if (isTest ? isTestInChina: isInChina)
            {
                string phone = RegisterStep1ChinaPage1PhoneInputFieldText;
                password = RegisterStep1ChinaPage3PasswordInputFieldText;
                // Uses the phone and password stored on the China pages, so it depends on that
                // flow having run in this instance.
                AppServiceAccountManager.loginWithPhone(phone, password, (response) =>
                {
                    if (response.code == 0)
                    {
                        int avatarID = RegisterAvatarID;
                        string nickname = RegisterStep2NameInputField.text;
                        int sexID = RegisterStep2SexToggleGroup.selectID;
                        bool isAgree = RegisterStep2IsAgreeToggle.isOn;

                        // Builds the same profile as OnRegisterSucess. isAgree is read but not
                        // used.
                        DalmeriaProfileModelTemp temp = new DalmeriaProfileModelTemp(null, null, nickname, null, null, null);
                        temp.country_code = BRIRERELCountryCodeManager.defaultManager().CountryCode;
                        temp.gender = AccountManager.Instance.GetGenderStringById(sexID);
                            AppServiceAccountManager.updateProfile( temp, (dalmeriaResponse2) =>
                            {
                                if (dalmeriaResponse2.code == 0)
                                {
                                    // The avatar id is saved only after the profile upload
                                    // succeeds.
                                    AccountManager.Instance.SetSignAvatarId(avatarID);

                                    Waitting.Value = false;
                                    Toast.MakeMessage(Languages.GetTextByKey("account_login_sucess_toast"), ToastSheme.Sucess);
                                    EventMachine.SendEvent(CommonEventID.Event_Logic_LoginSucess);
                                    EventMachine.SendEvent(CommonEventID.Event_CheckHasQuestionnaire);
                                }
                                else
                                {
                                    Waitting.Value = false;
                                    Toast.MakeMessage(dalmeriaResponse2.ErrorMsg, ToastSheme.Error);
                                }
                               
                            }, (error) =>
                            {
                                Waitting.Value = false;
                                Toast.MakeMessage(error.message, ToastSheme.Error);
                            });
                    }
                    else
                    {
                        Waitting.Value = false;
                        Toast.MakeMessage(response.ErrorMsg, ToastSheme.Error);
                    }
                }, (error) =>
                {
                    Waitting.Value = false;
                    Toast.MakeMessage(error.message, ToastSheme.Error);
                });
            }
            else
            {
                string email = RegisterStep1OtherPage1MailInputFieldText;
                password = RegisterStep1OtherPage1PasswordInputFieldText;
                // Passes null as the third argument, so no captcha answer is sent.
                AppServiceAccountManager.loginWithEmail(email, password, null, (response) =>
                {
                    if (response.code == 0)
                    {
                        int avatarID = RegisterAvatarID;
                        string nickname = RegisterStep2NameInputField.text;
                        int sexID = RegisterStep2SexToggleGroup.selectID;
                        bool isAgree = RegisterStep2IsAgreeToggle.isOn;

                        DalmeriaProfileModelTemp temp = new DalmeriaProfileModelTemp(null, null, nickname, null, null, null);
                        temp.country_code = BRIRERELCountryCodeManager.defaultManager().CountryCode;
                        temp.gender = AccountManager.Instance.GetGenderStringById(sexID);
                        AppServiceAccountManager.updateProfile(temp, (dalmeriaResponse2) =>
                        {
                            if (dalmeriaResponse2.code == 0)
                            {
                                AccountManager.Instance.SetSignAvatarId(avatarID);

                                Waitting.Value = false;
                                Toast.MakeMessage(Languages.GetTextByKey("account_login_sucess_toast"), ToastSheme.Sucess);
                                EventMachine.SendEvent(CommonEventID.Event_Logic_LoginSucess);
                                EventMachine.SendEvent(CommonEventID.Event_CheckHasQuestionnaire);
                            }
                            else
                            {
                                Waitting.Value = false;
                                Toast.MakeMessage(dalmeriaResponse2.ErrorMsg, ToastSheme.Error);
                            }
                        }, (error) =>
                        {
                            Waitting.Value = false;
                            Toast.MakeMessage(error.message, ToastSheme.Error);
                        });
                    }
                    else
                    {
                        Waitting.Value = false;
                        Toast.MakeMessage(response.ErrorMsg, ToastSheme.Error);
                    }
                }, (error) =>
                {
                    Waitting.Value = false;
                    Toast.MakeMessage(error.message, ToastSheme.Error);
                });
            }
        }

        #endregion

        #region 注册更改界面布局
        /// <summary>
        /// Hides the RegisterRoot/Step3 child found by path; no field caches it.
        /// </summary>
        public void OnRegisterStep3BackButtonClick()
        {
            transform.Find("RegisterRoot/Step3").gameObject.SetActive(false);
        }

        /// <summary>
        /// Opens the privacy policy link for the current language, casting the language enum
        /// directly, and falls back to English when that lookup returns null or empty.
        /// </summary>
        public void OnRegisterStep3PrivarcyLabelClick()
        {
            string url = BRIRERELServerURLManager.defaultManager().GetURLStringWithLanguage(BRIRERELServerURL.UserCenterPrivacyPolicy, (BRIRERELServerLanguage)Languages.CurrentLanguageType, false);
            if (string.IsNullOrEmpty(url))
            {
                url = BRIRERELServerURLManager.defaultManager().GetURLStringWithLanguage(BRIRERELServerURL.UserCenterPrivacyPolicy, BRIRERELServerLanguage.English, false);
            }
            Application.OpenURL(url);
        }
        /// <summary>
        /// Works like the privacy handler, but for the terms of use.
        /// </summary>
        public void OnRegisterStep3UsagelabelClick()
        {
            string url = BRIRERELServerURLManager.defaultManager().GetURLStringWithLanguage(BRIRERELServerURL.UserCenterTermOfUse, (BRIRERELServerLanguage)Languages.CurrentLanguageType, false);
            if (string.IsNullOrEmpty(url))
            {
                url = BRIRERELServerURLManager.defaultManager().GetURLStringWithLanguage(BRIRERELServerURL.UserCenterTermOfUse, BRIRERELServerLanguage.English, false);
            }
            Application.OpenURL(url);
        }
        #endregion

        #region 工具方法
        /// <summary>
        /// The local part is word characters, hyphens or dots. After @ comes either a bracket and
        /// three dot-separated groups of 1–3 digits, or one or more word/hyphen labels each ending
        /// in a dot, then a 2–4 letter ending or 1–3 digits and an optional closing bracket. A
        /// value with a space or a five-letter ending fails.
        /// </summary>
        private bool IsEmail(string str_Email)
        {
            return global::System.Text.RegularExpressions.Regex.IsMatch(str_Email, @"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$");
        }
        #endregion

        #region 埋点方法
        /// <summary>
        /// Maps the current user's sex id to an analytics label (0 is Male, 1 is Female, any other
        /// value Confidential) and sends it as the gender entry of the analytics event.
        /// </summary>
        private void OnAnalyticsAfterLoginOrRegister()
        {
            // 登录/注册之后
            int sex = AccountManager.Instance.GetCurrentUserSex();
            // This starting value is overwritten in every branch below.
            string sexStr = "Confidential";
            if (sex == 0)
            {
                sexStr = "Male";
            }
            else if (sex == 1)
            {
                sexStr = "Female";
            }
            else
            {
                sexStr = "Confidential";
            }
            
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add("gender", sexStr);
            // The dictionary goes out through EventMachine under a fixed event name, together with
            // the analytics event id.
            EventMachine.SendEvent(CommonEventID.Event_AnalyticEventWithDict, "rm_app_account_user_gender",dict);
        }
        
        #endregion
    }

}
