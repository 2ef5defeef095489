/*
 * Turns app events raised elsewhere into analytics calls. A settings listener starts or stops
 * collection. While collection runs, handlers subscribed on the event bus build small string
 * dictionaries and pass them to AnalyticTool, either as one-off events or as begin/end pairs that
 * time a stay. Initilize and Exit share the _isInitilize flag, so subscription and
 * AnalyticTool.Start/End happen once per on/off cycle, and their two handler lists must stay
 * identical. A few fields carry state between events: whether the first menu timing has finished,
 * and whether challenger mode is active. Version and device details are sent shortly after each
 * start, and PlayerPrefs keys limit repeats across launches.
 */
namespace COMMON
{
    using BRIREREL.Foundations;
    using Base.Analytic;
    using Base.TOOL;
    using LOGIC;
    using Module.Battle;
    using Module.Challenger;
    using Module.SinglePlayer;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Sends usage analytics only after the "ProductImprove" setting turns on; turning it off later
    /// calls Exit, which stops collection.
    /// </summary>
    public class AnalyticManager : MonoBehaviour
    {
        #region 编译期常量
        /// <summary>
        /// Event names sent to AnalyticTool are these members' ToString() text, so renaming a
        /// member changes the reported event name.
        /// </summary>
        private enum BaseEventID
        {
            rm_app_main_function_usage,                                 // 功能使用统计
            rm_app_module_stay_duration,                                // 模块停留时长
            rm_app_function_stay_duration,                              // 功能使用时长
            rm_app_wifi_mode,                                           // WiFi模块状态
            rm_app_wifi_mode_duration,                                  // WiFi模块状态使用时长
            rm_app_single_shoot,                                        // 单人射击功能使用
            rm_app_page,                                                // 页面
            rm_app_battle_start,                                        // 对战开始
            rm_app_battle_function_usage,                               // 功能使用统计(拍照，拉远镜头)
            rm_app_battle_referee_control,                              // 裁判器控制
        }

        /// <summary>
        /// Names are built from these members the same way. rm_app_enter_menu_time is also matched
        /// as a literal string in OnAnalytic, and rm_app_version doubles as a literal PlayerPrefs
        /// key, so those spellings must stay in step.
        /// </summary>
        private enum APPEventID
        {
            rm_app_version,                                             // 客户端版本
            rm_app_device_type,                                         // 机型占比(设备类型)
            rm_app_enter_menu_time,                                     // 进入菜单时间
        }
        #endregion

        #region 运行期变量

        /// <summary>
        /// Shared guard of Initilize and Exit: each does its work only when the flag is in the
        /// opposite state, so handlers are subscribed at most once and unsubscribed only after a
        /// subscription.
        /// </summary>
        private bool _isInitilize;                              // 是否初始化
        private ModuleType mCurrModuleType;                     // 当前模块
        /// <summary>
        /// Set after the first menu timing ends and never cleared, not even by Exit, so the menu
        /// begin/end pair is reported at most once for the life of this component.
        /// </summary>
        private bool _IsFirstEnterMenu;                         // 是否第一次进入菜单界面
        /// <summary>
        /// Toggled by the challenger start and end events and read only by OnCustomSkill to choose
        /// the usage type.
        /// </summary>
        private bool _EnterChallenger;                          // 是否进入挑战模式
        private IDataNode _SingleLauncherModeData;              // 单人：长按进入发射器模式    
        #endregion

        #region 生命周期
        /// <summary>
        /// Initilize is reached only through OnEnableAnalytic, so the listener must be attached
        /// before the value is written back; attached afterwards, it could not receive a
        /// notification caused by this write.
        /// </summary>
        void Start()
        {
            // 开启/关闭统计
            IDataNode node = SettingManager.GetSettingData("System", "ProductImprove");
            node.StartListener(OnEnableAnalytic);
            SettingManager.SetValue(node.GetValue<bool>(), "System", "ProductImprove");
        }
        /// <summary>
        /// Exit returns at once when collection was never started or is already stopped, so
        /// destruction only releases what Initilize acquired.
        /// </summary>
        void OnDestroy()
        {
            Exit();
        }
        #endregion

