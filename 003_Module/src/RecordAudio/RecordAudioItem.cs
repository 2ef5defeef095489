/*
 * Shows one saved recording as a list cell and turns presses on it into play requests.
 * RecordAudioPanel supplies the data by index; the cell shows the length parsed from the file
 * name, and the panel's last index shows the message-limit text instead of a recording. A release
 * within 10 units vertically before 0.2 s sends a one-shot play event, while a 0.2 s hold goes to
 * the panel's long-press handler. State-change events give the matching cell playing or looping
 * visuals and reset the other bound cells to normal.
 */
using COMMON;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace RecordAudio
{
    /// <summary>
    /// Plain holder shared between the panel and the cells; SetStatus writes status back into it.
    /// </summary>
    public class RecordAudioItemData
    {
        public uint fileID;
        public string fileName;
        public EAudioItemStatus status;
        public RecordAudioItemData(uint pFileID, string pFileName,EAudioItemStatus pStatus)
        {
            this.fileID = pFileID;
            this.fileName = pFileName;
            this.status = pStatus;
        }
    }
    public class RecordAudioItem : Selectable,IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField]
        private RectTransform mBg;
        [SerializeField]
        private Text mAudioLength;
        [SerializeField]
        private Image mStatusImg;
        [SerializeField]
        private Image mPlayImg;
        [SerializeField]
        private GameObject mEmptyText;
        [SerializeField]
        private UISpriteAnimation mPlaySprite;

        private int mIndex = -1;
        private Color mStatusNormal = Color.white;
        /// <summary>
        /// Tint of the status image while looping.
        /// </summary>
        private Color mStatusLoop = new Color(25f/255f, 1, 1);
        private EAudioItemStatus mAudioItemStatus = EAudioItemStatus.ENormal;
        private bool isPress;
        private Vector2 mPressDownPoint;
        private RecordAudioItemData mRecordAudioItemData;

        protected override void Awake()
        {
            base.Awake();
            EventMachine.Register(RecordAudioEventID.ERecordAudioItemStateChange, OnAudioItemStateChange);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            EventMachine.Unregister(RecordAudioEventID.ERecordAudioItemStateChange, OnAudioItemStateChange);
        }
        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            Debug.Log("OnPointerDown");
            this.mPressDownPoint = eventData.position;
            // isPress is cleared either by the release or by the long-press timer, so a click and
            // a long press never both fire for one press.
            isPress = true;
            StartCoroutine(LongPressBtn());
        }

        //松开事件
        public override void OnPointerUp(PointerEventData eventData)
        {
            base.OnPointerUp(eventData);
            Debug.Log("OnPointerUp");
            // Cancels the long-press timer so it cannot fire after release.
            StopAllCoroutines();
            float mMovedDistance = eventData.position.y - this.mPressDownPoint.y;
            // Only vertical movement is measured, so a press that scrolls the list is not a click;
            // after a long press isPress is already false.
            if (isPress && Mathf.Abs(mMovedDistance) < 10)
            {
                OnClick();
            }           
            isPress = false;
        }

        IEnumerator LongPressBtn()
        {
            yield return new WaitForSeconds(0.2f);
            if (isPress)
            {
                isPress = false;
                LongPress();
            }
        }
        void LongPress()
        {
            Debug.Log("LongPress");
            RecordAudioPanel mRecordAudioControl = transform.GetComponentInParent<RecordAudioPanel>();
            if (mRecordAudioControl != null)
            {
                mRecordAudioControl.OnLongPressItem(this);
            }
        }

        private void OnClick()
        {
            Debug.Log("OnClick");
            // false requests one playback; OnClickLoopBtn sends true for looping.
            EventMachine.SendEvent(CommonEventID.Event_PlayRecordAudio, this.mIndex, false);
        }

        public void OnClickLoopBtn()
        {
            Debug.Log("OnClickLoopBtn");
            EventMachine.SendEvent(CommonEventID.Event_PlayRecordAudio, this.mIndex, true);
        }
        private void SetLength(int Length)
        {
            // e.g. 12 shows as 12".
            mAudioLength.text = Length + "\"";      
        }
        /// <summary>
        /// Reads the seconds after the first '_', e.g. "&lt;timestamp&gt;_12" gives 12. With no '_'
        /// or nothing after it the default 1 stays; a non-number such as "temp" makes TryParse set
        /// 0.
        /// </summary>
        private int GetTimeFromFileName(string filename)
        {
            int nTimeLen = 1;
            int nIndex = filename.IndexOf('_');
            if (nIndex > 0 && (nIndex + 1 < filename.Length))
            {
                int.TryParse(filename.Substring(nIndex + 1), out nTimeLen);
            }
            return nTimeLen;
        }
        /// <summary>
        /// Binds the cell to index idx; the panel's last index is a placeholder row that hides the
        /// background and shows the limit text with "XXX" replaced by
        /// RecordAudioPanel.mMaxMsgLength.
        /// </summary>
        private void ScrollCellIndex(int idx)
        {
            mIndex = idx;
            RecordAudioPanel mRecordAudioControl = transform.GetComponentInParent<RecordAudioPanel>();
            if (mRecordAudioControl != null)
            {
                mRecordAudioItemData = mRecordAudioControl.GetRecordAudioItemDataByIndex(mIndex);
                // When the panel has no data for this index, the previous file name and status
                // stay shown.
                if (mRecordAudioItemData != null)
                {
                    SetFileName(mRecordAudioItemData.fileName);
                    SetStatus(mRecordAudioItemData.status);
                }

                if (idx == mRecordAudioControl.GetRecordItemListCount() - 1)
                {                    
                    mBg.gameObject.SetActive(false);
                    Text mEmptyTextText = mEmptyText.GetComponent<Text>();
                    if (mEmptyTextText != null)
                    {
                        string mMsgLimit = Languages.GetTextByKey("record_audio_msg_limit").Replace("XXX", RecordAudioPanel.mMaxMsgLength.ToString());
                        mEmptyTextText.text = mMsgLimit;
                    }
                    mEmptyText.SetActive(true);
                }
                else
                {
                    mBg.gameObject.SetActive(true);
                    mEmptyText.SetActive(false);
                }
            }
        }

        private void SetFileName(string filename)
        {
            // 先将包含'\'的替换成'/'
            string NewFileName = filename.Replace('\\', '/');
            int nLastSlashIndex = NewFileName.LastIndexOf('/');
            int nLastDotIndex = NewFileName.LastIndexOf('.');
            // Takes the name between the last slash and the last dot, e.g.
            // "x/RecordAudio/<timestamp>_12.opus" gives "<timestamp>_12"; with no dot after the
            // last slash the length label is left unchanged.
            if (nLastDotIndex - nLastSlashIndex - 1 > 0)
            {
                NewFileName = NewFileName.Substring(nLastSlashIndex + 1, nLastDotIndex - nLastSlashIndex - 1);
                SetLength(GetTimeFromFileName(NewFileName));
            }
        }

        /// <summary>
        /// Resets to the idle look first, then applies the playing or looping look; the status is
        /// also stored in the shared data so a reused cell shows it again.
        /// </summary>
        private void SetStatus(EAudioItemStatus pStatus)
        {            
            mAudioItemStatus = pStatus;
            if(mRecordAudioItemData != null)
            {
                mRecordAudioItemData.status = pStatus;
            }
            this.mPlaySprite.gameObject.SetActive(false);
            this.mPlayImg.gameObject.SetActive(true);
            this.mPlaySprite.Stop();

            this.mStatusImg.color = mStatusNormal;
            switch (pStatus)
            {
                case EAudioItemStatus.EPlaying:
                    this.mPlaySprite.gameObject.SetActive(true);
                    this.mPlayImg.gameObject.SetActive(false);
                    this.mPlaySprite.Play();
                    break;
                case EAudioItemStatus.EPlayLooping:
                    this.mStatusImg.color = this.mStatusLoop;
                    this.mPlaySprite.gameObject.SetActive(true);
                    this.mPlayImg.gameObject.SetActive(false);
                    this.mPlaySprite.Play();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// args[0] is the file ID and args[1] the new status; a cell bound to another file drops to
        /// normal, so starting one playback clears the others. Cells without data are left alone.
        /// </summary>
        private void OnAudioItemStateChange(params object[] args)
        {
            uint mFileID = (uint)args[0];
            EAudioItemStatus mStaus = (EAudioItemStatus)args[1];

            if(mRecordAudioItemData != null)
            {
                if (mRecordAudioItemData.fileID == mFileID)
                {
                    Debug.Log("OnAudioItemStateChange:"+mFileID+" State:"+mStaus);
                    SetStatus(mStaus);
                }
                else
                {
                    SetStatus(EAudioItemStatus.ENormal);
                }
            }
        }

        public int GetIndex()
        {
            return this.mIndex;
        }
    }
}
