/*
 * Drives the connection settings page. Awake subscribes to connection and Wi-Fi link keys on the
 * shared control and to connect-IP changes; OnDestroy removes the same subscriptions and turns SNR
 * pushes off. Connection and work-mode updates choose which of the AP, Station, SDR and
 * signal-quality panels are visible, while link callbacks write the band, signal quality, SSID and
 * password into them and pass SSID and password on to WifiInfoView. A non-zero channel selection
 * mode expands the quality panel and starts SNR pushes. Each push fills a per-channel bar chart
 * cloned from a template row, and tapping a bar offers to switch the robot to that channel.
 */
using BRIREREL;
using BRIREREL.Robot.Service;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using DG.Tweening;
using BRIREREL.Foundations;
using Base.CONTROL;
using COMMON;

namespace Module.Setting.View
{
public class ViewSettingConnect : MonoBehaviour
{
    IControl mControl;

    private int mSignalQuality = 0;
    /// <summary>
    /// Last channel number reported by the link. It stays -1 until the first report, so no bar is
    /// marked selected and a tap on any bar reaches the prompt.
    /// </summary>
    private int mCurrChannel = -1;
    /// <summary>
    /// Cached by WifiInfoViewShow on first use.
    /// </summary>
    private WifiInfoView mWifiInfoView;

    /// <summary>
    /// SSID and password are stored in full (the SSID is truncated only on screen), so both can be
    /// passed to WifiInfoView together; either may still be null when the other arrives.
    /// </summary>
    private string mSSID;
    private string mPassword;
    /// <summary>
    /// Container of the channel rows, looked up lazily by whichever of the SNR or connection
    /// handlers runs first.
    /// </summary>
    private Transform mChannelContent;
    void Awake()
    {
        mControl = Base.CONTROL.ControllerFactory.GetControl(COMMON.GlobeValue.IsSimulator ? Base.CONTROL.ConnectMode.Simulate : Base.CONTROL.ConnectMode.Robomaster);
        // Two handlers share this key: OnRobomasterConnection refreshes the panels, and
        // OnRobomasterSystemConnection clears channel rows on disconnect.
        mControl.AddListener(BRIRERELKeys.RobomasterSystem_Connection, OnRobomasterConnection, this);
        mControl.AddListener(BRIRERELKeys.RobomasterSystem_Connection, OnRobomasterSystemConnection, this);
        mControl.AddListener(BRIRERELKeys.WiFiLink_WorkMode, OnRobomasterWiFiLinkMode, this);
        mControl.AddListener(BRIRERELKeys.WiFiLink_SignalQuality, OnAirLinkSignalQuality, this);
        mControl.AddListener(BRIRERELKeys.WiFiLink_CurrentChannelNumber, OnLinkCurrentChannelChange, this);
        mControl.AddListener(BRIRERELKeys.WiFiLink_SSID, OnWiFiLinkSSIDChange, this);
        mControl.AddListener(BRIRERELKeys.WiFiLink_Password, OnWiFiLinkPasswordChange, this);
        mControl.AddListener(BRIRERELKeys.RobomasterSystem_ReturnEnabled, OnRobomasterSystemReturnEnabled, this);

        mControl.AddListener(BRIRERELKeys.WiFiLink_ChannelSelectionMode, OnWiFiLinkChannelSelectionMode, this);
        mControl.AddListener(BRIRERELKeys.WiFiLink_SNR, OnBRIRERELWiFiLinkSNR, this);


        // Subscribe, then call once with the current IP, so the Station panel shows it before any
        // change event.
        BRIRERELServiceManager.Instance.Connection.OnConnectIPChanged += OnShowConnectRobotIp;
        OnShowConnectRobotIp(BRIRERELServiceManager.Instance.Connection.CurrentConnectIP);
        // The AP panel shows the fixed default robot IP constant rather than the live connection
        // IP.
        transform.Find("Viewport/Content/APPanel/RobotIp/Text").GetComponent<Text>().text = BRIRERELConnectionController.kRobotDefaultIP;
        
        // Set the initial panel layout from the current state before any key update arrives.
        OnUpdateConnectionState();
    }

