/*
 * Builds and switches the layout of a lab screen that has a web page on the left and, on the
 * right, an FPV panel, a status panel and an expand button. Awake measures the UI root, works out
 * how wide a right-hand column the web page must leave free, and instantiates the three right-side
 * prefabs. While the object is enabled, EventMachine handlers react to web view requests (go home,
 * toggle web-page fullscreen, open the connection view) and to other UI views opening or closing;
 * the open and close handlers hide the web view and save its previous visibility on a stack. Two
 * flags track whether the FPV or the web page is fullscreen. The animated methods tween the layout
 * with DOTween and send the final margins to VirtualControlManager when the tween completes, while
 * the Direct methods set the final values at once and will not make both views fullscreen.
 */
using System.Collections;
using System.Collections.Generic;
using Base.TOOL;
using COMMON;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using UI;
using Virtual;
using Module.LAB.Virtual;

namespace Module.LAB.View
{
    using Toast = COMMON.Toast;
    using Waitting = COMMON.Waitting;
    /// <summary>
    /// Expects child objects at LabWorkPanel/CodePage/Left/webpage, the Right roots and MaskBg. A
    /// subclass that overrides Awake, OnEnable or OnDisable must call the base version, or the
    /// fields stay null and the events stay registered.
    /// </summary>
    public class ModuleBaseView : MonoBehaviour
    {
        private GameObject webPage;
        private LABFPVPanel labFPVPanel;
        private StatusPanel statusPanel;
        private GameObject fpvButton;
        private WinButtonClick fpvPCButton;
        private Sprite fpvButtonMaxSprite;
        private Sprite fpvButtonMinSprite;
        /// <summary>
        /// OnEnable sets this back to true, so every enable starts from the web-page-fullscreen
        /// state.
        /// </summary>
        private bool isWebPageFullScreen = true; //网页默认全屏显示
        private bool isFPVFullScreen = false; //fpv是否全屏的状态
        /// <summary>
        /// Set in Awake: true when the screen is 16:9 or narrower, false when it is wider. In this
        /// file it is only written and logged.
        /// </summary>
        private bool matchWidthOrHeight;
        /// <summary>
        /// Size of UIViewRoot in canvas units, read once in Awake. It is the fullscreen target for
        /// both the web page and the FPV root.
        /// </summary>
        private Vector2 ScreenSizeDelta;
        /// <summary>
        /// Target size of the FPVScreen child while the FPV is fullscreen.
        /// </summary>
        private Vector2 FPVFullScreenSize;
        /// <summary>
        /// Size of LabFPVPanelRoot as laid out in the scene, read before any animation. Restoring
        /// the FPV sets both the root and FPVScreen back to this size.
        /// </summary>
        private Vector2 FPVMinSize;
        /// <summary>
        /// Width in canvas units of the right-hand column that the web page leaves free when it is
        /// not fullscreen. It is the right margin given to VirtualControlManager.SetMargins.
        /// </summary>
        private int defaultWebPageRightMargin;

        /// <summary>
        /// OnUIViewOpen pushes one web view visibility per overlay opened and OnUIViewClose pops
        /// one per close, so nested overlays restore in reverse order.
        /// </summary>
        private Stack<bool> webviewStstusStack = new Stack<bool>();
        /// <summary>
        /// Duration in seconds of every tween. The button's sprite swap uses two halves of it.
        /// </summary>
        private float AnimTime = 0.3f;