        #region 事件
        /// <summary>
        /// Starts AnalyticTool, schedules the version and device reports, and subscribes every
        /// handler; the early return keeps a repeated enable from subscribing handlers twice.
        /// </summary>
        void Initilize()
        {
            if (_isInitilize) return;
            _isInitilize = true;

            // Started before any handler is subscribed, so no handler can reach AnalyticTool
            // before Start has run.
            Base.Analytic.AnalyticTool.Start();
            // The version and device reports run from a clock created with 2.0 rather than
            // immediately.
            Base.TOOL.Singleton<ClockMachine>.It.CreateClock(2.0f, () =>
            {
                AnalyticAPPVesion();                // 统计app版本
                AnalyticDeviceType();               // 统计机型
            });


            // This list and the Unregister list in Exit must name the same event IDs and handlers.
            // Each handler casts its arguments directly, so a sender passing the wrong types
            // causes an InvalidCastException, and a sender passing too few causes an index error.
            EventMachine.Register(CommonEventID.Event_Analytic, OnAnalytic);
            EventMachine.Register(CommonEventID.Event_AnalyticEventWithDict, OnAnalyticEventWithDict);
            EventMachine.Register(CommonEventID.Event_AnalyticEventBeginOrEnd, OnAnalyticEventBeginOrEnd);
            EventMachine.Register(CommonEventID.Event_UIView_Open, OnViewOpen);
            EventMachine.Register(CommonEventID.Event_UIView_Close, OnViewClose);

            EventMachine.Register(CommonEventID.Event_RobotTakePhoto, OnRobotTakePhoto);
            EventMachine.Register(CommonEventID.Event_RobotRecordVideo, OnRobotRecordVideo);
            EventMachine.Register(SPEventID.Event_RobotAutoFollowStateChange, OnAutoFollowStateChange);
            EventMachine.Register(CommonEventID.Event_RobotVoice, OnRobotVoice);
            EventMachine.Register(SPEventID.Event_UI2RobotCameraDigitalZoom, OnSingleCameraDigitalZoom);
            EventMachine.Register(Module.Battle.BattleEventID.EventID_UI2RobotCameraDigitalZoom, OnBattleCameraDigitalZoom);
            EventMachine.Register(SPEventID.Event_UI2RobotCustomSkill, OnCustomSkill);
            EventMachine.Register(BattleEventID.EventID_EnterBattle, OnBattleBegin);
            EventMachine.Register(ChallengerEventID.StartChallengerMode, OnChallengerStateStart);
            EventMachine.Register(ChallengerEventID.EndChallengerMode, OnChallengerStateEnd);
            EventMachine.Register(BattleTeamEventID.EventID_UI2JudgePlay, OnJudgePlayOrPause);
            EventMachine.Register(BattleEventID.EventID_UI2EnterLobby, OnJudgeExit);
        }

        /// <summary>
        /// Reverses Initilize by ending AnalyticTool and unsubscribing every handler. The flag
        /// check makes a second call do nothing, such as OnDestroy after the setting was switched
        /// off.
        /// </summary>
        void Exit()
        {
            if (false == _isInitilize) return;
            _isInitilize = false;

            Base.Analytic.AnalyticTool.End();

            // Each line here pairs with a Register in Initilize; a pair missing here would leave
            // that handler subscribed after collection stops.
            EventMachine.Unregister(CommonEventID.Event_Analytic, OnAnalytic);
            EventMachine.Unregister(CommonEventID.Event_AnalyticEventWithDict, OnAnalyticEventWithDict);
            EventMachine.Unregister(CommonEventID.Event_AnalyticEventBeginOrEnd, OnAnalyticEventBeginOrEnd);
            EventMachine.Unregister(CommonEventID.Event_UIView_Open, OnViewOpen);
            EventMachine.Unregister(CommonEventID.Event_UIView_Close, OnViewClose);

            EventMachine.Unregister(CommonEventID.Event_RobotTakePhoto, OnRobotTakePhoto);
            EventMachine.Unregister(CommonEventID.Event_RobotRecordVideo, OnRobotRecordVideo);
            EventMachine.Unregister(SPEventID.Event_RobotAutoFollowStateChange, OnAutoFollowStateChange);
            EventMachine.Unregister(CommonEventID.Event_RobotVoice, OnRobotVoice);
            EventMachine.Unregister(SPEventID.Event_UI2RobotCameraDigitalZoom, OnSingleCameraDigitalZoom);
            EventMachine.Unregister(Module.Battle.BattleEventID.EventID_UI2RobotCameraDigitalZoom, OnBattleCameraDigitalZoom);
            EventMachine.Unregister(SPEventID.Event_UI2RobotCustomSkill, OnCustomSkill);
            EventMachine.Unregister(BattleEventID.EventID_EnterBattle, OnBattleBegin);
            EventMachine.Unregister(ChallengerEventID.StartChallengerMode, OnChallengerStateStart);
            EventMachine.Unregister(ChallengerEventID.EndChallengerMode, OnChallengerStateEnd);
            EventMachine.Unregister(BattleTeamEventID.EventID_UI2JudgePlay, OnJudgePlayOrPause);
            EventMachine.Unregister(BattleEventID.EventID_UI2EnterLobby, OnJudgeExit);
        }

