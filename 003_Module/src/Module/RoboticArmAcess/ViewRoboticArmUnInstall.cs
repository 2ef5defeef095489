/*
 * Asks the robot to uninstall its robotic arm after the user confirms, and closes the view when
 * the robot disconnects or the arm goes offline. hasUnInstall is set before the command is sent,
 * so the arm-offline event that an uninstall can raise does not close the view with an error
 * before the result prompt appears. A failed result clears the flag again so that later
 * disconnects are reported as before.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using COMMON;
using DG.Tweening;
using Base.TOOL;
using Base.CONTROL;
using BRIREREL;
namespace Module.RoboticArmAcess
{
  public class ViewRoboticArmUnInstall : MonoBehaviour
  {
    private List<int> OnlineIDs = new List<int>();
    private IControl mControl;
    private int mCurStep;
    private bool isConnect;
    private bool hasUnInstall;
    private void Awake()
    {
      if (GlobeValue.IsSimulator)
        mControl = ControllerFactory.GetControl(ConnectMode.Simulator);
      else
        mControl = ControllerFactory.GetControl(ConnectMode.Robot);
      mControl.AddListener(BRIRERELKeys.RobotConnectState, OnRobotConnect, this);
      mControl.AddListener(BRIRERELKeys.RoboticArmConnectState, OnRoboticArmConnection, this);
    }
    private void OnDestroy()
    {
      mControl.RemoveListener(BRIRERELKeys.RobotConnectState, OnRobotConnect, this);
      mControl.RemoveListener(BRIRERELKeys.RoboticArmConnectState, OnRoboticArmConnection, this);
    }
    /// <summary>
    /// 机器人是否连接
    /// </summary>
    private void OnRobotConnect(params object[] args)
    {
      bool isRobot = (bool)args[0];
      if (!isRobot)
      {
        Quit();
        InfoShow.ShowPrompt(Languages.GetTextByKey("motor_address_disconnect_info"));
      }
    }
    /// <summary>
    /// 机械臂已经断开
    /// </summary>
    /// <param name="args"></param>
    private void OnRoboticArmConnection(params object[] args)
    {
      bool isConnect = (bool)args[0];
      // An arm disconnect closes the view with a warning only while no uninstall is running or
      // finished.
      if (!isConnect && !hasUnInstall)
      {
        Quit();
        InfoShow.ShowPrompt(Languages.GetTextByKey("setting_system_robotic_arm_uninstall_arm_offline"));
      }
    }
    /// <summary>
    /// 退出按钮
    /// </summary>
    public void OnBackButtonClick()
    {
      InfoShow.ShowSelectPrompt(Languages.GetTextByKey("setting_system_robotic_arm_uninstall_quit_desc"), () =>
      {
        Quit();
      });
    }
    /// <summary>
    /// 拆卸机械臂
    /// </summary>
    public void OnSetRoboticArmUnInstall()
    {
      // The flag is raised before the command is sent because the arm may drop offline before the
      // reply arrives. When mControl is null no command is sent, the callback never runs, and the
      // waiting state and flag both stay set.
      Waitting.Value = true;
      hasUnInstall = true;
      SendRoboticArmUnInstall(res =>
      {
        Waitting.Value = false;
        if (res)
        {
          InfoShow.ShowPrompt(Languages.GetTextByKey("setting_system_robotic_arm_unintsall_arm_sucess"), () =>
          {
            Quit();
          });
        }
        else
        {
          InfoShow.ShowPrompt(Languages.GetTextByKey("setting_system_robotic_arm_uninstall_arm_fail"));
          // Clearing the flag after a failure lets an unexpected arm disconnect close the view
          // again.
          hasUnInstall = false;
        }
      });
    }
    private void Quit()
    {
      EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_RoboticArmUnInstall);
    }

    /// <summary>
    /// 发送拆卸机械臂命令
    /// </summary>
    /// <param name="callback"></param>
    private void SendRoboticArmUnInstall(System.Action<bool> callback)
    {
      if (mControl != null)
      {
        mControl.SendRoboticArmUnInstall(callback);
      }
    }
  }
}
