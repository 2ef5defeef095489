/*
 * Builds the race results screen. For each occupied judge slot among sixteen, it clones a hidden
 * row template, fills the clone from battle data and names it "Player@" plus an integer sort key.
 * The local player's row also sets the win/lose rank panel. The rows are then sorted by that key,
 * moved into the list content in that order and shown, and their backgrounds alternate. The sort
 * works only because every clone's name carries an integer after '@', which both branches of the
 * rank check set.
 */
using System.Collections.Generic;
using UnityEngine;
using COMMON;
using Base;
using DG.Tweening;
using System;
using Base.TOOL;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Module.Battle.View
{
    /// <summary>
    /// Race variant of the accounts view, which supplies its own result list and rank panel through
    /// ShowAccounts.
    /// </summary>
    public class ViewBattleAccountsRace : ViewBattleAccounts
    {
        public override void ShowAccounts()
        {
            //创建集合
            List<GameObject> playerInfoGameObjects = new List<GameObject>();
            //找存放玩家信息的父节点
            Transform parentTransform = transform.Find("PlayersInfo/Players/Viewport/Content");

            //获取当前玩家id
            IDataNode playerIdNode = Common.FindData("BattleData", "LocalPlayerData", "ID");
            // If there is no local ID entry, playerID stays 0, so a judge slot whose ID is 0 is
            // then treated as the local player.
            int playerID = 0;
            if (playerIdNode != null)
            {
                playerID = playerIdNode.GetValue<int>();
            }
            //遍历玩家
            for (int i = 0; i < 16; i++)
            {
                // Slots are looked up by name from Player0 to Player15, and a missing slot is
                // skipped, so gaps in the numbering leave no empty rows.
                IDataNode playerID_Node = Common.FindData("BattleData", "JudgeData", "Player" + i);
                if (playerID_Node != null)
                {
                    //获取玩家id
                    int playerID_Value = playerID_Node.GetValue<int>();

                    //获取玩家队伍
                    int playerTeamID = Common.FindData("BattleData", "JudgeData", "Player" + i, "TeamID").GetValue<int>();

                    //获取玩家当前HP
                    float playerCurrentHP = Common.FindData("BattleData", "JudgeData", "Player" + i, "HP").GetValue<float>();

                    //获取玩家最大HP
                    int playerMaxHP = ConfigurationManager.GetValue<int>("MultiPlayerConfigurationData", "JudgeConfiguration", "MaxHP", "value");

                    //获取玩家名字
                    string playerName = Common.FindData("BattleData", "JudgeData", "Player" + i, "Name").GetValue<string>();

                    //获取玩家头像ID
                    int playerAvatarID = Common.FindData("BattleData", "JudgeData", "Player" + i, "AvatarID").GetValue<int>();

                    //获取玩家颜色ID
                    int playerColorID = Common.FindData("BattleData", "JudgeData", "Player" + i, "ColorID").GetValue<int>();

                    //获取玩家排名
                    int playerRank = Common.FindData("BattleData", "JudgeData", "Player" + i, "FinalRank").GetValue<int>();

                    //获取玩家用时
                    int playerCheckPointTime = Common.FindData("BattleData", "JudgeData", "Player" + i, "CurrentCheckPointTime").GetValue<int>();

                    //获取玩家checkpoint数
                    int playerCheckPointNum = Common.FindData("BattleData", "JudgeData", "Player" + i, "CurrentCheckPointID").GetValue<int>();

                    // The template row sits inside Content and is hidden so only clones are seen.
                    // Clones are made under Content's parent, so none is inside Content until
                    // after sorting.
                    GameObject playerInfoGameObject = transform.Find("PlayersInfo/Players/Viewport/Content/PlayerInfo").gameObject;
                    playerInfoGameObject.gameObject.SetActive(false);
                    //创建playerInfo物体
                    GameObject playerInfo = GameObject.Instantiate(playerInfoGameObject, playerInfoGameObject.transform.parent.parent);
                    playerInfo.transform.localScale = Vector3.one;
                    //显示名字
                    playerInfo.transform.Find("Name").GetComponent<Text>().text = playerName;
                    //显示头像
                    playerInfo.transform.Find("AvatarImageBg/Avatar").GetComponent<Image>().sprite = Resources.Load<Sprite>("UIs/head"+ playerAvatarID);
                    //显示颜色
                    playerInfo.transform.Find("Color").GetComponent<Image>().color = GlobeValue.CommonPlayerUIColors[playerColorID];
                    //显示checkpoint数
                    playerInfo.transform.Find("CheckPointNum").GetComponent<Text>().text = playerCheckPointNum.ToString();

                    // A negative FinalRank marks a player who did not finish. The row shows "*" as
                    // the rank and a not-complete text in place of a time.
                    if (playerRank < 0)
                    {
                        //显示排名
                        playerInfo.transform.Find("Rank").GetComponent<Text>().text = "*";
                        //显示时间
                        playerInfo.transform.Find("Time").GetComponent<Text>().text = COMMON.Languages.GetTextByKey("battle_account_notcomplete");


                        // A time of 16 or less becomes int.MaxValue, so the row sorts after every
                        // other row. Larger times are used as the key themselves, so unfinished
                        // rows are ordered by ascending checkpoint time.
                        if (playerCheckPointTime <= 16)
                        {
                            playerCheckPointTime = int.MaxValue;
                        }
                        //改名字，按照时间排序
                        playerInfo.name = "Player@"+ playerCheckPointTime;
                    }
                    else
                    {
                        //显示排名
                        playerInfo.transform.Find("Rank").GetComponent<Text>().text = playerRank.ToString();
                        //显示时间
                        int playerFinalTime = playerCheckPointTime / 1000;
                        int playermin = playerFinalTime / 60;
                        int playerSecond = playerFinalTime % 60;
                        // The remainder in milliseconds is cut to hundredths. For example, 83456
                        // gives 83 s, then 1 min and 23 s, and (83456 - 60000 - 23000) / 10 = 45,
                        // shown as "01:23:45".
                        int playerMs = (playerCheckPointTime - playermin * 60000 - playerSecond * 1000) / 10;
                        playerInfo.transform.Find("Time").GetComponent<Text>().text = playermin.ToString("D2") + ":" + playerSecond.ToString("D2") + ":" + playerMs.ToString("D2");
                        // A finished row is keyed by its rank, so finishers come out in rank order
                        // 1, 2, 3 and so on.
                        playerInfo.name = "Player@" + playerRank;

                    }
                    playerInfoGameObjects.Add(playerInfo);

                // Only the local player's row gets SelfBg and sets the result panel. If several
                // slots match, the last one processed decides what the panel shows.
                if (playerID_Value == playerID)
                {
                    playerInfo.transform.Find("SelfBg").gameObject.SetActive(true);
                        if (playerRank < 0)
                        {
                            // The win and lose backgrounds are switched as a pair, so only one is
                            // visible at a time.
                            transform.Find("RankResultPanel/BgImageWin").gameObject.SetActive(false);
                            transform.Find("RankResultPanel/BgImageLose").gameObject.SetActive(true);
                            transform.Find("RankResultPanel/BgImageLose/RankText").GetComponent<Text>().text = COMMON.Languages.GetTextByKey("battle_account_notcomplete") ;
                        }
                        else
                        {
                            transform.Find("RankResultPanel/BgImageWin").gameObject.SetActive(true);
                            transform.Find("RankResultPanel/BgImageLose").gameObject.SetActive(false);
                            //判断名次显示不同字样
                            if (playerRank >= 1 && playerRank <= 3)
                            {
                                // Ranks 1 to 3 each have their own text key; for example, rank 2
                                // reads battle_account_ranknum_2.
                                transform.Find("RankResultPanel/BgImageWin/RankText").GetComponent<Text>().text = COMMON.Languages.GetTextByKey("battle_account_ranknum_" + playerRank);
                            }
                            else
                            {
                                // Rank 4 and later share one text, whose XXX placeholder is
                                // replaced by the rank number.
                                transform.Find("RankResultPanel/BgImageWin/RankText").GetComponent<Text>().text = COMMON.Languages.GetTextByKey("battle_account_ranknum_4orlater").Replace("XXX", playerRank.ToString());
                            }
                            
                        }
                    }
                    
                }
            }


            //给Player@后面的排序
            playerInfoGameObjects.Sort((o1, o2)=> {
                // Parses the text after '@' as an integer, which holds because each clone was
                // named with an integer key above.
                int h1 = int.Parse(o1.name.Split('@')[1]);
                int h2 = int.Parse(o2.name.Split('@')[1]);
                return h1.CompareTo(h2);
            });
            
            for (int i=0;i< playerInfoGameObjects.Count; i++)
            {
                // SetParent appends each row after Content's existing children, so the sorted
                // order becomes the order on screen.
                playerInfoGameObjects[i].transform.SetParent(parentTransform);
                // Rows are activated only after they are moved into Content, because the clones
                // inherit the template's hidden state.
                playerInfoGameObjects[i].SetActive(true);
            }
            
            //调整父节点下面的子对象交替色条
            for (int i = 2; i<parentTransform.childCount; i++)
            {
                // Indexing starts at 2, so the first two children of Content keep their
                // backgrounds. From there, even indices get the dark bar and odd ones the light
                // bar. Every child from index 2 onward needs both a bgDark and a bgLight child.
                if (i % 2 == 0)
                {
                    parentTransform.GetChild(i).Find("bgDark").gameObject.SetActive(true);
                    parentTransform.GetChild(i).Find("bgLight").gameObject.SetActive(false);
                }
                else
                {
                    parentTransform.GetChild(i).Find("bgDark").gameObject.SetActive(false);
                    parentTransform.GetChild(i).Find("bgLight").gameObject.SetActive(true);
                }
            }
        }
    }
}
