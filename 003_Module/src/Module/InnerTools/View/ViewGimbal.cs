/*
 * Drives gimbal settings from a tools panel: mode toggles, control mode, reset, calibration
 * actions and two response-curve previews, one for yaw and one for pitch. Start reads the current
 * gimbal mode once to turn on the matching toggle, then draws both curves from the current slider
 * values. The slider and line-renderer fields are looked up on the first curve redraw and reused
 * after that. Because of this, the curve methods work whether Start or a slider event calls them
 * first. Auto-calibration registers a progress listener and then starts the action, and OnDestroy
 * drops every listener this object holds.
 */
using UnityEngine;
using BRIREREL.Foundations;
using UnityEngine.UI.Extensions;
using System.Collections.Generic;
using UnityEngine.UI;
namespace Module.InnerTools.View{
public class ViewGimbal : UITool
{
	public override string GetName()
	{
		// Label that ViewInnerTools puts on this tool's menu toggle.
		return "云台";
	}
    void Start()
    {
        BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Command.StartListeningOnKey(BRIREREL.BRIRERELKeys.GimbalMode, this, result =>
        {
            if (result.Succeeded)
            {
                Debug.Log("##### BRIRERELGimbalWorkMode" + result.Value.IntValue);
                // Mode values start at 0 while the toggle names start at 1, so mode 0 turns on
                // Text1 and mode 2 turns on Text3.
                transform.Find("Viewport/Content/GimbalModeNode/Text" + (result.Value.IntValue + 1)).GetComponent<Toggle>().isOn = true;
                // Listening stops after the first successful value, so the toggles show the mode
                // as it was when the panel opened; later changes come from the user through
                // OnGimbalMode.
                BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Command.StopListening(BRIREREL.BRIRERELKeys.GimbalMode, this);
            }
        }, true);

        // Draws both curves once so they match the sliders before any slider is moved.
        OnEXPYawChangeValue();
        OnEXPPitchChangeValue();
    }
    void OnDestroy()
    {
        BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Command.StopListening(this);
    }

    /********************************************************云台
     *
     */

    ///
    /// 模式
    ///
    /// <param name="id">Identifier.</param>
    public void OnGimbalMode(int id)
    {
        Debug.Log("GimbalMode\t:" + id);
        // The toggle index is sent as the mode value, which matches the one-off name mapping used
        // in Start.
        BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Command.SetValueForKey(BRIREREL.BRIRERELKeys.GimbalMode, id);
    }

    public void OnGimbalControlMode(int id)
    {
        Debug.Log("GimbalControlMode\t:" + id);
        // Control mode is sent as the raw index and is never read back here.
        BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Command.SetValueForKey(BRIREREL.BRIRERELKeys.GimbalControlMode, id);
    }

    /// <summary>
    /// 重置
    /// </summary>
    public void OnResetGimbal()
    {
        Debug.Log("ResetGimbal");
        BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Command.performAction(BRIREREL.BRIRERELKeys.ResetGimbal);
    }
    /// <summary>
    /// 测试光感校准
    /// </summary>
    public void OnGimbalCalibrationButtonClicked()
    {
        Debug.Log("RM: OnGimbalCalibrationButtonClicked");
        BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Command.performAction(BRIREREL.BRIRERELKeys.StartGimbalCalibration);
    }

