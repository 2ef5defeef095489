/*
 * Plays a video file in the detail view through a VideoPlayer in API-only mode, shown on a
 * RawImage, with a seek slider, play and pause buttons and a time readout while dragging.
 * LoadVideoFile sets the duration and slider range for each file; while isInit is false it also
 * wires the player, slider, button and drag callbacks. Full screen is driven by
 * Event_DetailFullScreen: true slides the slider below its rest position, and false slides it back
 * and starts a 3-second clock that goes full screen again if still playing. While playing, the
 * slider is advanced by elapsed frame time, not read from the player.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using System;
using COMMON;
using UnityEngineEx;
using Base.TOOL;
using DG.Tweening;
namespace Module.MediaLibrary
{
    public class VideoHandle : MonoBehaviour
    {

        [HideInInspector]
        public VideoPlayer _videoPlayer;
        private RawImage _rawImage;
        private bool isInit;
        private Slider _slider;
        private Button _playButton;
        private Button _pauseButton;
        private DragProxy _dragProxy;
        private Text dragTimeText;
        /// <summary>
        /// Length of the current file in seconds, also the slider's maxValue.
        /// </summary>
        private float totalVideoLength;
        /// <summary>
        /// Playback time added up in Update while isPlaying; time_Current is the value at which the
        /// slider was last moved forward.
        /// </summary>
        private float time_count;
        private float time_Current;
        /// <summary>
        /// Play state and button visibility saved on pointer down and restored on pointer up.
        /// </summary>
        private bool lastVideoStatus;
        private bool lastPlayButtonStatus;
        private bool lastPauseButtonStatus;
        private bool isPlaying;
        private float originSliderPosY;

        private void Awake()
        {
            _videoPlayer = transform.Find("VideoImage").GetComponent<VideoPlayer>();
            _rawImage = transform.Find("VideoImage/Image").GetComponent<RawImage>();
            _slider = transform.Find("Slider").GetComponent<Slider>();
            _dragProxy = transform.Find("Slider").GetComponent<DragProxy>();
            _playButton = transform.Find("VideoImage/PlayButton").GetComponent<Button>();
            _pauseButton = transform.Find("VideoImage/PauseButton").GetComponent<Button>();
            dragTimeText = transform.Find("VideoImage/DragTimeText/Text").GetComponent<Text>();

            _rawImage.GetComponent<RectTransform>().sizeDelta = Common.GetFPVSize(true);

            originSliderPosY = _slider.transform.position.y;

            // Registered in Awake and removed in OnDestroy, so full-screen events are handled even
            // while the object is disabled.
            EventMachine.Register(MediaLibraryEvent.Event_DetailFullScreen, OnDetailFullScreen);

        }
        private void OnEnable()
        {

        }
        private void OnDestroy()
        {
            EventMachine.Unregister(MediaLibraryEvent.Event_DetailFullScreen, OnDetailFullScreen);
        }
        private void Update()
        {
            if (_videoPlayer != null && isPlaying)
            {
                time_count += Time.deltaTime;
                // The slider moves in steps of at least 0.1 s, e.g. about every 6 frames at 60
                // fps. Each step fires onValueChanged, which updates the current-time text.
                if (time_count - time_Current >= 0.1f)
                {
                    _slider.value += (time_count - time_Current);
                    time_Current = time_count;
                }
            }
        }

        private void OnDisable()
        {

        }




        public void Reset()
        {
            // Does nothing until LoadVideoFile has wired the controls; otherwise it rewinds to 0,
            // shows the play button and pauses.
            if (isInit)
            {
                _slider.value = 0f;
                _slider.transform.Find("CurrentTimeText").GetComponent<Text>().text = string.Format("{0:D2}:{1:D2}", 0, 0);
                _playButton.gameObject.SetActive(true);
                _pauseButton.gameObject.SetActive(false);
                this._videoPlayer.time = 0;
                Pause();
            }
        }




        public void LoadVideoFile(MediaEntity entity, bool isFullScreen)
        {
            try
            {
                if (!global::System.IO.File.Exists(entity.filePathAndName))
                {
                    Debug.LogError("VideoHandle----->加载了一个不存在的视频文件:" + entity.filePathAndName);
                    return;
                }
                // In API-only mode the player only fills VideoPlayer.texture, which is why that
                // texture is put on the RawImage.
                _videoPlayer.renderMode = VideoRenderMode.APIOnly;

                // The image stays black, with the FG overlay shown, until prepareCompleted assigns
                // the decoded texture and sets white.
                _rawImage.color = Color.black;

                //切换为全屏显示
                if (isFullScreen)
                {
                    float height = _slider.GetComponent<RectTransform>().rect.height;
                    // Starts hidden by moving the slider down by its height plus 4 units, almost
                    // at once.
                    _slider.GetComponent<RectTransform>().DOAnchorPosY(-height - 4, 0.02f);
                }
                string filePath = entity.filePathAndName;
                totalVideoLength = entity.videoLength;

                transform.Find("VideoImage/FG").gameObject.SetActive(true);
                int second = entity.videoLength % 60;
                int min = (entity.videoLength / 60) % 60;
                _slider.transform.Find("TotalTimeText").GetComponent<Text>().text = string.Format("{0:D2}:{1:D2}", min, second);
                this._slider.maxValue = totalVideoLength;

                // Callbacks are wired only while isInit is false, so repeated loads of new files
                // reuse the same handlers.
                if (!isInit)
                {
                    isInit = true;
                    Rect rect = _rawImage.GetComponent<RectTransform>().rect;
                    this._videoPlayer.prepareCompleted += (VideoPlayer source) =>
                    {
                        Debug.Log("prepareCompleted: " + this._videoPlayer.frame);
                        Debug.Log("prepareCompleted: " + this._videoPlayer.frameCount);
                        Debug.Log("prepareCompleted: " + this._videoPlayer.frameRate);

                        transform.Find("VideoImage/FG").gameObject.SetActive(false);
                        _rawImage.texture = _videoPlayer.texture;
                        _rawImage.color = Color.white;
                    };
                    // At the end of the clip it rewinds, resets the controls and leaves full
                    // screen, so the slider and play button appear again.
                    this._videoPlayer.loopPointReached += (VideoPlayer source) =>
                    {
                        this._videoPlayer.Pause();
                        this._videoPlayer.time = 0;

                        Reset();
                        //点击了离开全屏
                        EventMachine.SendEvent(MediaLibraryEvent.Event_DetailFullScreen, false);
                    };
                    this._slider.onValueChanged.AddListener((float arg0) =>
                    {
                        UpdateTimeUI(arg0);
                    });
                    //play button event
                    _playButton.onClick.AddListener(() =>
                    {
                        this.Play();
                        this._playButton.gameObject.SetActive(false);

                        //点击了全屏
                        EventMachine.SendEvent(MediaLibraryEvent.Event_DetailFullScreen, true);
                    });
                    //pause button event
                    _pauseButton.onClick.AddListener(() =>
                    {
                        this.Pause();
                        this._pauseButton.gameObject.SetActive(false);
                        this._playButton.gameObject.SetActive(true);

                    });
                    //drag event
                    _dragProxy.OnPointerDownAction = (data) =>
                    {
                        lastVideoStatus = isPlaying;
                        this.Pause();
                        this._videoPlayer.time = (double)this._slider.value;

                        //暂停隐藏时钟
                        Singleton<ClockMachine>.It.DestroyClock("VideoHideKey" + this.gameObject.name);
                        dragTimeText.transform.parent.gameObject.SetActive(true);
                        int second = (int)_slider.value % 60;
                        int min = ((int)_slider.value / 60) % 60;
                        dragTimeText.text = string.Format("{0:D2}:{1:D2}", min, second);

                        //进度条处，暂时隐藏Play组件和Pause组件的激活状态
                        lastPlayButtonStatus = _playButton.gameObject.activeInHierarchy;
                        lastPauseButtonStatus = _pauseButton.gameObject.activeInHierarchy;
                        this._playButton.gameObject.SetActive(false);
                        this._pauseButton.gameObject.SetActive(false);
                    };
                    _dragProxy.OnDragAction = (data) =>
                    {
                        // Seeks on every drag event so the shown frame follows the slider; the
                        // readout uses whole seconds, e.g. 75.6 shows "01:15".
                        this._videoPlayer.time = (double)this._slider.value;

                        int second = (int)_slider.value % 60;
                        int min = ((int)_slider.value / 60) % 60;
                        dragTimeText.text = string.Format("{0:D2}:{1:D2}", min, second);
                    };
                    // Releasing restores the saved button visibility and seeks once more. If the
                    // video was playing before the press, it resumes and restarts the 3-second
                    // clock that hides the controls again.
                    _dragProxy.OnPointerUpAction = (data) =>
                             {
                                 dragTimeText.transform.parent.gameObject.SetActive(false);
                                 //平滑过渡Play和Pause组件的切换
                                 _playButton.SetActive(lastPlayButtonStatus);
                                 _pauseButton.SetActive(lastPauseButtonStatus);

                        
                                 //跳转
                                 this._videoPlayer.time = (double)this._slider.value;
                                 //最后的拖拽调度
                                 if (lastVideoStatus)
                                 {
                                     Play();
                                     //启动隐藏时钟
                                     Singleton<ClockMachine>.It.DestroyClock("VideoHideKey" + this.gameObject.name);
                                     Singleton<ClockMachine>.It.CreateClock("VideoHideKey" + this.gameObject.name, 3f, () =>
                                     {
                                         if (isPlaying)
                                         {
                                             EventMachine.SendEvent(MediaLibraryEvent.Event_DetailFullScreen, true);
                                         }
                                     });
                                 }
                             };
                }

                _rawImage.texture = _videoPlayer.texture;

                // Play followed at once by Pause starts loading the file so prepareCompleted fires
                // and the first frame shows. isPlaying stays false because the player is called
                // directly, not through Play().
                _videoPlayer.url = filePath;
                _videoPlayer.Play();
                _videoPlayer.Pause();
            }
            catch (Exception e)
            {
                Debug.LogError("VideoHandle----->catch exception:" + e);
            }
        }

        public void Play()
        {
            _videoPlayer.Play();
            isPlaying = true;
        }
        public void Pause()
        {
            _videoPlayer.Pause();
            isPlaying = false;
        }
        private void SetPercent(float percent)
        {
            // Converts a fraction to seconds, e.g. 0.25 of a 120-second clip seeks to 30 s.
            this._videoPlayer.time = (double)(totalVideoLength * percent);
        }
        private void UpdateTimeUI(float value)
        {
            int second = (int)value % 60;
            int min = ((int)value / 60) % 60;
            _slider.transform.Find("CurrentTimeText").GetComponent<Text>().text = string.Format("{0:D2}:{1:D2}", min, second);
        }

        private void OnDetailFullScreen(params object[] args)
        {
            if ((bool)args[0])
            {
                // The slider moves down by its own height plus 4 over 0.3 s; only the pause button
                // is hidden here.
                float ossset = _slider.GetComponent<RectTransform>().rect.height;
                _slider.GetComponent<RectTransform>().DOAnchorPosY(-ossset - 4, 0.3f);
                _pauseButton.gameObject.SetActive(false);
            }
            else
            {
                //出现slider
                _slider.GetComponent<RectTransform>().DOAnchorPosY(0, 0.3f);

                // Shows whichever button matches the play state when the controls come back.
                if (isPlaying)
                {
                    _pauseButton.gameObject.SetActive(true);
                }
                else
                {

                    _playButton.gameObject.SetActive(true);
                }

                //启动时钟
                Singleton<ClockMachine>.It.DestroyClock("VideoHideKey" + this.gameObject.name);
                Singleton<ClockMachine>.It.CreateClock("VideoHideKey" + this.gameObject.name, 3f, () =>
                {
                    if (isPlaying)
                    {
                        EventMachine.SendEvent(MediaLibraryEvent.Event_DetailFullScreen, true);
                    }
                });
            }
        }





        private void ScrollCellReturn()
        {
            // Reset runs before isInit is cleared, because with isInit false it would do nothing.
            Reset();
            isInit = false;

            // The FG overlay hides the old frame until the next file is prepared.
            transform.Find("VideoImage/FG").gameObject.SetActive(true);
        }
    }
}
