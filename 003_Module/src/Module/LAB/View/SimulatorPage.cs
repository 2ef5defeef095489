/*
 * Runs the simulator screen: a tagged camera renders into a render texture shown in a UI Image,
 * and from FixedUpdate it follows, orbits and zooms around the virtual robot using touch and mouse
 * input. Awake caches the UI and records the starting poses of the car and camera. Every enable
 * rebuilds the car from its prefab and restores the camera, and the Reset and Back buttons reuse
 * those same steps. The eye toggle runs a coroutine that eases the camera into a perspective view
 * attached to the car and back again, and the isTPV and isCameraViewChange flags stop the follow
 * logic during that view or its transition.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using Physics = UnityEngine.Physics;
using Math = System.Math;
using Base;
using Base.TOOL;
using COMMON;
using Module.LAB.Virtual;
using Virtual;

namespace Module.LAB.View
{
public class SimulatorPage : MonoBehaviour
{
    #region UI
    private Image RenderImage;
    private Button BackButton;
    private Button ResetButton;
    private Toggle EyeToggle;
    private Toggle RunOrStopToggle;
    /// <summary>
    /// Applied to the run toggle while code is running; runButtonColor and runButtonString hold the
    /// toggle's own look, read in InitUI, and restore it when the code stops.
    /// </summary>
    private Color stopButtonColor = Color.red;
    private string stopButtonString = "Stop";
    #endregion

    #region Car Params
    private GameObject mSimuCar;
    private Vector3 mStartCarPosition;
    private Quaternion mStartCarRotate;
    #endregion

    #region Camera Params
    private Vector3 mStartCameraPosition;
    private Quaternion mStartCameraRotate;
    private float mStartCameraSize;
    private Camera mVirtualCamera;
    private Transform mCameraRoot;

    private Color runButtonColor;
    private string runButtonString;
    /// <summary>
    /// Set when the settings panel is opened from here and cleared only by a close event that names
    /// MT_Setting; while it is true, the camera ignores input and stops following the car.
    /// </summary>
    private bool isRMConnectionPanelOpen;

    /// <summary>
    /// Degrees per unit of input delta; RotateVirtualCamera multiplies the dead-zoned delta by
    /// these values.
    /// </summary>
    private float rotateSpeed_X = 0.2f;
    private float rotateSpeed_Y = 0.2f;
    private float enlargeSpeed = 0.01f;
    /// <summary>
    /// Bounds for orthographicSize in the free view; a larger size shows more of the scene.
    /// </summary>
    private float minCamSize = 1.2f;
    private float maxCamSize = 4.6f;
    /// <summary>
    /// Set by isEnlarge from the two-finger spread; it is 0 when the spread is unchanged, which
    /// makes the zoom step zero.
    /// </summary>
    int isEnlargeFlag = -1; //相机拉大缩小标志， -1：缩小，1：拉大

    /// <summary>
    /// Set when rotation input was applied; the next CameraViewControl call skips its position
    /// easing for that call and then clears the flag.
    /// </summary>
    bool isCameraRotate = false;
    #endregion

    #region Touch Params
    /// <summary>
    /// Camera position minus car position, which the follow step keeps. It is re-read after each
    /// orbit, while oldOffsetCarToCamera keeps the InitSimulator value for ResetCameraView.
    /// </summary>
    private Vector3 offsetCarToCamera;
    private Vector3 oldOffsetCarToCamera;

    #endregion

    #region Touch Control Camera
    /// <summary>
    /// Finger positions kept across calls so that isEnlarge can compare the last spread with the
    /// current one.
    /// </summary>
    Vector2 oldPos1 = new Vector2();
    Vector2 oldPos2 = new Vector2();
    Vector2 newPos1 = new Vector2();
    Vector2 newPos2 = new Vector2();
    Vector2 deltaDist1 = new Vector2();
    Vector2 deltaDist2 = new Vector2();
    #endregion

    #region Dynamic Camera Change
    /// <summary>
    /// The running CameraChange transition, kept so that a new toggle or a reset can stop it first.
    /// </summary>
    private IEnumerator cameraChangeCoroutine;
    [HideInInspector]
    public bool isTPV = false;
    /// <summary>
    /// True while the target is the car-mounted view; the CameraChange loops check it to end early
    /// when the direction is reversed.
    /// </summary>
    private bool isTPVBegin = false;
    /// <summary>
    /// True from a toggle until CameraChange finishes; CameraViewControl returns early while it is
    /// set.
    /// </summary>
    private bool isCameraViewChange = false;

    /// <summary>
    /// Target local pose under the car's Gimbal/Node: pitched down 23 degrees, 3.6 units up and 2.9
    /// units back along local z.
    /// </summary>
    Quaternion TPVCamRotation = Quaternion.Euler(23, 0, 0); //TPV相机的欧拉角
    Vector3 TPVCamPosition = new Vector3(0, 3.6f, -2.9f); //TPV摄像头的位置（局部）
    /// <summary>
    /// Used as the perspective fieldOfView in degrees, not as an orthographic size.
    /// </summary>
    float TPVCameraSize = 78;

    Quaternion originQuaternion; //切换之前的摄像头欧拉角
    Vector3 originPosition; //切换之前的摄像头位置
    /// <summary>
    /// The return target is this offset added to the car's current position, so the camera comes
    /// back relative to wherever the car now is.
    /// </summary>
    Vector3 originOffset; //切换之前的摄像头位置与车的偏移
    float originSize; //切换之前的摄像头大小

    /// <summary>
    /// Multiplied by Time.deltaTime to give the per-frame easing fraction in CameraChange.
    /// </summary>
    float lerpSpeed = 7; //镜头转动速度
    #endregion

    //初始化界面和相机
    private void Awake()
    {
        // InitUI must run first, because InitSimulator sizes the render texture from RenderImage,
        // which InitUI looks up.
        InitUI();
        InitSimulator();
    }

    void FixedUpdate()
    {
        // Follow and input run at the fixed step, so Time.deltaTime inside this call reads the
        // fixed timestep.
        CameraViewControl();
    }

    private void OnEnable()
    {
        // Handlers live only while the page is enabled and are removed in OnDisable.
        EventMachine.Register(VirtualControlEvent.Complete, OnCodeComplete);
        EventMachine.Register(CommonEventID.Event_UIView_Close, OnCloseRMSettingpanel);
        // Awake has already found the car, so each enable, the first included, rebuilds it and
        // puts the camera back at its starting pose. ResetEyeToogle undoes the dimming that a
        // stopped transition can leave on the eye toggle.
        ResetSimulator();
        ResetCameraView();
        ResetEyeToogle();
    }

    private void OnDisable()
    {
        EventMachine.Unregister(VirtualControlEvent.Complete, OnCodeComplete);
        EventMachine.Unregister(CommonEventID.Event_UIView_Close, OnCloseRMSettingpanel);
    }

    //界面初试化
    private void InitUI()
    {
        RenderImage = transform.Find("RenderImage").GetComponent<Image>();
        BackButton = transform.Find("TopBar/BackButton").GetComponent<Button>();
        ResetButton = transform.Find("TopBar/TopButtons/ResetButton").GetComponent<Button>();
        RunOrStopToggle = transform.Find("TopBar/TopButtons/RunOrStopToggle").GetComponent<Toggle>();
        EyeToggle = transform.Find("TopBar/TopButtons/EyeToggle").GetComponent<Toggle>();

        // Awake runs once per object, so these listeners are not added again on later enables.
        BackButton.onClick.AddListener(OnBackButtonClick);
        ResetButton.onClick.AddListener(OnResetButtonClick);
        RunOrStopToggle.onValueChanged.AddListener(OnRunOrStopToggleClick);
        EyeToggle.onValueChanged.AddListener(OnEyeToogleChange);

        // Captured before any run so that the toggle can get its original colour and label back
        // when stopped.
        runButtonColor = RunOrStopToggle.GetComponent<Image>().color;
        runButtonString = RunOrStopToggle.GetComponentInChildren<Text>().text;
    }

    #region 模拟器初始化
    //相机初始化
    private void InitSimulator()
    {
        // Looks up the camera by the VirtualCamera tag; its parent, mCameraRoot, is where the
        // camera goes back to when it leaves the car-mounted view.
        while (mVirtualCamera == null)
        {
            mVirtualCamera = GameObject.FindGameObjectWithTag("VirtualCamera").GetComponent<Camera>();
        }
        mCameraRoot = mVirtualCamera.transform.parent;

        // The shared asset is released before resizing, since Unity does not allow the size of an
        // already created render texture to change. It is then matched to the Image rect: a rect
        // of 800.6 by 450.2 gives 800 by 450.
        RenderTexture gameRTT = Resources.Load<RenderTexture>("GameRenderTexture");
        gameRTT.Release();
        var imgRect = RenderImage.GetComponent<RectTransform>().rect;
        gameRTT.width = (int)imgRect.width;
        gameRTT.height = (int)imgRect.height;
        mVirtualCamera.targetTexture = gameRTT;

        //显示RenderTexture到界面Image中，相机拍摄到的内容显示到Image中
        Debug.Log("rtt.IsCreated()" + gameRTT.IsCreated().ToString());
        Debug.Log("rtt.GetNativeTexturePtr(): " + gameRTT.GetNativeTexturePtr().ToString());

        //通过外部创建texture并把指针赋给unity，创建一个和renderTexture大小一样的贴图中间层
        var newTexture = Texture2D.CreateExternalTexture(gameRTT.width, gameRTT.height, TextureFormat.ARGB32, false, false, gameRTT.GetNativeTexturePtr());
        Material OldMat = RenderImage.material;
        // The sprite covers the whole external texture with a bottom-left pivot, and the Image's
        // material is saved and put back around the sprite assignment.
        RenderImage.sprite = Sprite.Create(newTexture, new Rect(0.0f, 0.0f, newTexture.width, newTexture.height), new Vector2(0.0f, 0.0f));
        RenderImage.material = OldMat;

        mSimuCar = GameObject.Find("VirtualRobot");
        mVirtualCamera.transform.LookAt(mSimuCar.transform);
        // LookAt only turns the camera, so this offset is the starting distance from the scene; it
        // becomes both the follow offset and the reset value.
        offsetCarToCamera = mVirtualCamera.transform.position - mSimuCar.transform.position;
        oldOffsetCarToCamera = offsetCarToCamera;
        // These poses and the size are recorded once here, and ResetSimulator and ResetCameraView
        // restore them.
        mStartCarPosition = mSimuCar.transform.position;
        mStartCarRotate = mSimuCar.transform.rotation;
        mStartCameraPosition = mVirtualCamera.transform.position;
        mStartCameraRotate = mVirtualCamera.transform.rotation;
        mStartCameraSize = mVirtualCamera.orthographicSize;
    }

    //模拟器reset
    private void ResetSimulator()
    {
        // Does nothing until InitSimulator has found the car.
        if (mSimuCar != null)
        {
            StartCoroutine(IResetSimulator());
        }
    }

    private IEnumerator IResetSimulator()
    {
        // The path is cleared while the old car still exists, because its transform is passed in.
        U3DSingleton<PathDrawer>.Instance.ClearPath(mSimuCar.transform);

        var root = mSimuCar.transform.parent;
        // Destroy takes effect at the end of the frame, so the coroutine waits one frame before it
        // creates the replacement from the VirtualRobot prefab.
        GameObject.Destroy(mSimuCar);
        yield return true;
        GameObject go = Resources.Load<GameObject>("VirtualRobot");

        mSimuCar = GameObject.Instantiate(go);
        mSimuCar.name = "VirtualRobot";
        mSimuCar.transform.position = mStartCarPosition;
        mSimuCar.transform.rotation = mStartCarRotate;
        // The new instance gets the first car's pose and parent. mSimuCar now refers to it, so
        // CameraViewControl follows the new car.
        mSimuCar.transform.parent = root;
        U3DSingleton<VirtualControlManager>.Instance.Connect(VisualControlType.UnReal, "none");
        yield return true;
    }

    //相机的reset: 把相机位置回调为初始时摄像头的旋转朝向
    private void ResetCameraView()
    {
        if (mVirtualCamera != null)
        {
            // Only the camera is restored here. A stopped transition can also leave the eye toggle
            // dimmed and isCameraViewChange set; OnEnable restores the toggle and
            // OnBackButtonClick clears the flag.
            if (cameraChangeCoroutine != null)
            {
                StopCoroutine(cameraChangeCoroutine);
            }

            // Leaving the car-mounted view: the camera is moved back under its root before its
            // world pose is restored, so it is no longer a child of the car.
            if (isTPV)
            {
                mVirtualCamera.transform.parent = mCameraRoot;
                mVirtualCamera.orthographic = true;
                mVirtualCamera.nearClipPlane = -100;
                isTPV = false;
                isTPVBegin = false;
            }
            // The offset goes back to the InitSimulator value, so following resumes from the
            // starting distance.
            offsetCarToCamera = oldOffsetCarToCamera;
            mVirtualCamera.transform.position = mStartCameraPosition;
            mVirtualCamera.transform.rotation = mStartCameraRotate;
            mVirtualCamera.orthographicSize = mStartCameraSize;
        }
    }
    #endregion

    #region 三个按钮的点击事件监听
    void OnBackButtonClick()
    {
        // If the run toggle was on, setting it off here fires its value-changed listener, which
        // restores the run look and shows Reset.
        OnCodeComplete();
        ResetCameraView();
        ResetButton.gameObject.SetActive(true);
        isCameraViewChange = false;
        EventMachine.SendEvent(LABEventID.Event_UICloseSimulatorPage);
    }

    void OnResetButtonClick()
    {
        Debug.Log("Reset the Car");
        ResetSimulator();
        ResetCameraView();
    }

    /// <summary>
    /// This handler only changes the toggle's look and hides Reset while running; it starts and
    /// stops no code itself.
    /// </summary>
    void OnRunOrStopToggleClick(bool isRun)
    {
        if (isRun)
        {
            Debug.Log("RUN the code on simulator car");
            RunOrStopToggle.GetComponent<Image>().color = stopButtonColor;
            RunOrStopToggle.GetComponentInChildren<Text>().text = stopButtonString;
            ResetButton.gameObject.SetActive(false);
        }
        else
        {
            Debug.Log("STOP the code on simulator car");
            RunOrStopToggle.GetComponent<Image>().color = runButtonColor;
            RunOrStopToggle.GetComponentInChildren<Text>().text = runButtonString;
            ResetButton.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Called by the Complete event and by the Back button; the params signature lets it serve as
    /// both an event handler and a plain call.
    /// </summary>
    private void OnCodeComplete(params object[] args)
    {
        Debug.Log("Complete the code");
        RunOrStopToggle.isOn = false;
    }
    #endregion

    #region RM CONNECTION PANEL
    public void OnClickRMConnectionButton()
    {
        // Camera input stays blocked until the matching close event arrives.
        isRMConnectionPanelOpen = true;
        COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_UIView_Open, COMMON.ModuleType.MT_Setting);
    }

    void OnCloseRMSettingpanel(params object[] args)
    {
        // Close events with another argument count or for another module are ignored.
        if (args.Length == 1)
        {
            if ((COMMON.ModuleType)args[0] == COMMON.ModuleType.MT_Setting)
            {
                isRMConnectionPanelOpen = false;
            }
        }
    }
    #endregion

    #region 虚拟相机相关
    private void CameraViewControl()
    {
        // Follow and input are skipped while the settings panel is open, before setup, in the
        // car-mounted view, or during a view transition.
        if (isRMConnectionPanelOpen || mVirtualCamera == null || mSimuCar == null || isTPV || isCameraViewChange)
        {
            return;
        }

        // Each step turns the camera toward the car. Unless it was rotated in the last step, the
        // camera then eases toward car position plus offset; with a 0.02 s step the fraction is
        // 0.04, so each call covers 4% of the remaining gap.
        mVirtualCamera.transform.LookAt(mSimuCar.transform);
        if (!isCameraRotate)
        {
            mVirtualCamera.transform.position = Vector3.Lerp(mVirtualCamera.transform.position, offsetCarToCamera + mSimuCar.transform.position, Time.deltaTime * 2);
        }
        isCameraRotate = false;

        #region 触摸输入
        // A one-finger drag orbits the camera, with the vertical delta negated, and the offset is
        // re-read afterwards so following keeps the new angle.
        if (Input.touchCount == 1)
        {
            if (Input.touches[0].phase == TouchPhase.Moved)
            {
                isCameraRotate = true;
                RotateVirtualCamera(Input.touches[0].deltaPosition.x, -Input.touches[0].deltaPosition.y);
                offsetCarToCamera = mVirtualCamera.transform.position - mSimuCar.transform.position;
            }
        }
        else if (Input.touchCount == 2)
        {
            // The deltas are cleared on every call, so a finger that did not move adds nothing to
            // the zoom.
            deltaDist1 = Vector2.zero;
            deltaDist2 = Vector2.zero;
            for (int i = 0; i < 2; i++)
            {
                var fingerInfo = Input.touches[i];
                // A lifted finger stops the loop; if finger 0 lifts, no zoom is applied in that
                // call.
                if (fingerInfo.phase == TouchPhase.Ended)
                {
                    break; //触摸放开，直接退出循环
                }

                if (fingerInfo.phase == TouchPhase.Moved)
                {
                    //本帧有触摸移动位置
                    if (i == 0)
                    {
                        newPos1 = fingerInfo.position;
                        deltaDist1 = fingerInfo.deltaPosition;
                    }
                    else
                    {
                        newPos2 = fingerInfo.position;
                        deltaDist2 = fingerInfo.deltaPosition;

                        //判断距离是放大还是缩小
                        isEnlargeFlag = isEnlarge(oldPos1, oldPos2, newPos1, newPos2);
                    }
                    oldPos1 = newPos1;
                    oldPos2 = newPos2;
                }
                // The zoom amount is the summed absolute deltas times the flag: deltas (3,4) and
                // (1,2) give 4 + 6 = 10, and with flag 1 this adds 0.1 to the size. The call sits
                // inside the loop, so it runs on each finger pass.
                EnalrgeVirtualCameraView((Mathf.Abs(deltaDist2.x + deltaDist1.x) + Mathf.Abs(deltaDist1.y + deltaDist2.y)) * isEnlargeFlag);
            }
        }
        #endregion

        #region 鼠标输入
        // A right-button mouse drag orbits like a single finger, with the axis values scaled by 20
        // before the dead zone.
        if (Input.GetMouseButton(1))
        {
            isCameraRotate = true;
            RotateVirtualCamera(Input.GetAxis("Mouse X") * 20, -Input.GetAxis("Mouse Y") * 20);
            offsetCarToCamera = mVirtualCamera.transform.position - mSimuCar.transform.position;
        }

        // Scrolling back adds 10 and scrolling forward subtracts 10, which after enlargeSpeed is
        // ±0.1 of orthographic size.
        if (Input.GetAxis("Mouse ScrollWheel") < 0f)
        {
            EnalrgeVirtualCameraView(10);
        }
        else if (Input.GetAxis("Mouse ScrollWheel") > 0f)
        {
            EnalrgeVirtualCameraView(-10);
        }
        #endregion
    }

    //旋转虚拟相机
    void RotateVirtualCamera(float X_Angel, float Y_Angel)
    {
        // Deltas under 1 in magnitude are dropped as a dead zone; because mouse input is scaled by
        // 20 first, mouse axis values under 0.05 are dropped.
        if (Math.Abs(X_Angel) < 1)
        {
            X_Angel = 0;
        }
        if (Math.Abs(Y_Angel) < 1)
        {
            Y_Angel = 0;
        }
        X_Angel *= rotateSpeed_X;
        Y_Angel *= rotateSpeed_Y;
        // The pitch step is tried on a computed position first and applied only if the new offset
        // stays 20 to 88 degrees from the car's up axis, so the camera is neither nearly straight
        // above the car nor level with it.
        Vector3 v = RotateRound(mVirtualCamera.transform.position, mSimuCar.transform.position, mVirtualCamera.transform.right,
            Mathf.Lerp(Y_Angel / 3, Y_Angel, Time.deltaTime * rotateSpeed_Y)) - mSimuCar.transform.position;
        float vangle = Vector3.Angle(mSimuCar.transform.up, v);
        if (vangle >= 20 && vangle <= 88)
        {
            mVirtualCamera.transform.RotateAround(mSimuCar.transform.position, mVirtualCamera.transform.right, Mathf.Lerp(Y_Angel / 3, Y_Angel, Time.deltaTime * rotateSpeed_Y));
        }
        // Yaw turns around the car's up axis and has no limit.
        mVirtualCamera.transform.RotateAround(mSimuCar.transform.position, mSimuCar.transform.up, Mathf.Lerp(X_Angel / 3, X_Angel, Time.deltaTime * rotateSpeed_X));
    }

    //相机拉进与拉远
    void EnalrgeVirtualCameraView(float deltaSize)
    {
        // Example: a size of 4.55 with +10 becomes 4.55 + 0.1 = 4.65, which is clamped to 4.6.
        deltaSize *= enlargeSpeed;
        mVirtualCamera.orthographicSize = Mathf.Clamp(mVirtualCamera.orthographicSize + deltaSize, minCamSize, maxCamSize);
    }

    //判断两个手指的距离
    int isEnlarge(Vector2 oP1, Vector2 oP2, Vector2 nP1, Vector2 nP2)
    {
        // Squared distances are compared, so no square root is needed. Fingers moving closer
        // return 1, which grows the orthographic size and shows more of the scene.
        float LenA = (oP1.x - oP2.x) * (oP1.x - oP2.x) + (oP1.y - oP2.y) * (oP1.y - oP2.y);
        float LenB = (nP1.x - nP2.x) * (nP1.x - nP2.x) + (nP1.y - nP2.y) * (nP1.y - nP2.y);
        if (LenA > LenB) //两指距离变小
        {
            return 1;
        }
        else if (LenA < LenB)//两指距离变大
        {
            return -1;
        }
        return 0;
    }

    //local rotation
    public Vector3 RotateRound(Vector3 position, Vector3 center, Vector3 axis, float angle)
    {
        //四元数，表示围绕axis旋转angle度
        Quaternion q = Quaternion.AngleAxis(angle, axis);
        // Rotates the offset from center by angle degrees about axis: (0,0,1) around the origin by
        // 90 about up gives (1,0,0).
        Vector3 dir = position - center;
        Vector3 newOffset = q * dir;
        return center + newOffset;
    }
    #endregion

    #region 相机动态切换
    /// <summary>
    /// The toggle value is not used. The direction comes from isTPV, so each change flips between
    /// the free view and the car-mounted view.
    /// </summary>
    public void OnEyeToogleChange(bool enable)
    {
        //判断界面没有关闭的时候再做动态切换
        if (!isActiveAndEnabled)
        {
            // Unity cannot start a coroutine on an inactive object, so changes made while the page
            // is hidden are ignored.
            return;
        }
        //每次动态切换前停止之前的切换
        if (cameraChangeCoroutine != null)
        {
            StopCoroutine(cameraChangeCoroutine);
        }
        // Set before the coroutine starts, so the follow step stops at once.
        isCameraViewChange = true;
        if (!isTPV)
        {
            isTPVBegin = true;
            // The free-view pose and size are saved only when entering the car view, so returning
            // restores the last free view.
            originQuaternion = mVirtualCamera.transform.rotation;
            originPosition = mVirtualCamera.transform.position;
            originOffset = originPosition - mSimuCar.transform.position;
            originSize = mVirtualCamera.GetComponent<Camera>().orthographicSize;
            cameraChangeCoroutine = CameraChange(true, TPVCamRotation, TPVCamPosition);
            StartCoroutine(cameraChangeCoroutine);
        }
        else
        {
            isTPVBegin = false;
            cameraChangeCoroutine = CameraChange(false, originQuaternion, originPosition);
            StartCoroutine(cameraChangeCoroutine);
        }
    }

    IEnumerator CameraChange(bool fix2Tpv, Quaternion targetRotation, Vector3 targetPos)
    {
        // For the whole transition the eye toggle is dimmed to 40% alpha and locked, and Reset is
        // hidden.
        Color old = EyeToggle.transform.Find("Image").GetComponent<Image>().color;
        EyeToggle.transform.Find("Image").GetComponent<Image>().color = new Color(old.r, old.g, old.b, 0.4f);
        EyeToggle.interactable = false;
        ResetButton.gameObject.SetActive(false);
        // Set at the start, so following stops as soon as entry begins, and a toggle during the
        // transition goes the other way.
        isTPV = fix2Tpv;
        if (fix2Tpv)
        {
            mVirtualCamera.GetComponent<Camera>().orthographic = false;
            mVirtualCamera.GetComponent<Camera>().fieldOfView = TPVCameraSize;
            mVirtualCamera.GetComponent<Camera>().nearClipPlane = 0.01f;
            // As a child of the car's Gimbal/Node, the camera's target pose is local to that node,
            // and afterwards it moves with the car.
            mVirtualCamera.transform.parent = mSimuCar.transform.Find("Gimbal/Node");
            // Each frame the pose moves a fraction deltaTime × 7 of the way. The loop ends when
            // the value just applied and the next step differ by at most 0.01 units and 0.001 in
            // Euler angles; with a fraction of 0.1, the step falls to 0.01 when about 0.1 units
            // remain.
            var qRotation = Quaternion.Slerp(mVirtualCamera.transform.localRotation, targetRotation, Time.deltaTime * lerpSpeed);
            var vPos = Vector3.Lerp(mVirtualCamera.transform.localPosition, targetPos, Time.deltaTime * lerpSpeed);

            while (!isEqual(mVirtualCamera.transform.localRotation, qRotation)
                || !isEqual(mVirtualCamera.transform.localPosition, vPos))
            {
                mVirtualCamera.transform.localRotation = qRotation;
                qRotation = Quaternion.Slerp(mVirtualCamera.transform.localRotation, targetRotation, Time.deltaTime * lerpSpeed);
                mVirtualCamera.transform.localPosition = vPos;
                vPos = Vector3.Lerp(mVirtualCamera.transform.localPosition, targetPos, Time.deltaTime * lerpSpeed);
                // Exits early if a toggle has switched the direction to leaving.
                if (!isTPVBegin)
                {
                    break;
                }
                yield return true;
            }
        }
        else
        {
            // Leaving switches back to orthographic and reparents to the root. It then eases the
            // rotation to the saved one, the size to originSize, and the position toward the car's
            // current position plus the saved offset.
            mVirtualCamera.GetComponent<Camera>().orthographic = true;
            mVirtualCamera.GetComponent<Camera>().nearClipPlane = 0.01f;
            var orthographicSize = Mathf.Lerp(mVirtualCamera.GetComponent<Camera>().orthographicSize, originSize, Time.deltaTime * lerpSpeed  );
            mVirtualCamera.GetComponent<Camera>().orthographicSize = orthographicSize;
            mVirtualCamera.transform.parent = mCameraRoot;
            var qRotation = Quaternion.Slerp(mVirtualCamera.transform.rotation, targetRotation, Time.deltaTime * lerpSpeed);
            // Position uses ten times the fraction; Lerp clamps t at 1, so at frame times of 1/70
            // s or more the camera jumps straight to the target.
            var vPos = Vector3.Lerp(mVirtualCamera.transform.position, mSimuCar.transform.position + originOffset, Time.deltaTime * lerpSpeed * 10);
            
            while (!isEqual(mVirtualCamera.transform.rotation, qRotation)
                || !isEqual(mVirtualCamera.transform.position, vPos)
                || Mathf.Abs(mVirtualCamera.GetComponent<Camera>().orthographicSize - orthographicSize) > 0.001f)
            {
                mVirtualCamera.transform.rotation = qRotation;
                qRotation = Quaternion.Slerp(mVirtualCamera.transform.rotation, targetRotation, Time.deltaTime * lerpSpeed);
                mVirtualCamera.transform.position = vPos;
                vPos = Vector3.Lerp(mVirtualCamera.transform.position, mSimuCar.transform.position + originOffset, Time.deltaTime * lerpSpeed * 10);
                mVirtualCamera.GetComponent<Camera>().orthographicSize = orthographicSize;
                orthographicSize = Mathf.Lerp(mVirtualCamera.GetComponent<Camera>().orthographicSize, originSize, Time.deltaTime * lerpSpeed);
                if (isTPVBegin)
                {
                    break;
                }
                yield return true;
            }
        }
        // Reset is shown again only if code is not running.
        if (!RunOrStopToggle.isOn)
        {
            ResetButton.gameObject.SetActive(true);
        }
        ResetEyeToogle();
        // Clearing this lets CameraViewControl resume, unless isTPV still keeps it stopped.
        isCameraViewChange = false;
        Debug.Log("camera change complete");
        yield return true;
    }

    void ResetEyeToogle()
    {
        Color old = EyeToggle.transform.Find("Image").GetComponent<Image>().color;
        EyeToggle.transform.Find("Image").GetComponent<Image>().color = new Color(old.r, old.g, old.b, 1);
        EyeToggle.interactable = true;
    }

    /// <summary>
    /// Positions match when they are within 0.01 units of each other.
    /// </summary>
    bool isEqual(Vector3 v1, Vector3 v2)
    {
        if ((v1 - v2).magnitude <= 0.01f)
        {
            return true;
        }
        return false;
    }

    bool isEqual(Quaternion q1, Quaternion q2)
    {
        // Compares Euler angles component by component; they match when the total difference is
        // 0.001 degrees or less.
        if ((q1.eulerAngles - q2.eulerAngles).magnitude <= 0.001f)
        {
            return true;
        }
        return false;

    }
    #endregion
}
}
