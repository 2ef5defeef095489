/*
 * Shows a compact firmware-upgrade banner whose text, visibility, size and blinking light follow
 * upgrade-state events from the event machine. On Start it caches the child components, builds a
 * paused looping fade for the light, and registers for state-change and download-progress events.
 * It then asks for the current state so the banner is filled without waiting for the next change.
 * OnStateChange resets the banner to hidden, steady and blue, picks what to show for the new state
 * and resizes the background to the text. OnUpdateDownloadProgress rewrites the status with a
 * percentage, and a click sends the firmware-upgrade logic event.
 */
using UnityEngine;
using UnityEngine.UI;
using COMMON;
using Base.TOOL;
using Module.FirmwareUpgrade;
using DG.Tweening;

public class FirmwareUpgradeInfo : MonoBehaviour
{
    /// <summary>
    /// Starts as DeviceUpgradeing; the first state event is always shown, whatever its value.
    /// </summary>
    FirmwareUpgradeState m_currentState = FirmwareUpgradeState.DeviceUpgradeing;
    bool mHasState = false;
    Image mInfoBackground;
    Image mInfoTipsLight;
    TextLanguages mInfoStatusText;
    CanvasGroup mLightCanvasGroup;
    TextLanguages mActionText;

    /// <summary>
    /// Inspector-assigned sprites for the tips light; OnStateChange sets it back to mUpdateBlue on
    /// every state change.
    /// </summary>
    public Sprite mUpdateGreen;
    public Sprite mUpdateRed;
    public Sprite mUpdateBlue;
    Tweener mFadeTweener;
    
    // Start is called before the first frame update
    void Start()
    {
        mInfoBackground = transform.Find("ImageBg").GetComponent<Image>();
        mInfoTipsLight = transform.Find("ImageBg/ImageTips").GetComponent<Image>();
        mInfoStatusText = transform.Find("ImageBg/TextStatus").GetComponent<TextLanguages>();
        mActionText = transform.Find("ImageBg/ActionText").GetComponent<TextLanguages>();
        mLightCanvasGroup = transform.Find("ImageBg/ImageTips").GetComponent<CanvasGroup>();
        // Fades the light's CanvasGroup to alpha 0.2 over one second and back, looping forever (-1
        // loops, Yoyo), paused so it only runs in states that call Play.
        mFadeTweener = mLightCanvasGroup.DOFade(0.2f, 1).SetLoops(-1, LoopType.Yoyo);
        mFadeTweener.Pause();
        // Registration comes before the request below so that a reply sent in response to it can
        // reach OnStateChange.
        EventMachine.Register(FUEventID.Event_UIChangeState, new BaseEventMachine.OnEvent(OnStateChange));
        EventMachine.Register(FUEventID.Event_DownlaodProgress, new BaseEventMachine.OnEvent(OnUpdateDownloadProgress));

        
        EventMachine.SendEvent(FUEventID.Event_GetCurrentState);
    }

    private void OnDestroy()
    {
        // New delegate instances still match the registered ones, because C# delegate equality
        // compares target and method.
        EventMachine.Unregister(FUEventID.Event_UIChangeState, new BaseEventMachine.OnEvent(OnStateChange));
        EventMachine.Unregister(FUEventID.Event_DownlaodProgress, new BaseEventMachine.OnEvent(OnUpdateDownloadProgress));
    }

    // Update is called once per frame
    void Update()
    {
        
    }