        // 客户端版本
        void AnalyticAPPVesion()
        {
            // isSameVersion becomes true when no version was stored yet or the stored one differs
            // from Application.version; only then is rm_app_version reported.
            bool isSameVersion = false;

            if (BRIRERELPlayerPrefs.HasKey("rm_app_version"))
            {
                isSameVersion = BRIRERELPlayerPrefs.GetString("rm_app_version") != Application.version;
            }
            else
            {
                isSameVersion = true;
            }

            // Example: with stored version A and current version B the flag is true, so B is
            // stored and one rm_app_version event is sent; the next start finds B stored and skips
            // it.
            if(isSameVersion)
            {
                BRIRERELPlayerPrefs.SetString("rm_app_version", Application.version);
                Dictionary<string, string> versionData = new Dictionary<string, string>();
                versionData.Add("version", Application.version);
                AnalyticTool.Event(APPEventID.rm_app_version.ToString(), versionData);
            }

            /* Start Up 启动即统计版本号 */
            Dictionary<string, string> startupvolData = new Dictionary<string, string>();
            // Unlike rm_app_version, rm_app_version_startup is sent on every run of this method,
            // that is, after each start of collection.
            startupvolData.Add("version", Application.version);
            AnalyticTool.Event("rm_app_version_startup", startupvolData);
        }

        // 设备类型统计
        void AnalyticDeviceType()
        {
            // The key is checked and written before the event is sent, so the device type is
            // reported only when this method runs with no key stored; later launches skip it while
            // the stored key persists.
            if(BRIRERELPlayerPrefs.HasKey("rm_app_device_type")) return;

            BRIRERELPlayerPrefs.SetString("rm_app_device_type", SystemInfo.deviceModel);

            Dictionary<string, string> deviceData = new Dictionary<string, string>();
            // Four platforms get short names. Any other platform reports its RuntimePlatform name,
            // e.g. RuntimePlatform.WebGLPlayer becomes "WebGLPlayer".
            switch(Application.platform)
            {
                case RuntimePlatform.Android:
                    deviceData.Add("type", "Android");
                    break;
                case RuntimePlatform.OSXPlayer:
                    deviceData.Add("type", "MacOS");
                    break;
                case RuntimePlatform.WindowsPlayer:
                    deviceData.Add("type", "Windows");
                    break;
                case RuntimePlatform.IPhonePlayer:
                    deviceData.Add("type", "iOS");
                    break;
                default:deviceData.Add("type", Application.platform.ToString());
                    break;
            }
            // The model is sent alongside the type; it is the same string that was stored under
            // the key.
            deviceData.Add("model", SystemInfo.deviceModel);

            AnalyticTool.Event(APPEventID.rm_app_device_type.ToString(), deviceData);
        }

        #endregion

        #region 功能函数
        /// <summary>
        /// Listener for the ProductImprove setting. The value must be a boxed bool: true calls
        /// Initilize and false calls Exit, and both ignore a repeat of the current state.
        /// </summary>
        void OnEnableAnalytic(object value)
        {
            bool enable = (bool)value;
            if (enable)
            {
                Initilize();
            }
            else
            {
                Exit();
            }
        }

