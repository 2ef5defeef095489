/*
 * Connects the robot controller to the custom UI: attribute messages from the controller go to
 * LABCustomUIDataBase, widget function events go back out through the controller, and a stopped
 * program or a lost connection clears every widget. The controller is chosen in Awake from
 * GlobeValue.IsSimulator, and every listener added there is removed in OnDestroy with the same
 * arguments.
 */
using Base.CONTROL;
using Base.TOOL;
using BRIREREL;
using COMMON;
using UnityEngine;

namespace Module.LAB
{
    /// <summary>
    /// 自定义UI管理类
    /// </summary>
    public class LABCustomUIManger : MonoBehaviour
    {
        private IControl mController;
        private BRIRERELWidgetStage Stage;
        private bool isRobotConnect = false;
        /// <summary>
        /// 是否正在运行样例
        /// </summary>
        private bool isRuningBlock = false;

        private void Awake()
        {
            mController = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.D1000 : ConnectMode.D2000);

            mController.AddListener(BRIRERELKeys.DJIKEY_CUSTOMUI_ATTRIBUTE_INFO, OnCustomUIAttributeInfo, this);
            mController.AddListener((BRIRERELKeys.DJIKEY_IS_SCRATCH_RUNNING), OnIsScratchRunning, this);
            mController.AddListener(BRIRERELKeys.DJIKEY_ROBOT_ISCONNECT, OnRobotIsConnect, this);
            EventMachine.Register(LABCustomUIEvent.FunctionEvent, OnFunctionEvent);
            EventMachine.Register(LABCustomUIEvent.BlockStopRunning, OnBlockStopRunning);
        }

        private void OnDestroy()
        {
            mController.RemoveListener(BRIRERELKeys.DJIKEY_CUSTOMUI_ATTRIBUTE_INFO, OnCustomUIAttributeInfo, this);
            mController.RemoveListener((BRIRERELKeys.DJIKEY_IS_SCRATCH_RUNNING), OnIsScratchRunning, this);
            mController.RemoveListener(BRIRERELKeys.DJIKEY_ROBOT_ISCONNECT, OnRobotIsConnect, this);
            EventMachine.Unregister(LABCustomUIEvent.FunctionEvent, OnFunctionEvent);
            EventMachine.Unregister(LABCustomUIEvent.BlockStopRunning, OnBlockStopRunning);
        }
        private void Update()
        {

        }

        #region event
        private void OnRobotIsConnect(params object[] args)
        {
            bool isConnect = (bool)args[0];
            // On disconnect the widgets are cleared before the new state is stored and broadcast;
            // the view clears its GameObjects on that same broadcast.
            if (!isConnect)
            {
                LABCustomUIDataBase.Instance.DestroyAllWidgets();
            }
            isRobotConnect = isConnect;
            EventMachine.SendEvent(LABCustomUIEvent.RobotIsConnect, isRobotConnect);
        }

        private void OnIsScratchRunning(params object[] args)
        {

            BRIRERELScratchState state = (BRIRERELScratchState)args[0];
            // Any state other than SCRATCHSTATE_STOPPED counts as running. Stopping raises
            // BlockStopRunning, which this class handles below to clear the registry and the view
            // handles to destroy the GameObjects.
            if (state == BRIRERELScratchState.SCRATCHSTATE_STOPPED)
            {
                isRuningBlock = false;
                EventMachine.SendEvent(LABCustomUIEvent.BlockStopRunning);
            }
            else
            {
                isRuningBlock = true;
            }
        }

        private void OnBlockStopRunning(params object[] args)
        {
            if (LABCustomUIDataBase.Instance != null)
            {
                LABCustomUIDataBase.Instance.DestroyAllWidgets();
            }
        }

        /// <summary>
        /// 获取UI属性信息
        /// </summary>
        /// <param name="args"></param>
        private void OnCustomUIAttributeInfo(params object[] args)
        {
            // args[0] is expected to be the message; a null is passed on and ignored by
            // DispatchAttributeInfo, while an object of another type makes the cast throw.
            BRIRERELCustomUIAttributeInfoParamValue attributeInfoParamValue = (BRIRERELCustomUIAttributeInfoParamValue)args[0];
            LABCustomUIDataBase.Instance.DispatchAttributeInfo(attributeInfoParamValue);
        }

        private void OnFunctionEvent(params object[] args)
        {
            // The payload is sent through the controller unchanged.
            BRIRERELCustomUIFunctionEventInfoParamValue functionEventInfoParamValue = (BRIRERELCustomUIFunctionEventInfoParamValue)args[0];

            SendCustomUIFunctionEventInfo(functionEventInfoParamValue);
        }
        private void SendCustomUIFunctionEventInfo(BRIRERELCustomUIFunctionEventInfoParamValue functionEventInfoParamValue)
        {
            mController.SendCustomUIFunctionEventInfo(functionEventInfoParamValue);
        }
        #endregion
    }
}
