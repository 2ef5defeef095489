/*
 * Lets the user assign the vice and main arm actuators by hand from two panels of toggles for IDs
 * 1 to 3, instead of detecting them one at a time. Servo-list reports enable only the toggles
 * whose IDs are online, and arm-ID reports preselect the robot's current assignment. Turning a
 * toggle on lights that actuator's LED so the user can tell which physical unit it is. Panel1's
 * button records the vice ID and opens Panel2, and Panel2's button sends the install command, then
 * on success closes this view and opens the calibration view.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using COMMON;
using BRIREREL;
using Base.TOOL;
using Base.CONTROL;
namespace Module.RoboticArmAcess
{
  public class ViewRoboticArmInstall1 : MonoBehaviour
  {
    //当前线上机械臂ID
    private List<int> OnlineIDs = new List<int>();
    //第1个toggle对应的机械臂ID
    private int ViceServoID = 1;
    //第2个toggle对应的机械臂ID
    private int MainServoID = 2;
    private IControl mControl;
    private int mCurStep;
    private bool isConnect;
    private void Awake()
    {
      if (GlobeValue.IsSimulator)
        mControl = ControllerFactory.GetControl(ConnectMode.Simulator);
      else
        mControl = ControllerFactory.GetControl(ConnectMode.Robot);
      mControl.AddListener(BRIRERELKeys.RobotConnectState, OnRobotConnect, this);
      mControl.AddListener(BRIRERELKeys.SimulateServoOnlineModules, OnServoOnlineModules, this);
      mControl.AddListener(BRIRERELKeys.ArmServoIDParam, OnArmServoID, this);
    }
    private void OnDestroy()
    {
      mControl.RemoveListener(BRIRERELKeys.RobotConnectState, OnRobotConnect, this);
      mControl.RemoveListener(BRIRERELKeys.SimulateServoOnlineModules, OnServoOnlineModules, this);
      mControl.RemoveListener(BRIRERELKeys.ArmServoIDParam, OnArmServoID, this);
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
    /// 可用机械臂ID
    /// </summary>
    /// <param name="args"></param>
    private void OnServoOnlineModules(params object[] args)
    {
      // Only IDs 1 to 3 are checked, so any other reported ID has no toggle; a missing Item object
      // is skipped. The byte loop value widens to int for Contains.
      List<int> IDs = (List<int>)args[0];
      //刷新两个页面的可选栏
      for (byte i = 1; i <= 3; i++)
      {
        Transform item_toggle = transform.Find("InstallPanel/Panel1/ItemsPanel/Item" + i);
        Transform item_toggle2 = transform.Find("InstallPanel/Panel2/ItemsPanel/Item" + i);
        if (IDs.Contains(i))
        {
          if (item_toggle != null)
          {
            item_toggle.GetComponent<Toggle>().interactable = true;
          }
          if (item_toggle2 != null)
          {
            item_toggle2.GetComponent<Toggle>().interactable = true;
          }
        }
        else
        {
          if (item_toggle != null)
          {
            item_toggle.GetComponent<Toggle>().interactable = false;
          }
          if (item_toggle2 != null)
          {
            item_toggle2.GetComponent<Toggle>().interactable = false;
          }
        }
      }

      OnlineIDs = IDs;
    }
    /// <summary>
    /// 获取左右机械臂id
    /// </summary>
    /// <param name="args"></param>
    private void OnArmServoID(params object[] args)
    {
      BRIRERELArmServoIDParamValue param = (BRIRERELArmServoIDParamValue)args[0];
      // Preselects the robot's current assignment. Vice is shown on Panel1 and main on Panel2, the
      // same as how the pick buttons assign them.
      if (transform.Find("InstallPanel/Panel1/ItemsPanel/Item" + param.ViceServoID) != null)
      {
        transform.Find("InstallPanel/Panel1/ItemsPanel/Item" + param.ViceServoID).GetComponent<Toggle>().isOn = true;
      }
      if (transform.Find("InstallPanel/Panel2/ItemsPanel/Item" + param.MainServoID) != null)
      {
        transform.Find("InstallPanel/Panel2/ItemsPanel/Item" + param.MainServoID).GetComponent<Toggle>().isOn = true;
      }
    }
    /// <summary>
    /// 退出按钮
    /// </summary>
    public void OnBackButtonClick()
    {
      InfoShow.ShowSelectPrompt("是否退出机械臂接入?", () =>
      {
        Quit();
      });
    }
    /// <summary>
    /// 下一步
    /// </summary>
    public void OnSetArmLeftIDButtonClick()
    {
      // 100 is a sentinel for nothing selected. The scan keeps the last toggle that is both
      // interactable and on, so a selected toggle that was disabled by a later servo report does
      // not count. For example, with Item2 on and online, currentID becomes 2.
      byte currentID = 100;
      for (byte id = 1; id <= 3; id++)
      {
        Transform trans = transform.Find("InstallPanel/Panel1/ItemsPanel/Item" + id);
        if (trans != null)
        {
          if (trans.GetComponent<Toggle>().interactable)
          {
            if (trans.GetComponent<Toggle>().isOn)
            {
              currentID = id;
            }
          }
        }
      }
      if (currentID != 100)
      {
        ViceServoID = currentID;
        //将该按键设置为不可用
        if (transform.Find("InstallPanel/Panel2/ItemsPanel/Item" + ViceServoID) != null)
        {
          // Disables the same ID on Panel2 so that main cannot be given the ID already chosen for
          // vice.
          transform.Find("InstallPanel/Panel2/ItemsPanel/Item" + ViceServoID).GetComponent<Toggle>().interactable = false;
        }
        transform.Find("InstallPanel/Panel1").gameObject.SetActive(false);
        transform.Find("InstallPanel/Panel2").gameObject.SetActive(true);
      }
      else
      {
        Toast.MakeMessage(Languages.GetTextByKey("setting_system_robotic_arm_install_hint_desc1"), ToastSheme.Warning);
      }
    }
    /// <summary>
    /// 配置机械臂id
    /// </summary>
    public void OnSetArmRightIDButtonClick()
    {
      byte currentID = 100;
      for (byte id = 1; id <= 3; id++)
      {
        Transform trans = transform.Find("InstallPanel/Panel2/ItemsPanel/Item" + id);
        if (trans != null)
        {
          if (trans.GetComponent<Toggle>().interactable)
          {
            if (trans.GetComponent<Toggle>().isOn)
            {
              currentID = id;
            }
          }
        }
      }
      if (currentID != 100)
      {
        MainServoID = currentID;
        // The waiting flag is cleared in the install callback; when mControl is null the callback
        // never runs and the flag stays set.
        Waitting.Value = true;
        SendRoboticArmInstall(MainServoID, ViceServoID, (res) =>
          {
            Waitting.Value = false;
            if (res)
            {
              InfoShow.ShowPrompt(Languages.GetTextByKey("setting_system_robotic_arm_install_sucess_popup_desc"), () =>
                  {
                    // Closes this view first and then opens the calibration view, only after the
                    // success prompt is dismissed.
                    Quit();
                    EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_RoboticArmCalibrate);
                  },
                  Languages.GetTextByKey("common_popup_title_tip"), Languages.GetTextByKey("setting_sysytem_robotic_arm_calibrate"));
            }
            else
            {
              InfoShow.ShowPrompt(Languages.GetTextByKey("setting_system_robotic_arm_install_hint_desc2"));
            }
          });
      }
      else
      {
        Toast.MakeMessage(Languages.GetTextByKey("setting_system_robotic_arm_install_hint_desc1"), ToastSheme.Warning);
      }
    }
    /// <summary>
    /// 点左侧的ToggleButton
    /// </summary>
    public void OnLeftItemsToggleValueChanged(bool value)
    {
      // Only reacts when a toggle turns on, so the toggle being switched off in the same group
      // does not relight its own LED.
      if (value)
      {
        byte currentID = 100;
        for (byte id = 1; id <= 3; id++)
        {
          Transform trans = transform.Find("InstallPanel/Panel1/ItemsPanel/Item" + id);
          if (trans != null)
          {
            if (trans.GetComponent<Toggle>().interactable)
            {
              if (trans.GetComponent<Toggle>().isOn)
              {
                currentID = id;
              }
            }
          }
        }
        if (currentID != 100)
        {
          SendLightOn(currentID, null);
        }
      }
    }
    /// <summary>
    /// 点右侧的ToggleButton
    /// </summary>
    public void OnRightItemsToggleValueChanged(bool value)
    {
      // Unlike the Panel1 handler, this runs for both on and off changes, so switching one toggle
      // to another can send the LED command twice for the new selection.
      byte currentID = 100;
      for (byte id = 1; id <= 3; id++)
      {
        Transform trans = transform.Find("InstallPanel/Panel2/ItemsPanel/Item" + id);
        if (trans != null)
        {
          if (trans.GetComponent<Toggle>().interactable)
          {
            if (trans.GetComponent<Toggle>().isOn)
            {
              currentID = id;
            }
          }
        }
      }
      if (currentID != 100)
      {
        SendLightOn(currentID, null);
      }
    }
    private void Quit()
    {
      EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_RoboticArmInstall);
    }
    private void SendRoboticArmInstall(int mainServoID, int viceServoID, System.Action<bool> callback)
    {
      if (mControl != null)
      {
        mControl.SendRoboticArmInstall(mainServoID, viceServoID, callback);
      }
    }
    /// <summary>
    /// Sets the actuator's LED to green with circular flicker and, 3 seconds later, to green with
    /// slow flicker. The delay uses the shared ClockMachine rather than a coroutine on this
    /// component, so the second command is still sent after the view closes, and it fetches the
    /// controller from the factory again instead of using mControl. The callback reports true as
    /// soon as the first command is sent, without waiting for any reply.
    /// </summary>
    private void SendLightOn(int id, System.Action<bool> callback)
    {
      if (mControl != null)
      {
        DJILEDColorParamValue param = new DJILEDColorParamValue();
        param.deviceID = id;
        param.R = (byte)0;
        param.G = (byte)255;
        param.B = (byte)0;
        param.flashMode = DJILEDFlashMode.CircularFlicker;
        param.loopCount = (byte)0;
        param.time1 = (ushort)0;
        param.time2 = (ushort)0;
        mControl.SendDeviceLEDColor(BRIRERELRobotDeviceType.RoboticArmActuator, param);
        Singleton<ClockMachine>.It.CreateClock(3, () =>
        {
          DJILEDColorParamValue param1 = new DJILEDColorParamValue();
          param1.deviceID = id;
          param1.R = (byte)0;
          param1.G = (byte)255;
          param1.B = (byte)0;
          param1.flashMode = DJILEDFlashMode.SlowFlicker;
          param1.loopCount = (byte)0;
          param1.time1 = (ushort)0;
          param1.time2 = (ushort)0;
          ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.Simulator : ConnectMode.Robot).SendDeviceLEDColor(BRIRERELRobotDeviceType.RoboticArmActuator, param1);
        });
        callback?.Invoke(true);
      }
    }
  }
}
