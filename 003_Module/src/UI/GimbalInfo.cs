/*
 * Moves crosshair marks on the FPV view to follow the gimbal attitude and shows or hides itself
 * according to a display setting. Awake finds the marks and subscribes to attitude updates and
 * setting changes; OnDestroy unsubscribes from both.
 */
using UnityEngine;
using UnityEngine.UI;
using Base.CONTROL;
using BRIREREL;
using Base.TOOL;
using COMMON;

namespace UI
{
    public class GimbalInfo : MonoBehaviour
    {

        //准心组件
        private RectTransform mLeft;
        private RectTransform mRight;
        private RectTransform mTop;

        //底层控制器
        private IControl mController;

        /// <summary>
        /// Creates the controller on first access, choosing simulator or real mode from GlobeValue.
        /// </summary>
        private IControl Controller
        {
            get
            {
                if (null == mController)
                {
                    mController = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.UnReal : ConnectMode.Real);
                }
                return mController;
            }
        }

        void Awake()
        {
            mLeft = transform.Find("Left/Image").GetComponent<RectTransform>();
            mRight = transform.Find("Right/Image").GetComponent<RectTransform>();
            mTop = transform.Find("Top/Image").GetComponent<RectTransform>();

            Controller.AddListener(BRIRERELKeys.SDK_FPV_Gimbal_Attitude, OnGimbalAttitude, this);
            bool display = SettingManager.GetValue<bool>("Display", "FPVGimbalScaleEnable");
            // The initial visibility comes straight from the setting; the gimbal-device check runs
            // only when the setting later changes.
            gameObject.SetActive(display);
            SettingManager.GetSettingData("Display", "FPVGimbalScaleEnable").StartListener(OnFPVGimbalScaleEnable);
        }

        void OnDestroy()
        {
            Controller.RemoveListener(BRIRERELKeys.SDK_FPV_Gimbal_Attitude, OnGimbalAttitude, this);
            SettingManager.GetSettingData("Display", "FPVGimbalScaleEnable").StopListener(OnFPVGimbalScaleEnable);
        }

        private void OnGimbalAttitude(params object[] args)
        {

            float pitch = (float)args[0];
            float roll = (float)args[1];
            float yaw = (float)args[2];

            // Pitch moves the side marks vertically at 6.4 units per unit of pitch, and roll moves
            // the top mark horizontally at 1.42. For example, pitch 10 and roll 5 put the side
            // marks at y = -64 and the top mark at x = -7.1.
            mLeft.anchoredPosition = new Vector2(-28, -pitch * 6.4f);
            mRight.anchoredPosition = new Vector2(28, -pitch * 6.4f);
            mTop.anchoredPosition = new Vector2(-roll * 1.42f, 15);

        }

        private void OnFPVGimbalScaleEnable(object type)
        {
            bool isEnable = (bool)type;
            Debug.Log("OnFPVGimbalScaleEnable:" + isEnable.ToString());
            if (isEnable)
            {
                // With the setting on, the scale stays hidden while a robot is connected whose
                // working devices lack GIMBAL_SMART_CONTROL, and it is shown otherwise.
                // mController is already set here because Awake went through the Controller
                // property.
                if (mController.IsConnect() && !mController.GetWorkingDeviceIDList().Contains(BRIREREL.BRIRERELRobotDeviceType.GIMBAL_SMART_CONTROL))
                {
                    gameObject.SetActive(false);
                }
                else
                {
                    gameObject.SetActive(true);
                }
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }

}
