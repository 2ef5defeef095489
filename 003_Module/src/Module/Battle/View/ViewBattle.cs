/*
 * Switches the battle screen between lobby, room and battle panels with a StateMachine driven by
 * battle events. Start builds the three states, enters the lobby and registers five handlers, and
 * OnDestroy unregisters the same five. Each state's Enter instantiates prefabs from Resources
 * under the root transform and renames them. Its Exit finds them by those fixed names and destroys
 * them, so the names in Enter and Exit must match. Disconnect and failed-join events only show a
 * localized prompt.
 */
using Base.TOOL;
using COMMON;
using UI;
using UnityEngine;
namespace Module.Battle.View
{
    public class ViewBattle : UIView
    {
        enum State
        {
            State_Lobby,
            State_Room,
            State_Battle,
        }

        /// <summary>
        /// Created in Start before any handler is registered, so the event handlers never see it
        /// null.
        /// </summary>
        StateMachine<ViewBattle> mStateMachine;
        void Awake()
        {
        }

        private void Start()
        {
            mStateMachine = new StateMachine<ViewBattle>(this);
            mStateMachine.Add(State.State_Lobby, new StateLobby());
            mStateMachine.Add(State.State_Room, new StateRoom());
            mStateMachine.Add(State.State_Battle, new StateBattle());
            // The lobby is entered before the event handlers are registered, so the first state
            // change always starts from the lobby.
            mStateMachine.SetCurrentState(State.State_Lobby);
            EventMachine.Register(BattleEventID.EventID_EnterRoom, OnOpenRoomPanel);
            EventMachine.Register(BattleEventID.EventID_EnterLobby, OnOpenLobbyPanel);
            EventMachine.Register(BattleEventID.EventID_EnterBattle, OnOpenBattlePanel);
            EventMachine.Register(BattleEventID.EventID_Disconnect, OnDisconnect);
            EventMachine.Register(BattleEventID.EventID_AddRoomFailed, OnAddRoomFailed);
        }

        private void OnDestroy()
        {
            EventMachine.Unregister(BattleEventID.EventID_EnterRoom, OnOpenRoomPanel);
            EventMachine.Unregister(BattleEventID.EventID_EnterLobby, OnOpenLobbyPanel);
            EventMachine.Unregister(BattleEventID.EventID_EnterBattle, OnOpenBattlePanel);
            EventMachine.Unregister(BattleEventID.EventID_Disconnect, OnDisconnect);
            EventMachine.Unregister(BattleEventID.EventID_AddRoomFailed, OnAddRoomFailed);
        }
        //进入房间
        void OnOpenRoomPanel(params object[] args)
        {
            mStateMachine.ChangeState(State.State_Room);
        }
        //进入大厅
        void OnOpenLobbyPanel(params object[] args)
        {
            mStateMachine.ChangeState(State.State_Lobby);
        }
        //进入战场
        void OnOpenBattlePanel(params object[] args)
        {
            mStateMachine.ChangeState(State.State_Battle);
        }

        void OnDisconnect(params object[] args)
        {
            InfoShow.ShowPrompt(Languages.GetTextByKey("battle_lose_connect_server"));
        }
        void OnAddRoomFailed(params object[] args)
        {
            InfoShow.ShowPrompt(Languages.GetTextByKey("battle_join_room_failed"));
        }

        //大厅组件
        class StateLobby : State<ViewBattle>
        {
            public override void Enter(ViewBattle root)
            {
                GameObject lobbyObj = GameObject.Instantiate(Resources.Load<GameObject>("BattleViews/LobbyPanel"), root.transform);
                // As the first child, the lobby is drawn behind any sibling added later under the
                // root.
                lobbyObj.transform.SetAsFirstSibling();
                lobbyObj.name = "LobbyPanel";
                // When a loading view is still open on entering the lobby, its value is set to 1.
                if(UI.UIViewRoot.Instance.ViewIsExist(ModuleType.MT_Loading))
                {
                    Debug.Log("StateLobby----->loading quit");
                    Loading.SetValue(1);
                }
            }