        protected virtual void Awake()
        {
            // Needs an active object named UIViewRoot in the scene. GameObject.Find returns null
            // otherwise, and this line then throws.
            ScreenSizeDelta = GameObject.Find("UIViewRoot").GetComponent<RectTransform>().sizeDelta;
            FPVFullScreenSize = Common.GetFPVSize(false);
            FPVMinSize = transform.Find("LabWorkPanel/CodePage/Right/LabFPVPanelRoot").GetComponent<RectTransform>().sizeDelta;
            Debug.Log("lab----->ScreenSizeDelta:" + ScreenSizeDelta + "  FPVFullScreenSize:" + FPVFullScreenSize + "    FPVMinSize" + FPVMinSize);
            webPage = transform.Find("LabWorkPanel/CodePage/Left/webpage").gameObject;
            // The web page starts at full root size to match isWebPageFullScreen being true.
            webPage.GetComponent<RectTransform>().sizeDelta = ScreenSizeDelta;
            var defaultWh = 16 / 9f;
            // The ratio uses screen pixels, but the margin uses canvas units. Example: on a
            // 2400x1080 screen the ratio is 2.22, which is above 1.78, so the margin is 0.7 *
            // ScreenSizeDelta.y (1080 gives 756). A 1920x1080 screen equals 16/9 exactly and takes
            // the else branch: 0.39375 * 1920 = 756. The two formulas agree at 16:9, and the int
            // cast truncates.
            if (Screen.width * 1.0f / Screen.height > defaultWh)
            {
                matchWidthOrHeight = false;
                defaultWebPageRightMargin = (int)(0.7f * ScreenSizeDelta.y);
            }
            else
            {
                matchWidthOrHeight = true;
                defaultWebPageRightMargin = (int)(0.39375f * ScreenSizeDelta.x);
            }
            Debug.Log("ModuleBaseView:GlobeValue.NotchHeight:" + GlobeValue.NotchHeight);
            Debug.Log("ModuleBaseView:ScreenSizeDelta:" + ScreenSizeDelta);
            Debug.Log("ModuleBaseView:Screen.width:" + Screen.width + " , Screen.height:" + Screen.height);
            Debug.Log("ModuleBaseView:matchWidthOrHeight:" + matchWidthOrHeight + " , defaultWebPageRightMargin:" + defaultWebPageRightMargin);

            var fpvPrefab = Resources.Load<GameObject>("LabFPVPanel");
            // The panel is parented under LabFPVPanelRoot. The animations resize and move that
            // parent, not the panel itself.
            labFPVPanel = GameObject.Instantiate(fpvPrefab, transform.Find("LabWorkPanel/CodePage/Right/LabFPVPanelRoot")).GetComponent<LABFPVPanel>();
            // Forces unit scale whatever scale the prefab stores.
            labFPVPanel.transform.localScale = Vector3.one;
            var statusPanelPrefab = Resources.Load<GameObject>("StatusPanel");
            statusPanel = GameObject.Instantiate(statusPanelPrefab, transform.Find("LabWorkPanel/CodePage/Right/StatusPanelRoot")).GetComponent<StatusPanel>();
            statusPanel.transform.localScale = Vector3.one;

            var fpvButtonPrefab = Resources.Load<GameObject>("FPVButton");
            fpvButton = GameObject.Instantiate(fpvButtonPrefab, transform.Find("LabWorkPanel/CodePage/Right/FPVButtonRoot"));
            fpvButton.transform.localScale = Vector3.one;
            // A click toggles the animated FPV fullscreen.
            fpvButton.GetComponent<Button>().onClick.AddListener(OnFPVScreenExpandButtonClick);

            // The Max sprite shows while the FPV is small, and the Min sprite shows while it is
            // fullscreen. PlayFPVFullScreenAnim swaps them halfway through its fade.
            fpvButtonMaxSprite = Resources.Load<Sprite>("UIs/ic-lab-fullscreen-nor");
            fpvButtonMinSprite = Resources.Load<Sprite>("UIs/ic-lab-fullscreen-quit");
            fpvPCButton = fpvButton.GetComponent<WinButtonClick>();
            // The WinButtonClick behaviour starts disabled. The animated FPV path enables it only
            // while the FPV is fullscreen.
            SetPCButtonActive(false);
        }

        protected virtual void OnEnable()
        {
            // Registered on every enable and removed in OnDisable, so a hidden view never reacts
            // to web view or UI view events.
            EventMachine.Register(VirtualControlEvent.GoHome, OnWebPageGoHome);
            EventMachine.Register(VirtualControlEvent.toggleWebPageFullScreen, OnToggleWebPageFullScreen);
            EventMachine.Register(VirtualControlEvent.GoConnectCar, OnWebPageOpenRMConnection);

            EventMachine.Register(VirtualControlEvent.RunBlock, OnCodeWebPageRunBlock);
            EventMachine.Register(VirtualControlEvent.Stop, OnCodeWebPageStopBlock);

            EventMachine.Register(CommonEventID.Event_UIView_Open, OnUIViewOpen);
            EventMachine.Register(CommonEventID.Event_UIView_Close, OnUIViewClose);

            // While this view is enabled, Toast is routed to the web view's toast. OnDisable
            // clears it again.
            Toast.ToastAction = VirtualControlManager.Instance.WebToast;
            // Only the flags are reset here. The RectTransforms keep whatever layout they had when
            // the object was disabled.
            isFPVFullScreen = false;
            isWebPageFullScreen = true;
        }

