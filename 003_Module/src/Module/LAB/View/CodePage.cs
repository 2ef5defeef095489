/*
 * Runs the code-editing page. It sets up the top bar, shows the editing project's title, and turns
 * one button into a run/stop control for the connected car, driven by a small state machine. A
 * click on that button moves the state to Uploading or Stopping and starts a timeout clock. Start
 * and Complete events from the virtual-real control flow move the state to Running or Complete and
 * cancel the matching clock; if a clock fires first, it resets the state to Complete. Handlers are
 * registered in OnEnable and removed in OnDisable, and VirtualControlManager is shown or hidden as
 * other views open and close.
 */
using UnityEngine;
using UnityEngine.UI;
using Base.TOOL;
using COMMON;
using Module.LAB.Virtual;
using System;

namespace Module.LAB.View {
public class CodePage : MonoBehaviour
{
    private Text TittleText;
    private Button BackButton;
    private Button SimulatorButton;
    private Button RunOnCarButton;

    /// <summary>
    /// Set while the simulator page covers this one; OnCloseRMSettingpanel checks it together with
    /// isFPVToolShow before showing the virtual controls again.
    /// </summary>
    private bool isSimulatorShow = false;
    
    /// <summary>
    /// Set to the editing project's GuidNum when a run is requested and kept through Running; a
    /// timeout, a stop click or a Complete event sets it back to null.
    /// </summary>
    private string needRunKey = null;

    /// <summary>
    /// None and Complete look the same on the button; Uploading and Stopping are waiting states in
    /// which clicks on the button are ignored.
    /// </summary>
    private enum LABScriptState
    {
        None = 0,
        Uploading,
        Running,
        Stopping,
        Complete
    }

    /// <summary>
    /// These strings serve both as clock names for ClockMachine and as tags from which
    /// TimeoutUnavailableState picks the wait time and the state to check.
    /// </summary>
    private string mUploadingTimeoutKey = "labUplodingTimeoutKey";
    private string mStoppingTimeoutKey = "labStoppingTimeoutKey";

    private Color stopButtonColor = Color.red;
    private Color uploadButtonColor = Color.gray;
    private Color stoppingButtonColor = Color.gray;  

    private string stopButtonString = "Stop";
    private string uploadButtonString = "Uploading";
    private string stoppingButtonString = "Stoping";

    private LABScriptState state = LABScriptState.None;
    
    private bool isFPVToolShow = false;

    /// <summary>
    /// Captured from the button in InitUI, so returning to None or Complete restores whatever look
    /// the scene gave it.
    /// </summary>
    private Color runButtonColor;
    private string runButtonString;
    /// <summary>
    /// The bar height is the screen width times a fixed ratio, rounded to nearest by adding 0.5
    /// before truncating: a width of 1920 gives about 100.0 + 0.5, so 100, used as the top margin
    /// of the virtual controls.
    /// </summary>
    void Awake()
    {
        //Get status bar height
        int tempheight = (int)(Screen.width * 0.052083332f + 0.5);

        //Set top bar
        U3DSingleton<VirtualControlManager>.Instance.SetMargins(0, tempheight, 0, 0);

        // Unity calls Awake before OnEnable, so the references found here are ready when OnEnable
        // sets the title.
        InitUI();
    }

    private void OnEnable()
    {
        RegisterEvent();

        // Sent after RegisterEvent so that a reply on Event_RobotIsConnect can reach
        // OnIsConnectChange and show or hide the run button.
        EventMachine.SendEvent(CommonEventID.Event_GetRobotIsConnect);


        if (BRIREREL.Foundations.Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject != null)
        {        
            TittleText.text = BRIREREL.Foundations.Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject.Title;

            var desc = BRIREREL.Foundations.Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject.ScratchDescription;
        }
        else
        {
            DateTime now = DateTime.Now;
            // With no project, the title is the year, month and day joined with no separator or
            // zero padding, so a one-digit month or day stays one digit.
            TittleText.text = now.Year.ToString() + now.Month.ToString() + now.Day.ToString();
        }

        U3DSingleton<VirtualControlManager>.Instance.SetVisibility(true);


    }

    private void OnDisable()
    {
        // The virtual controls stay hidden while the page is disabled, until OnEnable shows them
        // again.
        U3DSingleton<VirtualControlManager>.Instance.SetVisibility(false);
        UnRegisterEvent();
    }

    private void OnDestroy()
    {

    }