    void Start()
    {
        // Passing true includes inactive children, so panels hidden now also get the default
        // scroll sensitivity.
        var scrollRects = this.GetComponentsInChildren<ScrollRect>(true);
        foreach(var scrollRect in scrollRects)
        {
            scrollRect.scrollSensitivity = COMMON.GlobeValue.DefaultScrollSensitivity;
        }

    }

    void OnDestroy()
    {
        mControl.RemoveListener(BRIRERELKeys.RobomasterSystem_Connection, OnRobomasterConnection, this);
        mControl.RemoveListener(BRIRERELKeys.RobomasterSystem_Connection, OnRobomasterSystemConnection, this);
        mControl.RemoveListener(BRIRERELKeys.WiFiLink_WorkMode, OnRobomasterWiFiLinkMode, this);
        mControl.RemoveListener(BRIRERELKeys.WiFiLink_SignalQuality, OnAirLinkSignalQuality, this);
        mControl.RemoveListener(BRIRERELKeys.WiFiLink_CurrentChannelNumber, OnLinkCurrentChannelChange, this);
        mControl.RemoveListener(BRIRERELKeys.WiFiLink_SSID, OnWiFiLinkSSIDChange, this);
        mControl.RemoveListener(BRIRERELKeys.WiFiLink_Password, OnWiFiLinkPasswordChange, this);
        mControl.RemoveListener(BRIRERELKeys.RobomasterSystem_ReturnEnabled, OnRobomasterSystemReturnEnabled, this);
        mControl.RemoveListener(BRIRERELKeys.WiFiLink_ChannelSelectionMode, OnWiFiLinkChannelSelectionMode, this);
        mControl.RemoveListener(BRIRERELKeys.WiFiLink_SNR, OnBRIRERELWiFiLinkSNR, this);

        BRIRERELServiceManager.Instance.Connection.OnConnectIPChanged -= OnShowConnectRobotIp;
        // Stop SNR pushes that a non-zero channel selection mode may have started.
        mControl.SendWiFiLinkSNRPushEnabled(false);
    }

    #region Response

    private void OnRobomasterConnection(params object[] args)
    {
        OnUpdateConnectionState();
    }

    private void OnRobomasterWiFiLinkMode(params object[] args)
    {
        OnUpdateConnectionState();
    }

    private void OnLinkCurrentChannelChange(params object[] args)
    {
        Debug.LogWarning("-------------->CurrentChannel : " + args[0]);
        // Channels up to 14 are labelled 2.4 GHz and higher ones 5.8 GHz; for example 6 gives 2.4
        // GHz and 149 gives 5.8 GHz.
        var channelDesc = (int)args[0] <= 14 ? "2.4 GHz" : "5.8 GHz";
        transform.Find("Viewport/Content/APPanel/WifiChannel/Text").GetComponent<Text>().text = channelDesc;
        transform.Find("Viewport/Content/StationPanel/WifiChannel/Text").GetComponent<Text>().text = channelDesc;
        // Stored for the SNR bars, which use it to mark the selected row and to ignore taps on the
        // current channel.
        mCurrChannel = (int)args[0];
    }

    private void OnAirLinkSignalQuality(params object[] args)
    {
        int quality = (int)args[0];
        transform.Find("Viewport/Content/APPanel/WifiSignalQuality/Text").GetComponent<Text>().text = quality.ToString();
        transform.Find("Viewport/Content/StationPanel/WifiSignalQuality/Text").GetComponent<Text>().text = quality.ToString();
        transform.Find("Viewport/Content/SDRPanel/WifiSignalQuality/Text").GetComponent<Text>().text = quality.ToString();
    }

    /// <summary>
    /// This page sits under the settings root's RightBar, so WifiInfoView is looked up through the
    /// grandparent and cached after the first call.
    /// </summary>
    WifiInfoView WifiInfoViewShow
    {
        get
        {
            if (mWifiInfoView == null)
            {
                mWifiInfoView = transform.parent.parent.Find("WifiInfoView").GetComponent<WifiInfoView>(); 
            }
            return mWifiInfoView;
        }
    }

