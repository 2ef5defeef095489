/*
 * Builds the team-mode end-of-battle results screen from the shared battle data tree read through
 * Common.FindData and from ConfigurationManager settings. ShowAccounts runs in one pass. It sets
 * the remaining-time label and clears old player rows, keeping only the "Player" templates. It
 * then clones one row per judged player slot into the blue or red panel while summing team scores
 * and tracking the top scorer. A second walk over the slots marks that top scorer's row as MVP.
 * Last it fills the stronghold counts and team totals, then turns on exactly one result banner
 * chosen from the local player's team and the winning team.
 */
using System;
using Base.TOOL;
using COMMON;
using UnityEngine;
using UnityEngine.UI;

namespace Module.Battle.View
{
    /// <summary>
    /// Keeps no fields of its own, so every ShowAccounts call rebuilds the panel contents entirely
    /// from the current battle data.
    /// </summary>
    public class ViewBattleAccountsTeam : ViewBattleAccounts
    {
        public override void ShowAccounts()
        {
            // The local player's ID is compared with each slot's ID to turn on the "slot"
            // highlight on that player's row.
            int index = Common.FindData(new string[] {   
                 "BattleData",
                 "LocalPlayerData",
                 "ID"    
            }).GetValue<int>();

            // A local team ID of -1 selects the neutral JUDGE banner at the end; any other value
            // selects the WIN, LOSE or DRAW banner relative to that team.
            int teamIndex = Common.FindData(new string[] {   
                 "BattleData",
                 "LocalPlayerData",
                 "TeamID"    
            }).GetValue<int>();

            // The configured match length is in milliseconds and is turned into seconds before the
            // elapsed judge time is subtracted; for example 300000 / 1000 - 125 leaves 175
            // seconds.
            int l_n32RemainTime
                = ConfigurationManager.GetValue<int>(new string[] {   
                    "MultiPlayerConfigurationData",
                    "JudgeConfiguration",
                    "Time",
                    "value" }) / 1000
                - Common.FindData(new string[] {   
                    "BattleData",
                    "JudgeData",
                    "Time"    }).GetValue<int>();

            Text timeText= transform.Find("BottomBar/Time").GetComponent<Text>();
            // Splits the seconds into two-digit minutes and seconds, so 175 becomes "02:55".
            timeText.text = (l_n32RemainTime / 60).ToString("D2") + ":" + (l_n32RemainTime % 60).ToString("D2");

            Transform redTf = transform.Find("RedImage/RedPanel");
            // Object.Destroy is deferred until the end of the frame, so childCount and GetChild
            // indices stay stable while this loop walks the children; only the "Player" template
            // survives to be cloned below.
            for (int l_i = 0; l_i < redTf.childCount; l_i++)
            {
                if (redTf.GetChild(l_i).name != "Player")
                    UnityEngine.Object.Destroy(redTf.GetChild(l_i).gameObject);
            }

            Transform blueTf = transform.Find("BlueImage/BluePanel");
            for (int l_i = 0; l_i < blueTf.childCount; l_i++)
            {
                if (blueTf.GetChild(l_i).name != "Player")
                    UnityEngine.Object.Destroy(blueTf.GetChild(l_i).gameObject);
            }

            // The top score starts at 500 rather than 0, so a player is named MVP only when their
            // score is strictly above 500.
            float l_f32TopScore = 500;
            float l_f32BlueScore = 0;
            float l_f32RedScore = 0;
            // Stays -1 when nobody passes the threshold, which skips the MVP pass entirely.
            int l_n32MVPPlayer = -1;


            // Walks the fixed slots Player0 to Player15; a slot with no node, or one whose team ID
            // is -1, gets no row and adds nothing to either team total.
            for (int l_i = 0; l_i < 16; l_i++)//node
            {
                IDataNode l_pDataNode = Common.FindData(new string[] {   
                    "BattleData",
                    "JudgeData",
                    $"Player{l_i}"    
                });
                if (l_pDataNode == null)
                    continue;

                int l_n32ID = l_pDataNode.GetValue<int>();

                int l_n32TeamID = Common.FindData(new string[] {   
                    "BattleData",
                    "JudgeData",
                    $"Player{l_i}", //node               
                    "TeamID"
                }).GetValue<int>();

                if (l_n32TeamID == -1)
                    continue;

                float l_f32HP = Common.FindData(new string[] {   
                    "BattleData",
                    "JudgeData",
                    $"Player{l_i}", //node               
                    "HP"
                }).GetValue<float>();

                int l_n32MaxHP = ConfigurationManager.GetValue<int>(new string[] {   
                    "MultiPlayerConfigurationData",
                    "JudgeConfiguration",
                    "MaxHP",
                    "value" });

                // Stored damage is divided by 100 before display, so a stored 1234 shows as 12.34.
                float l_f32DamageDone = Common.FindData(new string[] {   
                    "BattleData",
                    "JudgeData",
                    $"Player{l_i}", //node               
                    "DamageDone"
                }).GetValue<float>() / 100;

                string l_szName = Common.FindData(new string[] {   
                    "BattleData",
                    "JudgeData",
                    $"Player{l_i}", //node               
                    "Name"
                }).GetValue<string>();

                int l_n32AvatarID = Common.FindData(new string[] {   
                    "BattleData",
                    "JudgeData",
                    $"Player{l_i}", //node               
                    "AvatarID"
                }).GetValue<int>();

                int l_n32KillCount = Common.FindData(new string[] {   
                    "BattleData",
                    "JudgeData",
                    $"Player{l_i}", //node               
                    "KillCount"
                }).GetValue<int>();

                int l_n32DeadCount = Common.FindData(new string[] {   
                    "BattleData",
                    "JudgeData",
                    $"Player{l_i}", //node               
                    "DeadCount"
                }).GetValue<int>();

                // The displayed hold value is twice the stored count, so 3 holds show as 6.
                int l_n32HoldCount = Common.FindData(new string[] {   
                    "BattleData",
                    "JudgeData",
                    $"Player{l_i}", //node               
                    "HoldCount"
                }).GetValue<int>() * 2;

                int l_n32Code = Common.FindData(new string[] {   
                    "BattleData",
                    "JudgeData",
                    $"Player{l_i}", //node               
                    "TeamNum"
                }).GetValue<int>();

                int l_n32Score = Common.FindData(new string[] {   
                    "BattleData",
                    "JudgeData",
                    $"Player{l_i}", //node               
                    "Score"
                }).GetValue<int>();

                // The comparison is strict, so when two players tie on the top score the earlier
                // slot keeps the MVP.
                if (l_n32Score > l_f32TopScore)
                {
                    l_f32TopScore = l_n32Score;
                    l_n32MVPPlayer = l_i;
                }

                // Team 0 goes to the blue panel and every other team ID reaching this point goes
                // to the red panel.
                string l_szPath = l_n32TeamID == 0 ? "BlueImage/BluePanel/Player" : "RedImage/RedPanel/Player";
                GameObject l_pDefault = transform.Find(l_szPath).gameObject;

                // Each clone is parented next to its template, so the template row stays in place
                // and is reused by later calls.
                GameObject l_pGameObject = GameObject.Instantiate(l_pDefault, l_pDefault.transform.parent);

                l_pGameObject.transform.Find("name").GetComponent<Text>().text = Common.ShortenName(l_szName, 10);
                l_pGameObject.transform.Find("Image").GetComponent<Image>().sprite = Resources.Load<Sprite>($"UIs/head{l_n32AvatarID}");
                l_pGameObject.transform.Find("hurt").GetComponent<Text>().text = l_f32DamageDone.ToString();
                l_pGameObject.transform.Find("kill").GetComponent<Text>().text = l_n32KillCount.ToString();
                l_pGameObject.transform.Find("deadnum").GetComponent<Text>().text = l_n32DeadCount.ToString();
                l_pGameObject.transform.Find("hold").GetComponent<Text>().text = l_n32HoldCount.ToString();
                l_pGameObject.transform.Find("code").GetComponent<Text>().text = l_n32Code.ToString();
                l_pGameObject.transform.Find("score").GetComponent<Text>().text = l_n32Score.ToString();
                // The clone is renamed to Player_<ID> so the MVP pass below can find it by path.
                l_pGameObject.name = $"Player_{l_n32ID}";
                l_pGameObject.gameObject.SetActive(true);
                // Orders rows by the player's TeamNum value; a value of 2 places the row as the
                // third child of its panel.
                l_pGameObject.transform.SetSiblingIndex(l_n32Code);

                if (index == l_n32ID)
                {
                    l_pGameObject.transform.Find("slot").gameObject.SetActive(true);
                }

                // A team ID that is neither blue nor red still gets a row in the red panel, but it
                // adds to neither team total.
                switch (l_n32TeamID)
                {
                    case (int)ETeamType.EBlue:
                        l_f32BlueScore += l_n32Score;
                        break;

                    case (int)ETeamType.ERed:
                        l_f32RedScore += l_n32Score;
                        break;

                    default:
                    break;
                }              

            }

            // The MVP was recorded only as a slot index, so this pass reads that slot's ID and
            // team again to rebuild the Player_<ID> path of its row.
            if (l_n32MVPPlayer != -1)
            {
                for (int l_i = 0; l_i < 16; l_i++)//node
                {
                    IDataNode l_pDataNode = Common.FindData(new string[] {   
                        "BattleData",
                        "JudgeData",
                        $"Player{l_i}"    
                    });
                    if (l_pDataNode == null)
                        continue;

                    int l_n32ID = l_pDataNode.GetValue<int>();

                    int l_n32TeamID = Common.FindData(new string[] {   
                        "BattleData",
                        "JudgeData",
                        $"Player{l_i}", //node               
                        "TeamID"
                    }).GetValue<int>();

                    if (l_n32TeamID == -1)
                        continue;

                    if (l_n32MVPPlayer != l_i)
                        continue;

                    string sss = l_n32TeamID == 0 ?
                        $"BlueImage/BluePanel/Player_{l_n32ID}" : $"RedImage/RedPanel/Player_{l_n32ID}";

                    Transform l_pTransform = transform.Find(sss);

                    // If no row with that name is found under the expected panel, no MVP mark is
                    // shown.
                    if (l_pTransform != null)
                    {
                        Transform markTransform = l_pTransform.transform.Find("MVP");
                        markTransform.gameObject.SetActive(true);
                    }
                }
            }

            IDataNode l_pBlueStrongHoldCount = Common.FindData(new string[] {   
                    "BattleData",
                    "JudgeData",
                    "BlueStrongHoldCount"     
            });

            IDataNode l_pRedStrongHoldCount = Common.FindData(new string[] {   
                    "BattleData",
                    "JudgeData",
                    "RedStrongHoldCount"    
            });

            Text l_pRedNum = transform.Find("Title/RedTitle/Num").GetComponent<Text>();
            l_pRedNum.text = l_pRedStrongHoldCount.GetValue<int>().ToString();

            Text l_pBlueNum = transform.Find("Title/BluelTitle/Num").GetComponent<Text>();
            l_pBlueNum.text = l_pBlueStrongHoldCount.GetValue<int>().ToString();

            transform.Find("Title/RedTitle/Score").GetComponent<Text>().text = l_f32RedScore.ToString();
            transform.Find("Title/BluelTitle/Score").GetComponent<Text>().text = l_f32BlueScore.ToString();


            // All four banners are turned off first so that at most one is active after the switch
            // below.
            transform.Find("Title/JUDGE").gameObject.SetActive(false);

            transform.Find("Title/WIN").gameObject.SetActive(false);
            transform.Find("Title/LOSE").gameObject.SetActive(false);
            transform.Find("Title/DRAW").gameObject.SetActive(false);

            IDataNode l_pWinTeam = Common.FindData(new string[] {   
                 "BattleData",
                 "JudgeData",
                 "WinTeam"    
            });
    
            // With no local team, the JUDGE banner shows which team won, or a draw text; an
            // unknown win value leaves the banner on with its text unchanged.
            if (teamIndex == -1)
            {
                transform.Find("Title/JUDGE").gameObject.SetActive(true);
                switch ((ETeamType)l_pWinTeam.GetValue<int>())
                {
                    case ETeamType.EBlue:
                    {
                        transform.Find("Title/JUDGE/Text").GetComponent<Text>().text
                            = Languages.GetTextByKey("battle_play_team_blue") + Languages.GetTextByKey("battle_play_victory");
                        break;
                    }

                    case ETeamType.ERed:
                    {
                        transform.Find("Title/JUDGE/Text").GetComponent<Text>().text
                          = Languages.GetTextByKey("battle_play_team_red") + Languages.GetTextByKey("battle_play_victory");
                        break;
                    }

                    case ETeamType.ENone:
                    {
                        transform.Find("Title/JUDGE/Text").GetComponent<Text>().text
                            = Languages.GetTextByKey("battle_play_draw");
                        break;
                    }

                    default:
                    break;
                }
            }
            else
            {
                // A player sees WIN when the winning team matches their own team index (0 for
                // blue, 1 for red) and LOSE otherwise. A draw shows DRAW, and any other value
                // leaves every banner hidden.
                switch ((ETeamType)l_pWinTeam.GetValue<int>())
                {
                    case ETeamType.EBlue:
                    {
                        transform.Find($"Title/{(teamIndex == 0?"WIN":"LOSE")}").gameObject.SetActive(true);
                        break;
                    }

                    case ETeamType.ERed:
                    {
                        transform.Find($"Title/{(teamIndex == 1 ? "WIN" : "LOSE")}").gameObject.SetActive(true);
                        break;
                    }

                    case ETeamType.ENone:
                    {
                        transform.Find("Title/DRAW").gameObject.SetActive(true);
                        break;
                    }
                    default:
                    break;
                }
            }
        }
    }
}
