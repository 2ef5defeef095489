/*
 * Drives the firmware status line on a settings page, plus two sibling labels that show the
 * app-cached firmware version and the device's version. Awake finds the labels, two of them under
 * the parent, and builds a paused looping fade on the tips light image. It registers for state,
 * device-config and app-cache-version events, then requests all three. Each handler only updates a
 * cached string field and calls UpdateStateTips, the one method that writes the labels, so the
 * view is always rebuilt from those fields.
 */
using COMMON;
using Base.TOOL;
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngineEx;
using Module.FirmwareUpgrade;
using static UnityEngine.UI.GridLayoutGroup;

public class FirmwareUpgradeSettingInfo : MonoBehaviour
{
    FirmwareUpgradeState m_currentState = FirmwareUpgradeState.DeviceUpgradeing;
    private bool mHasState = false;
    Image mInfoTipsLight;
    Text mInfoStatusText;
    CanvasGroup mLightCanvasGroup;
    Text mAppCacheVersionLabel;
    Text mDeviceVersionLabel;
    public Sprite mUpdateBlue;
    public Sprite mUpdateGreen;
    public Sprite mUpdateRed;
    Tweener mFadeTweener;
    /// <summary>
    /// Defaults shown until replies arrive; "00.00.00" in mAppDownVersion is the value treated as
    /// nothing downloaded.
    /// </summary>
    private string mDeviceVersion = "N/A";
    private string mStateTipsText = "firmware_upgrade_setting_label_checking";
    private string mAppCacheVersion = "未下载";
    private string mAppDownVersion = "00.00.00";
    

    void Awake()
    {
        mInfoTipsLight = transform.Find("Textversion/ImageTips").GetComponent<Image>();
        mInfoStatusText = transform.Find("Textversion").GetComponent<Text>();
        mAppCacheVersionLabel = transform.parent.Find("FirmwareCacheNode/Textversion").GetComponent<Text>();
        mDeviceVersionLabel = transform.parent.Find("FirmwareDeviceNode/Textversion").GetComponent<Text>();
        // Fades the Image itself rather than a CanvasGroup: to alpha 0.2 over one second and back,
        // looping forever.
        mFadeTweener = mInfoTipsLight.DOFade(0.2f, 1).SetLoops(-1, LoopType.Yoyo);
        mFadeTweener.Pause();
        // All three handlers are registered before the three requests below, so replies to them
        // can be received.
        EventMachine.Register(FUEventID.Event_UIChangeState, new BaseEventMachine.OnEvent(OnStateChange));
        EventMachine.Register(FUEventID.Event_GetDeviceCfgFinish, new BaseEventMachine.OnEvent(OnGetDeviceCfgEvent));
        EventMachine.Register(FUEventID.Event_UIUpdateAppCacheVersion, new BaseEventMachine.OnEvent(OnGetAppCacheCfgEvent));

        EventMachine.SendEvent(FUEventID.Event_GetCurrentState);
        EventMachine.SendEvent(FUEventID.Event_GetDeviceCfg);
        EventMachine.SendEvent(FUEventID.Event_GetAppCacheCfg);
        // Renders from the fields as they stand, whether those are the defaults or values a reply
        // has already set.
        UpdateStateTips();
    }

    private void OnDestroy()
    {
        EventMachine.Unregister(FUEventID.Event_UIChangeState, new BaseEventMachine.OnEvent(OnStateChange));
        EventMachine.Unregister(FUEventID.Event_GetDeviceCfgFinish, new BaseEventMachine.OnEvent(OnGetDeviceCfgEvent));
        EventMachine.Unregister(FUEventID.Event_UIUpdateAppCacheVersion, new BaseEventMachine.OnEvent(OnGetAppCacheCfgEvent));
    }