    private void OnWiFiLinkSSIDChange(params object[] args)
    {
        mSSID = (string)args[0];

        var value = mSSID;
        // Display-only truncation: a 20-character SSID becomes its first 16 characters plus "...",
        // while 16 or fewer are shown unchanged.
        if (value.Length > 16)
        {
            value = value.Substring(0, 16)+"...";
        }
        transform.Find("Viewport/Content/APPanel/WifiSSID/Text").GetComponent<InputField>().text = value;
        transform.Find("Viewport/Content/StationPanel/WifiSSID/Text").GetComponent<Text>().text = value;
        // Full values are forwarded; mPassword may still be null if the password key has not
        // arrived yet.
        WifiInfoViewShow.SetSSIDAndPassword(mSSID, mPassword);
    }

    private void OnWiFiLinkPasswordChange(params object[] args)
    {
        mPassword = (string)args[0];
        Debug.Log("PasswordChange!!!!");
        transform.Find("Viewport/Content/APPanel/WifiPassword/Text").GetComponent<InputField>().text = (string)args[0];
        WifiInfoViewShow.SetSSIDAndPassword(mSSID, mPassword);
    }

    private void OnRobomasterSystemReturnEnabled(params object[] args)
    {
        transform.Find("Viewport/Content/AutoBackDisconnectNode/SwitchButton").GetComponent<ButtonSwitch>().SetIsOnImmediately((bool)args[0]);
    }

    private void OnWiFiLinkChannelSelectionMode(params object[] args)
    {
        // The mode arrives boxed as a long, so it must be unboxed as long; an (int) cast here
        // would throw InvalidCastException.
        if ((long)args[0] == 0)
        {
            transform.Find("Viewport/Content/WiFiSignalQualityPanel/TapToggle").GetComponent<TapToggle>().SetType(0);
            // Collapse the panel to 200 high over 0.2 s. The non-zero branch expands it to 864 and
            // shows the loading spinner.
            transform.Find("Viewport/Content/WiFiSignalQualityPanel").GetComponent<RectTransform>().DOSizeDelta(new Vector2(1400, 200), 0.2f).SetEase(Ease.OutSine);
            mControl.SendWiFiLinkSNRPushEnabled(false);
        }
        else
        {
            transform.Find("Viewport/Content/WiFiSignalQualityPanel/TapToggle").GetComponent<TapToggle>().SetType(1);
            transform.Find("Viewport/Content/WiFiSignalQualityPanel").GetComponent<RectTransform>().DOSizeDelta(new Vector2(1400, 864), 0.2f).SetEase(Ease.OutSine);
            transform.Find("Viewport/Content/WiFiSignalQualityPanel/Form/loading").gameObject.SetActive(true);
            // Spin the loader one full turn every 2.4 s, looping forever; OnBRIRERELWiFiLinkSNR
            // hides it when data arrives.
            transform.Find("Viewport/Content/WiFiSignalQualityPanel/Form/loading").DORotate(Vector3.forward * -360, 2.4f, RotateMode.FastBeyond360)
            .SetLoops(-1, LoopType.Restart).SetEase(Ease.Linear);
            mControl.SendWiFiLinkSNRPushEnabled(true);
        }

    }