    void UpdateState(LABScriptState state)
    {
        // A request for the current state changes nothing, so the button is only restyled on a
        // real transition.
        if (this.state == state)
        {
            return;
        }

        this.state = state;

        switch (this.state)
        {
            // None and Complete both restore the color and label captured in InitUI.
            case LABScriptState.None:
                RunOnCarButton.GetComponent<Image>().color = runButtonColor;
                RunOnCarButton.GetComponentInChildren<Text>().text = runButtonString;
                break;
            case LABScriptState.Uploading:
                RunOnCarButton.GetComponent<Image>().color = uploadButtonColor;
                RunOnCarButton.GetComponentInChildren<Text>().text = uploadButtonString;
                break;
            case LABScriptState.Running:
                RunOnCarButton.GetComponent<Image>().color = stopButtonColor;
                RunOnCarButton.GetComponentInChildren<Text>().text = stopButtonString;
                break;
            case LABScriptState.Stopping:
                RunOnCarButton.GetComponent<Image>().color = stoppingButtonColor;
                RunOnCarButton.GetComponentInChildren<Text>().text = stoppingButtonString;
                break;
            case LABScriptState.Complete:
                RunOnCarButton.GetComponent<Image>().color = runButtonColor;
                RunOnCarButton.GetComponentInChildren<Text>().text = runButtonString;
                break;
        }
    }

    #region Initialization
    void InitUI()
    {
        TittleText = transform.Find("TopBar/TittleText").GetComponent<Text>();
        BackButton = transform.Find("TopBar/BackButton").GetComponent<Button>();
        RunOnCarButton = transform.Find("TopBar/TopButtons/RunOnCarButton").GetComponent<Button>();

        BackButton.onClick.AddListener(OnBackButtonClick);

        runButtonColor = RunOnCarButton.GetComponent<Image>().color;
        runButtonString = RunOnCarButton.GetComponentInChildren<Text>().text;
    }

    void RegisterEvent()
    {
        // Each Register here has a matching Unregister below. Both handlers on Event_UIView_Close
        // run for every close, and each one filters on the ModuleType it cares about.
        EventMachine.Register(CommonEventID.Event_RobotIsConnect, OnIsConnectChange);   
        EventMachine.Register(LABEventID.Event_UICloseSimulatorPage, OnSimulatorBack);
        EventMachine.Register(VirtualRealControlEvent.Complete, OnVisualCompleteControl);
        EventMachine.Register(VirtualRealControlEvent.Start, OnVisualStartControl);
        EventMachine.Register(CommonEventID.Event_UIView_Close, OnCloseRMSettingpanel); 
        EventMachine.Register(CommonEventID.Event_UIView_Close, OnFPVBack);
        EventMachine.Register(CommonEventID.Event_Logic_WebViewHide, OnWebviewHide);
    }

    void UnRegisterEvent()
    {
        EventMachine.Unregister(CommonEventID.Event_RobotIsConnect, OnIsConnectChange);
        EventMachine.Unregister(LABEventID.Event_UICloseSimulatorPage, OnSimulatorBack);
        EventMachine.Unregister(VirtualRealControlEvent.Complete, OnVisualCompleteControl);
        EventMachine.Unregister(VirtualRealControlEvent.Start, OnVisualStartControl);
        EventMachine.Unregister(CommonEventID.Event_UIView_Close, OnCloseRMSettingpanel);
        EventMachine.Unregister(CommonEventID.Event_UIView_Close, OnFPVBack);
        EventMachine.Unregister(CommonEventID.Event_Logic_WebViewHide, OnWebviewHide);
    }
    #endregion

    /// <summary>
    /// With start true, creates a clock named by key with a wait of 5 for uploading, 10 for
    /// stopping and 5 for any other key; with start false, destroys the clock of that name.
    /// </summary>
    void TimeoutUnavailableState(bool start, string key)
    {
        if (start)
        {
            float time = 5;
            if (key == mUploadingTimeoutKey)
            {
                time = 5;
            }
            else if (key == mStoppingTimeoutKey)
            {
                time = 10;
            }
            Singleton<ClockMachine>.It.CreateLoopClock(key, time, () =>
            {
                // The callback acts only if the page is still in the matching waiting state, so a
                // clock firing after Start or Complete has moved the state on leaves it alone;
                // otherwise the run is dropped and the button returns to its run look.
                if(key == mUploadingTimeoutKey && this.state == LABScriptState.Uploading)
                {
                    needRunKey = null;
                    UpdateState(LABScriptState.Complete);
                }
                else if (key == mStoppingTimeoutKey && this.state == LABScriptState.Stopping)
                {
                    needRunKey = null;
                    UpdateState(LABScriptState.Complete);
                }
            });
        }
        else
        {
            Singleton<ClockMachine>.It.DestroyClock(key);
        }
    }

