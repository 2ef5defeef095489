/*
 * A view that connects to the simulator or the real robot controller, depending on
 * GlobeValue.IsSimulator. On Awake it subscribes to robot-connect notifications, and on OnDestroy
 * it unsubscribes. The back button closes the view by sending a UI-close event for
 * MT_SensorAdapterAddress.
 */
using Base.CONTROL;
using UnityEngine;

namespace Module.SensorAdapterAddress
{
    public class ViewSensorAdapterAddress:MonoBehaviour
    {
        IControl mControl;
        bool isConnect;
        void Awake()
        {
            mControl = ControllerFactory.GetControl(COMMON.GlobeValue.IsSimulator ? ConnectMode.SimulatorRobot : ConnectMode.Robot);
            mControl.AddListener(BRIREREL.BRIRERELKeys.ROBOT_CONNECT, OnRobotConnect, this);
        }
        private void OnDestroy()
        {
            // The key, handler and owner must match those passed in Awake, or the listener stays
            // registered after this view is destroyed.
            mControl.RemoveListener(BRIREREL.BRIRERELKeys.ROBOT_CONNECT, OnRobotConnect, this);
        }
        void OnRobotConnect(params object[] args)
        { }
        public void OnBackButtonClick()
        {
            Quit();
        }

        private void Quit()
        {
            COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_UIView_Close, COMMON.ModuleType.MT_SensorAdapterAddress);
        }
    }
}
