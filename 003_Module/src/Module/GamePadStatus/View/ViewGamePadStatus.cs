/*
 * Popup view that shows one gamepad, keyboard, mouse or device-battery status. Awake registers for
 * the status-type event and plays the open animation, so only a view already created when
 * SystemGamePadStatus sends the type after its open request receives it. OnUIOpen then sets the
 * visible panel, icon, arrow and text key from that type. OnCloseAnimFinish waits one frame and
 * requests the module's close. OnDestroy unregisters and sends Event_CloseAnimFinish, which lets
 * the system show its next deferred status.
 */
using BRIREREL;
using COMMON;
using System.Collections;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace Module.GamePadStatus.View
{
    public class ViewGamePadStatus : UIView
    {
        /// <summary>
        /// Stays GamePadConnected until the first status-type event replaces it.
        /// </summary>
        private GamePadStatusType mCurrentStatusType = GamePadStatusType.GamePadConnected;
        private void Awake()
        {
            EventMachine.Register(GamePadEventID.Event_UIOpenStatusType, OnUIOpen);
            EventMachine.Register(CommonEventID.Event_UIView_Open, OnUIViewOpen);
            transform.GetComponent<Animator>().Play("GamePadStatusOpen");
        }

        /// <summary>
        /// Sending Event_CloseAnimFinish here is the only thing that clears the system's open flag;
        /// without it, no deferred status would ever be shown.
        /// </summary>
        private void OnDestroy()
        {
            EventMachine.Unregister(GamePadEventID.Event_UIOpenStatusType, OnUIOpen);
            EventMachine.Unregister(CommonEventID.Event_UIView_Open, OnUIViewOpen);
            EventMachine.SendEvent(GamePadEventID.Event_CloseAnimFinish);
        }

        /// <summary>
        /// Looks up the child objects by path on every call, so the view needs ConnectStatus with
        /// Image, Arrow and Text, and LowBattery with Image1 and Text. Connection statuses show
        /// ConnectStatus and hide LowBattery, and battery statuses do the reverse.
        /// </summary>
        private void OnUIOpen(params object[] args)
        {
            mCurrentStatusType = (GamePadStatusType) args[0];
            var animator = transform.GetComponent<Animator>();
            var connectStatus = transform.Find("ConnectStatus").gameObject;
            var lowBattery = transform.Find("LowBattery").gameObject;
            var connectStatusImage = transform.Find("ConnectStatus/Image").GetComponent<Image>();
            var lowBatteryImage = transform.Find("LowBattery/Image1").GetComponent<Image>();
            var arrowTransform = transform.Find("ConnectStatus/Arrow").transform;
            var connectStatusTextLanguages = transform.Find("ConnectStatus/Text").GetComponent<TextLanguages>();
            var lowBatteryTextLanguages = transform.Find("LowBattery/Text").GetComponent<TextLanguages>();
            // Connected cases leave the arrow unrotated with Arrow set to 0, and disconnected
            // cases flip it 180° about X with Arrow set to 1. A type not listed here leaves the
            // panels as they were.
            switch (mCurrentStatusType)
            {
                case GamePadStatusType.GamePadConnected:
                    connectStatus.SetActive(true);
                    lowBattery.SetActive(false);
                    connectStatusImage.sprite = Resources.Load<Sprite>("UIs/RC");
                    arrowTransform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
                    animator.SetInteger("Arrow", 0);
                    connectStatusTextLanguages.Key = "popup_status_info_gamepad_connect";
                    break;
                case GamePadStatusType.GamePadDisConnected:
                    connectStatus.SetActive(true);
                    lowBattery.SetActive(false);
                    connectStatusImage.sprite = Resources.Load<Sprite>("UIs/RC");
                    arrowTransform.localRotation = Quaternion.Euler(new Vector3(180, 0, 0));
                    animator.SetInteger("Arrow", 1);
                    connectStatusTextLanguages.Key = "popup_status_info_gamepad_disconnect";
                    break;
                case GamePadStatusType.GamePadKeybordConnected:
                    connectStatus.SetActive(true);
                    lowBattery.SetActive(false);
                    connectStatusImage.sprite = Resources.Load<Sprite>("UIs/Keyboard");
                    arrowTransform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
                    animator.SetInteger("Arrow", 0);
                    connectStatusTextLanguages.Key = "popup_status_info_gamepad_keybord_connect";
                    break;
                case GamePadStatusType.GamePadKeybordDisConnected:
                    connectStatus.SetActive(true);
                    lowBattery.SetActive(false);
                    connectStatusImage.sprite = Resources.Load<Sprite>("UIs/Keyboard");
                    arrowTransform.localRotation = Quaternion.Euler(new Vector3(180, 0, 0));
                    animator.SetInteger("Arrow", 1);
                    connectStatusTextLanguages.Key = "popup_status_info_gamepad_keybord_disconnect";
                    break;
                case GamePadStatusType.GamePadMouseConnected:
                    connectStatus.SetActive(true);
                    lowBattery.SetActive(false);
                    connectStatusImage.sprite = Resources.Load<Sprite>("UIs/Mouse");
                    arrowTransform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
                    animator.SetInteger("Arrow", 0);
                    connectStatusTextLanguages.Key = "popup_status_info_gamepad_mouse_connect";
                    break;
                case GamePadStatusType.GamePadMouseDisConnected:
                    connectStatus.SetActive(true);
                    lowBattery.SetActive(false);
                    connectStatusImage.sprite = Resources.Load<Sprite>("UIs/Mouse");
                    arrowTransform.localRotation = Quaternion.Euler(new Vector3(180, 0, 0));
                    animator.SetInteger("Arrow", 1);
                    connectStatusTextLanguages.Key = "popup_status_info_gamepad_mouse_disconnect";
                    break;
                // The battery cases set only the LowBattery icon and text; the arrow and the
                // animator parameter keep their previous values.
                case GamePadStatusType.GamePadLowBattery:
                    connectStatus.SetActive(false);
                    lowBattery.SetActive(true);
                    lowBatteryImage.sprite = Resources.Load<Sprite>("UIs/RC");
                    lowBatteryTextLanguages.Key = "popup_status_info_gamepad_lowbattery";
                    break;
                case GamePadStatusType.DevicesLowBattery:
                    connectStatus.SetActive(false);
                    lowBattery.SetActive(true);
                    lowBatteryImage.sprite =
                        Resources.Load<Sprite>("UIs/Common/Status/ic_topbar_car_disconnect");
                    lowBatteryTextLanguages.Key = "popup_status_info_device_lowbattery";
                    break;
                case GamePadStatusType.DevicesLowestBattery:
                    connectStatus.SetActive(false);
                    lowBattery.SetActive(true);
                    lowBatteryImage.sprite =
                        Resources.Load<Sprite>("UIs/Common/Status/ic_topbar_car_disconnect");
                    lowBatteryTextLanguages.Key = "popup_status_info_device_lowestbattery";
                    break;
            }
        }

        private void Close()
        {
            transform.GetComponent<Animator>().Play("GamePadStatusClose");
        }

        /// <summary>
        /// Defers the close request by one frame through ICloseAnim.
        /// </summary>
        public void OnCloseAnimFinish()
        {
            StartCoroutine(ICloseAnim());
        }

        private IEnumerator ICloseAnim()
        {
            // Yielding a value waits one frame before the close event is sent.
            yield return true;
            EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_GamePadStatus);
        }

        /// <summary>
        /// When the tutorial view opens, this popup moves to the end of its parent's children so it
        /// draws above its siblings.
        /// </summary>
        private void OnUIViewOpen(params object[] args)
        {
            var moduleType = (ModuleType) args[0];
            if (moduleType == ModuleType.MT_Tutorial)
            {
                transform.SetAsLastSibling();
            }
        }
    }
}
