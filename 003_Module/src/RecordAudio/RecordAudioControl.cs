/*
 * Drives a hold-to-record button. Pressing starts a recording with a file through
 * RecordAudioComponent, and dragging farther than mCancelDistance from the press point switches to
 * the cancel view. Releasing stops the recording as cancelled or normal by that same distance. The
 * component's stop event resets this UI and the flag that gates drag handling, and countdown
 * events rewrite both hint texts with the seconds left. Losing focus cancels a recording, and a
 * denied microphone permission offers to open the app settings.
 */
using COMMON;
using BRIREREL;
using Module.MediaLibrary;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace RecordAudio
{
    public class RecordAudioControl : MonoBehaviour
    {
        /// <summary>
        /// True only between a successful StartRecord and the stop event; OnDrag ignores moves
        /// while it is false.
        /// </summary>
        private bool mStartRecord = false;
        public RecordAudioComponent mRecordAudioComponent = null;
        public DragProxy mRecordBtn = null;
        public GameObject mRecordBtnText = null;
        public GameObject mStartRecordRoot = null;
        public GameObject mCanceRecordRoot = null;       
        public GameObject mAudioFreqBandRoot = null;
        public GameObject mAudioTransTipsRoot = null;
        public GameObject mAudioTransTipsRotate = null;
        public GameObject mAudioTransMaskRoot = null;
        public GameObject mAudioTransMaskRotate = null;
        public GameObject mFreqRoot = null;
        public GameObject mHideBg = null;
        public GameObject mOpenBg = null;
        public Text mStartCountDownText = null;
        public Text mCancelCountDownText = null;
        Coroutine mShowTransTipsRootCoroutine = null;
        Coroutine mShowTransMaskCoroutine = null;
        private Vector2 mPressDownPoint;
        /// <summary>
        /// Screen-space distance from the press point, in pixels, beyond which a release cancels.
        /// </summary>
        const float mCancelDistance = 60;
        private bool mAudioPanelShow = false;
        private void ShowStartRecordRoot()
        {
            this.mStartRecordRoot.SetActive(true);
            this.mCanceRecordRoot.SetActive(false);
            this.ShowAudioFreqBandRoot(true);
        }

        private void ShowCancelRecordRoot()
        {
            this.mStartRecordRoot.SetActive(false);
            this.mCanceRecordRoot.SetActive(true);
        }

        /// <summary>
        /// While the audio panel is open, the record button label is hidden whenever the frequency
        /// band is shown, and shown when it is hidden.
        /// </summary>
        private void ShowAudioFreqBandRoot(bool pshow)
        {
            this.mFreqRoot.SetActive(pshow);
            this.mAudioFreqBandRoot.SetActive(pshow);
            if(mAudioPanelShow)
            {
                this.mRecordBtnText.SetActive(!pshow);
            }            
        }

        /// <summary>
        /// A pending delayed show is stopped first, so hiding the tips right after showing them
        /// cannot let the coroutine turn the spinner on later.
        /// </summary>
        public void ShowTransTipsRoot(bool pshow)
        {
            if (mShowTransTipsRootCoroutine != null)
            {
                StopCoroutine(mShowTransTipsRootCoroutine);
                mShowTransTipsRootCoroutine = null;
            }

            this.mAudioTransTipsRoot.SetActive(pshow);
            this.mAudioTransTipsRotate.SetActive(false);
            if (pshow)
            {
                // The spinner appears 0.3 s after the tips.
                mShowTransTipsRootCoroutine = StartCoroutine(this.IDelayShowTransTips());
            }
        }

        IEnumerator IDelayShowTransTips()
        {
            yield return new WaitForSeconds(0.3f);

            this.mAudioTransTipsRotate.SetActive(true);
        }

        /// <summary>
        /// Same pattern as ShowTransTipsRoot; the record button is shown at once and hidden only
        /// when the delayed spinner appears, so a short mask leaves it usable.
        /// </summary>
        public void ShowTransMask(bool pShow)
        {
            if (mShowTransMaskCoroutine != null)
            {
                StopCoroutine(mShowTransMaskCoroutine);
                mShowTransMaskCoroutine = null;
            }

            this.mAudioTransMaskRoot.SetActive(pShow);
            this.mAudioTransMaskRotate.SetActive(false);
            this.mRecordBtn.gameObject.SetActive(true);
            if (pShow)
            {
                mShowTransMaskCoroutine = StartCoroutine(this.IDelayShowTransMask());
            }
        }
        IEnumerator IDelayShowTransMask()
        {
            yield return new WaitForSeconds(0.3f);

            this.mAudioTransMaskRotate.SetActive(true);
            this.mRecordBtn.gameObject.SetActive(false);
        }

        public void HideAllRoot()
        {
            this.mStartRecordRoot.SetActive(false);
            this.mCanceRecordRoot.SetActive(false);
            this.ShowAudioFreqBandRoot(false);
        }

        private void ShowTipRoot()
        {
            this.mStartRecordRoot.SetActive(false);
            this.mCanceRecordRoot.SetActive(false);
        }

        public void StopRecordAudio()
        {
            mRecordAudioComponent?.StopRecord(EAudioRecordStop.ECancelRecordStop);
        }
        /// <summary>
        /// Each subscription here is removed again in OnDestroy; the panel starts with every root
        /// hidden.
        /// </summary>
        void Start()
        {
            this.mRecordBtn.OnPointerDownAction += this.OnPointerDown;
            this.mRecordBtn.OnPointerUpAction += this.OnPointerUp;
            this.mRecordBtn.OnDragAction += this.OnDrag;
            EventMachine.Register(CommonEventID.Event_StopRecordAudio, OnStopRecordAudio);
            EventMachine.Register(RecordAudioEventID.Event_RecordAudioCountDown, AudioRecordCountDown);

            BRIRERELControllerManager.Instance().GetNativeController().OnRequestMicroPhonePermissionCallback += this.OnRequestMicroPhonePermissionCallback;
            this.HideAllRoot();
            this.ShowTransTipsRoot(false);
            this.ShowTransMask(false);
        }

        void OnDestroy()
        {
            this.mRecordBtn.OnPointerDownAction -= this.OnPointerDown;
            this.mRecordBtn.OnPointerUpAction -= this.OnPointerUp;
            this.mRecordBtn.OnDragAction -= this.OnDrag;
            EventMachine.Unregister(CommonEventID.Event_StopRecordAudio, OnStopRecordAudio);
            EventMachine.Unregister(RecordAudioEventID.Event_RecordAudioCountDown, AudioRecordCountDown);
            BRIRERELControllerManager.Instance().GetNativeController().OnRequestMicroPhonePermissionCallback -= this.OnRequestMicroPhonePermissionCallback;

        }
         private void AudioRecordCountDown(params object[] args)
        {
            // args[0] is the boxed int sent by RecordAudioComponent's countdown, 9 down to 1.
            int nCountDown = (int)args[0];

            mStartCountDownText.text = string.Format("{0} {1}s", Languages.GetTextByKey("record_audio_time"), nCountDown);
            mCancelCountDownText.text = string.Format("{0} {1}s", Languages.GetTextByKey("record_audio_time"), nCountDown);
        }

        private void OnRequestMicroPhonePermissionCallback(bool allow)
        {
            Debug.Log("OnRequestMicroPhonePermissionCallback:" + allow);
            if (!allow)
            {
                InfoShow.ShowSelectPrompt(Languages.GetTextByKey("record_audio_permission_title"), () =>
                {
                    BRIRERELControllerManager.Instance().GetNativeController().OpenSettingsView(BRIRERELOpenAppSettingPage.AppDetailSetting);
                }, () => { }, Languages.GetTextByKey("record_audio_permission_set_button"), Languages.GetTextByKey("record_audio_permission_cancel_button"), "");
            }
        }

        /// <summary>
        /// Raised by the component for every stop kind; restores the default hint texts the
        /// countdown overwrote.
        /// </summary>
        private void OnStopRecordAudio(params object[] args)
        {
            mStartRecord = false;
            HideAllRoot();
            mStartCountDownText.text = Languages.GetTextByKey("record_audio_operate_recording");
            mCancelCountDownText.text = Languages.GetTextByKey("record_audio_operate_cancel");
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            Debug.Log("OnPointerDown");
            this.mPressDownPoint = eventData.position;

            if (this.mRecordAudioComponent != null)
            {
                // true asks the component to also write an Opus file; on failure mStartRecord
                // stays false and no recording UI appears.
                mStartRecord = this.mRecordAudioComponent.StartRecord(true);
                if (mStartRecord)
                {
                    this.ShowStartRecordRoot();
                }
            }

        }

        public void OnPointerUp(PointerEventData eventData)
        {
            Debug.Log("OnPointerUp");

            // A release beyond mCancelDistance cancels, so the component deletes the file;
            // StopRecord returns early when nothing was recording.
            if (Mathf.Abs(Vector2.Distance(eventData.position, this.mPressDownPoint)) > mCancelDistance)
            {
                this.mRecordAudioComponent?.StopRecord(EAudioRecordStop.ECancelRecordStop);
            }
            else
            {
                this.mRecordAudioComponent?.StopRecord(EAudioRecordStop.ENormalRecordStop);
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!mStartRecord)
            {
                return;
            }

            // Mirrors the release rule so the user sees which outcome letting go will have.
            if (Mathf.Abs(Vector2.Distance(eventData.position, this.mPressDownPoint)) > mCancelDistance)
            {
                this.ShowCancelRecordRoot();
            }
            else
            {
                this.ShowStartRecordRoot();
            }
        }

        public void SetAudioPanelShow(bool pShow)
        {
            mAudioPanelShow = pShow;
            if (!pShow)
            {
                // Moves the frequency band down to y -300 when the panel is closed and up to y -26
                // when it is open.
                mAudioFreqBandRoot.transform.localPosition = new Vector3(-138f, -300f, 0);
            }
            else
            {
                mAudioFreqBandRoot.transform.localPosition = new Vector3(-138f, -26f, 0);
            }
            mHideBg.SetActive(!pShow);
            mOpenBg.SetActive(pShow);
        }

        private void OnApplicationFocus(bool focus)
        {
            if (!focus)
            {
                // Focus loss discards any recording in progress as a cancel.
                this.mRecordAudioComponent?.StopRecord(EAudioRecordStop.ECancelRecordStop);
                Debug.Log("应用失去焦点");
            }
            else
            {
                Debug.Log("应用获取焦点");
            }
        }


    }
}
