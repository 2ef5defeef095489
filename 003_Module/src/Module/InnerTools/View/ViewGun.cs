/*
 * Controls two shooters, water and infrared, from a tools panel. Each shooter has a fire mode
 * (single, many or continuous), a slider for the shot count in many mode and a time field for the
 * duration in continuous mode. The mode and input handlers update per-shooter state and call
 * SendFireModel, where type 0 selects the water fields and type 1 the infrared ones. Pressing fire
 * starts a coroutine that sends the shoot key every frame until release stops it. A listener on
 * the infrared shoot count increments a static counter shown on screen, and the reset button sets
 * it back to 0.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using BRIREREL.Foundations;
namespace Module.InnerTools.View{
public class ViewGun : UITool
{
    public override string GetName()
    {
        // Label that ViewInnerTools puts on this tool's menu toggle.
        return "发射机构";
    }

    // Use this for initialization
    void Start()
    {
        this.GetCurrentFireMode();
        // Each successful notification adds one to the counter, whatever value it carries.
        BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Command.StartListeningOnKey(BRIREREL.BRIRERELKeys.InfraredShootCount, this, result => {
            if (result.Succeeded)
            {
                this.FireNum++;
            }
        }, true);
    }
    void OnDestroy()
    {
        BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Command.StopListening(this);
    }

    private void GetCurrentFireMode()
    {
    }


    /// <summary>
    /// 滑动Slider
    /// </summary>
    /// <param name="type">是可见光还是红外.</param>
    public void OnChangeSilder(int type)
    {
        // type is 0 for water and 1 for infrared, as in SendFireModel.
        SendFireModel (type);
    }

    /// <summary>
    /// 时长输入框结束编辑
    /// </summary>
    public void OnTimeFiledEditEnd(int type) {
        int number = 0;
        // Any entry below 50, or one that is not an integer, is replaced by 50: "30" and "abc"
        // both become "50", while "120" stays. This keeps the field a whole number that uint.Parse
        // in SendFireModel can read.
        if (type == 0) {
            if (int.TryParse(timeField.text, out number)) {
                if (number < 50) {
                    timeField.text = "50";
                }
            } else {
                timeField.text = "50";
            }
        } else {
            if (int.TryParse(insfraredTimeField.text, out number)) {
                if (number < 50) {
                    insfraredTimeField.text = "50";
                }
            } else {
                insfraredTimeField.text = "50";
            }
        }

        SendFireModel (type);
    }

    /// <summary>
    /// Water-shooter controls; the infrared set below mirrors them and is chosen by type 1.
    /// </summary>
    public Slider slider;
    public InputField timeField;
    public Toggle singleToggle, manyToggle, continuousToggle;

    public Slider insfraredSlider;
    public InputField insfraredTimeField;
    public Toggle insfraredSingleToggle, insfraredManyToggle, insfraredContinuousToggle;
    /// <summary>
    /// Mode and toggle id both start as single and 0, so they agree, and selecting single first
    /// sends nothing.
    /// </summary>
    GunFireMode currentMode = GunFireMode.single;
    private int currentModeID = 0;
    GunFireMode insfraredCurrentMode = GunFireMode.single;
    private int insfraredCurrentModeID = 0;


    //射击
    public void OnChangeWaterMode(int id)
    {
        // Selecting the current mode again returns early, so a toggle event for the active mode
        // sends nothing.
        if (id == currentModeID) {
            return;
        }
        currentModeID = id;
        // Id 0 is single with neither input shown, 1 is many with the slider shown, and 2 is
        // continuous with the time field shown; any other id is stored but leaves the mode and
        // inputs unchanged.
        switch (id)
        {
            case 0:
                currentMode = GunFireMode.single;
                this.slider.gameObject.SetActive (false);
                this.timeField.gameObject.SetActive (false);
                SendFireModel (0);
                break;
            case 1:
                currentMode = GunFireMode.many;
                this.slider.gameObject.SetActive (true);
                this.timeField.gameObject.SetActive (false);
                SendFireModel (0);
                break;
            case 2:
                currentMode = GunFireMode.continuous;
                this.slider.gameObject.SetActive (false);
                this.timeField.gameObject.SetActive (true);
                SendFireModel (0);
                break;
            default:
                break;
        }
    }
    public void OnChangeInsfraredMode(int id)
    {
        // Same mapping as OnChangeWaterMode, applied to the infrared controls and sent as type 1.
        if (id == insfraredCurrentModeID) {
            return;
        }
        insfraredCurrentModeID = id;
        switch (id)
        {
            case 0:
                insfraredCurrentMode = GunFireMode.single;
                this.insfraredSlider.gameObject.SetActive (false);
                this.insfraredTimeField.gameObject.SetActive (false);
                SendFireModel (1);
                break;
            case 1:
                insfraredCurrentMode = GunFireMode.many;
                this.insfraredSlider.gameObject.SetActive (true);
                this.insfraredTimeField.gameObject.SetActive (false);
                SendFireModel (1);
                break;
            case 2:
                insfraredCurrentMode = GunFireMode.continuous;
                this.insfraredSlider.gameObject.SetActive (false);
                this.insfraredTimeField.gameObject.SetActive (true);
                SendFireModel (1);
                break;
            default:
                break;
        }
    }

    /*
     * 开火
     */

    static int mFireNum = 0;
    int FireNum {
        get { return mFireNum; }
        // Setting the count also rewrites the on-screen text, so both the increment in Start and
        // the reset show immediately.
        set {
            mFireNum = value; 
            transform.Find ("Viewport/Content/frequencyNode/Text").GetComponent<Text> ().text = "" + mFireNum;
        }
    }

    public void OnWaterFire (int fire) {
        // A press (1) starts the per-frame send; any other value stops every coroutine on this
        // object, including an infrared send in progress.
        if (fire == 1) {
            StartCoroutine (SendFire (0, fire));
        } else {
            StopAllCoroutines ();
        }
    }

    public void OnInfraredFire (int fire) {
        if (fire == 1) {
            StartCoroutine (SendFire (1, fire));
        } else {
            StopAllCoroutines ();
        }
    }

    public void OnResetFrequency () {
        FireNum = 0;
    }

    /// <summary>
    /// Loops until stopped and sends once per frame; fire is always 1 here because both callers
    /// start it only on 1.
    /// </summary>
    IEnumerator SendFire (int type, int fire) {
        Debug.LogError("--------->SendFire : " + fire);
        while (true) {
            if (type == 0) {
                BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Command.directSendValue(BRIREREL.BRIRERELKeys.Shoot, (ulong)fire);
            } else {
                BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Command.directSendValue(BRIREREL.BRIRERELKeys.InfraredShoot, (ulong)fire);
            }
            yield return null;
        }
    }



    private void SendFireModel(int type)
    {
        // Mode codes are single 1, many 2 with the slider count, and continuous 3 with the time
        // field; param stays 0 for single.
        uint modeType = 0;
        uint param = 0;
        if (type == 0)
        {
            if (currentMode == GunFireMode.single)
            {
                modeType = 1;
            }
            else if (currentMode == GunFireMode.many)
            {
                modeType = 2;
                param = (uint)slider.value;
            }
            else if (currentMode == GunFireMode.continuous)
            {
                modeType = 3;
                // uint.Parse throws on text that is not a number; OnTimeFiledEditEnd rewrites the
                // field to a number of at least 50 after each edit.
                param = uint.Parse(timeField.text);
            }
            BRIREREL.BRIRERELWaterGunFireModeParamValue val = new BRIREREL.BRIRERELWaterGunFireModeParamValue();
            // The mode code is cast to the water fire-mode enum and stored with param in a new
            // parameter value.
            val.mode = (BRIREREL.BRIRERELWaterGunFireMode)modeType;
            val.param = param;

        }
        else
        {
            // Infrared uses the same mode codes, taken from its own mode state.
            if (insfraredCurrentMode == GunFireMode.single)
            {
                modeType = 1;
            }
            else if (insfraredCurrentMode == GunFireMode.many)
            {
                modeType = 2;
                // This infrared branch reads the infrared slider and time field.
                param = (uint)insfraredSlider.value;
            }
            else if (insfraredCurrentMode == GunFireMode.continuous)
            {
                modeType = 3;
                param = uint.Parse(insfraredTimeField.text);
            }
        }
    }


    }
    }