        protected void Start()
        {
        }

        protected void Update()
        {
        }

        protected virtual void OnDisable()
        {
            EventMachine.Unregister(VirtualControlEvent.GoHome, OnWebPageGoHome);
            EventMachine.Unregister(VirtualControlEvent.toggleWebPageFullScreen, OnToggleWebPageFullScreen);
            EventMachine.Unregister(VirtualControlEvent.GoConnectCar, OnWebPageOpenRMConnection);

            EventMachine.Unregister(VirtualControlEvent.RunBlock, OnCodeWebPageRunBlock);
            EventMachine.Unregister(VirtualControlEvent.Stop, OnCodeWebPageStopBlock);

            EventMachine.Unregister(CommonEventID.Event_UIView_Open, OnUIViewOpen);
            EventMachine.Unregister(CommonEventID.Event_UIView_Close, OnUIViewClose);
            Toast.ToastAction = null;
        }

        protected virtual void OnDestroy()
        {

        }

        /// <summary>
        /// Chooses the direction from the current flag. PlayFPVFullScreenAnim itself ignores a
        /// request that matches the current state.
        /// </summary>
        private void OnFPVScreenExpandButtonClick()
        {
            if (isFPVFullScreen)
            {
                PlayFPVFullScreenAnim(false);
            }
            else
            {
                PlayFPVFullScreenAnim(true);
            }
        }

        /// <summary>
        /// Reached only through the web view's toggleWebPageFullScreen event.
        /// </summary>
        private void OnWebPageExpandButtonClick()
        {
            if (isWebPageFullScreen)
            {
                PlayWebPageFullScreenAnim(false);
            }
            else
            {
                PlayWebPageFullScreenAnim(true);
            }
        }

        /// <summary>
        /// Forces web-page fullscreen at once, then checks again 0.1 s later and forces it again if
        /// the state went back to split in between. If the FPV is fullscreen,
        /// SetWebPageFullScreenDirect(true) refuses, so neither call changes anything.
        /// </summary>
        protected virtual void OnWebPageBackButtonClick()
        {
            if (!isWebPageFullScreen)
            {
                Debug.Log("OnWebPageBackButtonClick PlayAnim1");
                SetWebPageFullScreenDirect(true);
            }
            StartCoroutine(ICheckFullScreenLegal());
        }

        IEnumerator ICheckFullScreenLegal()
        {
            // Unity stops this coroutine if the object is deactivated during the wait, and the
            // second check is then skipped.
            yield return new WaitForSeconds(0.1f);
            if (!isWebPageFullScreen)
            {
                Debug.Log("OnWebPageBackButtonClick PlayAnim2");
                SetWebPageFullScreenDirect(true);
            }
        }

        /// <summary>
        /// 点击运行按钮回调
        /// </summary>
        /// <param name="args"></param>
        private void OnCodeWebPageRunBlock(params object[] args)
        {
            Debug.Log("lab----->开始运行代码");
        }
        /// <summary>
        /// 点击停止按钮回调
        /// </summary>
        /// <param name="args"></param>
        private void OnCodeWebPageStopBlock(params object[] args)
        {
            Debug.Log("lab----->停止运行代码");
        }

        /// <summary>
        /// 代码工程网页上的返回
        /// </summary>
        private void OnWebPageGoHome(params object[] args)
        {
            Debug.Log("lab----->网页上隐藏按钮被点击,返回到u3d");
            // The web view is hidden first. Deactivating the object then runs OnDisable, which
            // unregisters every handler and clears the Toast action.
            VirtualControlManager.Instance.SetVisibility(false);
            gameObject.SetActive(false);
        }

        /// <summary>
        /// 代码工程网页上的网页全屏/左右布局按钮
        /// </summary>
        /// <param name="args"></param>
        private void OnToggleWebPageFullScreen(params object[] args)
        {
            Debug.Log("lab----->网页上的全屏按钮被点击");
            OnWebPageExpandButtonClick();
        }

        private void OnWebPageOpenRMConnection(params object[] args)
        {
            Debug.Log("lab----->网页上的连接按钮被点击");
            // Sent back through EventMachine, so OnUIViewOpen below receives it too: the mask
            // shows and the web view is hidden just as for any other overlay.
            EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_RMConnection);
        }

