/*
 * Shows the feedback web page in the virtual control layer, placed over the FeedBackWebView rect.
 * While the view is open it hides resident toasts and the camera named "Main Camera", and
 * OnDestroy restores both. Go-home, login-expired and logic-state-enter events each close this
 * view by sending Event_UIView_Close with MT_FeedBack. Login expiry first deletes the stored
 * account models and signals an invalid token.
 */
using Base.AppService;
using Base.TOOL;
using COMMON;
using DG.Tweening;
using Module.LAB.Virtual;
using UI;
using UnityEngine;
using Virtual;

namespace Module.FeedBack.View
{
    public class ViewFeedBack : UIView
    {
        /// <summary>
        /// Holds the first camera named "Main Camera"; it stays null if there is none, and
        /// OnDestroy then skips the restore.
        /// </summary>
        private Camera mMainCamera;
        private void Awake()
        {
            // These three registrations are matched one for one by the Unregister calls in
            // OnDestroy.
            EventMachine.Register(VirtualControlEvent.GoHome, OnGoHome);
            EventMachine.Register(VirtualControlEvent.loginExpired, OnLoginExpired);
            EventMachine.Register(CommonEventID.Event_Logic_StateEnter, OnLogicStateChange);

            //显示虚拟控制层
            VirtualControlManager.Instance.LoadWebPageWithType(WebPageType.FeedbackPage, 0, 0, 0, 0,
                                            transform.Find("FeedBackWebView").GetComponent<RectTransform>());
            VirtualControlManager.Instance.SetVisibility(true);
            Toast.HideResidentMessage(true);

            //屏蔽主摄像头
            Camera[] cameras = Camera.allCameras;
            foreach (var c in cameras)
            {
                if (c.name == "Main Camera")
                {
                    mMainCamera = c;
                    mMainCamera.gameObject.SetActive(false);
                    break;
                }
            }
        }
        private void OnDestroy()
        {
            EventMachine.Unregister(VirtualControlEvent.GoHome, OnGoHome);
            EventMachine.Unregister(VirtualControlEvent.loginExpired, OnLoginExpired);
            EventMachine.Unregister(CommonEventID.Event_Logic_StateEnter, OnLogicStateChange);

            Toast.HideResidentMessage(false);
            if(mMainCamera!=null)
                mMainCamera.gameObject.SetActive(true);
        }
        // Use this for initialization
        private void Start()
        {
            // Turns 360 degrees in 1 second; SetLoops(-1) repeats it without end, giving a
            // spinner.
            transform.Find("FeedBackWebView/Image").DORotate(Vector3.forward * 360, 1f, RotateMode.FastBeyond360).
                SetLoops(-1);
        }
        
        // Update is called once per frame
        private void Update()
        {
        }

        private void OnGoHome(params object[] args)
        {
            // Hides the web layer before asking for the close; the camera and toasts come back in
            // OnDestroy.
            VirtualControlManager.Instance.SetVisibility(false);
            EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_FeedBack);
        }
        //Token过期
        private void OnLoginExpired(params object[] args)
        {
            VirtualControlManager.Instance.SetVisibility(false);
            // Order: stored models go first, then the invalid-token event, then the close request.
            AccountManager.Instance.DeleteModelsInFileAndMemory();
            EventMachine.SendEvent(CommonEventID.Event_Logic_TokenInvalid);
            EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_FeedBack);
        }
        private void OnLogicStateChange(params object[] args)
        {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_FeedBack);
        }
    }
}