        /// <summary>
        /// Dispatches on args[0], the event name. The meaning of later arguments depends on that
        /// name, and names not matched below are dropped without any report.
        /// </summary>
        void OnAnalytic(params object[] args)
        {
            string eventName = (string)args[0];
            if (eventName == "rm_app_enter_menu_time")
            {
                // Once the first end has been recorded, later begin and end calls for the menu
                // timing are ignored.
                if (_IsFirstEnterMenu) return;

                Dictionary<string, string> argsDict = new Dictionary<string, string>();
                // Begin and end carry the same label, the device model.
                argsDict.Add("label", SystemInfo.deviceModel);

                bool isBegin = (bool)args[1];
                if (isBegin)
                {
                    AnalyticTool.EventBegin(APPEventID.rm_app_enter_menu_time.ToString(), argsDict);
                }
                else
                {
                    AnalyticTool.EventEnd(APPEventID.rm_app_enter_menu_time.ToString(), argsDict);
                    // Only the end marks the timing done, so repeated begins before the first end
                    // all reach EventBegin.
                    _IsFirstEnterMenu = true;
                }
            }
            else if (eventName == "rm_app_function_stay_duration")
            {
                // In this branch args[1] is the function name and args[2] the begin flag; names
                // outside the six handled below produce nothing.
                string functionName = (string)args[1];
                if (functionName == "single_challenge_shoot")
                {
                    // For the two challenge modes, a begin also counts one use in
                    // rm_app_main_function_usage; an end counts nothing extra.
                    bool isBegin = (bool)args[2];
                    if (isBegin)
                    {
                        // 单人挑战模式：炮击模式 使用次数
                        Dictionary<string, string> shootData = new Dictionary<string, string>();
                        shootData.Add("type", "single_challenge_shoot");
                        AnalyticTool.Event(BaseEventID.rm_app_main_function_usage.ToString(), shootData);
                    }

                    // The same label content is used for begin and end, so both calls name the
                    // same function.
                    Dictionary<string, string> argsDict = new Dictionary<string, string>();
                    argsDict.Add("label", "single_challenge_shoot");

                    if (isBegin)
                    {
                        AnalyticTool.EventBegin(BaseEventID.rm_app_function_stay_duration.ToString(), argsDict);
                    }
                    else
                    {
                        AnalyticTool.EventEnd(BaseEventID.rm_app_function_stay_duration.ToString(), argsDict);
                    }
                }
                else if (functionName == "single_challenge_race")
                {
                    bool isBegin = (bool)args[2];
                    if (isBegin)
                    {
                        // 单人挑战模式：竞速模式 使用次数
                        Dictionary<string, string> shootData = new Dictionary<string, string>();
                        shootData.Add("type", "single_challenge_race");
                        AnalyticTool.Event(BaseEventID.rm_app_main_function_usage.ToString(), shootData);
                    }

                    Dictionary<string, string> argsDict = new Dictionary<string, string>();
                    argsDict.Add("label", "single_challenge_race");

                    if (isBegin)
                    {
                        AnalyticTool.EventBegin(BaseEventID.rm_app_function_stay_duration.ToString(), argsDict);
                    }
                    else
                    {
                        AnalyticTool.EventEnd(BaseEventID.rm_app_function_stay_duration.ToString(), argsDict);
                    }
                }
                else if (functionName == "battle_race")
                {
                    // battle_race, battle_arena and the two lab names only time the stay; they add
                    // no usage count.
                    Dictionary<string, string> argsDict = new Dictionary<string, string>();
                    argsDict.Add("label", "battle_race");

                    bool isBegin = (bool)args[2];
                    if (isBegin)
                    {
                        AnalyticTool.EventBegin(BaseEventID.rm_app_function_stay_duration.ToString(), argsDict);
                    }
                    else
                    {
                        AnalyticTool.EventEnd(BaseEventID.rm_app_function_stay_duration.ToString(), argsDict);
                    }
                }
                else if (functionName == "battle_arena")
                {
                    Dictionary<string, string> argsDict = new Dictionary<string, string>();
                    argsDict.Add("label", "battle_arena");

                    bool isBegin = (bool)args[2];
                    if (isBegin)
                    {
                        AnalyticTool.EventBegin(BaseEventID.rm_app_function_stay_duration.ToString(), argsDict);
                    }
                    else
                    {
                        AnalyticTool.EventEnd(BaseEventID.rm_app_function_stay_duration.ToString(), argsDict);
                    }
                }
                else if (functionName == "lab_myprograme")
                {
                    Dictionary<string, string> argsDict = new Dictionary<string, string>();
                    argsDict.Add("label", "lab_myprograme");

                    bool isBegin = (bool)args[2];
                    if (isBegin)
                    {
                        AnalyticTool.EventBegin(BaseEventID.rm_app_function_stay_duration.ToString(), argsDict);
                    }
                    else
                    {
                        AnalyticTool.EventEnd(BaseEventID.rm_app_function_stay_duration.ToString(), argsDict);
                    }
                }
                else if (functionName == "lab_road_to_mastery")
                {
                    Dictionary<string, string> argsDict = new Dictionary<string, string>();
                    argsDict.Add("label", "lab_road_to_mastery");

                    bool isBegin = (bool)args[2];
                    if (isBegin)
                    {
                        AnalyticTool.EventBegin(BaseEventID.rm_app_function_stay_duration.ToString(), argsDict);
                    }
                    else
                    {
                        AnalyticTool.EventEnd(BaseEventID.rm_app_function_stay_duration.ToString(), argsDict);
                    }
                }

            }
            else if (eventName == "rm_app_wifi_mode")
            {
                // args[1] is the mode name, reported as-is.
                string modeName = (string)args[1];
                Dictionary<string, string> modeDict = new Dictionary<string, string>();
                modeDict.Add("mode", modeName);
                AnalyticTool.Event(BaseEventID.rm_app_wifi_mode.ToString(), modeDict);
            }
            else if (eventName == "rm_app_wifi_mode_duration")
            {
                // The order differs from the stay-duration branch: here args[1] is the begin flag
                // and args[2] the mode name.
                bool isBegin = (bool)args[1];
                string modeName = (string)args[2];

                Dictionary<string, string> argsDict = new Dictionary<string, string>();
                argsDict.Add("mode", modeName);

                if (isBegin)
                {
                    AnalyticTool.EventBegin(BaseEventID.rm_app_wifi_mode_duration.ToString(), argsDict);
                }
                else
                {
                    AnalyticTool.EventEnd(BaseEventID.rm_app_wifi_mode_duration.ToString(), argsDict);
                }
            }
            else if (eventName == "rm_app_page")
            {
                // Only these two page names are reported; any other page name is dropped.
                string pageName = (string)args[1];
                if(pageName == "academy_videocourses")
                {
                    Dictionary<string, string> pageDict = new Dictionary<string, string>();
                    pageDict.Add("type", "academy_videocourses");
                    AnalyticTool.Event(BaseEventID.rm_app_page.ToString(), pageDict);
                }
                else if(pageName == "academy_programeguide")
                {
                    Dictionary<string, string> pageDict = new Dictionary<string, string>();
                    pageDict.Add("type", "academy_programeguide");
                    AnalyticTool.Event(BaseEventID.rm_app_page.ToString(), pageDict);
                }
            }
            else if (eventName == "rm_app_battle_function_usage")
            {
                // args[1] is reported unchanged as the usage type, with no check against known
                // names.
                string pageName = (string)args[1];
                Dictionary<string, string> functionDict = new Dictionary<string, string>();
                functionDict.Add("type", pageName);
                AnalyticTool.Event(BaseEventID.rm_app_battle_function_usage.ToString(), functionDict);
            }
        }
        void OnAnalyticEventWithDict(params object[] args)
        {
            // Pass-through for callers that build their own dictionary. args[1] must be a
            // Dictionary<string, string> or null, since any other type fails the cast.
            string eventName = (string)args[0];
            Dictionary<string, string> dict = (Dictionary<string, string>)args[1];
            AnalyticTool.Event(eventName, dict);
        }
        void OnAnalyticEventBeginOrEnd(params object[] args)
        {
            // Begin and end take different layouts. A begin sends only the name in args[1], with
            // no dictionary; an end sends args[1] and the dictionary in args[2].
            bool isBegin = (bool)args[0];
            if (isBegin)
            {
                AnalyticTool.EventBegin((string)args[1]);
            }
            else
            {
                string eventName = (string)args[1];
                Dictionary<string, string> dict = (Dictionary<string, string>)args[2];
                AnalyticTool.EventEnd(eventName, dict);
            }
        }
        void OnViewOpen(params object[] args)
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            // Three modules start a stay-duration timer that OnViewClose later ends, five others
            // send a single page event, and any other ModuleType is ignored.
            ModuleType moduleType = (ModuleType)args[0];
            switch (moduleType)
            {
                case ModuleType.MT_SinglePlayer:
                    dict.Add("label", "single");
                    AnalyticTool.EventBegin(BaseEventID.rm_app_module_stay_duration.ToString(), dict);
                    mCurrModuleType = (ModuleType)args[0];
                    break;
                case ModuleType.MT_Battle:
                    dict.Add("label", "battle");
                    AnalyticTool.EventBegin(BaseEventID.rm_app_module_stay_duration.ToString(), dict);
                    mCurrModuleType = (ModuleType)args[0];
                    break;
                case ModuleType.MT_LAB:
                    dict.Add("label", "lab");
                    AnalyticTool.EventBegin(BaseEventID.rm_app_module_stay_duration.ToString(), dict);
                    mCurrModuleType = (ModuleType)args[0];
                    break;
                // Page modules are one-off events with a type key rather than a label, so
                // OnViewClose has nothing to end for them.
                case ModuleType.MT_Account:
                    dict.Add("type", "account");
                    AnalyticTool.Event(BaseEventID.rm_app_page.ToString(), dict);
                    break;
                case ModuleType.MT_Setting:
                    dict.Add("type", "setting");
                    AnalyticTool.Event(BaseEventID.rm_app_page.ToString(), dict);
                    break;
                case ModuleType.MT_MediaLibrary:
                    dict.Add("type", "medialibrary");
                    AnalyticTool.Event(BaseEventID.rm_app_page.ToString(), dict);
                    break;
                case ModuleType.MT_Support:
                    dict.Add("type", "support");
                    AnalyticTool.Event(BaseEventID.rm_app_page.ToString(), dict);
                    break;
                case ModuleType.MT_Bulletin:
                    dict.Add("type", "bulletin");
                    AnalyticTool.Event(BaseEventID.rm_app_page.ToString(), dict);
                    break;
                default: break;
            }
        }
        void OnViewClose(params object[] args)
        {
            // Only the three timed modules are ended, using the same labels OnViewOpen began them
            // with; closing any other module reports nothing.
            Dictionary<string, string> dict = new Dictionary<string, string>();
            ModuleType moduleType = (ModuleType)args[0];
            switch (moduleType)
            {
                case ModuleType.MT_SinglePlayer:
                    dict.Add("label", "single");
                    AnalyticTool.EventEnd(BaseEventID.rm_app_module_stay_duration.ToString(), dict);
                    break;
                case ModuleType.MT_Battle:
                    dict.Add("label", "battle");
                    AnalyticTool.EventEnd(BaseEventID.rm_app_module_stay_duration.ToString(), dict);
                    break;
                case ModuleType.MT_LAB:
                    dict.Add("label", "lab");
                    AnalyticTool.EventEnd(BaseEventID.rm_app_module_stay_duration.ToString(), dict);
                    break;
                default: break;
            }
        }

