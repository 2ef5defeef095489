/*
 * Numeric codes for the LAB module's events, a widget-based custom UI protocol, web-view states
 * and subscriptions, and virtual control messages. Many enums set only a first value and count on
 * from it, so a member's number depends on every member above it. In the widget enums, the codes
 * shared by all widget kinds run from 0 to 8, and each per-kind function enum starts at 128, so
 * the two sets never overlap.
 */
using System;


//*************************************************************************
// Module LAB事件定义
//*************************************************************************
namespace Module.LAB
{
    /// <summary>
    /// Counts up from 1, so no member is 0 and default(LABEventID) names no event; TestURL comes
    /// out as 24.
    /// </summary>
    public enum LABEventID
    {
    	/// <summary>
    	/// 事件id - 应用状态变为ready
    	/// </summary>
        Event_StateReady = 1,
    	/// <summary>
    	/// 事件id - 应用状态变为play
    	/// </summary>
        Event_StatePlay,
        ///<summary>
		/// 事件id - 获取或者修改scratch的名称
    	/// </summary>
		Event_OpenBlock,
        
        Event_UpdateScratch,

        Event_DeleteScratch,

        Event_UploadScratch,

        Event_UploadScratchWithProject,

        Event_DidUploadedScratch,

        /// <summary>
        /// InstallSkill is 9 and UninstallSkill 10; a member inserted above them shifts both.
        /// </summary>
        Event_InstallSkill,
        Event_UninstallSkill,
        Event_InBackground,
        Event_UICloseLab,

        //webpage event
        Event_UIOpenCodePage,
        Event_UIOpenSimulatorPage,
        Event_UICloseCodePage,
        Event_UICloseSimulatorPage,
        
        //content module onexpand
        ModuleFPVExpand,
        ModuleWebPageExpand,

        EnterProgramList,

	//自定义音效功能
	// 刷新音效列表
       	RefreshAudioList,

       	//播放自定义音效
	PlayCustomAudio,

	//停止自定义音效
	StopCustomAudio,

	Event_UploadDspWithFTP,

	TestURL
    }

    public enum LABCustomUIEvent
    {
        //1.创建UI布局,参数是Json字串
        CreateWidgetUI,
        //2.添加Widget到Stage，参数是Widget对应的Key
        AddWidgetToStage,
        //3.从Stage中把Widget移除。参数是Widget对应的Key.
        RemoveWidgetFromStage,

        //设置属性
        AttributeInfo,
        /// <summary>
        /// FunctionEvent is 4, BlockStopRunning 5 and RobotIsConnect 6, following AttributeInfo at
        /// 3.
        /// </summary>
        FunctionEvent,
        BlockStopRunning,
        RobotIsConnect
    }
    /// <summary>
    /// Stage is 0 and the widget kinds follow it, ending with JoyStick at 7.
    /// </summary>
    public enum BRIRERELWidgetType
    {
        //舞台
        Stage = 0,
        //按钮
        Button,
        //开关
        Toggle,
        //滑动条
        Slider,
        //下拉框
        DropDown,
        //文本框
        Text,
        //输入框
        InputField,
        //摇杆
        JoyStick
    }

    /// <summary>
    /// Text codes run 128 to 136; SetBorderColor takes 132, which pushes SetBackgroundColor to 133.
    /// </summary>
    public enum BRIRERELWidgetTextFunction
    {
        SetText = 128,
        SetTextColor,
        SetTextAlign,
        SetTextSize,
        SetBorderColor,
        SetBackgroundColor,
        SetBorderActive,
        SetBackgroundActive,
        AppendText
    }

    /// <summary>
    /// Codes that every widget kind shares, Create 0 through SetOrder 8, all below the 128 where
    /// the per-kind codes begin.
    /// </summary>
    public enum BRIRERELWidgetCommonFunction
    {
        Create = 0,
        Destory,
        SetActive,
        SetName,
        SetPosition,
        SetSize,
        SetRotation,
        SetPivot,
        SetOrder
    }

    /// <summary>
    /// Widget event types start at 0 in each enum, so Click here and a button's OnClick share the
    /// value 0; the number alone does not say which enum it came from.
    /// </summary>
    public enum BRIRERELWidgetTextEventType
    {
        Click = 0
    }

