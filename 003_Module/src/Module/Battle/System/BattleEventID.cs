
/*
 * Event ids for arena and race battles. The arena enum numbers every member explicitly from 0 to
 * 11. The race enum fixes only its first two members, which match the arena's names and values,
 * and lets the rest count on.
 */
namespace Module.Battle.System
{
    public enum BattleArenaEventID
    {
        EventID_SetRoomInfo = 0,                        //竞技场设置房间信息
        EventID_UpdateRoomUI = 1,							//竞技场更新房间界面
        EventID_SomeOneEnterRoom = 2,                       //有人进入房间，Debuger记录
        //计时器
        EventID_InitTimeUI = 3,							//初始化状态栏的时间
        EventID_InitArmorUI = 4,                        //初始化装甲血量
        EventID_RobotDead = 5,                          //Robot死亡
        EventID_BadInjuredCD = 6,                       //重伤时间更新
        EventID_RobotRevive = 7,                        //Robot复活

        //排行榜
        EventID_UpdateRank = 8,                         //更新机器人排名
        EventID_UpdateRankUI = 9,                       //更新机器人排行榜
        EventID_KillSuccess = 10,						//击杀成功事件
        EventID_ShowFinalRankUI = 11						//打开结算界面
    }

    public enum BattleRaceEventID
    {
        EventID_SetRoomInfo = 0,
        EventID_UpdateRoomUI = 1,							    //竞技场更新房间界面
        /// <summary>
        /// Implicitly 2, counting on to SomeOneEnterRoom at 11, while the arena enum gives that
        /// same name the value 2; past the first two, a name shared by both enums does not share
        /// its value.
        /// </summary>
        EventID_GetChekcPointUI,                                //刷新路线图
        EventID_GetWrongChekcPointUI,                           //刷新路线图
        EventID_ShowLapNumUI,
        EventID_FinalCountDown,                                 //最后圈
        EventID_ShowFinalRankUI,                                //打开结算界面
        EventID_InitCheckPointUI,
        EventID_InitLapNumUI,
        EventID_InitRealTimeRankUI,                             //初始化实时排行
        EventID_UpdateRealTimeRankUI,                           //刷新实时排行
        EventID_SomeOneEnterRoom                                //有人进入房间，Debuger记录
    }
}