        /* 机器人 */
        void OnRobotTakePhoto(params object [] args)
        {
            // Every photo event counts one use; the event arguments are not read.
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add("type", "common_take_photo");
            AnalyticTool.Event(BaseEventID.rm_app_main_function_usage.ToString(), dict);
        }
        void OnRobotRecordVideo(params object [] args)
        {
            // Every recording event counts one use; the event arguments are not read.
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add("type", "common_record_video");
            AnalyticTool.Event(BaseEventID.rm_app_main_function_usage.ToString(), dict);
        }
        void OnAutoFollowStateChange(params object [] args)
        {
            // args[0] must be a boxed int; only the value 1 counts a use, and every other state is
            // ignored.
            int state = (int)args[0];
            if (state != 1) return;

            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add("type", "single_auto_follow");
            AnalyticTool.Event(BaseEventID.rm_app_main_function_usage.ToString(), dict);
        }
        void OnRobotVoice(params object[] args)
        {
            // Switching on counts one use and begins the single_audio_open timer. Switching off
            // ends that timer under the same label, so an off without an earlier on sends an end
            // with no matching begin.
            bool isOn = (bool)args[0];
            if (isOn)
            {
                Dictionary<string, string> dict = new Dictionary<string, string>();
                dict.Add("type", "single_switch_audio");
                AnalyticTool.Event(BaseEventID.rm_app_main_function_usage.ToString(),  dict);

                Dictionary<string, string> dict2 = new Dictionary<string, string>();
                dict2.Add("label", "single_audio_open");
                AnalyticTool.EventBegin(BaseEventID.rm_app_function_stay_duration.ToString(), dict2);
            }
            else
            {
                Dictionary<string, string> dict = new Dictionary<string , string>();
                dict.Add("label", "single_audio_open");
                AnalyticTool.EventEnd(BaseEventID.rm_app_function_stay_duration.ToString(), dict);
            }
        }

