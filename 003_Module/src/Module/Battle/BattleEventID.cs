
namespace Module.Battle
{
    /// <summary>
    /// Values are explicit and contiguous from 0 to 52, so a new ID must take a fresh number rather
    /// than be slotted between others, or every listener keyed on a later value shifts.
    /// </summary>
    public enum BattleEventID
    {
        /// <summary>
        /// The UI2 prefix marks requests raised by the UI; the unprefixed IDs below are
        /// notifications raised by the logic side.
        /// </summary>
        EventID_UI2CreateRoom = 0,                   //创建房间
        EventID_UI2EnterRoom = 1,                    //加入房间
        EventID_UI2EnterLobby = 2,                   //UI->进入大厅
        EventID_UI2EnterBattle = 3,                  //UI->进入对战
        EventID_UI2RoomChangeTeam = 4,               //UI->切换阵营
        EventID_UI2RoomReady = 5,                    //UI->准备/取消准备
        EventID_UI2ReturnToRoom = 6,                 //UI->返回房间
        EventID_UI2BackToMenu = 7,                   //UI->返回菜单
        EventID_UI2Control = 8,
        EventID_UI2RobotCustomSkill = 9,
        EventID_UI2RobotInfraredRay = 10,
        EventID_UI2RobotCameraDigitalZoom = 11,
        EventID_UI2RobotAutoAimed = 12,
        EventID_UI2Pause = 13,
        EventID_UIConfigurationDone = 14,
        EventID_UIConfigurationRestore = 15,
        EventID_UI2ClearJudgeData = 16,

        //逻辑通知
        EventID_EnterRoom = 17,				        //房间->加入房间
        EventID_EnterLobby = 18,			        //房间->进入大厅
        EventID_EnterBattle = 19,			        //房间->进入对战
        EventID_Disconnect = 20,			        //大厅、房间->断开连接，返回Menu

        /// Lobby
        EventID_AddRoomFailed = 21,                  //加入房间失败
        EventID_ReturnToRoom = 22,                   //比赛结束返回房间
        EventID_ChangeMaxPlayer = 23,                //房间人数改变后，更新大厅UI
        //Room
        EventID_UpdateRoomInfo = 24,                 //房间队伍信息
        EventID_UpdateLobbyPlayer = 25,              //创建LobbyPlayer
        EventID_DestroyLobbyPlayer = 26,             //销毁LobbyPlayer
        EventID_RoomAllReady = 27,                   //报文，房间所有玩家已准备
        EventID_StartRoomCountdown = 28,			 //开始倒数计时
        EventID_RoomReadySuccess = 29,				 //设置准备同意
        /// <summary>
        /// Same meaning as RoomReadySuccess but raised from the remote call path, so both may need
        /// handling.
        /// </summary>
        EventID_RPCRoomReadySuccess = 30,			 //RPC设置准备同意
        //Battle
        EventID_DestroyBattlePlayer = 31,            //销毁BattlePlayer
        EventID_BattleTimeChange = 32,				 //对战剩余时间
        EventID_BattleEnd = 33,						 //比赛结束
        /// <summary>
        /// Spelled "Sycn" as it stands; code matches on the name, so renaming breaks every
        /// reference.
        /// </summary>
        EventID_SycnRobotInfo = 34,                  //同步机器人信息
        EventID_RobotDamageDone = 35,                //裁判系统：造成的伤害变化
        EventID_RobotAttackSuccess = 36,             //裁判系统：攻击成功变化
        EventID_RobotKillSuccess = 37,               //裁判系统：击杀成功变化
        EventID_RobotBuff = 38,                      //裁判系统：Buff变化
        EventID_RobotSyncConfiguration = 39,         //裁判系统：同步所有配置信息
        EventID_RobotSyncBattleInfo = 40,            //裁判系统：同步所有对战信息
        EventID_JudgeStateChange = 41,               //裁判系统：状态变化
        EventID_SycnRobotStateInfo = 42,             //裁判系统：同步机器人状态信息（掉血及死亡等）
        EventID_FPVPanelExpand = 43,                //UI操作 通知FpvView去展开和关闭侧边栏
        EventID_FPVPanelExpandUI = 44,              //FpvView操作 通知FpvUI关闭侧边栏
        EventID_StartAnimEnd = 45,                  //旋转动画结束

        /// <summary>
        /// SendRandomSkill and SendRandomSkillUI share a comment but are distinct values, one for
        /// logic and one for the UI.
        /// </summary>
        EventID_SendRandomSkill = 46,                //服务到客户端随机技能通讯
        EventID_SendRandomSkillUI = 47,                //服务到客户端随机技能通讯
        EventID_RandomSKillCDUI = 48,      //冷却时间
        EventID_GetRandomSkillUI = 49,      //UI平台上技能开启与关闭

        EventID_MarkerEnable = 50,              //设置marker开关

        //公屏信息
        EventID_UI2PublicScreenInfo = 51,            //公屏点按信息
        /// <summary>
        /// Last member has no trailing comma; appending needs one added here.
        /// </summary>
        EventID_PublicScreenInfo = 52
    }

