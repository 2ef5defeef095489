/*
 * Unity panel that records voice clips, keeps them as files under Common.DataPath +
 * "RecordAudio/", and sends them to a connected device for playback. Awake registers event
 * handlers, builds the list from the files on disk, and listens for device playback reports. Every
 * status change goes through the MGlobalAudioItemStatus setter, which broadcasts the status with
 * mPlaySoundID so OnAudioItemStateChange can mark the matching list items. A press on the record
 * button either opens the message panel (quick release) or hands the press to RecordAudioControl
 * (held past 0.2 s). When a recording stops, the file is transferred and then played. Playing from
 * the list tries to play first and transfers the file only if that fails. A separate path decodes
 * length-prefixed Opus packets on a worker thread into an AudioClip for local playback.
 */
using Base.CONTROL;
using COMMON;
using Concentus.Structs;
using BRIREREL;
using BRIREREL.Foundations;
using Module.MediaLibrary;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace RecordAudio
{
    /// <summary>
    /// Holds the list of recordings, the selected index, and the ID of the sound last sent to the
    /// device. These three pieces of state are shared by the input, playback and status handlers
    /// below.
    /// </summary>
    public class RecordAudioPanel : MonoBehaviour
    {
        /// <summary>
        /// Samples per Opus frame, used for both encoding and decoding: 960 samples at 48000 Hz is
        /// 20 ms of audio.
        /// </summary>
        public static int mFrameSize = 960;
        public static int mSamplingRate = 48000;
        /// <summary>
        /// Passed to RecordAudioComponent.Init together with the sampling rate, frame size and
        /// maximum record time.
        /// </summary>
        public static int mBitRate = 12000;
        public static int mMaxRecordTime = 60;
        /// <summary>
        /// AddItem keeps at most mMaxMsgLength + 1 list entries, because the fixed "1_1" entry is
        /// counted as well.
        /// </summary>
        public static int mMaxMsgLength = 10;
        /// <summary>
        /// Shared file ID for recordings made while the message panel is hidden. Those files are
        /// deleted after transfer, so they all reuse this one ID.
        /// </summary>
        public static uint mConstFileID = 65536;   //1+e4=2^16

        public DragProxy mRecordAudioBtn;                //录制按钮
        public Button mCloseRecordAudioBtn;                //收起按钮
        /// <summary>
        /// Activated and set to the "Playing" state while any item is playing or looping, and
        /// deactivated for every other status.
        /// </summary>
        public Animator mAudioPlayAnim;
        public GameObject mRecordAudioMsgPanel;            //左侧的录制面板
        public GameObject mRecodeAudioGuideTipsRoot;            //长按录制的引导提示root
        public Text mRecodeAudioGuideTipText;            //长按录制的引导提示
        public DragPopItem mScrollRectDragProxy;            //声音消息区域的拖动代理，隐藏/显示录制按钮用
        public ScrollRect mScrollRect;                    //声音消息区域的scrollRect
        public AudioSource mPlayAudioSource;            //播放声音的Audio source
        public LoopScrollRect mLoopScrollRect;            //loopscrollrect用于优化声音消息
        public GameObject mAudioMsgEmptyTips;            //声音消息为空的提示
        public RectTransform mScrollRectBg;                //scroolRect的背景面板
        public GameObject mPopBtnRoot;                    //录制按钮被挤压后pop的root
        public GameObject mPopBtnPosRoot;                //录制按钮被挤压后pop的root
        public RecordAudioControl mRecordAudioControl;            //录制控件

        public RecordAudioComponent mRecordAudioComponent;            //录制声音的组件

        /// <summary>
        /// Sorted by fileID in descending order after every AddItem. Scroll cells and play events
        /// refer to entries by their position in this list.
        /// </summary>
        private List<RecordAudioItemData> mAudioRecordItemList;
        /// <summary>
        /// -1 means nothing is selected. In that case GetFileIDByIndex falls back to the current
        /// time in seconds as the ID.
        /// </summary>
        int mSelectItemIndex = -1;
        /// <summary>
        /// Connection controller chosen in Awake. The record button and the analytics page type
        /// both depend on it.
        /// </summary>
        private IControl mControl;

        private Coroutine mDelayHideGuideTipsCoroutine;            //延时消失计时器

        /// <summary>
        /// Stored on pointer down so LongPress can pass the original press to RecordAudioControl
        /// after the 0.2 s delay.
        /// </summary>
        private PointerEventData mPressPointerEventData;
        private Boolean isStartRecordPress = false;                                    //是否开始长按检测
        /// <summary>
        /// ID of the sound most recently sent for playback. The device status listener compares
        /// reports against it, and the status setter broadcasts it, so it must be set before the
        /// status changes.
        /// </summary>
        private UInt32 mPlaySoundID;

        /// <summary>
        /// Write this only through MGlobalAudioItemStatus; assigning the field directly would skip
        /// the state-change broadcast.
        /// </summary>
        private EAudioItemStatus mGlobalAudioItemStatus;

        /// <summary>
        /// Filled by the decode thread with one short[] per Opus frame. StartDecode clears it
        /// before each run.
        /// </summary>
        private List<short[]> DecodeAudioList;
        private Coroutine mIAudioPlayStatusCheck;

        /// <summary>
        /// Created lazily on the first decoded frame, as a mono decoder at mSamplingRate.
        /// </summary>
        private OpusDecoder mOpusDecoder = null;
        /// <summary>
        /// Shared playback status. Each assignment sends ERecordAudioItemStateChange carrying
        /// (mPlaySoundID, status), which this panel also receives in OnAudioItemStateChange.
        /// </summary>
        public EAudioItemStatus MGlobalAudioItemStatus
        {
            get
            {
                return mGlobalAudioItemStatus;
            }
            set
            {
                Debug.Log("EAudioItemStatus--------------->");
                mGlobalAudioItemStatus = value;
                EventMachine.SendEvent(RecordAudioEventID.ERecordAudioItemStateChange, mPlaySoundID, mGlobalAudioItemStatus);
            }
            
        }
        /// <summary>
        /// Serializes decode threads so two runs do not fill DecodeAudioList or use the decoder at
        /// the same time.
        /// </summary>
        private object Decodelock = new object();

        /// <summary>
        /// 初始化scrollrect
        /// </summary>
        void Awake()
        {
            //适应iphonex刘海
            Vector2 anchoredPosition = transform.GetComponent<RectTransform>().anchoredPosition;
            // Shifts the panel left by the notch height. SetPositionHeight applies the same shift
            // again.
            transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(anchoredPosition.x - GlobeValue.NotchHeight, anchoredPosition.y);
            // Each of these registrations is undone in OnDestroy with the same handler.
            EventMachine.Register(CommonEventID.Event_PlayRecordAudio, ClickPlayRecordAudio);
            EventMachine.Register(CommonEventID.Event_StartRecordAudio, StartRecordAudio);
            EventMachine.Register(CommonEventID.Event_StopRecordAudio, StopRecordAudio);
            EventMachine.Register(RecordAudioEventID.ERecordAudioItemStateChange, OnAudioItemStateChange);

            EventMachine.Register(Module.Tutorial.TutorialEventID.CloseButtonClick, OnCloseButtonClick);

            mRecordAudioBtn.OnPointerDownAction += OnPointerDown;
            mRecordAudioBtn.OnPointerUpAction += OnPointerUp;
            mRecordAudioBtn.OnDragAction += OnDrag;
            mScrollRectDragProxy.OnDragAction += OnDragTest;

            // Must run before OnRobotConnect below, because that handler walks
            // mAudioRecordItemList, which InitView creates.
            InitView();

            // The simulator uses the WIFI control and a device uses USB. OnDestroy looks up the
            // control by the same rule to remove the listener.
            mControl = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.WIFI : ConnectMode.USB);
            mControl.AddListener(BRIRERELKeys.IsConnected, OnRobotConnect, this);
            // Applies the current connection state once at start-up. When disconnected, this
            // closes the panel and resets every item.
            OnRobotConnect(mControl.IsConnect());

            // Device playback reports move the status in two ways. EPlaying becomes ENormal once
            // the current sound reports not playing. ENormal becomes EPlaying when the current
            // sound reports playing with progress of at least 1. EPlayLooping and ETransing are
            // not changed here.
            BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.MediaFilePlaybackStatus, this, (BRIRERELResult result) =>
            {
                if (result.Succeeded)
                {
                    BRIRERELPlaySoundStatusParamValue playStatus = result.Value as BRIRERELPlaySoundStatusParamValue;
                    if (MGlobalAudioItemStatus == EAudioItemStatus.EPlaying)
                    {
                        if (playStatus.SoundID == mPlaySoundID && playStatus.IsPlaying == false)
                        {
                            MGlobalAudioItemStatus = EAudioItemStatus.ENormal;
                        }
                    }
                    else if (MGlobalAudioItemStatus == EAudioItemStatus.ENormal)
                    {
                        if (playStatus.SoundID == mPlaySoundID && playStatus.IsPlaying == true && playStatus.PlayProgress >= 1)
                        {
                            MGlobalAudioItemStatus = EAudioItemStatus.EPlaying;
                        }
                    }
                }
            }, true);
        }

        private void InitView()
        {
            // The list is rebuilt from disk each time the panel is created; nothing else persists
            // it.
            mAudioRecordItemList = new List<RecordAudioItemData>();
            string path = Common.DataPath + "RecordAudio/";
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            // Fixed entry whose name parses to file ID 1 and time 1. The descending sort places it
            // last whenever the real files have IDs above 1.
            AddItem("1_1");

            string[] fileNames = Directory.GetFiles(path);
            Debug.Log("Awake:Length:" + fileNames.Length);
            for (int i = 0; i < fileNames.Length; i++)
            {
                // Any path containing "temp" is skipped, so in-progress or scratch files stay out
                // of the list.
                if (!fileNames[i].Contains("temp"))
                {
                    AddItem(fileNames[i]);
                }
            }
            // Starts collapsed, with only the record button visible.
            mRecordAudioMsgPanel.SetActive(false);
            mRecordAudioBtn.gameObject.SetActive(true);
            mRecordAudioComponent.Init(mSamplingRate, mBitRate, mFrameSize, mMaxRecordTime);
            mRecordAudioControl.SetAudioPanelShow(false);
            mRecodeAudioGuideTipsRoot.SetActive(false);
        }


        /// <summary>
        /// Dragging the message list hides the popped-out button root.
        /// </summary>
        private void OnDragTest(PointerEventData eventData)
        {
            mPopBtnRoot.SetActive(false);
        }

        void OnDestroy()
        {
            EventMachine.Unregister(CommonEventID.Event_PlayRecordAudio, ClickPlayRecordAudio);
            EventMachine.Unregister(CommonEventID.Event_StartRecordAudio, StartRecordAudio);
            EventMachine.Unregister(CommonEventID.Event_StopRecordAudio, StopRecordAudio);
            EventMachine.Unregister(RecordAudioEventID.ERecordAudioItemStateChange, OnAudioItemStateChange);

            EventMachine.Unregister(Module.Tutorial.TutorialEventID.CloseButtonClick, OnCloseButtonClick);
            mRecordAudioBtn.OnPointerDownAction -= OnPointerDown;
            mRecordAudioBtn.OnPointerUpAction -= OnPointerUp;
            mRecordAudioBtn.OnDragAction -= OnDrag;
            mScrollRectDragProxy.OnDragAction -= OnDragTest;
            BRIRERELServiceManager.Instance.Command.StopListening(this);
            ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.WIFI : ConnectMode.USB).RemoveListener(BRIRERELKeys.IsConnected, OnRobotConnect, this);
            // Asks the device to stop the sound last sent from this panel.
            StopSoundFile(mPlaySoundID);
        }
        /// <summary>
        /// Each call subtracts NotchHeight from the current x again, on top of the shift Awake
        /// applied, and sets y to pHeight.
        /// </summary>
        public void SetPositionHeight(int pHeight)
        {
            Vector2 anchoredPosition = transform.GetComponent<RectTransform>().anchoredPosition;
            transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(anchoredPosition.x - GlobeValue.NotchHeight, pHeight);
        }
        /// <summary>
        /// Keeps x unchanged and sets only y.
        /// </summary>
        public void SetPositionHeightOnly(int pHeight)
        {
            Vector2 anchoredPosition = transform.GetComponent<RectTransform>().anchoredPosition;
            transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(anchoredPosition.x, pHeight);
        }

        /// <summary>
        /// 关闭观察模式
        /// </summary>
        private void OnCloseButtonClick(params object[] args)
        {
            // The long-press tip appears only while its counter is 0. Counting it here (or in
            // LongPress) keeps it from showing again.
            bool hasShowGuide = false;
            Debug.Log("...AudioRecordLongPressGuide:" + StatisticManager.GetStatisticValue(StatisticType.AudioRecordLongPressGuide) + "...AudioRecordClickGuide:" + StatisticManager.GetStatisticValue(StatisticType.AudioRecordClickGuide));
            if (StatisticManager.GetStatisticValue(StatisticType.AudioRecordLongPressGuide) == 0)
            {
                StatisticManager.Count(StatisticType.AudioRecordLongPressGuide);
                mRecodeAudioGuideTipsRoot.SetActive(true);
                mRecodeAudioGuideTipText.text = Languages.GetTextByKey("record_audio_long_press_tips");
                hasShowGuide = true;
            }
            if (hasShowGuide)
            {
                // The tip hides itself after 5 s unless LongPress or OnClick stops this coroutine
                // first.
                mDelayHideGuideTipsCoroutine = StartCoroutine(IDelayHideGuideTips());
            }
        }

        private void OnRobotConnect(params System.Object[] args)
        {
            // args[0] is the connection flag as a bool.
            bool connect = (bool)args[0];
            if (!connect)
            {
                // On disconnect, the shared status, the panel and each item's status are reset
                // locally. No stop request is sent.
                MGlobalAudioItemStatus = EAudioItemStatus.ENormal;
                ClickCloseBtn();
                for (int i = 0; i < mAudioRecordItemList.Count; i++)
                {
                    mAudioRecordItemList[i].status = EAudioItemStatus.ENormal;
                }
                return;
            }
            // On connect, stops whatever the selected item has on the device. With no selection,
            // the ID is the current time in seconds.
            StopSoundFile(GetFileIDByIndex(mSelectItemIndex));
        }

        /// <summary>
        /// 延时自动消失
        /// </summary>
        /// <returns></returns>
        private IEnumerator IDelayHideGuideTips()
        {
            // Rebuilds the tip layout immediately so the new text is sized before it shows.
            LayoutRebuilder.ForceRebuildLayoutImmediate(mRecodeAudioGuideTipText.transform.parent.GetComponent<RectTransform>());
            yield return new WaitForSeconds(5);
            mRecodeAudioGuideTipsRoot.SetActive(false);
        }

        private void OnAudioItemStateChange(params object[] args)
        {
            // args[0] is a UInt32 file ID and args[1] is the new status. Items with that ID get
            // the status and every other item is reset to ENormal.
            UInt32 fileID = (UInt32)args[0];
            EAudioItemStatus state = (EAudioItemStatus)args[1];
            for (int i = 0; i < mAudioRecordItemList.Count; i++)
            {
                if (mAudioRecordItemList[i].fileID == fileID)
                {
                    mAudioRecordItemList[i].status = state;
                }
                else
                {
                    mAudioRecordItemList[i].status = EAudioItemStatus.ENormal;
                }
            }
            if (state == EAudioItemStatus.EPlaying || state == EAudioItemStatus.EPlayLooping)
            {
                mAudioPlayAnim.gameObject.SetActive(true);
                // Play is called only when the Animator is active in the hierarchy, for example
                // when the panel itself is not hidden.
                if (mAudioPlayAnim.gameObject.activeInHierarchy)
                    mAudioPlayAnim.Play("Playing");
            }
            else
            {
                mAudioPlayAnim.gameObject.SetActive(false);
            }
        }

        private void OnEnable()
        {
            // Gives the scroll view's InitOnStart the current item count each time the panel is
            // enabled.
            transform.Find("Root/AudioMsgPanel/Left/ScrollView").GetComponent<InitOnStart>().totalCount = mAudioRecordItemList.Count;
        }

        private void OnDisable()
        {
            // Disabling stops local playback and every coroutine, including a pending long-press
            // check and the tip timer. It also clears the press flag and stops any recording in
            // progress.
            StopAudioSource();
            StopAllCoroutines();
            isStartRecordPress = false;
            mRecordAudioControl.StopRecordAudio();
        }
        /// <summary>
        /// 录制按钮按下
        /// </summary>
        /// <param name="eventData"></param>
        public void OnPointerDown(PointerEventData eventData)
        {
            // Without a device connection, the press only shows a warning and neither click nor
            // long press can start.
            if (!mControl.IsConnect())
            {
                Toast.MakeMessage(Languages.GetTextByKey("single_device_not_connect"), ToastSheme.Warning);
                return;
            }
            mPressPointerEventData = eventData;
            isStartRecordPress = true;
            // LongPressBtn decides after 0.2 s whether this press is a long press.
            StartCoroutine(LongPressBtn());
        }

        /// <summary>
        /// 录制按钮松开
        /// </summary>
        /// <param name="eventData"></param>
        public void OnPointerUp(PointerEventData eventData)
        {
            // Cancels a pending LongPressBtn. This also stops the tip-hide timer and the
            // AudioSource play check, since it stops all coroutines on this component.
            StopAllCoroutines();
            // The flag is still true only if the button was released within 0.2 s, so the release
            // counts as a click that opens the panel.
            if (isStartRecordPress)
            {
                OnClick();
            }
            isStartRecordPress = false;
            // The control receives every release, so it can finish or cancel a recording it
            // started in LongPress.
            mRecordAudioControl.OnPointerUp(eventData);
        }

        /// <summary>
        /// 录制按钮拖动
        /// </summary>
        /// <param name="eventData"></param>
        public void OnDrag(PointerEventData eventData)
        {
            mRecordAudioControl.OnDrag(eventData);
        }

        /// <summary>
        /// 长按检测
        /// </summary>
        /// <returns></returns>
        private IEnumerator LongPressBtn()
        {
            // Long-press threshold: a press still held after 0.2 s starts recording.
            yield return new WaitForSeconds(0.2f);
            if (isStartRecordPress)
            {
                // Clearing the flag first makes the later OnPointerUp skip OnClick.
                isStartRecordPress = false;
                LongPress();
            }
        }

        /// <summary>
        /// 长按
        /// </summary>
        private void LongPress()
        {
            //播放按下动画（rotate）
            mRecordAudioControl.OnPointerDown(mPressPointerEventData);
            // Counting the long-press guide here stops OnCloseButtonClick from showing that tip
            // later.
            StatisticManager.Count(StatisticType.AudioRecordLongPressGuide);
            mRecodeAudioGuideTipsRoot.SetActive(false);
            if (mDelayHideGuideTipsCoroutine != null)
            {
                StopCoroutine(mDelayHideGuideTipsCoroutine);
            }
        }

        /// <summary>
        /// 打开消息面板
        /// </summary>
        private void OnClick()
        {
            mRecordAudioBtn.gameObject.SetActive(false);
            mRecordAudioMsgPanel.SetActive(true);
            mRecordAudioControl.SetAudioPanelShow(true);
            // Counting the click guide stops StopRecordAudio from showing the open-panel tip
            // later.
            StatisticManager.Count(StatisticType.AudioRecordClickGuide);
            mRecodeAudioGuideTipsRoot.SetActive(false);
            if (mDelayHideGuideTipsCoroutine != null)
            {
                StopCoroutine(mDelayHideGuideTipsCoroutine);
            }
            EventMachine.SendEvent(CommonEventID.Event_RecordAudio_OpenMsgPanel, true);
            if (MGlobalAudioItemStatus == EAudioItemStatus.EPlayLooping)
            {
                // Invoked by name after 0.01 s, once the panel is active. Renaming RollToLoopItem
                // would make this call quietly do nothing.
                Invoke("RollToLoopItem", 0.01f);
            }

        }

        public void OnLongPressItem(RecordAudioItem Item)
        {

        }

        public void OnDeleteAudioFile()
        {

        }
        /// <summary>
        /// Loops the selected item. The file name comes from mSelectItemIndex, and an index past
        /// the end yields the name "0".
        /// </summary>
        public void OnPlayLoopAudio()
        {
            mPopBtnRoot.SetActive(false);
            PlayRecordAudio(GetFileName(mSelectItemIndex), true);
        }

        /// <summary>
        /// Stops only the local AudioSource and its status coroutine. Playback on the device is not
        /// affected.
        /// </summary>
        private void StopAudioSource()
        {
            if (mIAudioPlayStatusCheck != null)
            {
                StopCoroutine(mIAudioPlayStatusCheck);
                mIAudioPlayStatusCheck = null;
            }
            if (mPlayAudioSource.isPlaying)
            {
                mPlayAudioSource.Stop();
            }
        }

        /// <summary>
        /// 发送声音文件的包
        /// </summary>
        /// <param name="pFilePath"></param>
        private void TransformSoundFile(String pFilePath, UInt32 pFileID, Action<Boolean> pCallBack)
        {
            // Sends the file to the device under pFileID. The callback receives only the success
            // flag.
            BRIRERELFileInfoParamValue fileInfo = new BRIRERELFileInfoParamValue();
            fileInfo.FilePath = pFilePath;
            fileInfo.FileID = pFileID;
            BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.MediaFilePlaybackTransformFile, fileInfo, (BRIRERELResult result) =>
            {
                pCallBack?.Invoke(result.Succeeded);
            });
        }
        /// <summary>
        /// 播放声音文件
        /// </summary>
        /// <param name="pFileID"></param>
        private void PlaySoundFile(UInt32 pFileID, Boolean pIsLoop, Action<Boolean> pCallBack)
        {
            BRIRERELPlaySoundCtrlParamValue pPlaySoundCtrl = new BRIRERELPlaySoundCtrlParamValue();
            pPlaySoundCtrl.SoundID = pFileID;
            // Playing uses ListMode. StopSoundFile sends the same play-control action with
            // SingleMode and no interval or count set.
            pPlaySoundCtrl.PlayMode = BRIRERELPlaySoundMode.ListMode;
            if (pIsLoop == true)
            {
                // Loop mode: interval 1 and PlayTimes 0. Single mode: interval 0 and PlayTimes 1.
                pPlaySoundCtrl.PlayInterval = 1;//播放次数间的间隔
                pPlaySoundCtrl.PlayTimes = 0;//0表示一直循环播放
            }
            else
            {
                pPlaySoundCtrl.PlayInterval = 0;//播放次数间的间隔
                pPlaySoundCtrl.PlayTimes = 1;//播放一次
            }
            BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.MediaFilePlaybackCtrlPlay, pPlaySoundCtrl, (BRIRERELResult result) =>
            {
                pCallBack?.Invoke(result.Succeeded);
            });
        }

        /// <summary>
        /// 停止播放声音文件
        /// </summary>
        /// <param name="pFileID"></param>
        private void StopSoundFile(UInt32 pFileID)
        {
            // Fire-and-forget: no callback is passed, so the result is not checked.
            BRIRERELPlaySoundCtrlParamValue pPlaySoundCtrl = new BRIRERELPlaySoundCtrlParamValue();
            pPlaySoundCtrl.SoundID = pFileID;
            pPlaySoundCtrl.PlayMode = BRIRERELPlaySoundMode.SingleMode;
            BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.MediaFilePlaybackCtrlPlay, pPlaySoundCtrl);
        }

        /// <summary>
        /// 获取文件目录名
        /// </summary>
        /// <returns></returns>
        public string GetFileName(int index)
        {
            // An index at or past the end returns "0", which GetFileID turns into the current time
            // in seconds. A negative index reaches the list indexer.
            if (index >= mAudioRecordItemList.Count)
                return "0";
            return mAudioRecordItemList[index].fileName;
        }

        /// <summary>
        /// 根据ID获取录制的item数据
        /// </summary>
        /// <param name="pIndex"></param>
        /// <returns></returns>
        public RecordAudioItemData GetRecordAudioItemDataByIndex(int index)
        {
            // Out-of-range indexes log a warning and return null, so callers must handle null.
            if (index < 0 || index >= mAudioRecordItemList.Count)
            {
                Debug.LogWarning("index < 0 || index > totalnum");
                return null;
            }
            return mAudioRecordItemList[index];
        }
        public int GetRecordItemListCount()
        {
            return mAudioRecordItemList.Count;
        }
        /// <summary>
        /// 根据序列获取文件的ID
        /// </summary>
        /// <param name="pIndex"></param>
        /// <returns></returns>
        private UInt32 GetFileIDByIndex(int pIndex)
        {
            // Out of range, including the -1 "no selection" value, falls back to the current Unix
            // time in seconds as the ID.
            if (pIndex < 0 || pIndex >= mAudioRecordItemList.Count)
            {
                Debug.LogWarning("index < 0 || index > totalnum");
                return (UInt32)BRIRERELHelper.TimeFrom1970InSeconds();
            }
            return mAudioRecordItemList[pIndex].fileID;
        }

        /// <summary>
        /// 根据文件路径获取文件ID
        /// </summary>
        /// <returns></returns>
        private UInt32 GetFileID(string filePath)
        {
            // The ID is the digits before the first '_' in the last path segment; "dir/123_7"
            // gives 123. With no '_', a leading '_' or a trailing '_', the ID is the current time
            // in seconds. A TryParse failure leaves 0.
            UInt32 fileID;
            string filename = filePath.Replace('\\', '/');
            filename = filename.Substring(filename.LastIndexOf('/') + 1);
            int indexId = filename.IndexOf('_');

            if (indexId <= 0 || indexId + 1 >= filename.Length)
            {
                fileID = (UInt32)BRIRERELHelper.TimeFrom1970InSeconds();
            }
            else
            {
                UInt32.TryParse(filename.Substring(0, indexId), out fileID);
            }
            return fileID;
        }

        /// <summary>
        /// Returns the number after the first '_' in the name between the last '/' and the last
        /// '.', so "dir/123_7.x" gives 7. Anything missing or not numeric gives 1.
        /// </summary>
        private int GetTimeFromFileName(String filename)
        {
            String Simplyfilename = filename.Replace('\\', '/');
            int indexLeft = Simplyfilename.LastIndexOf('/');
            int indexRight = Simplyfilename.LastIndexOf('.');
            // Without a '.' after the last '/', the whole path is kept and the '_' search below
            // runs on it.
            if (indexRight - indexLeft - 1 > 0)
            {
                Simplyfilename = Simplyfilename.Substring(indexLeft + 1, indexRight - indexLeft - 1);
            }


            int ret = 1;
            int indexId = Simplyfilename.IndexOf('_');

            if (indexId <= 0 || indexId + 1 >= Simplyfilename.Length)
            {
                ret = 1;
            }
            else
            {
                if (!int.TryParse(Simplyfilename.Substring(indexId + 1), out ret))
                {
                    ret = 1;
                }
            }
            return ret;

        }
        /// <summary>
        /// 在LoopScrollRect中添加一条录制声音消息
        /// </summary>
        private void AddItem(string filePath)
        {
            // Adds an entry, re-sorts, resizes the background, trims the oldest file, then updates
            // scroll behaviour and cell count.
            UInt32 fileID = GetFileID(filePath);
            Debug.Log("fileID:" + fileID);
            RecordAudioItemData mGetItemData = new RecordAudioItemData(fileID, filePath, EAudioItemStatus.ENormal);
            mAudioRecordItemList.Add(mGetItemData);
            // Descending by fileID, so larger IDs come first and the "1_1" entry sinks to the end.
            mAudioRecordItemList.Sort((s1, s2) =>
            {
                return -s1.fileID.CompareTo(s2.fileID);
            });
            // Background height grows with the count: 400 for 0–1 entries, 430 for 2, 530 for 3
            // and 560 for 4 or more. The width stays 498.
            if (mAudioRecordItemList.Count <= 1)
            {
                mScrollRectBg.sizeDelta = new Vector2(498, 400);
            }
            else if (mAudioRecordItemList.Count == 2)
            {
                mScrollRectBg.sizeDelta = new Vector2(498, 430);
            }
            else if (mAudioRecordItemList.Count == 3)
            {
                mScrollRectBg.sizeDelta = new Vector2(498, 530);
            }
            else
            {
                mScrollRectBg.sizeDelta = new Vector2(498, 560);
            }

            // Past 11 entries, the second-to-last entry and its file are removed. With 12 entries,
            // index 10 is deleted and the "1_1" entry at index 11 stays.
            if (mAudioRecordItemList.Count > mMaxMsgLength + 1)
            {
                File.Delete(mAudioRecordItemList[mAudioRecordItemList.Count - 2].fileName);
                mAudioRecordItemList.RemoveAt(mAudioRecordItemList.Count - 2);
            }

            if (mAudioRecordItemList.Count > 2)
            {
                // More than two entries scroll elastically; fewer are clamped in place.
                mLoopScrollRect.movementType = LoopScrollRect.MovementType.Elastic;
            }
            else
            {
                mLoopScrollRect.movementType = LoopScrollRect.MovementType.Clamped;
            }
            mLoopScrollRect.totalCount = mAudioRecordItemList.Count;
        }

        /// <summary>
        /// 收起声音消息框
        /// </summary>
        public void ClickCloseBtn()
        {
            // Collapses the panel, stops any recording and tells listeners the message panel is
            // closed.
            mRecordAudioControl.HideAllRoot();
            mRecordAudioControl.SetAudioPanelShow(false);
            mRecordAudioControl.StopRecordAudio();
            mRecordAudioBtn.gameObject.SetActive(true);
            mRecordAudioMsgPanel.SetActive(false);
            EventMachine.SendEvent(CommonEventID.Event_RecordAudio_OpenMsgPanel, false);
        }
        #region 声音控制器

        /// <summary>
        /// 滚动条滚到底
        /// </summary>
        /// <returns></returns>
        private void SetToBottom()
        {
            Debug.Log("SetToBottom");
            // Cells are refilled only while the message panel is showing.
            if (mRecordAudioMsgPanel.activeSelf)
            {
                mLoopScrollRect.RefillCells();
            }
        }

        /// <summary>
        /// 滚动到循环播放的item
        /// </summary>
        private void RollToLoopItem()
        {
            Debug.Log("RollToLoopItem");
            if (mRecordAudioMsgPanel.activeSelf)
            {
                // Index 0 scrolls to 0, index totalCount - 2 scrolls two cells back, and any other
                // index scrolls one back. For example, with 6 cells and 4 selected, the scroll
                // goes to cell 2.
                if (mSelectItemIndex == 0)
                {
                    mLoopScrollRect.SrollToCell(mSelectItemIndex, 100000);
                }
                else if (mSelectItemIndex == (mLoopScrollRect.totalCount - 2))
                {
                    mLoopScrollRect.SrollToCell(mSelectItemIndex - 2, 100000);
                }
                else
                {
                    mLoopScrollRect.SrollToCell(mSelectItemIndex - 1, 100000);
                }
            }
        }
        #endregion

        #region 声音控制
        /// <summary>
        /// 开始录制
        /// </summary>
        /// <param name="args"></param>
        private void StartRecordAudio(params object[] args)
        {
            // Starting a recording stops only the local AudioSource playback.
            StopAudioSource();
        }

        /// <summary>
        /// 停止录制
        /// </summary>
        private void StopRecordAudio(params object[] args)
        {
            // args[0] is the stop reason. args[1], the recorded file path, is read only for normal
            // and max-length stops.
            EAudioRecordStop recordAudioStopType = (EAudioRecordStop)args[0];
            if (recordAudioStopType == EAudioRecordStop.ENormalRecordStop || recordAudioStopType == EAudioRecordStop.EMaxRecordStop)
            {
                String filename = (String)args[1];

                Dictionary<string, string> paramDic = new Dictionary<string, string>();
                paramDic.Add("type", mControl.GetCurrState() == BRIRERELAppPage.App_BattlePage ? "solo" : "battle");
                //如果是录制面板显示时触发的，是"start_record_in_panel",如果直接长按按钮触发的，是"start_record_direct"
                paramDic.Add("label", mRecordAudioMsgPanel.activeSelf ? "start_record_in_panel" : "start_record_direct");

                //路径最后/后面的到.之间的内容,如果有的话就是ename,没有得到的是1
                paramDic.Add("data", GetTimeFromFileName(filename).ToString());
                EventMachine.SendEvent(CommonEventID.Event_AnalyticEventWithDict, "rm_app_record_audio", paramDic);

                // From here the file is sent to the device and then played once. The status moves
                // from ETransing to EPlaying or ENormal.
                MGlobalAudioItemStatus = EAudioItemStatus.ETransing;
                UInt32 fileid = GetFileID(filename);
                // With the panel open, the ID comes from the file name and a mask covers the list.
                // With it closed, the shared mConstFileID is used and a tip is shown instead.
                if (mRecordAudioMsgPanel.activeSelf)
                {
                    mRecordAudioControl.ShowTransMask(true);
                }
                else
                {
                    fileid = mConstFileID;
                    mRecordAudioControl.ShowTransTipsRoot(true);
                }
                mPlaySoundID = fileid;
                TransformSoundFile(filename, fileid, (Boolean isTransSucceded) =>
                {
                    Debug.Log("传输返回:" + isTransSucceded);
                    // The panel state is read again when the transfer returns. The file is added
                    // to the list if the panel is open, and otherwise deleted whether or not the
                    // transfer succeeded.
                    if (mRecordAudioMsgPanel.activeSelf)
                    {
                        AddItem(filename);
                        // Invoked by name after 0.05 s so the list refills after the new item is
                        // added.
                        Invoke("SetToBottom", 0.05f);
                    }
                    else
                    {
                        File.Delete(filename);
                    }
                    if (isTransSucceded)
                    {
                        PlaySoundFile(fileid, false, (Boolean isPlaySucceded) =>
                        {
                            // EPlaying is set before the result is known, then corrected to
                            // ENormal if play failed.
                            MGlobalAudioItemStatus = EAudioItemStatus.EPlaying;
                            mRecordAudioControl.ShowTransTipsRoot(false);
                            mRecordAudioControl.ShowTransMask(false);
                            Debug.Log("播放返回:" + isPlaySucceded);
                            if (isPlaySucceded)
                            {
                                MGlobalAudioItemStatus = EAudioItemStatus.EPlaying;
                                HandheldVibrate.CreateVibrateLevel1();
                            }
                            else
                            {
                                MGlobalAudioItemStatus = EAudioItemStatus.ENormal;
                            }
                        });
                    }
                    else
                    {
                        mRecordAudioControl.ShowTransTipsRoot(false);
                        mRecordAudioControl.ShowTransMask(false);
                        MGlobalAudioItemStatus = EAudioItemStatus.ENormal;
                        Toast.MakeMessage(Languages.GetTextByKey("record_audio_send_fail"), ToastSheme.Warning);
                    }
                    // The open-panel tip shows only after the first recording, while the
                    // click-guide counter is still 0.
                    if (StatisticManager.GetStatisticValue(StatisticType.AudioRecordClickGuide) == 0)
                    {
                        StatisticManager.Count(StatisticType.AudioRecordClickGuide);
                        mRecodeAudioGuideTipsRoot.SetActive(true);
                        mRecodeAudioGuideTipText.text = Languages.GetTextByKey("record_audio_open_panel_tips");
                        mDelayHideGuideTipsCoroutine = StartCoroutine(IDelayHideGuideTips());
                    }
                });

            }
            else
            {
                Debug.Log("取消录制");
                // Only the too-short stop gets a message; other cancel reasons are silent.
                if (recordAudioStopType == EAudioRecordStop.EMinRecordStop)
                {
                    Toast.MakeMessage(Languages.GetTextByKey("record_audio_length_limit"), ToastSheme.Warning);
                }
            }


        }

        private void ClickPlayRecordAudio(params object[] args)
        {
            // args[0] is the list index and args[1] is whether to loop.
            int index = (int)args[0];
            bool isLoop = (bool)args[1];
            StopAudioSource();
            // Tapping the playing item again in the same mode stops it. A mode change or another
            // item starts playback instead.
            if (index == mSelectItemIndex && MGlobalAudioItemStatus == EAudioItemStatus.EPlaying && isLoop == false)
            {
                Debug.Log("停止播放");
                MGlobalAudioItemStatus = EAudioItemStatus.ENormal;
                StopSoundFile(GetFileIDByIndex(index));
            }
            else if (index == mSelectItemIndex && MGlobalAudioItemStatus == EAudioItemStatus.EPlayLooping && isLoop)
            {
                Debug.Log("停止播放");
                MGlobalAudioItemStatus = EAudioItemStatus.ENormal;
                StopSoundFile(GetFileIDByIndex(index));
            }
            else
            {
                Dictionary<string, string> paramDic = new Dictionary<string, string>();
                paramDic.Add("type", mControl.GetCurrState() == BRIRERELAppPage.App_BattlePage ? "solo" : "battle");
                paramDic.Add("label", "start_play_in_list");
                //路径最后/后面的到.之间的内容,如果有的话就是ename,没有得到的是1
                paramDic.Add("data", GetTimeFromFileName(GetFileName(index)).ToString());
                EventMachine.SendEvent(CommonEventID.Event_AnalyticEventWithDict, "rm_app_record_audio", paramDic);
                paramDic = new Dictionary<string, string>();
                paramDic.Add("type", isLoop ? "loopPlay" : "singlePlay");
                EventMachine.SendEvent(CommonEventID.Event_AnalyticEventWithDict, "rm_app_record_audio_play", paramDic);
                // The selection is stored before playing, so RollToLoopItem and OnRobotConnect use
                // this item.
                mSelectItemIndex = index;
                PlayRecordAudio(GetFileName(index), isLoop);
            }
        }

        private void PlayRecordAudio(String filename, bool isLoop)
        {
            if (string.IsNullOrEmpty(filename))
            {
                return;
            }
            StopAudioSource();
            // The device ID is derived from the file name, so list playback uses the same ID that
            // a recording with the panel open was transferred under.
            UInt32 fileid = GetFileID(filename);
            mPlaySoundID = fileid;
            // Resetting to ENormal first broadcasts with the new ID, which clears the marks on
            // every other item.
            MGlobalAudioItemStatus = EAudioItemStatus.ENormal;
            PlaySoundFile(fileid, isLoop, (Boolean isPlaySucceded) =>
            {
                Debug.Log("播放返回:" + isPlaySucceded);
                if (isPlaySucceded)
                {
                    if (isLoop)
                    {
                        MGlobalAudioItemStatus = EAudioItemStatus.EPlayLooping;
                    }
                    else
                    {
                        MGlobalAudioItemStatus = EAudioItemStatus.EPlaying;
                    }
                }
                else
                {
                    // A failed play triggers one transfer of the file followed by one retry of the
                    // play.
                    MGlobalAudioItemStatus = EAudioItemStatus.ETransing;
                    mRecordAudioControl.ShowTransMask(true);
                    TransformSoundFile(filename, fileid, (Boolean isTransSucceded) =>
                    {
                        Debug.Log("传输返回:" + isTransSucceded);
                        if (isTransSucceded)
                        {
                            PlaySoundFile(fileid, isLoop, (Boolean isPlaySucceded1) =>
                            {
                                mRecordAudioControl.ShowTransMask(false);
                                Debug.Log("播放返回:" + isPlaySucceded1);
                                if (isPlaySucceded1)
                                {
                                    if (isLoop)
                                    {
                                        MGlobalAudioItemStatus = EAudioItemStatus.EPlayLooping;
                                    }
                                    else
                                    {
                                        MGlobalAudioItemStatus = EAudioItemStatus.EPlaying;
                                    }

                                }
                                else
                                {
                                    MGlobalAudioItemStatus = EAudioItemStatus.ENormal;
                                }
                            });
                        }
                        else
                        {
                            Toast.MakeMessage(Languages.GetTextByKey("record_audio_send_fail"), ToastSheme.Warning);
                            mRecordAudioControl.ShowTransMask(false);
                            MGlobalAudioItemStatus = EAudioItemStatus.ENormal;
                        }
                    });
                }
            });
        }

        private void StartDecode(String filename, bool isLoop = false)
        {
            Debug.Log("StartDecode");
            // The decoded-frame list is reused across runs and cleared before a new thread starts.
            if (DecodeAudioList == null)
            {
                DecodeAudioList = new List<short[]>();
            }
            else
            {
                DecodeAudioList.Clear();
            }
            Thread thread = new Thread(new ParameterizedThreadStart(StartDecodeThread));
            thread.Start(new DecodeParam(filename, isLoop));
        }

        /// <summary>
        /// Waits a frame after Play so isPlaying is already true, then polls until the AudioSource
        /// stops. A looping clip keeps it in this loop.
        /// </summary>
        IEnumerator AudioSourcePlayingChecke()
        {
            yield return null;
            while (mPlayAudioSource.isPlaying)
            {
                yield return new WaitForEndOfFrame();
            }
            MGlobalAudioItemStatus = EAudioItemStatus.ENormal;
        }

        /// <summary>
        /// Each packet decodes into a fresh mFrameSize buffer, which is appended whole;
        /// decodeLength is not used.
        /// </summary>
        void DecodeOnFrame(byte[] compressedPacket, int lenght)
        {
            if (mOpusDecoder == null)
            {
                mOpusDecoder = new OpusDecoder(mSamplingRate, 1);
            }
            short[] outputBuffer = new short[mFrameSize];
            int decodeLength = mOpusDecoder.Decode(compressedPacket, 0, lenght, outputBuffer, 0, mFrameSize, false);
            DecodeAudioList.Add(outputBuffer);
        }

        /// <summary>
        /// File layout: repeated records of a 2-byte length, read with BytesToShort, followed by
        /// that many encoded bytes. Reading stops once fewer than 2 length bytes remain.
        /// </summary>
        void StartDecodeThread(System.Object oroccess)
        {
            DecodeParam proccess = (DecodeParam)oroccess;
            lock (Decodelock)
            {

                List<byte[]> encodeByteList = new List<byte[]>();
                var fileStream = new FileStream(proccess.path, FileMode.Open);

                byte[] dataLenght = new byte[2];
                while (true)
                {
                    int readLenght = fileStream.Read(dataLenght, 0, 2);
                    if (readLenght != 2)
                    {
                        break;
                    }
                    readLenght = RecordAudioComponent.BytesToShort(dataLenght);
                    byte[] data = new byte[readLenght];
                    fileStream.Read(data, 0, readLenght);
                    encodeByteList.Add(data);
                }
                fileStream.Close();
                foreach (var item in encodeByteList)
                {
                    DecodeOnFrame(item, item.Length);
                }
                // No decoded frames means no clip. The error toast is posted to the main thread
                // and the thread ends.
                if (DecodeAudioList.Count <= 0)
                {
                    ValnoRex.BRIRERELThreading.DispatchOnMainThread(() =>
                    {
                        Toast.MakeMessage("文件解析错误", ToastSheme.Warning);
                    });
                    return;
                }
                // Every frame contributes exactly mFrameSize samples. For example, 50 frames give
                // 48000 samples, which is 1 s at 48000 Hz.
                float[] clipdata = new float[mFrameSize * DecodeAudioList.Count];
                float[] splitdata = new float[mFrameSize];
                for (int i = 0; i < DecodeAudioList.Count; i++)
                {
                    RecordAudioComponent.ShortArrayToFloatArray(DecodeAudioList[i], (uint)DecodeAudioList[i].Length, ref splitdata);
                    Array.Copy(splitdata, 0, clipdata, i * mFrameSize, mFrameSize);
                }
                // AudioClip and AudioSource are touched only inside this main-thread dispatch.
                ValnoRex.BRIRERELThreading.DispatchOnMainThread(() =>
                {
                    // Mono clip at mSamplingRate, matching the decoder's single channel.
                    AudioClip audioClip = AudioClip.Create("temp", clipdata.Length, 1, mSamplingRate, false);
                    audioClip.SetData(clipdata, 0);
                    mPlayAudioSource.clip = audioClip;
                    mPlayAudioSource.loop = proccess.mode;
                    mPlayAudioSource.Play();
                    // Any earlier play-status check is stopped before a new one starts, so only
                    // one coroutine sets the status back to ENormal.
                    if (mIAudioPlayStatusCheck != null)
                    {
                        StopCoroutine(mIAudioPlayStatusCheck);
                        mIAudioPlayStatusCheck = null;
                    }
                    MGlobalAudioItemStatus = EAudioItemStatus.EPlaying;
                    mIAudioPlayStatusCheck = StartCoroutine(AudioSourcePlayingChecke());
                });
            }

        }

        /// <summary>
        /// Argument bundle for the decode thread. mode holds the loop flag that is applied to the
        /// AudioSource.
        /// </summary>
        class DecodeParam
        {
            public string path;
            public bool mode;
            public DecodeParam(String filename, bool isLoop)
            {
                path = filename;
                mode = isLoop;
            }
        }

        #endregion
    }
}