        void OnSingleCameraDigitalZoom(params object[] args)
        {
            // Only a zoom level of exactly 400 counts a use; any other level, including values
            // above 400, reports nothing.
            int level = (int)args[0];
            if (level == 400)
            {
                Dictionary<string, string> dict = new Dictionary<string, string>();
                dict.Add("type", "single_zoom");
                AnalyticTool.Event(BaseEventID.rm_app_main_function_usage.ToString(), dict);
            }
        }

        void OnBattleCameraDigitalZoom(params object[] args)
        {
            // Same 400 check as the single-player handler, but reported as battle_zoom under
            // rm_app_battle_function_usage.
            int level = (int)args[0];
            if (level == 400)
            {
                Dictionary<string, string> dict = new Dictionary<string, string>();
                dict.Add("type", "battle_zoom");
                AnalyticTool.Event(BaseEventID.rm_app_battle_function_usage.ToString(), dict);
            }
        }

        void OnJudgePlayOrPause(params object[] args)
        {
            // A use is counted only when args[0] is false; a true value reports nothing.
            var isPlaying = (bool)args[0];
            if (false == isPlaying)
            {
                var dict = new Dictionary<string, string>();
                dict.Add("type", "start_or_pause");
                AnalyticTool.Event(BaseEventID.rm_app_battle_referee_control.ToString(), dict);
            }
        }
        void OnJudgeExit(params object [] args)
        {
            // Every lobby-entry event counts as endgame; the arguments are not read.
            var dict = new Dictionary<string, string>();
            dict.Add("type", "endgame");
            AnalyticTool.Event(BaseEventID.rm_app_battle_referee_control.ToString(), dict);
        }

