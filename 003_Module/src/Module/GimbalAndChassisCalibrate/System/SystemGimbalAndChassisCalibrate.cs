/*
 * Keeps the latest robot-connected flag from the controller in IsConnect between start and stop.
 * start picks the mock controller in the simulator and UDP otherwise, and must run before stop,
 * which removes the same listener.
 */
using UnityEngine;
using LOGIC;
using Base;
using COMMON;
using BRIREREL;
using DG.Tweening;
using Base.TOOL;
using Base.CONTROL;
 
namespace Module.GimbalAndChassisCalibrate.System
{
    public class SystemGimbalAndChassisCalibrate : ISystem
    {
        private IControl mControl;
        private bool IsConnect = false;
        public void start()
        {
            mControl = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.MODE_MOCK : ConnectMode.MODE_UDP);
            mControl.AddListener(BRIRERELKeys.ROBOTISCONNECT, OnRobotIsConnect,this);
            
        }
        public void stop()
        {
            this.mControl.RemoveListener(BRIRERELKeys.ROBOTISCONNECT, OnRobotIsConnect, this);
        }

        public void update()
        {
        }

        private void OnRobotIsConnect(params object[] args)
        {
            this.IsConnect = (bool) args[0];
        }
    }
}
