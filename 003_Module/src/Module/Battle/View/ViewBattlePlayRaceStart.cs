/*
 * Passes the end of the race start animation on to listeners by sending EventID_StartAnimEnd with
 * no arguments.
 */
using COMMON;
using DG.Tweening;
using Module.Battle.System;
using UnityEngine;
using UnityEngine.UI;

namespace Module.Battle.View
{
    public class ViewBattlePlayRaceStart : MonoBehaviour
    {
        void Start()
        {

        }

        private void Update()
        {

        }

        public void OnStartAnimFinish()
        {
            COMMON.EventMachine.SendEvent(BattleEventID.EventID_StartAnimEnd);
        }
    }
}