        private void OnUIViewOpen(params object[] args)
        {
            // args[0] must be a ModuleType. A missing or differently typed first argument throws
            // here.
            ModuleType moduleType = (ModuleType)args[0];
            Debug.Log("lab----->OnUIViewOpen，moduletype:" + moduleType);
            // Only the listed overlay modules affect the mask and the stack. Any other module type
            // is ignored, and nothing is pushed for it.
            switch (moduleType)
            {
                case ModuleType.MT_RMConnection:
                case ModuleType.MT_DeviceActivation:
                case ModuleType.MT_Tutorial:
                case ModuleType.MT_InfoShow:
                case ModuleType.MT_FirmwareUpgrade:
                case ModuleType.MT_MotorAddress:
                case ModuleType.MT_GamePadStatus:
                    transform.Find("MaskBg").gameObject.SetActive(true);
                    bool active = VirtualControlManager.Instance.GetVisbility();
                    // The previous visibility is pushed even when the web view is already hidden,
                    // so each close pops exactly one entry. Example: opening A with the web view
                    // visible pushes true; opening B pushes false; closing B pops false and the
                    // view stays hidden; closing A pops true and the view shows, and the empty
                    // stack hides the mask.
                    webviewStstusStack.Push(active);
                    if (active)
                    {
                        VirtualControlManager.Instance.SetVisibility(false);
                    }
                    break;
            }
        }

        private void OnUIViewClose(params object[] args)
        {
            ModuleType moduleType = (ModuleType)args[0];
            Debug.Log("lab----->OnUIViewClose，moduletype:" + moduleType);
            switch (moduleType)
            {
                case ModuleType.MT_RMConnection:
                case ModuleType.MT_DeviceActivation:
                case ModuleType.MT_Tutorial:
                case ModuleType.MT_InfoShow:
                case ModuleType.MT_FirmwareUpgrade:
                case ModuleType.MT_MotorAddress:
                case ModuleType.MT_GamePadStatus:
                    // The guard lets a close with no matching open pass without throwing.
                    if (webviewStstusStack.Count > 0)
                    {
                        var status = webviewStstusStack.Pop();
                        VirtualControlManager.Instance.SetVisibility(status);
                    }

                    // The mask stays up while any overlay is still open.
                    if (webviewStstusStack.Count <= 0)
                        transform.Find("MaskBg").gameObject.SetActive(false);

                    break;
            }
        }

