/*
 * Shows the PC connection panel by instantiating a prefab as a child of this object, and while
 * this component lives it forces control and gun locks on, on the controller picked by simulator
 * mode. Awake saves the controller's previous lock values before forcing them, and OnDestroy
 * writes those saved values back, so both must act on the same controller instance.
 */
using Base.CONTROL;
using COMMON;
using UnityEngine;
using UnityEngine.UI;

namespace Module.RMConnection.View
{
    using Toast = COMMON.Toast;
    public class ViewRMConnection : MonoBehaviour
    {
        IControl mController;
        private bool ControlLock;
        private bool GunLock;

        void Awake()
        {
            
            string viewClassName = "ViewRMConnection";
            viewClassName += "PCNew";
            // Resources.Load returns null if no prefab with this built name exists, and
            // Instantiate then throws, so Awake stops before the locks below are set.
            GameObject fileMgr = Instantiate(Resources.Load<GameObject>(viewClassName), transform);
            fileMgr.transform.localScale = Vector3.one;
            fileMgr.name = viewClassName;

            mController = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.Simulator : ConnectMode.Real);
            ControlLock = mController.ControlLock;
            GunLock = mController.GunLock;
            mController.ControlLock = true;
            mController.GunLock = true;
            Debug.Log("关闭控制");
            Toast.HideResidentMessage(true);
            EventMachine.SendEvent(CommonEventID.Event_RobotLockControl, true);
            EventMachine.SendEvent(CommonEventID.Event_RobotLockHP, false);
            EventMachine.Register(CommonEventID.Event_Logic_StateEnter, OnLogicStateChange);
        }

        private void OnDestroy()
        {
            mController.ControlLock = ControlLock;
            mController.GunLock = GunLock;
            Debug.Log("恢复控制");
            Toast.HideResidentMessage(false);
            EventMachine.Unregister(CommonEventID.Event_Logic_StateEnter, OnLogicStateChange);
            EventMachine.SendEvent(CommonEventID.Event_RobotLockControl, false);
        }

        // Start is called before the first frame update
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// Any logic state entry, whatever its arguments, asks for this module to be closed.
        /// </summary>
        void OnLogicStateChange(params object[] args)
        {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_RMConnection);
        }
    }
}