    /// <summary>
    /// For each reported channel, reuses the row named "channel" plus the number or clones the
    /// template row "channel". It then fills the number and value, picks red or green sprites,
    /// marks the current channel and animates the bar height.
    /// </summary>
    private void OnBRIRERELWiFiLinkSNR(params object[] args)
    {
        if (mChannelContent == null)
        {
            mChannelContent = transform.Find("Viewport/Content/WiFiSignalQualityPanel/Form/Viewport/Content");
        }
        transform.Find("Viewport/Content/WiFiSignalQualityPanel/Form/loading").gameObject.SetActive(false);
        var param = (BRIRERELWiFiSNRParamValue)args[0];
        for (int i = 0; i < param.channels.Count; i++)
        {
            // Rows are matched by name, so repeated pushes update existing rows instead of adding
            // duplicates.
            var child = mChannelContent.Find("channel" + param.channels[i].channel);
            if (child == null)
            {
                var prefab = mChannelContent.Find("channel").gameObject;
                child = GameObject.Instantiate<GameObject>(prefab, prefab.transform.parent).transform;
                child.name = "channel" + param.channels[i].channel;
                child.gameObject.SetActive(true);
                // Copy the number into a local so each click handler captures its own row's
                // channel rather than the loop index.
                var currchannel = param.channels[i].channel;
                child.GetComponent<Button>().onClick.AddListener(() => {
                    // A tap on the current channel does nothing; any other channel asks for
                    // confirmation before the channel change is sent.
                    if (mCurrChannel == currchannel)
                        return;
                    COMMON.InfoShow.ShowSelectPrompt(COMMON.Languages.GetTextByKey("setting_connect_channel_popup_content"), () =>
                    {
                        mControl.SendWiFiLinkCurrentChannelNumber(currchannel);
                    }, null, COMMON.Languages.GetTextByKey("setting_connect_channel_popup_title"), "", "");
                });
            }
            child.Find("Num").GetComponent<Text>().text = param.channels[i].channel.ToString();
            child.Find("Value").GetComponent<Text>().text = param.channels[i].value.ToString();

            // Values above -70 (for example -60) use the red sprites; -70 and below use green.
            if (param.channels[i].value > -70)
            {
                child.Find("Show").GetComponent<Image>().sprite = Resources.Load<Sprite>("UIs/img-setting-signal-red-top");
                child.Find("Back").GetComponent<Image>().sprite = Resources.Load<Sprite>("UIs/img-setting-signal-red-bg");
            }
            else
            {
                child.Find("Show").GetComponent<Image>().sprite = Resources.Load<Sprite>("UIs/img-setting-signal-green-top");
                child.Find("Back").GetComponent<Image>().sprite = Resources.Load<Sprite>("UIs/img-setting-signal-green-bg");
            }
            child.Find("Select").gameObject.SetActive(param.channels[i].channel == mCurrChannel);

            // v = max((100 + value) / 40, 0.1), and Lerp clamps v to 0..1. For example -80 gives
            // 0.5 and a height of 158, -100 gives 0.1 and 31.6, and -50 clamps to 316.
            float v = Mathf.Max((100 + param.channels[i].value) / 40f, 0.1f);
            child.Find("Show").GetComponent<RectTransform>().DOSizeDelta(new Vector2(50, Mathf.Lerp(0, 316, v)), 0.2f).SetEase(Ease.OutSine);
        }
    }

    /// <summary>
    /// On disconnect, removes every channel row except the first child, so stale channels do not
    /// remain after reconnecting.
    /// </summary>
    private void OnRobomasterSystemConnection(params object[] args)
    {
        var connected = (bool)args[0];
        if (mChannelContent == null)
        {
            mChannelContent = transform.Find("Viewport/Content/WiFiSignalQualityPanel/Form/Viewport/Content");
        }
        if (!connected)
        {
            // Stopping at index 1 keeps the first child; the template named "channel" has to be
            // that child for later pushes to clone it.
            for (int i = mChannelContent.childCount - 1; i >= 1; i--)
            {
                GameObject.Destroy(mChannelContent.GetChild(i).gameObject);
            }
        }
    }

    #endregion

    #region Private