    /// <summary>
    /// Button codes run 128 to 132. SetBackgroundColor is 132 here but 133 for text and 136 for
    /// input fields, so a code only has a meaning together with its widget kind.
    /// </summary>
    public enum BRIRERELWidgetButtonFunction
    {
        SetText = 128,
        SetTextColor,
        SetTextAlign,
        SetTextSize,
        SetBackgroundColor
    }

    public enum BRIRERELWidgetButtonEventType
    {
        OnClick = 0,
        OnPressDown,
        OnPressUp
    }

    public enum BRIRERELWidgetInputFieldFunction
    {
        SetText = 128,
        SetTextColor,
        SetTextAlign,
        SetTextSize,
        SetHintText,
        SetHintTextColor,
        SetHintTextAlign,
        SetHintTextSize,
        SetBackgroundColor,
    }

    public enum BRIRERELWidgetInputFieldEventType
    {
        OnValueChanged = 0
    }

    /// <summary>
    /// Toggle codes run 128 to 134, ending with SetCheckmarkColor at 133 and SetIsOn at 134.
    /// </summary>
    public enum BRIRERELWidgetToggleFunction
    {
        SetText = 128,
        SetTextColor,
        SetTextAlign,
        SetTextSize,
        SetBackgroundColor,
        SetCheckmarkColor,
        SetIsOn
    }

    public enum BRIRERELWidgetToggleEventType
    {
        OnValueChanged = 0
    }

    /// <summary>
    /// Slider codes run 128 to 131, with SetRange in the first slot.
    /// </summary>
    public enum BRIRERELWidgetSliderFunction
    {
        SetRange = 128,
        SetBackgroundColor,
        SetFillColor,
        SetHandleColor
    }

    public enum BRIRERELWidgetSliderEventType
    {
        OnValueChanged = 0
    }

    public enum BRIRERELWidgetDropdownFunction
    {
        SetOptions = 128,
        SetTextColor,
        SetBackgroundColor,
        SetArrowColor,
        SetItemTextColor,
        SetItemBackgroundColor,
        SetItemCheckmarkColor
    }

    public enum BRIRERELWidgetDropdownEventType
    {
        OnValueChanged = 0
    }

    /// <summary>
    /// Unlike the other widget event enums, the stage's events start at 128: AddWidget is 128 and
    /// RemoveWidget 129.
    /// </summary>
    public enum BRIRERELWidgetStageEventType
    {
        AddWidget = 128,
        RemoveWidget
    }

    /// <summary>
    /// Bool 0, Int32 1, Float 2, String 3.
    /// </summary>
    public enum BRIRERELWidgetParamType
    {
        Bool = 0,
        Int32,
        Float,
        String
    }
}

//*************************************************************************
// Module WebView交互事件定义
//*************************************************************************
namespace Module.LAB.Virtual
{
    /// <summary>
    /// None 0 through Error 7, with the two skill-running states at 5 and 6.
    /// </summary>
    public enum LABScriptState
    {
        None = 0,
        Uploading,
        Running,
        Stopping,
        Complete,
        CustomSkillRunning,
        OfflineSkillRunning,
        Error
    }

    public enum VirtualRealControlEvent
    {
        Start = 0,
        Complete
    }

    public enum VisualControlType
    {
        Real,       //模拟
        UnReal      //非模拟
    }

    public enum WebViewConnectionType
    {
        NotConnected = 0, //未连接
        AP=1, //AP
        Station=2, //Station
        RC=3, //RC
        // The names the web view controllers give these: no connection, a direct Wi-Fi link, and
        // the robot on a router (BRIRERELConnectMode.BM).
        WebViewConnectNothing = NotConnected,
        /// <summary>
        /// These aliases share values with AP and Station, so Enum.ToString on 1 or 2 may return
        /// either name. For the same reason, one switch cannot hold case labels for both a name and
        /// its alias.
        /// </summary>
        WIFI = AP,
        BM = Station
    }