        void OnChallengerStateStart(params object[] args)
        {
            // Lasts until EndChallengerMode arrives; custom skills used in the meantime are
            // reported as challenger skills.
            _EnterChallenger = true;
        }
        void OnChallengerStateEnd(params object[] args)
        {
            _EnterChallenger = false;
        }
        void OnCustomSkill(params object[] args)
        {
            var dict = new Dictionary<string, string>();
            // Example: between StartChallengerMode and EndChallengerMode a skill reports
            // single_challenge_custom_skill, otherwise single_custom_skill.
            dict.Add("type", _EnterChallenger ? "single_challenge_custom_skill" : "single_custom_skill");
            AnalyticTool.Event(BaseEventID.rm_app_main_function_usage.ToString(), dict);
        }

        void OnRobotLauncher(params object[] args)
        {
        }

        void OnBattleBegin(params object[] args)
        {
            // args[0] must be a boxed int and is reported as player_num in every mode.
            var teamNum = (int)args[0];
            var dict = new Dictionary<string, string>();
            
            // Battle settings come from the data pool rather than from the event. When the node is
            // missing, no event is sent and only a log line is written.
            var judgeData = DataPool.FindChild("BattleData", "LocalJudgeData");

            if (judgeData != null)
            {
                // Mode selects the set of keys. Arena and conquer share speed, gun_type, time and
                // hp; race uses marker_num and lap_num instead; conquer adds revive_point,
                // base_num and has_referee. Any other Mode sends nothing.
                if (judgeData.FindChild("Mode").GetValue<string>() == "arena")
                {
                    var type = "arena";
                    var player_num = teamNum.ToString();
                    var speedLevel = judgeData.FindChild("SpeedLevel").GetValue<int>();
                    var speed = "";
                    // SpeedLevel 0 maps to slow, 1 to middle, and every other value, e.g. 2 or -1,
                    // to fast.
                    if (speedLevel == 0)
                    {
                        speed = "slow";
                    }
                    else if (speedLevel == 1)
                    {
                        speed = "middle";
                    }
                    else
                    {
                        speed = "fast";
                    }
                    // WaterGunType 0 reports bead and any other value infrared; Time and Armor are
                    // sent as decimal strings.
                    var gun_type = judgeData.FindChild("WaterGunType").GetValue<int>() == 0 ? "bead" : "infrared";
                    var time = judgeData.FindChild("Time").GetValue<int>().ToString();
                    var hp = judgeData.FindChild("Armor").GetValue<int>().ToString();

                    dict.Add("type", type);
                    dict.Add("player_num", player_num);
                    dict.Add("speed", speed);
                    dict.Add("gun_type", gun_type);
                    dict.Add("time", time);
                    dict.Add("hp", hp);

                    AnalyticTool.Event(BaseEventID.rm_app_battle_start.ToString(), dict);
                }
                else if (judgeData.FindChild("Mode").GetValue<string>() == "race")
                {
                    var type = "race";
                    var player_num = teamNum.ToString();
                    var speedLevel = judgeData.FindChild("SpeedLevel").GetValue<int>();
                    var speed = "";
                    if (speedLevel == 0)
                    {
                        speed = "slow";
                    }
                    else if (speedLevel == 1)
                    {
                        speed = "middle";
                    }
                    else
                    {
                        speed = "fast";
                    }
                    // CheckPointNum and LAPNum are sent as decimal strings, with no
                    // speed-independent defaults.
                    var marker_num = judgeData.FindChild("CheckPointNum").GetValue<int>().ToString();
                    var lap_num = judgeData.FindChild("LAPNum").GetValue<int>().ToString();

                    dict.Add("type", type);
                    dict.Add("player_num", player_num);
                    dict.Add("speed", speed);
                    dict.Add("marker_num", marker_num);
                    dict.Add("lap_num", lap_num);

                    AnalyticTool.Event(BaseEventID.rm_app_battle_start.ToString(), dict);
                }
                else if (judgeData.FindChild("Mode").GetValue<string>() == "conquer")
                {
                    var type = "conquer";
                    var player_num = teamNum.ToString();
                    var speedLevel = judgeData.FindChild("SpeedLevel").GetValue<int>();
                    var speed = "";
                    if (speedLevel == 0)
                    {
                        speed = "slow";
                    }
                    else if (speedLevel == 1)
                    {
                        speed = "middle";
                    }
                    else
                    {
                        speed = "fast";
                    }
                    var gun_type = judgeData.FindChild("WaterGunType").GetValue<int>() == 0 ? "bead" : "infrared";
                    var time = judgeData.FindChild("Time").GetValue<int>().ToString();
                    var hp = judgeData.FindChild("Armor").GetValue<int>().ToString();

                    // find the num of active stronghold
                    var revive_point = judgeData.FindChild("ReviveEnable").GetValue<bool>()? "active" : "inactive";
                    // Stronghold is read as a bitmask with one bit per base.
                    var base_opened = judgeData.FindChild("Stronghold").GetValue<int>(); 

                    var base_min_index = 0;
                    var base_max_index = 3;
                    var base_num = 0;

                    // Counts only set bits 0 to 3. For example, 11 (binary 1011) gives base_num 3,
                    // and 16 gives 0 because bit 4 is outside the loop.
                    for (int i = base_min_index; i <= base_max_index; ++i)
                    {
                        var base_flag = 1 << i;
                        if ((base_opened & base_flag) != 0)
                        {
                            ++base_num;
                        }
                    }

                    // find if has referee
                    var has_referee = LOGIC.DataPool.FindChild("BattleData", "LocalPlayerData", "TeamID").GetValue<int>() == -1? "yes" : "no";

                    dict.Add("type", type);
                    dict.Add("player_num", player_num);
                    dict.Add("speed", speed);
                    dict.Add("gun_type", gun_type);
                    dict.Add("time", time);
                    dict.Add("hp", hp);
                    dict.Add("revive_point", revive_point);
                    dict.Add("base_num", base_num.ToString());
                    dict.Add("has_referee", has_referee);

                    AnalyticTool.Event(BaseEventID.rm_app_battle_start.ToString(), dict);
                }
            }
            else
            {
                // Missing judge data sends no battle_start event; this log line is the only trace
                // of the skip.
                Debug.Log("OnBattleBegin LocalJudgeData is null");
            }
        }

        
        #endregion
    }
}