    public void OnFPVButtonClick()
    {
        isFPVToolShow = true;
        EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_FPVTool);
        U3DSingleton<VirtualControlManager>.Instance.SetVisibility(false);
    }

    /// <summary>
    /// Listening to the close event of FPV view to show Simulator
    /// </summary>
    /// <param name="args"></param>
    void OnFPVBack(params object[] args)
    {
        // Only a close of the FPV tool counts here; closing the settings panel is handled by
        // OnCloseRMSettingpanel.
        if ((ModuleType)args[0] == ModuleType.MT_FPVTool)
        {
            isFPVToolShow = false;
            U3DSingleton<VirtualControlManager>.Instance.SetVisibility(true);
        }
    }

    public void OnBackButtonClick()
    {
        EventMachine.SendEvent(LABEventID.Event_UICloseCodePage);
        // Resetting to None restores the run button's original look for the next time the page is
        // shown.
        UpdateState(LABScriptState.None);
    }

    void OnSimulatorButtonClick()
    {
        isSimulatorShow = true;
        EventMachine.SendEvent(LABEventID.Event_UIOpenSimulatorPage);
        U3DSingleton<VirtualControlManager>.Instance.SetVisibility(false);
    }
    
    void OnSimulatorBack(params object[] args)
    {
        isSimulatorShow = false;
        U3DSingleton<VirtualControlManager>.Instance.SetVisibility(true);
    }

    void OnIsConnectChange(params object[] args)
    {
        // The first argument is read as a bool; the run button is visible only while the car
        // reports a connection.
        bool isConnect = (bool)args[0];
        RunOnCarButton.gameObject.SetActive(isConnect);
    }

    /// <summary>
    /// Listener object
    /// </summary>
    public void OnRunOnCarToggleClick()
    {
        // Clicks during the Uploading or Stopping wait are dropped until a control event or the
        // timeout moves the state on.
        if (state == LABScriptState.Uploading || state == LABScriptState.Stopping)
        {
            return;
        }

        if (state == LABScriptState.Complete || state == LABScriptState.None)
        {
            Debug.Log("RUN the code on real car");
            // Remembers which project is being run before switching to Uploading; the uploading
            // clock resets the state if no Start event arrives first.
            needRunKey = BRIREREL.Foundations.Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject.GuidNum;
            UpdateState(LABScriptState.Uploading);
            TimeoutUnavailableState(true, mUploadingTimeoutKey);
        }
        else
        {
            Debug.Log("STOP the code on real car");
            // A click while Running asks to stop; the stopping clock ends the wait if no Complete
            // event arrives first.
            needRunKey = null;
            UpdateState(LABScriptState.Stopping);
            TimeoutUnavailableState(true, mStoppingTimeoutKey);
        }

    }

    void OnVisualCompleteControl(params object[] args)
    {
        Debug.Log("Complete the code");
        needRunKey = null;
        UpdateState(LABScriptState.Complete);
        // Only the stopping clock is cancelled here; the uploading clock is cancelled by
        // OnVisualStartControl when the run begins.
        TimeoutUnavailableState(false, mStoppingTimeoutKey);
    }

    void OnVisualStartControl(params object[] args)
    {
        Debug.Log("Complete the code");
        UpdateState(LABScriptState.Running);
        // The run has started, so the upload wait ends and the button turns into a red stop
        // button.
        TimeoutUnavailableState(false, mUploadingTimeoutKey);
    }

    public void OnClickRMConnectionButton()
    {
        U3DSingleton<VirtualControlManager>.Instance.SetVisibility(false);
        EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_Setting);
    }

    void OnCloseRMSettingpanel(params object[] args)
    {
        // The controls reappear only when the settings panel closes and neither the simulator nor
        // the FPV tool still covers the page.
        if (args.Length == 1 &&
            (ModuleType)args[0] == ModuleType.MT_Setting &&
            isSimulatorShow == false &&
            isFPVToolShow == false)
        {
            U3DSingleton<VirtualControlManager>.Instance.SetVisibility(true);
        }
    }

    void OnWebviewHide(params object[] args)
    {
        if (args.Length == 1)
        {
            // A true argument shows the virtual controls and false hides them; any other argument
            // count changes nothing.
            var value = (bool)args[0];
            if(value)
            U3DSingleton<VirtualControlManager>.Instance.SetVisibility(true);
            else
            U3DSingleton<VirtualControlManager>.Instance.SetVisibility(false);
        }
    }

    /// <summary>
    /// Overwrites the title that OnEnable set from the project or the current date.
    /// </summary>
    public void SetTittleText(string tittleStr)
    {
        TittleText.text = tittleStr;
    }
}

}
