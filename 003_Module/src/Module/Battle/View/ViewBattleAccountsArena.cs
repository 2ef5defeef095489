/*
 * Builds the arena result list. For each of 16 player slots present in the judge data, it clones a
 * hidden row template, fills in the player's stats and puts the player's rank in the clone's name.
 * The local player's row is highlighted, and their rank is written to the result panel. The clones
 * are then sorted by that rank, moved under the content root and given alternating backgrounds.
 */
using COMMON;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Module.Battle.View
{
    /// <summary>
    /// 竞技结算
    /// </summary>
    public class ViewBattleAccountsArena : ViewBattleAccounts
    {
        /// <summary>
        /// 展示对战结算界面
        /// </summary>
        public override void ShowAccounts()
        {
            // Holds the clones so that they can be sorted by rank before they are placed in the
            // list.
            List<GameObject> accountsListPre = new List<GameObject>();

            Transform contextRoot = transform.Find("PlayersInfo/Players/Viewport/Content");
            // Falls back to 0 when the local player ID node is missing.
            var selfID = Common.FindData(new string[] { "BattleData", "LocalPlayerData", "ID" })?.GetValue<int>() ?? 0;
            // Checks slots Player0 to Player15; empty slots are skipped, so gaps are allowed.
            for (int i = 0; i < 16; i++)
            {
                var playerData = Common.FindData(new string[] { "BattleData", "JudgeData", "Player" + i });
                if (playerData == null)
                {
                    //如果对应位没有玩家，则跳过
                    continue;
                }

                var id = playerData.GetValue<int>();
                var teamID = Common.FindData(new string[] { "BattleData", "JudgeData", "Player" + i, "TeamID" }).GetValue<int>();
                var hp = Common.FindData(new string[] { "BattleData", "JudgeData", "Player" + i, "HP" }).GetValue<float>();
                var maxHp = ConfigurationManager.GetValue<int>(new string[] { "MultiPlayerConfigurationData", "JudgeConfiguration", "MaxHP", "value" });
                var playerName = Common.FindData(new string[] { "BattleData", "JudgeData", "Player" + i, "Name" }).GetValue<string>();
                var playerHeadID = Common.FindData(new string[] { "BattleData", "JudgeData", "Player" + i, "AvatarID" }).GetValue<int>();
                var playerColor = Common.FindData(new string[] { "BattleData", "JudgeData", "Player" + i, "ColorID" }).GetValue<int>();

                var damageDone = Common.FindData(new string[] { "BattleData", "JudgeData", "Player" + i, "DamageDone" }).GetValue<float>();
                var kill = Common.FindData(new string[] { "BattleData", "JudgeData", "Player" + i, "Kill" }).GetValue<int>();
                var death = Common.FindData(new string[] { "BattleData", "JudgeData", "Player" + i, "Death" }).GetValue<int>();
                var score = Common.FindData(new string[] { "BattleData", "JudgeData", "Player" + i, "Score" }).GetValue<int>();

                var rank = Common.FindData(new string[] { "BattleData", "JudgeData", "Player" + i, "Rank" }).GetValue<int>();

                GameObject playerInfoObj = transform.Find("PlayersInfo/Players/Viewport/Content/PlayerInfo").gameObject;
                playerInfoObj.gameObject.SetActive(false);

                // Cloned under the template's grandparent, so the copy sits outside the content
                // root until it is reparented after sorting.
                GameObject accountsInfo = GameObject.Instantiate(playerInfoObj, playerInfoObj.transform.parent.parent);
                accountsInfo.transform.localScale = Vector3.one;
                accountsInfo.transform.Find("Rank").GetComponent<Text>().text = rank.ToString();
                accountsInfo.transform.Find("AvatarImageBg/Avatar").GetComponent<Image>().sprite = Resources.Load<Sprite>("UIs/head" + playerHeadID);
                accountsInfo.transform.Find("Color").GetComponent<Image>().color = GlobeValue.CommonPlayerUIColors[playerColor];
                accountsInfo.transform.Find("Name").GetComponent<Text>().text = playerName;
                // The float is cast to int before dividing, so the division is integer division:
                // 1250.7 becomes 1250, then 12.
                accountsInfo.transform.Find("Hit").GetComponent<Text>().text = ((int)damageDone / 100).ToString();
                accountsInfo.transform.Find("Kill").GetComponent<Text>().text = kill.ToString();
                accountsInfo.transform.Find("Death").GetComponent<Text>().text = death.ToString();
                accountsInfo.transform.Find("Score").GetComponent<Text>().text = score.ToString();
                // Stores the rank so that the sort can read it back; rank 3 gives "Player@3".
                accountsInfo.name = "Player@" + rank;

                accountsListPre.Add(accountsInfo);
                //如果当前玩家
                if (id == selfID)
                {
                    accountsInfo.transform.Find("SelfBg").gameObject.SetActive(true);

                    // Ranks 1 to 3 have their own text keys; any other rank, such as 5, uses one
                    // shared text with "XXX" replaced by "5".
                    if (rank >= 1 && rank <= 3)
                    {
                        transform.Find("RankResultPanel/BgImage/RankText").GetComponent<Text>().text = Languages.GetTextByKey("battle_account_ranknum_" + rank);
                    }
                    else
                    {
                        transform.Find("RankResultPanel/BgImage/RankText").GetComponent<Text>().text = Languages.GetTextByKey("battle_account_ranknum_4orlater").Replace("XXX", rank.ToString());
                    }
                }
            }

            accountsListPre.Sort(delegate (GameObject o1, GameObject o2)
            {
                // Reads the number after '@'. Rows with equal ranks compare equal, and List.Sort
                // is not stable, so their order is not fixed.
                int rank1 = int.Parse(o1.name.Split('@')[1]);
                int rank2 = int.Parse(o2.name.Split('@')[1]);
                return rank1.CompareTo(rank2);
            });

            for (int i = 0; i < accountsListPre.Count; i++)
            {
                // SetParent appends each row, so the rows follow any existing children in
                // ascending rank.
                accountsListPre[i].transform.SetParent(contextRoot);
                accountsListPre[i].SetActive(true);
            }

            // Starting at 1 leaves the first child untouched; odd indices get the dark background
            // and even ones the light, so children 1, 2 and 3 are dark, light and dark.
            for (int i = 1, max = contextRoot.childCount; i < max; i++)
            {
                if ((i) % 2 != 0)
                {
                    contextRoot.GetChild(i).Find("bgDark").gameObject.SetActive(true);
                    contextRoot.GetChild(i).Find("bgLight").gameObject.SetActive(false);
                }
                else
                {
                    contextRoot.GetChild(i).Find("bgDark").gameObject.SetActive(false);
                    contextRoot.GetChild(i).Find("bgLight").gameObject.SetActive(true);
                }
            }
        }
    }
}