   public void OnStateChange(params object[] args)
    {
        // Expects args[0] to be a FirmwareUpgradeState and args[1] a bool; other types throw
        // InvalidCastException, and fewer arguments throw IndexOutOfRangeException.
        FirmwareUpgradeState state = (FirmwareUpgradeState)args[0];
        bool autoHide = (bool)args[1];
        if(!mHasState || state != m_currentState)
        {
            mHasState = true;
            m_currentState = state;
            // Reset applied before every state: the banner is hidden, the fade is paused and alpha
            // is restored to 1, since pausing can stop it mid-fade. Each showing case then turns
            // the parts it needs back on.
            mInfoBackground.gameObject.SetActive(false);
            mFadeTweener.Pause();
            mLightCanvasGroup.alpha = 1;
            mInfoTipsLight.sprite = mUpdateBlue;
            switch (state)
            {
                case FirmwareUpgradeState.HaveNewCfgDown:
                    mInfoBackground.gameObject.SetActive(true);
                    mInfoStatusText.Key = "firmware_upgrade_waitdown_title";
                    mActionText.gameObject.SetActive(true);
                    mActionText.Key = "firmwareUpgrade_stateInfo_text_download"; 
                    break;
                case FirmwareUpgradeState.Downloading:
                    // Downloading shows the banner only when autoHide is true; otherwise it stays
                    // hidden from the reset above.
                    if(autoHide)
                    {
                        mInfoBackground.gameObject.SetActive(true);
                        mInfoStatusText.Key = "firmware_upgrade_setting_label_downing";
                        // Appends a starting "0%" to whatever the Text holds once the key is set.
                        mInfoStatusText.GetComponent<Text>().text += "0%";
                        mActionText.gameObject.SetActive(false);
                        mFadeTweener.Play();
                    }
                    break;
                case FirmwareUpgradeState.WaitInstall:
                    mInfoBackground.gameObject.SetActive(true);
                    mInfoStatusText.Key = "firmware_upgrade_setting_label_upgrade";
                    mActionText.gameObject.SetActive(false);
                    break;
                case FirmwareUpgradeState.UpLoadtoDevice:
                    mInfoBackground.gameObject.SetActive(true);
                    mInfoStatusText.Key = "firmware_upgrade_setting_label_upgrading";
                    mActionText.gameObject.SetActive(false);
                    mFadeTweener.Play();
                    break;
                case FirmwareUpgradeState.DeviceUpgradeing:
                    mInfoBackground.gameObject.SetActive(true);
                    mInfoStatusText.Key = "firmware_upgrade_setting_label_upgrading";
                    mActionText.gameObject.SetActive(false);
                    mFadeTweener.Play();
                    break;
                case FirmwareUpgradeState.WaitDeviceReboot:
                    mInfoBackground.gameObject.SetActive(true);
                    mInfoStatusText.Key = "firmware_upgrade_setting_label_upgrading";
                    mActionText.gameObject.SetActive(false);
                    break;
                // These three states keep the banner hidden.
                case FirmwareUpgradeState.LoadCheckingCfg:
                    break;
                case FirmwareUpgradeState.LastVersion:
                    break;
                case FirmwareUpgradeState.LoadCheckCfgFailed:
                    break;
            }

            // Measured even when the banner is hidden, so the size is already right when a later
            // state shows it.
            float textwidth = mInfoStatusText.GetComponent<Text>().preferredWidth;

            // Adds 112 units of padding to the text width and fixes the height at 72; for example,
            // text 200 wide gives a 312 by 72 background.
            mInfoBackground.rectTransform.sizeDelta = new Vector2(textwidth + 112, 72);
                
        }
    }

   public void OnUpdateDownloadProgress(params object[] args)
    { 
        float progress = (float)args[0];
        // Progress is a fraction, and the cast truncates: 0.456 gives 45, so the label ends in
        // "45%".
        int progressInt = (int)(progress*100);
        // The key is assigned again before appending, so each update appends to the key's text
        // rather than to the previous percentage.
        mInfoStatusText.Key = "firmware_upgrade_setting_label_downing";
        
        var mComponent = mInfoStatusText.GetComponent<Text>();
        mComponent.text += progressInt.ToString() + "%";
        mActionText.gameObject.SetActive(false);
    }

    public void OnClick()
    {
        // Sends true as the event's only argument; the same call is made by
        // FirmwareUpgradeSettingInfo.OnClick.
        EventMachine.SendEvent(CommonEventID.Event_Logic_FirmwareUpgrade, true);
    }
}