   public void OnStateChange(params object[] args)
    {
        // Only args[0] is read here; this view has no autoHide flag.
        FirmwareUpgradeState state =(FirmwareUpgradeState)args[0];
        if(!mHasState || state != m_currentState)
        {
            mHasState = true;
            m_currentState = state;
            // The light is paused, set to blue and hidden on every change; UpdateStateTips shows
            // it again only when the new key is non-empty.
            mFadeTweener.Pause();
            mInfoTipsLight.sprite = mUpdateBlue;
            mInfoTipsLight.gameObject.SetActive(false);
            switch (state)
            {
                case FirmwareUpgradeState.LoadCheckingCfg:
                    mFadeTweener.Play();
                    mStateTipsText = "firmware_upgrade_setting_label_checking";
                    break;
                // An empty key makes UpdateStateTips hide the status text; this applies to
                // LastVersion, the failed check, upload, device upgrading and reboot.
                case FirmwareUpgradeState.LastVersion:
                    mStateTipsText = "";
                    break;
                case FirmwareUpgradeState.LoadCheckCfgFailed:
                    mStateTipsText = "";
                    break;
                case FirmwareUpgradeState.HaveNewCfgDown:
                    mStateTipsText = "firmware_upgrade_setting_label_down";
                    break;
                case FirmwareUpgradeState.Downloading:
                    mStateTipsText = "firmware_upgrade_setting_label_downing";
                    mFadeTweener.Play();
                    break;
                case FirmwareUpgradeState.WaitInstall:
                    mStateTipsText = "firmware_upgrade_setting_label_upgrade";
                    break;
                case FirmwareUpgradeState.UpLoadtoDevice:
                    mStateTipsText = "";
                    mFadeTweener.Play();
                    break;
                case FirmwareUpgradeState.DeviceUpgradeing:
                    mStateTipsText = "";
                    mFadeTweener.Play();
                    break;
                case FirmwareUpgradeState.WaitDeviceReboot:
                    mStateTipsText = "";
                    break;
            }
            UpdateStateTips();

        }
    }

    public void OnUpdateDownloadProgress(params object[] args)
    {
        float progress = (float)args[0];

    }

    void OnGetDeviceCfgEvent(params object[] args)
    {
        // Any result other than CheckSuccece shows "N/A"; on success args[1] must be the version
        // string.
        if((CheckingState)args[0] != CheckingState.CheckSuccece)
        {
            mDeviceVersion = "N/A";
        }
        else
        {
            string deviceVersion = (string)args[1];
            mDeviceVersion = deviceVersion;
        }
        UpdateStateTips();
    }

    void OnGetAppCacheCfgEvent(params object[] args)
    {

        mAppDownVersion = (string)args[0];
        // The sentinel maps to the placeholder text; any other value, such as "01.02.03", is shown
        // as it is.
        if (mAppDownVersion == "00.00.00")
        {
            mAppCacheVersion = "未下载";
        }
        else
        {
            mAppCacheVersion = mAppDownVersion;
        }
        UpdateStateTips();
    }

    public void OnClick()
    {
        EventMachine.SendEvent(CommonEventID.Event_Logic_FirmwareUpgrade,true);
    }



    void UpdateStateTips()
    {
        // Only the status text is hidden here; the light keeps whatever visibility OnStateChange
        // gave it.
        if (string.IsNullOrEmpty(mStateTipsText))
        {
            mInfoStatusText.gameObject.SetActive(false);

        }
        else
        {
            mInfoTipsLight.gameObject.SetActive(true);
            mInfoStatusText.gameObject.SetActive(true);
            // A TextLanguages component is added on first use so the state key can be assigned to
            // a plain Text.
            TextLanguages languageText = mInfoStatusText.GetComponent<TextLanguages>();
            if (languageText == null)
            {
                languageText = mInfoStatusText.AddComponent<TextLanguages>();
            }
            languageText.Key = mStateTipsText;
        }

        // Both version labels are rewritten on every call, whatever changed.
        mAppCacheVersionLabel.text = mAppCacheVersion;
        mDeviceVersionLabel.text = mDeviceVersion;
        var mInfoCacheVersion = mAppCacheVersionLabel.GetComponent<TextLanguages>();
        if (mInfoCacheVersion == null)
        {
            mInfoCacheVersion = mAppCacheVersionLabel.AddComponent<TextLanguages>();
        }
        // Registers a callback on the cache label's TextLanguages. For the sentinel it writes the
        // localized not-downloaded text, and otherwise the raw version string.
        mInfoCacheVersion.SetChangeCallback(() => {
            if (mAppDownVersion.Equals("00.00.00"))
            {
                mAppCacheVersionLabel.text = Languages.GetTextByKey("firmware_upgrade_setting_label_not_down");
            }
            else
            {
                mAppCacheVersionLabel.text = mAppDownVersion;
            }
        });
    }
}
