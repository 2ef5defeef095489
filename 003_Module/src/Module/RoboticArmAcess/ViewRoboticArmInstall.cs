/*
 * Runs a five-panel guided install for the robotic arm, in which the actuators' IDs are found by
 * watching which servo IDs come online as the user plugs each one in. Awake picks the simulator or
 * robot controller, puts the actuators into the Stop addressing state and subscribes to connection
 * and servo-list events, and OnDestroy removes the same listeners. mCurStep is shared by the
 * button handlers and the event callbacks: the step-2 and step-3 servo reports record the vice and
 * main IDs, and a gripper report only counts at step 4. Panel 3's button sends addressing Reset
 * and then the install command with both IDs, and Panel 5's button sends calibration. Every delay
 * runs as a coroutine on this component through CreateClock.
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
  public class ViewRoboticArmInstall : MonoBehaviour
  {
    /// <summary>
    /// Last servo ID list reported by the controller, used as the baseline for spotting the ID that
    /// has just been plugged in.
    /// </summary>
    private List<int> OnlineServoIDs = new List<int>();
    /// <summary>
    /// Defaults to 1 and 2 and keeps them if no new servo is seen at steps 2 and 3; these are the
    /// values sent by SendRoboticArmInstall.
    /// </summary>
    private int MainServoID = 1;
    private int ViceServoID = 2;
    private IControl mControl;
    /// <summary>
    /// Wizard step from 1 to 5, matching the visible panel; the event handlers check it to decide
    /// whether a report applies.
    /// </summary>
    private int mCurStep;
    private bool isRobotConnect;
    private bool ArmConnect;
    private bool GripperConnect;
    private void Awake()
    {
      // The controller must be assigned before InitUI, because SetServoSlience skips the command
      // while mControl is null.
      if (GlobeValue.IsSimulator)
        mControl = ControllerFactory.GetControl(ConnectMode.Simulator);
      else
        mControl = ControllerFactory.GetControl(ConnectMode.Robot);
      //初始化机械臂界面
      InitUI();
      mControl.AddListener(BRIRERELKeys.RobotConnectState, OnRobotConnect, this);
      mControl.AddListener(BRIRERELKeys.RoboticArmConnectState, OnRoboticArmConnect, this);
      mControl.AddListener(BRIRERELKeys.GrappleConnectState, OnGripperConnect, this);
      mControl.AddListener(BRIRERELKeys.SimulateServoOnlineModules, OnServoOnlineModules, this);
      mControl.AddListener(BRIRERELKeys.ArmServoIDParam, OnArmServoID, this);
    }
    private void OnDestroy()
    {
      mControl.RemoveListener(BRIRERELKeys.RobotConnectState, OnRobotConnect, this);
      mControl.RemoveListener(BRIRERELKeys.RoboticArmConnectState, OnRoboticArmConnect, this);
      mControl.RemoveListener(BRIRERELKeys.GrappleConnectState, OnGripperConnect, this);
      mControl.RemoveListener(BRIRERELKeys.SimulateServoOnlineModules, OnServoOnlineModules, this);
      mControl.RemoveListener(BRIRERELKeys.ArmServoIDParam, OnArmServoID, this);
    }
    /// <summary>
    /// Resets the wizard to step 1: every panel's OK button is made invisible and non-interactable,
    /// only Panel1 is shown, and Panel1's button fades in after 3 seconds. Before that it sends
    /// addressing Stop so the actuators are silenced. OnReStartButtonClick reuses it.
    /// </summary>
    private void InitUI()
    {
      SetServoSlience(null);
      mCurStep = 1;
      transform.Find("InstallPanel/Panel1/OkButton").GetComponent<CanvasGroup>().alpha = 0;
      transform.Find("InstallPanel/Panel1/OkButton").GetComponent<Button>().interactable = false;

      transform.Find("InstallPanel/Panel2/OkButton").GetComponent<CanvasGroup>().alpha = 0;
      transform.Find("InstallPanel/Panel2/OkButton").GetComponent<Button>().interactable = false;

      transform.Find("InstallPanel/Panel3/OkButton").GetComponent<CanvasGroup>().alpha = 0;
      transform.Find("InstallPanel/Panel3/OkButton").GetComponent<Button>().interactable = false;

      transform.Find("InstallPanel/Panel4/OkButton").GetComponent<CanvasGroup>().alpha = 0;
      transform.Find("InstallPanel/Panel4/OkButton").GetComponent<Button>().interactable = false;

      transform.Find("InstallPanel/Panel5/OkButton").GetComponent<CanvasGroup>().alpha = 0;
      transform.Find("InstallPanel/Panel5/OkButton").GetComponent<Button>().interactable = false;

      transform.Find("InstallPanel/Panel1").gameObject.SetActive(true);
      transform.Find("InstallPanel/Panel2").gameObject.SetActive(false);
      transform.Find("InstallPanel/Panel3").gameObject.SetActive(false);
      transform.Find("InstallPanel/Panel4").gameObject.SetActive(false);
      transform.Find("InstallPanel/Panel5").gameObject.SetActive(false);
      CreateClock(3f, () =>
      {
        transform.Find("InstallPanel/Panel1/OkButton").GetComponent<CanvasGroup>().DOFade(1, 0.3f);
        transform.Find("InstallPanel/Panel1/OkButton").GetComponent<Button>().interactable = true;
      });
    }
    /// <summary>
    /// 机器人是否连接
    /// </summary>
    private void OnRobotConnect(params object[] args)
    {
      // The cast throws if the first argument is not a bool; a false value closes the wizard
      // through Quit, which also sends addressing Reset, and then tells the user.
      bool isRobot = (bool)args[0];
      if (!isRobot)
      {
        Quit();
        InfoShow.ShowPrompt(Languages.GetTextByKey("motor_address_disconnect_info"));
      }
    }
    /// <summary>
    /// 获取有效舵机id
    /// </summary>
    /// <param name="args"></param>
    private void OnServoOnlineModules(params object[] args)
    {
      // The list object is kept as the new baseline at the end, so each later report is compared
      // with the one just before it. A report only acts when it holds more IDs than the baseline.
      List<int> IDs = (List<int>)args[0];
      if (mCurStep == 2)
      {
        if (IDs.Count > OnlineServoIDs.Count)
        {
          //寻找新增的舵机ID
          int newID = IDs[0];
          for (int i = 0; i < IDs.Count; i++)
          {
            if (!OnlineServoIDs.Contains(IDs[i]))
            {
              newID = IDs[i];
              break;
            }
          }
          Debug.Log("接入的第1个舵机ID为:" + newID);
          ViceServoID = newID;
          transform.Find("InstallPanel/Panel2/OkButton").GetComponent<CanvasGroup>().DOFade(1, 0.3f);
          transform.Find("InstallPanel/Panel2/OkButton").GetComponent<Button>().interactable = true;
          // Sends addressing Stop again once the first servo is identified.
          SetServoSlience(null);
        }
      }
      else if (mCurStep == 3)
      {
        if (IDs.Count > OnlineServoIDs.Count)
        {
          //寻找新增的舵机ID
          int newID = IDs[0];
          for (int i = 0; i < IDs.Count; i++)
          {
            if (!OnlineServoIDs.Contains(IDs[i]))
            {
              newID = IDs[i];
              break;
            }
          }
          // The second servo came up with the same ID as the first, so it is moved to the next ID
          // in the range 1 to 3, wrapping past 3: vice 1 gives 2, vice 3 gives 4, then 1. The
          // reply to SetServoID is not awaited before MainServoID is updated and the button is
          // enabled.
          if (newID == ViceServoID)
          {
            Debug.Log("第2个接入的舵机ID冲突,它的ID为:" + newID);
            int id = ViceServoID + 1;
            if (id > 3)
            {
              id = id - 3;
            }
            SetServoID((byte)id, null);
            MainServoID = id;
            Debug.Log("接入的第2个舵机ID被修改为:" + id);
            transform.Find("InstallPanel/Panel3/OkButton").GetComponent<CanvasGroup>().DOFade(1, 0.3f);
            transform.Find("InstallPanel/Panel3/OkButton").GetComponent<Button>().interactable = true;
          }
          else
          {
            MainServoID = newID;
            Debug.Log("接入的第2个舵机ID为:" + newID);
            transform.Find("InstallPanel/Panel3/OkButton").GetComponent<CanvasGroup>().DOFade(1, 0.3f);
            transform.Find("InstallPanel/Panel3/OkButton").GetComponent<Button>().interactable = true;
          }
        }
      }
      // This runs at every step, so reports that arrive outside steps 2 and 3 still move the
      // baseline.
      OnlineServoIDs = IDs;
    }
    /// <summary>
    /// 机械臂是否接入
    /// </summary>
    /// <param name="args"></param>
    private void OnRoboticArmConnect(params object[] args)
    {
      bool isConnect = (bool)args[0];
      ArmConnect = isConnect;
    }
    private void OnArmServoID(params object[] args)
    {
      BRIRERELArmServoIDParamValue param = (BRIRERELArmServoIDParamValue)args[0];
    }
    /// <summary>
    /// 手爪是否接入
    /// </summary>
    /// <param name="args"></param>
    private void OnGripperConnect(params object[] args)
    {
      bool hasGripper = (bool)args[0];
      // Only a gripper report that arrives at step 4 enables Panel4's OK button, while the stored
      // flag is updated at every step.
      if (mCurStep == 4)
      {
        if (hasGripper)
        {
          transform.Find("InstallPanel/Panel4/OkButton").GetComponent<CanvasGroup>().DOFade(1, 0.3f);
          transform.Find("InstallPanel/Panel4/OkButton").GetComponent<Button>().interactable = true;
        }
      }
      GripperConnect = hasGripper;
    }
    /// <summary>
    /// 退出按钮
    /// </summary>
    public void OnBackButtonClick()
    {
      InfoShow.ShowSelectPrompt(Languages.GetTextByKey("setting_system_robotic_arm_install_quit_desc"), () =>
      {
        Quit();
      });
    }
    /// <summary>
    /// 退出按钮(打开手臂校准界面后)
    /// </summary>
    public void OnBackButtonClickInCalibrate()
    {
      InfoShow.ShowSelectPrompt(Languages.GetTextByKey("setting_system_robotic_arm_calibrate_quit_desc"), () =>
      {
        Quit();
      });
    }
    /// <summary>
    /// neon初始化引导步骤1
    /// </summary>
    public void OnPanel1NextButtonClick()
    {
      Waitting.ShowWaitting(Languages.GetTextByKey("setting_system_servo_address_dispose"));
      // The 4-second wait only delays the change to step 2 and Panel2; it does not wait for any
      // reply from the robot.
      CreateClock(4.0f, () =>
      {
        Waitting.CloseWitting();
        mCurStep = 2;
        transform.Find("InstallPanel/Panel1").gameObject.SetActive(false);
        transform.Find("InstallPanel/Panel2").gameObject.SetActive(true);
      });
    }
    /// <summary>
    /// neon初始化引导步骤2
    /// </summary>
    public void OnPanel2NextButtonClick()
    {
      Waitting.ShowWaitting(Languages.GetTextByKey("setting_system_servo_address_dispose"));
      CreateClock(4.0f, () =>
      {
        Waitting.CloseWitting();
        mCurStep = 3;
        transform.Find("InstallPanel/Panel2").gameObject.SetActive(false);
        transform.Find("InstallPanel/Panel3").gameObject.SetActive(true);
      });
    }
    /// <summary>
    /// neon初始化引导步骤3
    /// </summary>
    public void OnPanel3NextButtonClick()
    {
      Waitting.ShowWaitting(Languages.GetTextByKey("setting_system_servo_address_dispose"));
      // The step becomes 4 before the Reset reply arrives, so while the commands are in flight
      // servo reports no longer match step 3 and a gripper report can enable Panel4's button.
      mCurStep = 4;
      // The order is fixed: Reset must succeed before install is sent, and only a successful
      // install leads to Panel5, 4 seconds later, with its OK button enabled 4 more seconds after
      // that. Either failure closes the waiting box and leaves the user on Panel3.
      RemoveServoSlience((result) =>
      {
        if (result)
        {
          SendRoboticArmInstall(MainServoID, ViceServoID, res =>
         {
           if (res)
           {
             CreateClock(4.0f, () =>
             {
               Waitting.CloseWitting();
               mCurStep = 5;
               transform.Find("InstallPanel/Panel3").gameObject.SetActive(false);
               transform.Find("InstallPanel/Panel5").gameObject.SetActive(true);
               CreateClock(4.0f, () =>
               {
                 transform.Find("InstallPanel/Panel5/OkButton").GetComponent<CanvasGroup>().DOFade(1, 0.3f);
                 transform.Find("InstallPanel/Panel5/OkButton").GetComponent<Button>().interactable = true;
               });
             });
           }
           else
           {
             Waitting.CloseWitting();
             Debug.LogError("机械臂接入失败，请重试");
             InfoShow.ShowPrompt(Languages.GetTextByKey("setting_system_robotic_arm_install_failed_desc"));
           }
         });
        }
        else
        {
          Waitting.CloseWitting();
          Debug.LogError("退出静默状态失败");
        }
      });
    }
    /// <summary>
    /// 重新引导
    /// </summary>
    public void OnReStartButtonClick()
    {
      InitUI();
    }
    /// <summary>
    /// neon初始化引导步骤4
    /// </summary>
    public void OnPanel4NextButtonClick()
    {
      // Moves from Panel4 to Panel5 at once, and Panel5's OK button fades in 3 seconds later.
      mCurStep = 5;
      transform.Find("InstallPanel/Panel4").gameObject.SetActive(false);
      transform.Find("InstallPanel/Panel5").gameObject.SetActive(true);
      CreateClock(3.0f, () =>
      {
        transform.Find("InstallPanel/Panel5/OkButton").GetComponent<CanvasGroup>().DOFade(1, 0.3f);
      });
    }
    public void OnPanel4StepOverButtonCLick()
    {

    }
    public void OnPanel5NextButtonClick()
    {
      // On success the prompt closes the wizard when it is dismissed; on failure the wizard stays
      // open so calibration can be tried again. When mControl is null nothing is sent and the
      // callback never runs.
      System.Action<bool> callback = (res) =>
      {
        if (res)
        {
          InfoShow.ShowPrompt(Languages.GetTextByKey("setting_system_robotic_arm_calibrate_arm_sucess"), () =>
           {
             Quit();
           });
        }
        else
        {
          InfoShow.ShowPrompt(Languages.GetTextByKey("setting_system_robotic_arm_calibrate_arm_fail"));
        }
      };
      SendRoboticArmCalibrate(callback);
    }
    private void Quit()
    {
      // Sends addressing Reset so the actuators leave the Stop state on every way out, then asks
      // for this view to be closed.
      RemoveServoSlience(null);
      EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_RoboticArmInstall);
    }
    /// <summary>
    /// 暂时将驱动器静默
    /// </summary>
    private void SetServoSlience(System.Action<bool> callback)
    {
      if (mControl != null)
      {
        BRIRERELAddressingParamValue param = new BRIRERELAddressingParamValue();
        param.Step = BRIRERELAddressingStep.Stop;
        mControl.SendAddressing(BRIRERELRobotDeviceType.RoboticArmActuator, param, callback);
      }
    }
    /// <summary>
    /// 修改驱动器id
    /// </summary>
    private void SetServoID(byte id, System.Action<bool> callback)
    {
      if (mControl != null)
      {
        BRIRERELAddressingParamValue param = new BRIRERELAddressingParamValue();
        // BeginChange carries the new ID in param.ID.
        param.Step = BRIRERELAddressingStep.BeginChange;
        param.ID = id;
        mControl.SendAddressing(BRIRERELRobotDeviceType.RoboticArmActuator, param, callback);
      }
    }
    /// <summary>
    /// 驱动器退出静默
    /// </summary>
    private void RemoveServoSlience(System.Action<bool> callback)
    {
      if (mControl != null)
      {
        BRIRERELAddressingParamValue param = new BRIRERELAddressingParamValue();
        param.Step = BRIRERELAddressingStep.Reset;
        mControl.SendAddressing(BRIRERELRobotDeviceType.RoboticArmActuator, param, callback);
      }
    }
    /// <summary>
    /// 配置左右臂ID
    /// </summary>
    private void SendRoboticArmInstall(int mainServoID, int viceServoID, System.Action<bool> callback)
    {
      if (mControl != null)
      {
        mControl.SendRoboticArmInstall(mainServoID, viceServoID, callback);
      }
    }
    /// <summary>
    /// 发送机械臂校准命令
    /// </summary>
    /// <param name="callback"></param>
    private void SendRoboticArmCalibrate(System.Action<bool> callback)
    {
      if (mControl != null)
      {
        mControl.SendRoboticArmCalibrate(callback);
      }
    }
    /// <summary>
    /// The coroutine belongs to this component, so Unity stops pending actions if the component is
    /// destroyed or its GameObject is deactivated; WaitForSeconds counts scaled time.
    /// </summary>
    private void CreateClock(float duration, System.Action action)
    {
      StartCoroutine(ICreateClock(duration, action));
    }
    private System.Collections.IEnumerator ICreateClock(float duration, System.Action action)
    {
      yield return new WaitForSeconds(duration);
      action?.Invoke();
    }
  }
}
