/*
 * Runs the main menu module. On start it opens the menu view, caps the frame rate, publishes the
 * app version, picks the simulator or USB controller, reports the current page, turns off
 * connection-status reporting and asks for the device configuration. The reply comes back through
 * Event_GetDeviceCfgFinish, is turned into a firmware version string and is forwarded to the view.
 * Stop closes the view and drops that subscription.
 */
using Base.AppService;
using Base.CONTROL;
using COMMON;
using BRIREREL;
using BRIREREL.Foundations;
using BRIREREL.Native;
using LOGIC;
using Module.FirmwareUpgrade;
using UnityEngine;

namespace Module.Menu.System
{
    public class SystemMenu : ISystem
    {
        private IControl mController;
        
        public void start()
        {
            COMMON.Loading.SetTipInfo(ModuleType.MT_Menu);
            // 设置UI
            COMMON.EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_Menu);
            
            Application.targetFrameRate = 30;

            // 获取连接机器人前的一些信息
            string version = Application.version;
            COMMON.EventMachine.SendEvent(MenuEventID.Event_UpdateVersion, version);
            
            // 连接机器人模块
            ConnectMode mode = COMMON.GlobeValue.IsSimulator ? ConnectMode.Simulator : ConnectMode.Usb;
            mController = ControllerFactory.GetControl(mode);
            // 发送当前状态
            mController.SendCurrState(BRIRERELAppPage.PAGE_UNKNOW, BRIRERELAppScene.SCENE_KEYCODE_ROBOFLOW);
            // 进入菜单，关闭连接状态事件上报
            BRIRERELFunctionEnableParamValue param = new BRIRERELFunctionEnableParamValue();
            param.SetFunctionEnable(BRIRERELRmEnableFunctionType.ConnectStatusToApp, false);
            mController.SendRobomasterSystemFunctionEnable(param);
            
            // 获取固件版本
            COMMON.EventMachine.Register(FUEventID.Event_GetDeviceCfgFinish, OnGetDeviceCfgEvent);
            COMMON.EventMachine.SendEvent(FUEventID.Event_GetDeviceCfg);
            
            //触发可能弹问卷面板
            EventMachine.SendEvent(CommonEventID.Event_TryShowQuestionnairePanel);
        }

        public void update()
        {
        }

        public void stop()
        {
            // 取消注册UI
            COMMON.EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_Menu);
            
            // 取消注册固件升级状态
            COMMON.EventMachine.Unregister(FUEventID.Event_GetDeviceCfgFinish, OnGetDeviceCfgEvent);
        }
        
        private void OnGetDeviceCfgEvent(params object[] args)
        {
            var result = (CheckingState) args[0];
            
            string version = "";
            // On failure the label reads "00.00.00" while the controller reports a connection and
            // "N/A" otherwise; ViewMenu hides its upgrade-state info only for "00.00.00".
            if (result != CheckingState.CheckSuccece)
            {
                if (ControllerFactory.GetControl(COMMON.GlobeValue.IsSimulator ? ConnectMode.Simulator : ConnectMode.Usb).IsConnect())
                {
                    version = "00.00.00";
                }
                else
                {
                    version = "N/A";
                }
            }
            else
            {
                version = (string)args[1];
                // Only a successful result is saved, so the stored value keeps the last version
                // that was actually read.
                BRIRERELPlayerPrefs.SetString(Common.FirmwareVersionKey, version);
            }

            COMMON.EventMachine.SendEvent(MenuEventID.Event_UpdateFirmVersion, version);
        }
    }
}