        private void PlayFPVFullScreenAnim(bool isFullScreen)
        {
            Debug.Log("PlayFPVFullScreenAnim: " + isFullScreen);
            // A repeat request is logged as an error and ignored. The flag is flipped before the
            // tweens start, so a second click mid-animation starts the reverse tweens.
            if (isFullScreen == isFPVFullScreen)
            {
                Debug.LogError("lab----->重复播放动画");
                return;
            }
            isFPVFullScreen = isFullScreen;
            if (isFPVFullScreen) //显示全屏FPV，变全屏播放动画
            {
                // Passes 3 here, 4 when restoring the FPV, and 1 and 2 for the web-page
                // transitions. When a tween completes, each path passes false with 0.
                VirtualControlManager.Instance.SetWebviewAnimating(true, 3);
                Waitting.ShowWaitting();
                //StatusPanel渐隐消失；
                statusPanel.GetComponent<CanvasGroup>().DOFade(0, AnimTime);
                //FPVPanelRoot播放大小动画，从fpvMinSize到全屏；并移动锚点到屏幕中间
                labFPVPanel.transform.parent.GetComponent<RectTransform>().DOSizeDelta(ScreenSizeDelta, AnimTime);
                labFPVPanel.transform.parent.GetComponent<RectTransform>().DOAnchorPos(Vector2.zero, AnimTime);
                //FPVScreen播放大小动画，从fpvMinSize到全屏
                labFPVPanel.transform.Find("FPVScreen").GetComponent<RectTransform>().DOSizeDelta(FPVFullScreenSize, AnimTime);
                //先图片消失，在切换尺寸，然后在显示
                DG.Tweening.Sequence sequence = DG.Tweening.DOTween.Sequence();
                // The sprite sequence fades out over 0.15 s, swaps the sprite at 0.15 s and fades
                // back in over the next 0.15 s, so the button finishes with the main 0.3 s tweens.
                DG.Tweening.Tween disappearTween = fpvButton.GetComponent<Image>().DOFade(0, AnimTime / 2);
                sequence.Append(disappearTween);
                sequence.InsertCallback(AnimTime / 2, () =>
                {
                    fpvButton.GetComponent<Image>().sprite = fpvButtonMinSprite;
                });
                DG.Tweening.Tween showTween = fpvButton.GetComponent<Image>().DOFade(1, AnimTime / 2);
                sequence.Append(showTween);
                // Integer screen pixels are mixed with canvas units here. Example: Screen.width
                // 1920, ScreenSizeDelta.x 1920 and margin 756 give moveDelta 640. The web page
                // then slides to X = 756 - 1920 - 640 = -1804, and SetMargins receives -1804, 0,
                // 2560, 0.
                int moveDelta = Screen.width / 3;
                webPage.GetComponent<RectTransform>().DOAnchorPosX(defaultWebPageRightMargin - ScreenSizeDelta.x - moveDelta, AnimTime)
                .OnComplete(() =>
                {
                    VirtualControlManager.Instance.SetWebviewAnimating(false, 0);
                    // The web view gets its final margins only after the slide finishes, while
                    // SetWebviewAnimating(true) covers the animation.
                    VirtualControlManager.Instance.SetMargins(defaultWebPageRightMargin - (int)ScreenSizeDelta.x - moveDelta, 0, (int)ScreenSizeDelta.x + moveDelta, 0);
                    // Expanding reports true only on completion. Restoring reports false before
                    // its tweens start.
                    EventMachine.SendEvent(LABEventID.ModuleFPVExpand, true);
                    Waitting.CloseWitting();
                });
                // Enabled straight away, not when the tween completes.
                SetPCButtonActive(true);
            }
            else //还原FPV，变非全屏播放动画
            {
                VirtualControlManager.Instance.SetWebviewAnimating(true, 4);
                EventMachine.SendEvent(LABEventID.ModuleFPVExpand, false);
                Waitting.ShowWaitting();
                //StatusPanel渐隐显示；
                statusPanel.GetComponent<CanvasGroup>().DOFade(1, AnimTime);
                //FPVPanelRoot播放大小动画，从全屏到fpvMinSize；并移动到原位
                labFPVPanel.transform.parent.GetComponent<RectTransform>().DOSizeDelta(FPVMinSize, AnimTime);
                // The NotchHeight term keeps the panel clear of the notch: with NotchHeight 80 the
                // target is (-108, -28).
                labFPVPanel.transform.parent.GetComponent<RectTransform>().DOAnchorPos(new Vector2(-28 - GlobeValue.NotchHeight, -28), AnimTime);
                //FPVScreen播放大小动画，从全屏到fpvMinSize
                labFPVPanel.transform.Find("FPVScreen").GetComponent<RectTransform>().DOSizeDelta(FPVMinSize, AnimTime);
                DG.Tweening.Sequence sequence = DG.Tweening.DOTween.Sequence();
                DG.Tweening.Tween disappearTween = fpvButton.GetComponent<Image>().DOFade(0, AnimTime / 2);
                sequence.Append(disappearTween);
                sequence.InsertCallback(AnimTime / 2, () =>
                {
                    fpvButton.GetComponent<Image>().sprite = fpvButtonMaxSprite;
                });
                DG.Tweening.Tween showTween = fpvButton.GetComponent<Image>().DOFade(1, AnimTime / 2);
                sequence.Append(showTween);
                webPage.GetComponent<RectTransform>().DOAnchorPosX(0, AnimTime)
                .OnComplete(() =>
                {
                    VirtualControlManager.Instance.SetWebviewAnimating(false, 0);
                    // The right margin includes the notch: 756 + 80 = 836 with the numbers above.
                    VirtualControlManager.Instance.SetMargins(0, 0, defaultWebPageRightMargin + GlobeValue.NotchHeight, 0);
                    Waitting.CloseWitting();
                });

                SetPCButtonActive(false);
            }

        }
        /// <summary>
        /// 运行在窗口模式用
        /// </summary>
        /// <param name="isFullScreen"></param>
        private void PlayWebPageFullScreenAnim(bool isFullScreen)
        {
            Debug.Log("PlayWebPageFullScreenAnim: " + isFullScreen);
            if (isFullScreen == isWebPageFullScreen)
            {
                Debug.LogError("lab----->重复播放动画");
                return;
            }
            isWebPageFullScreen = isFullScreen;
            if (isWebPageFullScreen) //显示全屏网页，变全屏播放动画
            {
                VirtualControlManager.Instance.SetWebviewAnimating(true, 1);
                Waitting.ShowWaitting();
                //StatusPanel移动到最右
                statusPanel.transform.parent.GetComponent<RectTransform>().DOAnchorPosX(726, AnimTime);
                //labFPVPanel移动到最右
                labFPVPanel.transform.parent.GetComponent<RectTransform>().DOAnchorPosX(726, AnimTime);
                //fpvButton移出屏幕
                fpvButton.transform.parent.GetComponent<RectTransform>().DOAnchorPosX(698, AnimTime);
                //webpage播放大小动画，从右布局大小到全屏
                webPage.GetComponent<RectTransform>().DOSizeDelta(new Vector2(ScreenSizeDelta.x, ScreenSizeDelta.y), AnimTime)
                .OnComplete(() =>
                {
                    VirtualControlManager.Instance.SetWebviewAnimating(false, 0);
                    VirtualControlManager.Instance.SetMargins(0, 0, 0, 0);
                    // Reports true only after the tween completes. The restore branch reports
                    // false before its tweens start.
                    EventMachine.SendEvent(LABEventID.ModuleWebPageExpand, true);
                    Waitting.CloseWitting();
                });
            }
            else //还原网页，变非全屏播放动画
            {
                VirtualControlManager.Instance.SetWebviewAnimating(true, 2);
                EventMachine.SendEvent(LABEventID.ModuleWebPageExpand, false);
                Waitting.ShowWaitting();
                //StatusPanel移回原位
                statusPanel.transform.parent.GetComponent<RectTransform>().DOAnchorPosX(-26 - GlobeValue.NotchHeight, AnimTime);
                //labFPVPanel移回原位
                labFPVPanel.transform.parent.GetComponent<RectTransform>().DOAnchorPosX(-26 - GlobeValue.NotchHeight, AnimTime);
                //fpvButton移回原位
                fpvButton.transform.parent.GetComponent<RectTransform>().DOAnchorPosX(-54 - GlobeValue.NotchHeight, AnimTime);
                //webpage播放大小动画，从全屏到右布局大小
                webPage.GetComponent<RectTransform>().DOSizeDelta(new Vector2(ScreenSizeDelta.x - defaultWebPageRightMargin - GlobeValue.NotchHeight, ScreenSizeDelta.y), AnimTime)
                .OnComplete(() =>
                {
                    VirtualControlManager.Instance.SetWebviewAnimating(false, 0);
                    VirtualControlManager.Instance.SetMargins(0, 0, defaultWebPageRightMargin + GlobeValue.NotchHeight, 0);
                    Waitting.CloseWitting();
                });
            }
        }

