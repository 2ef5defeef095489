/*
 * Shows the battle lobby: it lists rooms announced through EventID_UpdateRoomInfo, lets the player
 * create a room or join a listed one, and passes those choices on as events. Each announcement
 * string is parsed into a RoomInfo, which either replaces the entry with the same Guid or is
 * appended. A new entry gets a cloned list node named Mode[Ip] under BottomBar/Viewport/Content.
 * Update ages every entry and drops any that has not been refreshed within about two seconds,
 * removing its node as well. Per-mode placeholder nodes such as ArenaNode are hidden while a room
 * of that mode is listed, and shown again when the last one goes.
 */
using System;
using System.Collections.Generic;
using COMMON;
using Base.TOOL;
using Base.CONTROL;
using BRIREREL;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using Object = UnityEngine.Object;

namespace Module.Battle.View
{
    /// <summary>
    /// 战场大厅界面
    /// </summary>
    public class ViewBattleLobby : MonoBehaviour
    {
        /// <summary>
        /// 房间列表
        /// </summary>
        private List<RoomInfo> RoomList = new List<RoomInfo>();

        /// <summary>
        /// Controller for the connect mode chosen in Awake; creating and joining both use it to
        /// check which devices are working.
        /// </summary>
        private IControl mController;
        private bool isTeamBattleNodeShow = false;

        #region 初始化
        void Awake()
        {
            // Turns off multi-touch; this is a global Input setting, not one scoped to this
            // object.
            Input.multiTouchEnabled = false;
            // Resolved once here, so OnCreateRoom and every join button share the same controller.
            mController = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.SimulatorHandKeyboard : ConnectMode.HandKeyboard);
        }

        void Start()
        {
            // Works on the parent's child RobotInfoNode, so the parent must have one; if it
            // doesn't, Find returns null and this line throws.
            transform.parent.Find("RobotInfoNode").gameObject.SetActive(true);
            foreach (var b in transform.parent.Find("RobotInfoNode").GetComponentsInChildren<Button>())
            {
                b.interactable = true;
            }
            // Registered in Start and removed in OnDestroy, so room announcements reach this view
            // only between those two calls.
            EventMachine.Register(BattleEventID.EventID_UpdateRoomInfo, OnUpdateRoomInfo);
        }

        private void OnDestroy()
        {
            EventMachine.Unregister(BattleEventID.EventID_UpdateRoomInfo, OnUpdateRoomInfo);
        }
        #endregion

        void Update()
        {
            // Walks backward so that removing an entry does not shift the indexes still to be
            // visited. Clock counts seconds since the entry was created. OnUpdateRoomInfo replaces
            // an entry with a fresh RoomInfo whose Clock is 0, so a room stays listed only while
            // announcements arrive at least every two seconds. Example: at 60 fps, Clock passes 2
            // after about 121 frames without an update.
            for (int i = RoomList.Count - 1; i >= 0; i--)
            {
                RoomInfo info = RoomList[i];
                if (info.Clock > 2)//房间过期
                {
                    // RemoveNode also shows the mode's placeholder again once no room of that mode
                    // is left.
                    RoomList.Remove(info);
                    RemoveNode(info);

                }
                else
                {
                    info.Clock += Time.deltaTime;
                }
            }
        }

        /// <summary>
        /// 创建房间
        /// </summary>
        /// <param name="mode"></param>
        public void OnCreateRoom(String mode)
        {
            // Goes on only when UIEventBlock.EventBlock(false, 0.5f) returns true; otherwise the
            // click is ignored.
            if (UIEventBlock.EventBlock(false, 0.5f))
            {
                string content = "common_gun_not_connect_function_warning_popup_content";
                // Race rooms need the Gimbal device and every other mode needs WaterGun; the
                // prompt text key follows the same choice.
                BRIRERELRobotDeviceType deviceType = BRIRERELRobotDeviceType.WaterGun;
                if (mode.Equals("Race"))
                {
                    content = "common_gimbal_not_connect_function_warning_popup_content";
                    deviceType = BRIRERELRobotDeviceType.Gimbal;
                }
                // The warning appears only when the controller is connected but the required
                // device is not in its working list. Confirming still creates the room and
                // cancelling does nothing. With no controller connected, the room is created with
                // no prompt.
                if (mController.IsConnect() && !mController.GetWorkingDeviceIDList().Contains(deviceType))
                {
                    InfoShow.ShowSelectPrompt(Languages.GetTextByKey(content), () =>
                    {
                        CreateRoom(mode);
                    }, () => { }, Languages.GetTextByKey("common_popup_title_tip"), Languages.GetTextByKey("common_module_not_connect_function_warning_popup_cancel"), Languages.GetTextByKey("common_module_not_connect_function_warning_popup_enter"));
                }
                else
                {
                    CreateRoom(mode);
                }
            }
        }