    /// <summary>
    /// Team-scoped IDs, numbered separately from BattleEventID; values overlap, so the enum type,
    /// not the number, tells them apart.
    /// </summary>
    public enum BattleTeamEventID
    {
        /// <summary>
        /// 占领据点
        /// </summary>
        EventID_CatchStrongholdMarker = 0,              //据点在该队伍镜头中被确认
        EventID_HoldStronghold = 1,                     //占领据点开始
        EventID_HoldStrongholdResult = 2,               //占领据点结果

        EventID_KillSuccess = 3,                        //击杀成功
        EventID_RobotRevive = 4,                        //机器人复活
        EventID_InitStrongholdStatus = 5,               //初始化据点状态
        EventID_RobotDead = 6,                          //机器人死亡

        //大厅
        EventID_PlayerExitRoom = 7,						//玩家退出房间

        EventID_UI2ChangeGunTyp = 8,					//修改枪口类型
        EventID_UI2ChangeGameTime = 9,					//修改游戏时间类型
        EventID_UI2ChangeMaxHp = 10,						//修改最大血量
        EventID_UI2ChangeSpeed = 11,						//修改速度调整
        EventID_UI2ChangeReviveEnable = 12,				//修改复活模式

        EventID_UI2ChangeStronghold = 13,				//修改据点模式

        /// <summary>
        /// ChangeIndex, RequestChangeIndex and the result form a request/response trio for seat
        /// swaps.
        /// </summary>
        EventID_UI2RoomChangeIndex = 14,                //UI->交换座位
        EventID_UI2RoomRequestChangeIndex = 15,         //UI->交换座位
        EventID_RoomRequestChangeIndexResult = 16,      //交换座位结果

        EventID_RequestHostJudgeChangeIndex = 17,       //备用裁判以上权限玩家的交换座位请求

        EventID_UpdateLobbyPlayerInfo = 18,      //玩家信息如阵营变化，更新大厅玩家的Item、游戏常见板子数量
        EventID_UpdateLobbyJudgeInfo = 19,      //裁判信息，更新大厅裁判Item的UI
        EventID_UpdateTips = 20,
        EventID_UpdateScore = 21,
        EventID_GetStrongholdMarker = 22,

        //检录环节
        EventID_InvincibleCD = 23,                    //无敌时间更新
        EventID_BadInjuredCD = 24,                    //重伤时间更新

        //裁判系统成绩查看界面
        EventID_JudgeScore = 25,                       //进房间更新
        EventID_JudgePlay = 26,                        //裁判系统设置得分，进房间更新
        EventID_UI2JudgePlay = 27                   //裁判系统设置得分 通讯
    }

    /// <summary>
    /// 对战场景参数事件ID
    /// </summary>
    public enum BattleParamEventID
    {
        /// <summary>
        /// UI-side request and logic-side sync, mirroring the UI2 convention above.
        /// </summary>
        UI2SyncBattleParamData = 0,                         //UI侧，同步场景参数数据
        SyncBattleParamData = 1                             //逻辑侧，同步场景参数数据
    }

    /// <summary>
    /// 战局信息类型（服务侧->客户侧）
    /// </summary>
    public enum BattlePublicScreenInfoType
    {
        /// <summary>
        /// Implicit values follow declaration order; reordering changes what a received number
        /// means.
        /// </summary>
        GetSkillA,
        GetSkillB,
        GetSkillC,
        GetSkillD,
        SkillAHit,
        SkillBHit,
        SkillCHit,
        SkillDHit,
        Surpass,
        Kill,
        StrongHoldTake,
        // The public screen's hits (a shooter) and kills (a shooter and a target).
        Hurt,
        HurtFriendly,
        HurtXX04,
        HurtAirStrike,
        HurtSwordsman,
        Boom,
        KillA,
        KillB,
        KillXX04,
        KillAirStrike,
        KillSwordsman,
        KillTimeout,
        KillNoHP
    }
    //对战模式Marker枚举
    public enum EMarkerId
    {
        /// <summary>
        /// Values match VisionDetectionMarkerID: 11 and 12 are Num1 and Num2, 20 to 23 are A to D.
        /// </summary>
        EMarkerId_1 = 11,
        EMarkerId_2= 12,

        EMarkerId_A = 20,
        EMarkerId_B = 21,
        EMarkerId_C = 22,
        EMarkerId_D = 23,

        /// <summary>
        /// 8 lies outside the digit and letter ranges of VisionDetectionMarkerID, so it is no
        /// letter or digit marker.
        /// </summary>
        EMarkerId_Reviver = 8,//银矿站的检录码
        //随机技能的Marker
        EMarkerId_RandSkill = 47
    }
    //比赛阵营
    public enum ETeamType
    {
        /// <summary>
        /// -1000 keeps "no team" well away from the judge value -1 and the team values 0 and 1.
        /// </summary>
        ENone = -1000,
        EJudge = -1,   //裁判玩家
        EBlue = 0,     //蓝队玩家
        /// <summary>
        /// Blue and red are 0 and 1, so they can serve as a two-slot index; judge and none cannot.
        /// </summary>
        ERed = 1,      //红队玩家
    }

    //玩家在对战中的状态
    public enum PlayerStateInBattle
    {
        ENormal = 0,        //正常状态
        EDead = 1,          //死亡
        BadInjured = 2      //重伤
    }
}