    /// <summary>
    /// Implicit values 0 to 17: robot and gamepad status take 0 to 6, the Scratch and code-page
    /// entries 7 to 12, and ToastInfo 13 through OnlineModules 17.
    /// </summary>
    public enum WebViewSubscribeEventType
    {
        RobotConnection = 0,
        RobotConnectionType,
        RobotBatteryPercent,
        GamePadBatteryPercent,
        
        RobotSignalQuality,
        RobotAttitudeInfo,
        RobotGimbalAttitude, 
        
        ScratchLog,
        ScratchBlockState,

        ScratchExecutionState,
        ScratchDidUpload,
        CodePageTypeDidChanged,
        ScratchErrorInfo,

        ToastInfo,
        OuputInfo,

        OnReceiveDsp,
        OnEnterProgramList,

	OnlineModules
    }

    public enum WebViewControlEventType
    {
        CodePageDidLoad = 0,
        CoursePageDidLoad = 1
    }

    public enum WebPageType
    {
        CoursePage,
        CodePage,
        IntroductionPage,
        FeedbackPage
    }

    public enum WebToastType
    {
        Success=0, Warning=1, Error=2, Normal=3
    }
}

//*************************************************************************
// Virtual控制事件定义
//*************************************************************************
namespace Virtual
{
    /// <summary>
    /// Values run 0 to 22 in declaration order. Each StartPush member is even and its StopPush
    /// partner is one higher, from StartPushBatteryPercent 10 to StopPushConnectionStatus 17, and
    /// All ends the list at 22.
    /// </summary>
    public enum VirtualControlEvent
    {
        Start = 0,
        Save,
        Stop,
        Complete,
        PythonCode,
        RunBlock,
        GoProgramListMenu,
        toggleWebPageFullScreen,
        GoConnectCar,
        PlayAudio,

        StartPushBatteryPercent,
        StopPushBatteryPercent,

        StartPushWifiQuality,
        StopPushWifiQuality,

        StartPushScratchState,
        StopPushScratchState,

        StartPushConnectionStatus,
        StopPushConnectionStatus,

        GoHome,
        loginExpired,
        GoProgramEditPage,
	GoGuideMenu,
        All
    }

    /// <summary>
    /// Each member before Last carries a VisualProperty attribute holding a lower-case key and a
    /// type; Last, valued 7, carries none.
    /// </summary>
    public enum VirtualWebMessageType
    {
        [VisualProperty("control", typeof(VisualControlAbstraction))] Control,      //遥控模块
        [VisualProperty("gimbal", typeof(VisualGimbalAbstraction))] Gimbal,       //云台
        [VisualProperty("underpan", typeof(VirtualUnderpanAbstraction))] Underpan,    //底盘
        [VisualProperty("watergun", typeof(VisualWatergunAbstraction))] Watergun,     //水弹发射器

        [VisualProperty("judge", typeof(VisualJudgeAbstraction))] Judge,        //裁判系统
        [VisualProperty("tools", typeof(VisualToolsAbstraction))] Tools,        //内置工具

        [VisualProperty("event", typeof(VisualEventAbstraction))] Event,        //可视化编程外部硬件事件触发

        Last
    }

    /// <summary>
    /// Values start at 1, so 0, the enum's default, names no armor plate.
    /// </summary>
    public enum VisualAttackArmorplateType
    {
        ArmorBack = 1,
        ArmorFront = 2,
        ArmorLeft = 3,
        ArmorRight = 4,
        HeadLeft = 5,
        HeadRight = 6,
    }

    public enum VisualDrawType
    {
        Start = 0, Stop, Color
    }

    /// <summary>
    /// Face is 1 and the rest follow up to TakingPhoto at 8; no member is 0.
    /// </summary>
    public enum VisualDectionHumanType
    {
        Face = 1,//脸
        Human,//半身
        Idle,//静止
        DownVarm,//下臂
        UpVarm,//上臂
        LeftHand,//左手
        RightHand,//右手
        TakingPhoto//拍照
    }

    /// <summary>
    /// Explicit codes 0 to 5, with NoError as 0.
    /// </summary>
    public enum WebAckErrorType
    {
        NoError = 0,
        ArgumentIsMissing = 1,
        GuidNotExist = 2,
        DspDownloadFailed = 3,
        DspDownloadTimeout = 4,
        InstallAPMFailed =5
    }
}