    private void OnUpdateConnectionState()
    {
        // Panels are shown only when connected with a link mode other than None. SDR leaves the
        // signal-quality panel as it was, and a mode outside these cases changes only the button
        // texts.
        if (mControl.IsConnect() && mControl.GetLinkMode() != LinkMode.None)
        {
            transform.Find("Viewport/Content/ConnectButton/Text").GetComponent<TextLanguages>().Key = "setting_connect_connected_chance_btn";
            transform.Find("Viewport/Content/ConnectButton/name").GetComponent<TextLanguages>().Key = "setting_connect_toconnect_desc";

            var linkMode = mControl.GetLinkMode();
            switch (linkMode)
            {
                case LinkMode.AP:
                    transform.Find("Viewport/Content/APPanel").gameObject.SetActive(true);
                    transform.Find("Viewport/Content/StationPanel").gameObject.SetActive(false);
                    transform.Find("Viewport/Content/SDRPanel").gameObject.SetActive(false);
                    transform.Find("Viewport/Content/WiFiSignalQualityPanel").gameObject.SetActive(true);
                    break;
                case LinkMode.Station:
                    transform.Find("Viewport/Content/APPanel").gameObject.SetActive(false);
                    transform.Find("Viewport/Content/StationPanel").gameObject.SetActive(true);
                    transform.Find("Viewport/Content/SDRPanel").gameObject.SetActive(false);
                    transform.Find("Viewport/Content/WiFiSignalQualityPanel").gameObject.SetActive(false);
                    break;
                case LinkMode.SDR:
                    transform.Find("Viewport/Content/APPanel").gameObject.SetActive(false);
                    transform.Find("Viewport/Content/StationPanel").gameObject.SetActive(false);
                    transform.Find("Viewport/Content/SDRPanel").gameObject.SetActive(true);
                    break;
            }
        }
        else
        {
            // When disconnected, every detail panel is hidden and only the connect button remains
            // useful.
            transform.Find("Viewport/Content/ConnectButton/Text").GetComponent<TextLanguages>().Key = "setting_connect_notconnect_desc";
            transform.Find("Viewport/Content/APPanel").gameObject.SetActive(false);
            transform.Find("Viewport/Content/StationPanel").gameObject.SetActive(false);
            transform.Find("Viewport/Content/SDRPanel").gameObject.SetActive(false);
            transform.Find("Viewport/Content/WiFiSignalQualityPanel").gameObject.SetActive(false);
            transform.Find("Viewport/Content/ConnectButton/name").GetComponent<TextLanguages>().Key = "setting_connect_toconnect_desc";
        }
    }

    #endregion
    #region Api
    /// <summary>
    /// 断开断开连接返回页面
    /// </summary>
    public void OnAutoBackDisconnect(bool value)
    {
        // Forwards the switch state so the robot link returns to this page when the connection
        // drops.
        mControl.SendAutoBackWhenDisconnect(value);
    }

    /// <summary>
    /// 采用外部WIFI连接方式
    /// </summary>
    public void OnOpenWifiView()
    {
        WifiInfoViewShow.gameObject.SetActive(true);
        // Seeds the view with the last received values, which may be null if the link has not
        // reported them.
        WifiInfoViewShow.SetInitSSIDAndPassword(mSSID, mPassword);
    }

    /// <summary>
    /// 采用APP直接连接方式
    /// </summary>
    public void OnConnectRobot()
    {
        COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_UIView_Open, COMMON.ModuleType.MT_RMConnection);
    }

    public void OnShowConnectRobotInfo()
    {
        WifiInfoViewShow.gameObject.SetActive(true);
        WifiInfoViewShow.OnChannelSelect();
    }

    public void OnSelectWifiLinkChannelSelectionMode(int value)
    {
        // The UI integer is cast to the enum; values other than AUTO and MANUAL send nothing.
        BRIRERELWiFiChannelSelectionMode mode = (BRIRERELWiFiChannelSelectionMode)value;
        if (mode == BRIRERELWiFiChannelSelectionMode.AUTO)
        {
            mControl.SendwifiChannelSelectionMode(mode);
            // AUTO sends the mode first, then offers a reboot. Only the confirm action calls
            // SendRebootDevice, and the null cancel action leaves the device running.
            COMMON.InfoShow.ShowSelectPrompt(
                COMMON.Languages.GetTextByKey("setting_connect_channel_change_popup_content"), 
                mControl.SendRebootDevice, 
                null, 
                COMMON.Languages.GetTextByKey("common_popup_title_tip"), 
                null, 
                COMMON.Languages.GetTextByKey("setting_connect_channel_change_popup_reboot"));
        }
        else if (mode == BRIRERELWiFiChannelSelectionMode.MANUAL)
        {
            mControl.SendwifiChannelSelectionMode(mode);
        }
    }

   
    private void OnShowConnectRobotIp(string ip)
    {
        // A null or empty IP is ignored, so the Station panel keeps the last shown address.
        if (!string.IsNullOrEmpty(ip))
        {
            transform.Find("Viewport/Content/StationPanel/RobotIp/Text").GetComponent<Text>().text = ip;
        }
    }
    #endregion

}
}
