/*
 * System for the login and register module. Starting sets the loading tip for this module before
 * requesting its view open, stopping requests that view close, and update does nothing.
 */
using DG.Tweening;
using UnityEngine;
using COMMON;
using LOGIC;

namespace Module.LoginAndRegister.System
{
    public class SystemLoginAndRegister : ISystem
    {
        public void start()
        {
            COMMON.Loading.SetTipInfo(ModuleType.MT_LoginAndRegister);
            EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_LoginAndRegister);
        }

        public void stop()
        {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_LoginAndRegister);
        }

        public void update()
        {

        }


    }
}