        /// <summary>
        /// Maps the lobby mode string to the values sent with EventID_UI2CreateRoom. Arena gives
        /// ARENA with time 6 and hpMax 6, Race gives RACING with 6 and 6, and any other string
        /// gives TEAM BATTLE with 7 and 2. circle and hpDecEffect are always 0.
        /// </summary>
        public void CreateRoom(string mode)
        {
            int circle = 0, hpDecEffect = 0;
            int time, hpMax;
            string modeParam;
            if (mode == "Arena")
            {
                modeParam = "ARENA";
                time = 6;
                hpMax = 6;
            }
            else if (mode == "Race")
            {
                modeParam = "RACING";
                time = 6;

                hpMax = 6;
            }
            else
            {
                modeParam = "TEAM BATTLE";
                time = 7;

                hpMax = 2;
            }
            // The room name sent is the mode string itself, for example Arena.
            string name = mode;

            // Each call makes a new GUID; OnUpdateRoomInfo matches list entries by the Guid field
            // parsed from each announcement.
            string guid = getGUID();
            int version = GlobeValue.BattleVersion;
            // Arguments go out by position, so their order is part of this event's contract.
            EventMachine.SendEvent(BattleEventID.EventID_UI2CreateRoom, modeParam, name, circle, hpDecEffect, time, hpMax, guid, version);
        }

        /// <summary>
        /// 创建全球唯一标示guid
        /// </summary>
        /// <returns></returns>
        private string getGUID()
        {
            Guid g;
            g = Guid.NewGuid();
            return g.ToString();
        }