        /// <summary>
        /// 运行在VR用
        /// </summary>
        /// <param name="isFullScreen"></param>
        protected void SetFPVFullScreenDirect(bool isFullScreen)
        {
            Debug.Log("SetFPVFullScreenDirect: " + isFullScreen);
            // A no-op request is logged normally, not as an error.
            if (isFPVFullScreen == isFullScreen)
            {
                Debug.Log("lab----->SetFPVFullScreenDirect equal");
                return;
            }
            if (isFullScreen && isWebPageFullScreen)
            {
                Debug.LogError("lab----->网页全屏的情况下，fpv无法全屏");
                return;
            }
            isFPVFullScreen = isFullScreen;
            // DOKill stops any tweens on these parent RectTransforms, so they do not keep changing
            // the values set below.
            statusPanel.transform.parent.GetComponent<RectTransform>().DOKill();
            labFPVPanel.transform.parent.GetComponent<RectTransform>().DOKill();
            fpvButton.transform.parent.GetComponent<RectTransform>().DOKill();
            webPage.transform.parent.GetComponent<RectTransform>().DOKill();
            if (isFPVFullScreen)
            {
                statusPanel.GetComponent<CanvasGroup>().alpha = 0;
                labFPVPanel.transform.parent.GetComponent<RectTransform>().sizeDelta = ScreenSizeDelta;
                labFPVPanel.transform.parent.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                labFPVPanel.transform.Find("FPVScreen").GetComponent<RectTransform>().sizeDelta = FPVFullScreenSize;
                fpvButton.GetComponent<Image>().sprite = fpvButtonMinSprite;
                var originPos = webPage.GetComponent<RectTransform>().anchoredPosition;
                // Example: 756 - 1920 = -1164, which keeps only the right-column width of the page
                // in view. Y is kept unchanged.
                webPage.GetComponent<RectTransform>().anchoredPosition = new Vector2(defaultWebPageRightMargin - ScreenSizeDelta.x, originPos.y);
                EventMachine.SendEvent(LABEventID.ModuleFPVExpand, true);
            }
            else
            {
                statusPanel.GetComponent<CanvasGroup>().alpha = 1;
                labFPVPanel.transform.parent.GetComponent<RectTransform>().sizeDelta = FPVMinSize;
                labFPVPanel.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(-28, -28);
                labFPVPanel.transform.Find("FPVScreen").GetComponent<RectTransform>().sizeDelta = FPVMinSize;
                fpvButton.GetComponent<Image>().sprite = fpvButtonMaxSprite;
                var originPos = webPage.GetComponent<RectTransform>().anchoredPosition;
                webPage.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, originPos.y);
                EventMachine.SendEvent(LABEventID.ModuleFPVExpand, false);
            }
        }

        /// <summary>
        /// 运行在VR用
        /// </summary>
        /// <param name="isFullScreen"></param>
        protected void SetWebPageFullScreenDirect(bool isFullScreen)
        {
            Debug.Log("SetWebPageFullScreenDirect: " + isFullScreen);
            if (isWebPageFullScreen == isFullScreen)
            {
                Debug.Log("lab----->SetWebPageFullScreenDirect equal");
                return;
            }
            if (isFullScreen && isFPVFullScreen)
            {
                Debug.LogError("lab----->FPV全屏的情况下，网页无法全屏");
                return;
            }
            isWebPageFullScreen = isFullScreen;
            statusPanel.transform.parent.GetComponent<RectTransform>().DOKill();
            labFPVPanel.transform.parent.GetComponent<RectTransform>().DOKill();
            fpvButton.transform.parent.GetComponent<RectTransform>().DOKill();
            webPage.transform.parent.GetComponent<RectTransform>().DOKill();
            if (isWebPageFullScreen)
            {
                var originPos = statusPanel.transform.parent.GetComponent<RectTransform>().anchoredPosition;
                // Only X is changed on each root. The Y read into originPos is written back
                // unchanged.
                statusPanel.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(726, originPos.y);
                originPos = labFPVPanel.transform.parent.GetComponent<RectTransform>().anchoredPosition;
                labFPVPanel.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(726, originPos.y);
                originPos = fpvButton.transform.parent.GetComponent<RectTransform>().anchoredPosition;
                fpvButton.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(698, originPos.y);
                webPage.GetComponent<RectTransform>().sizeDelta = ScreenSizeDelta;
                VirtualControlManager.Instance.SetMargins(0, 0, 0, 0);
                EventMachine.SendEvent(LABEventID.ModuleWebPageExpand, true);
            }
            else
            {
                var originPos = statusPanel.transform.parent.GetComponent<RectTransform>().anchoredPosition;
                statusPanel.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(-26, originPos.y);
                originPos = labFPVPanel.transform.parent.GetComponent<RectTransform>().anchoredPosition;
                labFPVPanel.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(-26, originPos.y);
                originPos = fpvButton.transform.parent.GetComponent<RectTransform>().anchoredPosition;
                fpvButton.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(-54, originPos.y);
                // Here the NotchHeight term is not included: 1920 - 756 = 1164 wide, with a right
                // margin of 756.
                webPage.GetComponent<RectTransform>().sizeDelta = new Vector2(ScreenSizeDelta.x - defaultWebPageRightMargin, ScreenSizeDelta.y);
                VirtualControlManager.Instance.SetMargins(0, 0, defaultWebPageRightMargin, 0);
                EventMachine.SendEvent(LABEventID.ModuleWebPageExpand, false);

            }
        }

        /// <summary>
        /// Switches only the WinButtonClick behaviour. The GameObject and its Button stay active,
        /// so the click listener added in Awake keeps working.
        /// </summary>
        private void SetPCButtonActive(bool active)
        {
            if (fpvButton != null)
            {
                fpvPCButton.enabled = active;
            }
        }
    }
}