            public override void Exit(ViewBattle root)
            {
                // Relies on the name set in Enter; if no child is called LobbyPanel, Find returns
                // null and reading gameObject throws.
                GameObject.Destroy(root.transform.Find("LobbyPanel").gameObject);
            }
        }
        class StateRoom : State<ViewBattle>
        {
            public override void Enter(ViewBattle root)
            {
                // The mode string picks both the folder and the prefab prefix, e.g. mode "X" loads
                // "BattleViews/BattleX/XAccountsPanel" and "BattleViews/BattleX/XRoomPanel".
                string mode = Common.FindData("BattleData", "HostInfo", "Mode").GetValue<string>();
                //房间
                GameObject battleAccountsObj = GameObject.Instantiate(Resources.Load<GameObject>("BattleViews/Battle"+mode+"/"+ mode + "AccountsPanel"), root.transform);
                // Accounts goes last so it is drawn on top, and the room panel goes first so it is
                // drawn behind.
                battleAccountsObj.transform.SetAsLastSibling();
                battleAccountsObj.name = "AccountsPanel";
                GameObject roomObj = GameObject.Instantiate(Resources.Load<GameObject>("BattleViews/Battle" + mode + "/" + mode + "RoomPanel"), root.transform);
                roomObj.transform.SetAsFirstSibling();
                roomObj.name = "RoomPanel";
            }

            public override void Exit(ViewBattle root)
            {
                // DestroyImmediate removes RoomPanel from the hierarchy at once, whereas
                // AccountsPanel stays until Destroy takes effect at the end of the frame.
                GameObject.DestroyImmediate(root.transform.Find("RoomPanel").gameObject);
                GameObject.Destroy(root.transform.Find("AccountsPanel").gameObject);
            }
        }

        class StateBattle : State<ViewBattle>
        {
            public override void Enter(ViewBattle root)
            {
                string mode = Common.FindData("BattleData", "HostInfo", "Mode").GetValue<string>();
                // A TeamID of -1 selects the judge panel; any other value selects the player
                // battle panel plus the FPV panel. Both are named BattlePanel so Exit finds
                // either.
                if (Common.FindData("BattleData", "LocalPlayerData", "TeamID").GetValue<int>() == -1)
                {
                    //观察者
                    GameObject battleObj = GameObject.Instantiate(
                        Resources.Load<GameObject>(
                        "BattleViews/Battle" + mode + "/" + mode + "JudgePanel"), root.transform);
                    battleObj.transform.SetAsFirstSibling();
                    battleObj.name = "BattlePanel";
                }
                else {
                    //对战者
                    GameObject battleObj = GameObject.Instantiate(
                        Resources.Load<GameObject>(
                        "BattleViews/Battle" + mode + "/" + mode + "BattlePanel"), root.transform);
                    battleObj.transform.SetAsFirstSibling();
                    battleObj.name = "BattlePanel";
                    // Moved to first after BattlePanel, so the FPV panel ends up before it in
                    // sibling order and is drawn behind it.
                    GameObject roomObj = GameObject.Instantiate(Resources.Load<GameObject>("BattleViews/FPVBattlePanel"), root.transform);
                    roomObj.transform.SetAsFirstSibling();
                    roomObj.name = "FPVBattlePanel";
                }
            }

            public override void Exit(ViewBattle root)
            {
                // Unlike the other exits this one checks for null, because FPVBattlePanel exists
                // only for players, not for a judge.
                var bp = root.transform.Find("BattlePanel");
                if (bp != null)
                {
                    if (bp.gameObject != null)
                        GameObject.Destroy(bp.gameObject);
                }
                var fpvbp = root.transform.Find("FPVBattlePanel");
                if (fpvbp != null)
                {
                    if (fpvbp.gameObject != null)
                        GameObject.DestroyImmediate(fpvbp.gameObject);
                }
            }
        }
    }
}