        /// <summary>
        /// 打开设置界面
        /// </summary>
        public void OpenSetting()
        {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_Setting);
        }

        /// <summary>
        /// 退出
        /// </summary>
        public void OnExit()
        {
            EventMachine.SendEvent(BattleEventID.EventID_UI2BackToMenu);
        }

        /// <summary>
        /// 更新房间数据
        /// </summary>
        /// <param name="args"></param>
        private void OnUpdateRoomInfo(params object[] args)
        {
            // One new RoomInfo per message, so its Clock starts at 0; that is what keeps a
            // re-announced room alive in Update.
            RoomInfo newRoom = new RoomInfo();
            // args[0] must be the announcement string. Any exception from the cast or from
            // ParseInfo, such as one caused by a missing @@@ delimiter, drops the message and
            // leaves the list unchanged.
            try
            {
                newRoom.ParseInfo((string)args[0]);
            }
            catch (Exception)
            {
                return;//字符串解析错误
            }

            // Entries are keyed by Guid. A match is replaced in place, which resets its Clock, and
            // its node is refreshed; UpdateNode finds that node by the new entry's Mode and Ip. An
            // unknown Guid is appended and gets a node.
            for (int i = 0; i < RoomList.Count; i++)
            {
                if (RoomList[i].Guid == newRoom.Guid)
                {
                    RoomList[i] = newRoom;
                    UpdateNode(newRoom);
                    return;
                }
            }
            RoomList.Add(newRoom);
            AddClientNode(newRoom);

        }

        //显示一个房间
        private void AddClientNode(RoomInfo room)
        {
            // Rooms of any other mode stay in RoomList but get no node.
            if (room.Mode != "Team" && room.Mode != "Arena" && room.Mode != "Race")
            {
                return;
            }
            // Content holds the ClientNode template, the per-mode placeholders such as ArenaNode,
            // and the room nodes.
            Transform content = transform.Find("BottomBar/Viewport/Content");
            var clientNode = content.Find("ClientNode");


            GameObject go = null;
            // Looks for an existing child whose name equals room.Ip; when none is found,
            // ClientNode is cloned below.
            for (int i = 0; i < content.childCount; i++)
            {
                var value = content.GetChild(i);
                if (value.name == room.Ip)
                {
                    go = value.gameObject;
                    break;
                }
            }

            if (go == null)
            {
                // New nodes are named Mode[Ip], the name that UpdateNode and RemoveNode look up,
                // and are moved to the top of the list.
                go = Object.Instantiate<GameObject>(clientNode.gameObject, content);
                go.name = $"{room.Mode}[{room.Ip}]";
                go.transform.SetAsFirstSibling();
                // The listener captures the RoomInfo passed in here, so joining sends that
                // object's fields; a later replacement in RoomList is a different object.
                go.transform.Find("ClientPanel/Button").GetComponent<Button>().onClick.AddListener(() =>
                {
                    if (UIEventBlock.EventBlock(false, 0.5f))
                    {
                        string tipKey = "common_gun_not_connect_function_warning_popup_content";
                        BRIRERELRobotDeviceType deviceType = BRIRERELRobotDeviceType.WaterGun;
                        // Same device rule as in OnCreateRoom: Race needs Gimbal and the other
                        // modes need WaterGun.
                        if (room.Mode.Equals("Race"))
                        {
                            tipKey = "common_gimbal_not_connect_function_warning_popup_content";
                            deviceType = BRIRERELRobotDeviceType.Gimbal;
                        }
                        if (mController.IsConnect() && !mController.GetWorkingDeviceIDList().Contains(deviceType))
                        {
                            InfoShow.ShowSelectPrompt(Languages.GetTextByKey(tipKey), () =>
                            {
                                EventMachine.SendEvent(BattleEventID.EventID_UI2EnterRoom, room.Ip, room.Name, room.Mode, room.Time, room.HPMax,
                                    room.MaxNum, room.Num, room.IsPlaying, room.Guid, room.BattleVersion);
                            }, () =>
                            {
                            }, Languages.GetTextByKey("common_popup_title_tip"), Languages.GetTextByKey("common_module_not_connect_function_warning_popup_cancel"), Languages.GetTextByKey("common_module_not_connect_function_warning_popup_enter"));
                        }
                        else
                        {
                            EventMachine.SendEvent(BattleEventID.EventID_UI2EnterRoom, room.Ip, room.Name, room.Mode, room.Time, room.HPMax,
                                room.MaxNum, room.Num, room.IsPlaying, room.Guid, room.BattleVersion);
                        }
                    }
                });
                // Mode was already limited to Team, Arena or Race above, so exactly one of the
                // three info panels ends up active.
                if (room.Mode == "Team")
                {
                    go.transform.Find("ClientPanel/InfoPanels/InfoPanelsRace").gameObject.SetActive(false);
                    go.transform.Find("ClientPanel/InfoPanels/InfoPanelsArena").gameObject.SetActive(false);
                    go.transform.Find("ClientPanel/InfoPanels/InfoPanelsTeam").gameObject.SetActive(true);
                }
                else if (room.Mode == "Arena")
                {
                    go.transform.Find("ClientPanel/InfoPanels/InfoPanelsRace").gameObject.SetActive(false);
                    go.transform.Find("ClientPanel/InfoPanels/InfoPanelsArena").gameObject.SetActive(true);
                    go.transform.Find("ClientPanel/InfoPanels/InfoPanelsTeam").gameObject.SetActive(false);
                }

                else if (room.Mode == "Race")
                {
                    go.transform.Find("ClientPanel/InfoPanels/InfoPanelsRace").gameObject.SetActive(true);
                    go.transform.Find("ClientPanel/InfoPanels/InfoPanelsArena").gameObject.SetActive(false);
                    go.transform.Find("ClientPanel/InfoPanels/InfoPanelsTeam").gameObject.SetActive(false);
                }
                go.gameObject.SetActive(true);
            }

            // Runs for both new and existing nodes, to set the status widgets and player slots.
            UpdateNode(room);
            // Hides the mode's placeholder, for example ArenaNode, as soon as any other child's
            // name contains the mode, such as Arena[...]. The ClientNode template's name contains
            // none of the three modes.
            for (int i = 0; i < content.childCount; i++)
            {
                var oldNode = content.GetChild(i);
                if (oldNode.name.Contains(room.Mode) && oldNode.name != $"{room.Mode}Node")
                {
                    content.Find(room.Mode + "Node").gameObject.SetActive(false);
                    return;
                }
            }
        }

        //隐藏一个房间
        private void RemoveNode(RoomInfo room)
        {
            Debug.Log($"ViewBattleLobby----->移除房间节点 room Ip:{room.Ip}");
            var node = transform.Find("BottomBar/Viewport/Content/" + room.Mode + $"[{room.Ip}]");

            if (node != null)
            {
                // DestroyImmediate removes the node at once, so the loop below no longer counts
                // it; with Destroy it would stay until the end of the frame and keep the
                // placeholder hidden.
                DestroyImmediate(node.gameObject);
            }
            var content = transform.Find("BottomBar/Viewport/Content");
            for (int i = 0; i < content.childCount; i++)
            {
                var oldNode = content.GetChild(i);
                // Any remaining child named Mode[...] keeps the placeholder hidden. If none
                // remains, the loop falls through and the placeholder is shown.
                if (oldNode.name.Contains(room.Mode + "["))
                {
                    content.Find(room.Mode + "Node").gameObject.SetActive(false);
                    return;
                }
            }
            content.Find(room.Mode + "Node").gameObject.SetActive(true);

        }

        //更新一个房间
        private void UpdateNode(RoomInfo room)
        {
            // Only Team, Arena and Race rooms have nodes; for other modes nothing is found and
            // nothing changes.
            var node = transform.Find("BottomBar/Viewport/Content/" + room.Mode + $"[{room.Ip}]");
            if (node == null)
                return;

            // Status order: a playing room shows InBattle; otherwise a full room (Num at or above
            // MaxNum) shows MaxNum; otherwise the join Button is shown. Example: Num 4, MaxNum 4
            // and not playing shows MaxNum and hides the Button.
            if (room.IsPlaying)
            {
                node.Find("ClientPanel/InBattle").gameObject.SetActive(true);
                node.Find("ClientPanel/MaxNum").gameObject.SetActive(false);
                node.Find("ClientPanel/Button").gameObject.SetActive(false);
            }
            else if (room.Num >= room.MaxNum)
            {
                node.Find("ClientPanel/InBattle").gameObject.SetActive(false);
                node.Find("ClientPanel/MaxNum").gameObject.SetActive(true);
                node.Find("ClientPanel/Button").gameObject.SetActive(false);
            }
            else
            {
                node.Find("ClientPanel/InBattle").gameObject.SetActive(false);
                node.Find("ClientPanel/MaxNum").gameObject.SetActive(false);
                node.Find("ClientPanel/Button").gameObject.SetActive(true);
            }
            // Child 0 of the slot content is the Player template, so childCount - 1 is the number
            // of slots shown. Slots are rebuilt only when that number differs from Num; when the
            // count is unchanged, names and heads stay as they were.
            var mslots = node.Find("ClientPanel/Scroll View/Viewport/Slots/Content");
            if (mslots.childCount - 1 != room.Num)
            {
                // Destroy is deferred to the end of the frame, so childCount stays fixed during
                // this loop; starting at 1 keeps the template.
                for (int i = 1; i < mslots.childCount; i++)
                {
                    Destroy(mslots.GetChild(i).gameObject);
                }


                // Finding by the name Player returns the template, since clones are renamed
                // player0, player1 and so on.
                GameObject player = mslots.Find("Player").gameObject;

                for (int i = 0; i < room.Num; i++)
                {
                    GameObject ms = Instantiate(player, mslots);
                    // A missing name falls back to the text PlayerName. Head sprites load from
                    // Resources at UIs/head followed by the head number, for example UIs/head3.
                    if (i < room.PlayerNames.Count)
                        ms.transform.Find("Name").GetComponent<Text>().text = room.PlayerNames[i];
                    else
                        ms.transform.Find("Name").GetComponent<Text>().text = "PlayerName";

                    if (i < room.PlayerHeads.Count)
                        ms.transform.Find("Head/Image/Image").GetComponent<Image>().sprite = Resources.Load<Sprite>($"UIs/head{room.PlayerHeads[i]}");
                    else
                        ms.transform.Find("Head/Image/Image").GetComponent<Image>().sprite = Resources.Load<Sprite>($"UIs/head{room.PlayerHeads[0]}");

                    ms.name = $"player{i}";
                    ms.SetActive(true);
                }
            }
        }

        public void OnTopBarTittleClick()
        {
        }
        int clickCount = 0;
        const int MaxClickCount = 6;
        /// <summary>
        /// Coroutine that sets clickCount back to 0 one second after it starts.
        /// </summary>
        global::System.Collections.IEnumerator IClickCountDown()
        {
            yield return new WaitForSeconds(1f);
            clickCount = 0;
        }

        /// <summary>
        /// 房间信息类
        /// </summary>
        private class RoomInfo
        {
            public string Ip;

            public string Name;

            public string Mode;

            public string Guid;

            public int Time;

            public int HPMax;

            /// <summary>
            /// Player count; ParseInfo reads this many name/head pairs.
            /// </summary>
            public int Num;

            public int MaxNum;

            public int BattleVersion;

            public bool IsPlaying;

            /// <summary>
            /// Seconds since this entry was created, advanced in Update; the entry is dropped once
            /// Clock goes above 2.
            /// </summary>
            public float Clock;

            public List<string> PlayerNames = new List<string>();

            public List<int> PlayerHeads = new List<int>();

            public void ParseInfo(string info)
            {
                int start = 0, next = 0;
                // A missing delimiter makes IndexOf return -1, and Substring then throws on the
                // negative length; number and bool fields throw on bad text. OnUpdateRoomInfo
                // catches all of these.
                next = info.IndexOf("@@@", start);
                this.Ip = info.Substring(start, next - start);
                // Moves past the three delimiter characters.
                start = next + 3;
                next = info.IndexOf("@@@", start);
                this.Name = info.Substring(start, next - start);
                start = next + 3;
                next = info.IndexOf("@@@", start);
                this.Mode = info.Substring(start, next - start);
                start = next + 3;
                next = info.IndexOf("@@@", start);
                this.Time = int.Parse(info.Substring(start, next - start));
                start = next + 3;
                next = info.IndexOf("@@@", start);
                this.Num = int.Parse(info.Substring(start, next - start));
                start = next + 3;
                next = info.IndexOf("@@@", start);
                this.MaxNum = int.Parse(info.Substring(start, next - start));
                start = next + 3;
                next = info.IndexOf("@@@", start);
                this.IsPlaying = bool.Parse(info.Substring(start, next - start));
                start = next + 3;
                next = info.IndexOf("@@@", start);
                this.HPMax = int.Parse(info.Substring(start, next - start));

                // Both lists are rebuilt together, so index i in each refers to the same player.
                PlayerNames = new List<string>();
                PlayerHeads = new List<int>();
                for (int i = 0; i < this.Num; i++)
                {
                    start = next + 3;
                    next = info.IndexOf("@@@", start);
                    string name = info.Substring(start, next - start);

                    start = next + 3;
                    next = info.IndexOf("@@@", start);
                    int head = int.Parse(info.Substring(start, next - start));

                    PlayerNames.Add(name);
                    PlayerHeads.Add(head);
                }

                start = next + 3;
                next = info.IndexOf("@@@", start);
                this.Guid = info.Substring(start, next - start);
                start = next + 3;
                next = info.IndexOf("@@@", start);
                this.BattleVersion = int.Parse(info.Substring(start, next - start));
            }
        }
    }
}
