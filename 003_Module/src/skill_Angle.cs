/*
 * Scales this object vertically from the gimbal angle. Awake hands OnGimbleAttitudeChange to the
 * controller's PullValue and AddListener for GimbalAngles, and OnDestroy removes the listener.
 * Update eases a smoothed angle toward the latest value and picks a height from angle bands.
 */
using Base.CONTROL;
using BRIREREL;
using UnityEngine;

public class skill_Angle : MonoBehaviour
{
    private float angle = -20;

    /// <summary>
    /// -100 marks that no frame has run yet, so the first Update jumps straight to the angle.
    /// </summary>
    private float currangle = -100;

    private IControl mController;
    private IControl Controller
    {
        get
        {
            if (mController == null)
            {
                // The simulator controller is used when GlobeValue.IsSimulator is set. Otherwise
                // the DJISDK one is used, created on first access.
                mController = ControllerFactory.GetControl(COMMON.GlobeValue.IsSimulator
                    ? ConnectMode.Simulator
                    : ConnectMode.DJISDK);
            }
            return mController;
        }
    }

    void Awake()
    {
        if (Controller != null)
        {
            Controller.PullValue(BRIRERELKeys.GimbalAngles, OnGimbleAttitudeChange);
            Controller.AddListener(BRIRERELKeys.GimbalAngles, OnGimbleAttitudeChange, this);
        }
    }

    void OnDestroy()
    {
        if (Controller != null)
        {
            // The key, handler and owner must match those passed to AddListener.
            Controller.RemoveListener(BRIRERELKeys.GimbalAngles, OnGimbleAttitudeChange, this);
        }
    }
    
    void Update()
    {
        if (currangle == -100f)
        {
            currangle = angle;
        }
        else
        {
            // At 60 fps, t is about 0.33 of the gap per frame. Mathf.Lerp clamps t at 1, so below
            // 20 fps it snaps to the angle.
            currangle = Mathf.Lerp(currangle, angle, Time.deltaTime * 20);
        }
        
        

        // Above 30 degrees the object is scaled to zero, which hides it.
        if (currangle > 30)
        {
            gameObject.transform.localScale = Vector3.zero;
            return;
        }

        if (currangle <= 30 && currangle > 0)
        {
            // Example: 15 degrees gives proccus 0.5 and a height of 0.15, shrinking toward 0 at
            // 30.
            float proccus = currangle / 30f;
            gameObject.transform.localScale = new Vector3(1, Mathf.Lerp(0.3f, 0f, proccus), 0);
            return;
        }

        if (currangle <= 0 && currangle > -20)
        {
            // Divides by 30 although this band ends at -20. For example, -15 gives proccus 0.5 and
            // a height of 0.45.
            float proccus = -currangle / 30f;
            gameObject.transform.localScale = new Vector3(1, Mathf.Lerp(0.3f, 0.6f, proccus), 0);
            return;
        }

        // At -20 degrees and below, the height is fixed at 0.5.
        gameObject.transform.localScale = new Vector3(1, 0.5f, 0);
    }

    void OnGimbleAttitudeChange(params object[] args)
    {
        // The first argument must be a boxed float, or the cast throws.
        angle = (float)args[0];
    }
}
