/*
 * Pressing Space sends a fixed test string to EventMachine under the update-room-info battle event
 * ID.
 */
using Base.TOOL;
using COMMON;
using Module.Battle;
using UnityEngine;

public class DiscoverTest : MonoBehaviour
{
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            string str = "1.1.1.1@@@IAMTEST@@@";
            EventMachine.SendEvent(BattleEventID.EventID_UpdateRoomInfo,str);
        }
    }
}