    //曲线控制云台
    private Slider mDeadzoonYaw;
    private Slider mNormalizationYaw;
    private Slider mAYaw;
    private Slider mKYaw;
    private Slider mDeadzoonPitch;
    private Slider mNormalizationPitch;
    private Slider mAPitch;
    private Slider mKPitch;
    private UILineRenderer mDrawLineYaw;
    private UILineRenderer mDrawLinePitch;
    public void OnEXPYawChangeValue()
    {
        // Each lookup runs only while its field is null, so each transform search happens once.
        if (mDeadzoonYaw == null)
        { 
            mDeadzoonYaw= transform.Find("Viewport/Content/EXPControlNode/EXPFrameYaw/DeadzoneNode/Slider").GetComponent<Slider>();
        }
        if (mNormalizationYaw == null)
        {
            mNormalizationYaw = transform.Find("Viewport/Content/EXPControlNode/EXPFrameYaw/NormalizationNode/Slider").GetComponent<Slider>(); 
        }
        if (mAYaw == null)
        {
            mAYaw = transform.Find("Viewport/Content/EXPControlNode/EXPFrameYaw/ANode/Slider").GetComponent<Slider>(); 
        }
        if (mKYaw == null)
        {
            mKYaw = transform.Find("Viewport/Content/EXPControlNode/EXPFrameYaw/KNode/Slider").GetComponent<Slider>(); 
        }
        if (mDrawLineYaw == null)
        {
            mDrawLineYaw = transform.Find("Viewport/Content/EXPControlNode/EXPFrameYaw/DrawLine").GetComponent<UILineRenderer>();
        }

        float Deadzonlevel = mDeadzoonYaw.value;
        float Normalizationlevel = mNormalizationYaw.value;
        float A = mAYaw.GetComponent<Slider>().value;
        float K = mKYaw.GetComponent<Slider>().value;
        List<Vector2> points = new List<Vector2>();
        //y = K*((x - Deadzonlable)/Normalizationlevel)A
        for (int i = 0; i < 128; i += 4)
        {
            // Samples inputs 0, 4, ..., 124, which gives 32 points; an input at or below the dead
            // zone clamps to 0 and so plots at y 0 whenever A is positive.
            float xValue = Mathf.Clamp((float)i - Deadzonlevel, 0f, 512f);
            float yValue = K * Mathf.Pow((xValue / Normalizationlevel), A);
            // x is stretched by 4 (0 to 496), and y is capped at 5 before scaling by 128 (0 to
            // 640). Example: dead zone 10, normalization 100, A 2, K 1 at i 60 gives (60-10)/100 =
            // 0.5, squared 0.25, plotted at (240, 32).
            points.Add(new Vector2(i * 4, (Mathf.Clamp(yValue, 0, 5) * 128)));
        }
        // Assigning a new array replaces the whole drawn line.
        mDrawLineYaw.Points = points.ToArray();
    }
    /// <summary>
    /// Same curve as OnEXPYawChangeValue, but it reads the pitch sliders and draws on the pitch
    /// line; a change to the formula has to be made in both methods.
    /// </summary>
    public void OnEXPPitchChangeValue()
    {
        if (mDeadzoonPitch == null)
        {
            mDeadzoonPitch = transform.Find("Viewport/Content/EXPControlNode/EXPFramePitch/DeadzoneNode/Slider").GetComponent<Slider>();
        }
        if (mNormalizationPitch == null)
        {
            mNormalizationPitch = transform.Find("Viewport/Content/EXPControlNode/EXPFramePitch/NormalizationNode/Slider").GetComponent<Slider>();
        }
        if (mAPitch == null)
        {
            mAPitch = transform.Find("Viewport/Content/EXPControlNode/EXPFramePitch/ANode/Slider").GetComponent<Slider>();
        }
        if (mKPitch == null)
        {
            mKPitch = transform.Find("Viewport/Content/EXPControlNode/EXPFramePitch/KNode/Slider").GetComponent<Slider>();
        }
        if (mDrawLinePitch == null)
        {
            mDrawLinePitch = transform.Find("Viewport/Content/EXPControlNode/EXPFramePitch/DrawLine").GetComponent<UILineRenderer>();
        }

        float Deadzonlevel = mDeadzoonPitch.value;
        float Normalizationlevel = mNormalizationPitch.value;
        float A = mAPitch.GetComponent<Slider>().value;
        float K = mKPitch.GetComponent<Slider>().value;
        List<Vector2> points = new List<Vector2>();
        //y = K*((x - Deadzonlable)/Normalizationlevel)A
        for (int i = 0;i < 128; i+=4) {
            float xValue = Mathf.Clamp((float)i - Deadzonlevel, 0f, 512f);
            float yValue = K * Mathf.Pow((xValue / Normalizationlevel), A);
            points.Add(new Vector2(i * 4, (Mathf.Clamp(yValue, 0, 5) * 128)));

        }
        mDrawLinePitch.Points = points.ToArray();
    }
    

    public void OnAutoCalibrate(){
        // The progress listener is registered before the action is performed, so progress reported
        // once calibration starts reaches this handler.
        BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Command.StartListeningOnKey(BRIREREL.BRIRERELKeys.GimbalCalibrationProgress, this, result => {
            if (result.Succeeded)
            {
                Debug.Log("##### BRIRERELGimbalCalibrationProgress: " + result.Value.IntValue);
                // The long value is shown as a percentage, so 40 becomes "40%".
                transform.Find("Viewport/Content/GimbalAutoCalibration/progress").GetComponent<Text>().text = string.Format("{0}%" , result.Value.LongValue);
            }
        }, true);
        BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Command.performAction(BRIREREL.BRIRERELKeys.GimbalStartAutoCalibration);
    }

}

}
