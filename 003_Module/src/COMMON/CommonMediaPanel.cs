/*
 * Runs the robot camera's media panel, with buttons to record video, take a photo and toggle robot
 * sound. Awake picks a simulator or robot controller, finds the child buttons, loads sprites and
 * sound clips, and subscribes to controller state keys and EventMachine events. The robot-state
 * callbacks write shared flags: connection, camera, SD card presence and error, and remaining
 * photo and recording capacity. They then swap button sprites and warning badges to match, and the
 * click handlers read the same flags to decide whether to act or show a prompt. isRecording holds
 * the panel's own view of recording, while isRobotRecording holds the robot's last reported value
 * so a stop from the robot side can be detected. OnDestroy stops an active recording and removes
 * exactly the listeners Awake added, so the two lists must be kept in step.
 */
using Base.CONTROL;
using Base.TOOL;
using BRIREREL;
using BRIREREL.Robot.Advance;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace COMMON
{
    /// <summary>
    /// 拍照录像界面
    /// </summary>
    public class CommonMediaPanel : MonoBehaviour
    {
        /// <summary>
        /// Chosen in Awake from GlobeValue.IsSimulator; every robot command and state subscription
        /// goes through it, and OnDestroy removes each listener with the same key, handler and
        /// owner.
        /// </summary>
        private IControl mController;

        // 录像中
        private bool isRecording = false;

        // 录像中(Camera状态)
        private bool isRobotRecording = false;

        // 拍照中
        private bool isShootingPhoto = false;

        // 是否连接机器人
        private bool isRobotConnect = false;

        // 相机是否连接
        private bool isCameraInsert = true;
        // SD卡是否连接
        private bool isSDCardInsert = false;
        // SD卡是否错误
        private bool isSDCardError = false;
        // SD是否内存已满
        private bool isSDCardFull
        {
            get
            {
                // The card counts as full when either remaining count reaches zero. Example: 0
                // seconds of video left with 50 photos left still makes it full. Both backing
                // fields start at 100, so the card is not full until the robot reports otherwise.
                return availableRecordingTimeInSeconds <= 0 || availablePhotoCount <= 0;
            }
        }
        // 是否可以拍照
        private bool CanTakePhoto
        {
            get
            {
                // All five conditions must hold. The state callbacks use this only to decide
                // whether to switch the photo button back to its normal sprite.
                return isRobotConnect && isCameraInsert && isSDCardInsert && !isSDCardFull && !isSDCardError;
            }
        }
        // 是否开启声音
        private bool isVoiceON = false;
        private int voiceVolume = 0;
        // 开始录像按钮
        private Button StartRecordButton;
        // 结束录像按钮及计时器
        private Button StopRecordButton;
        /// <summary>
        /// mm:ss label nested inside StopRecordButton. Every stop path resets it to 00:00, and
        /// OnRecordingTimeUpdate fills it while recording.
        /// </summary>
        private Text RecordingTimeText;
        // 拍照按钮
        private Button TakePhotoButton;
        // 声音按钮
        private Button VoiceButton;
        // 可播放动画
        private Animator _animator;
        /// <summary>
        /// 录像开始自动播放动画
        /// </summary>
        private const string RecordStartAnimName = "RecordStartAnim";
        /// <summary>
        /// 录像结束自动播放动画
        /// </summary>
        private const string RecordStopAnimName = "RecordStopAnim";
        /// <summary>
        /// 拍照完自动播放动画
        /// </summary>
        private const string TakePhotoAnimName = "TakePhotoAnim";
        // 拍照录像按钮图片
        private Sprite disableRecordButtonSprite;
        private Sprite disableTakePhotoButtonSprite;
        private Sprite offVoiceButtonSprite;
        private Sprite disableVoiceButtonSprite;
        /// <summary>
        /// The Set*ButtonStatus methods swap these in: normal sprites mark an available action and
        /// disable sprites an unavailable one. The voice button has a third off sprite for a
        /// connected robot whose sound is muted.
        /// </summary>
        private Sprite normalRecordButtonSprite;
        private Sprite normalTakePhotoButtonSprite;
        private Sprite normalVoiceButtonSprite;

        // 开始录像、拍照音效
        private AudioClip photoShoot;
        /// <summary>
        /// Played with AudioSource.PlayClipAtPoint at audioPlayPos. Each play site checks for null,
        /// so a clip that failed to load simply stays silent.
        /// </summary>
        private AudioClip videoRecordstart;
        private AudioClip videoRecordsend;
        // 播放音效位置
        private Vector3 audioPlayPos;

        /// <summary>
        /// 时间轴，界面初始化函数，第一个执行的方法
        /// </summary>
        private void Awake()
        {
            ConnectMode mode = GlobeValue.IsSimulator ? ConnectMode.SIMULATOR : ConnectMode.ROBOT;
            // ControllerFactory supplies the controller for the chosen mode. Everything below that
            // uses mController depends on this assignment coming first.
            mController = ControllerFactory.GetControl(mode);
            
            // transform.Find returns null for a missing child, and calling GetComponent on null
            // throws. These named children must therefore exist directly under the panel, and
            // TimeText must sit under StopRecordButton.
            StartRecordButton = transform.Find("StartRecordButton").GetComponent<Button>();
            StopRecordButton = transform.Find("StopRecordButton").GetComponent<Button>();
            TakePhotoButton = transform.Find("TakePhotoButton").GetComponent<Button>();
            VoiceButton = transform.Find("VoiceButton").GetComponent<Button>();
            RecordingTimeText = transform.Find("StopRecordButton/TimeText").GetComponent<Text>();
            _animator = transform.GetComponent<Animator>();

            // The handlers are wired once here; Unity only calls Awake once per instance, so they
            // are never added twice.
            StartRecordButton.onClick.AddListener(OnStartRecordButtonClick);
            StopRecordButton.onClick.AddListener(OnStopRecordButtonCLick);
            TakePhotoButton.onClick.AddListener(OnTakePhotoButtonCLick);
            VoiceButton.onClick.AddListener(OnVoiceButtonClick);
            

            // Paths are relative to a Resources folder. Resources.Load returns null when nothing
            // is found there, and that null is later assigned as the button sprite.
            disableRecordButtonSprite = Resources.Load<Sprite>("UIs/MediaUIs/ic_FPV_Video_Disable");
            disableTakePhotoButtonSprite = Resources.Load<Sprite>("UIs/MediaUIs/ic_FPV_Photo_disable");

            offVoiceButtonSprite = Resources.Load<Sprite>("UIs/MediaUIs/ic_FPV_Voice_off");
            disableVoiceButtonSprite = Resources.Load<Sprite>("UIs/MediaUIs/ic_FPV_Voice_Disable");

            normalRecordButtonSprite = Resources.Load<Sprite>("UIs/MediaUIs/ic_FPV_Video_nor");
            normalTakePhotoButtonSprite = Resources.Load<Sprite>("UIs/MediaUIs/ic_FPV_Photo_nor");
            normalVoiceButtonSprite = Resources.Load<Sprite>("UIs/MediaUIs/ic_FPV_Voice_on");

            photoShoot = Resources.Load<AudioClip>("Audios/common_takephoto");
            videoRecordstart = Resources.Load<AudioClip>("Audios/common_record_start");
            videoRecordsend = Resources.Load<AudioClip>("Audios/common_record_end");
            // GameObject.Find only finds active objects, so an active UIViewRoot must exist when
            // the panel wakes, or reading .transform throws.
            audioPlayPos = GameObject.Find("UIViewRoot").transform.position;

            // These three registrations are mirrored by the Unregister calls at the end of
            // OnDestroy.
            EventMachine.Register(CommonEventID.EventID_InBackground, OnInBackGround);
            EventMachine.Register(CommonEventID.Event_FetchThumbnailSuceed, OnFetchThunailSuceed);
            EventMachine.Register(CommonEventID.Event_RecordVideoTimeUpdate, OnRecordingTimeUpdate);
            // Each key/handler pair here has a matching RemoveListener in OnDestroy with the same
            // owner argument.
            mController.AddListener(BRIRERELKeys.Connection, OnIsRobotConenct, this);
            mController.AddListener(BRIRERELKeys.Camera_IsConnected, OnIsCameraInsert, this);
            mController.AddListener(BRIRERELKeys.Camera_StorageState_SDCardPresent, OnIsSDCardInsert, this);
            mController.AddListener(BRIRERELKeys.Camera_StorageState_SDCardStateError, OnIsSDCardError, this);
            mController.AddListener(BRIRERELKeys.Camera_StorageState_AvailableCaptureCount, OnAvailablePhotoCount, this);
            mController.AddListener(BRIRERELKeys.Camera_StorageState_AvailableRecordingTimeInSeconds, OnAvailableRecordingTimeInSeconds, this);
            mController.AddListener(BRIRERELKeys.TakePhoto, OnIsShootingPhoto, this);
            mController.AddListener(BRIRERELKeys.RecordVideo, OnIsRobotRecording, this);
            mController.AddListener(BRIRERELKeys.Robot_System_Sound_Enabled, OnRobomasterSystemSoundEnabled, this);
            // Seeds the connection flag and the initial sprites of all three buttons from the
            // current link state. This means they are right before any Connection callback
            // arrives.
            OnIsRobotConenct(new object[] { mController.IsConnect() });

            // Reads the persisted Display/Audio setting and applies it to the audio controller now
            // and from the listener onward. OnVoiceButtonClick writes this same setting path.
            IDataNode mSetOpenCVDataNode = SettingManager.GetSettingData(new string[] { "Display", "Audio" });
            BRIRERELAudioController.Instance().SettingAudioSwitch(mSetOpenCVDataNode.GetValue<bool>());
            mSetOpenCVDataNode.StartListener(delegate (object value)
            {
                BRIRERELAudioController.Instance().SettingAudioSwitch((bool)value);
            });
        }

        private void onAppEnterBackground()
        {
            // Uses the local album controller, not mController, and acts only when the panel
            // believes a recording is running.
            Debug.Log("ALBUM: onAppEnterBackground");
            if (isRecording)
            {
                var localAlbum = BRIRERELControllerManager.Instance().GetLocalAlbumController();
                localAlbum.StopRecording();
            }
        }

        /// <summary>
        /// 移除侦听事件
        /// </summary>
        void OnDestroy()
        {
            // Stops the robot's recording before listeners go away, so the robot is not left
            // recording after the panel is gone; both flags are then cleared.
            if (isRecording)//录制中
            {
                if (mController != null)
                {
                    mController.StopRecordVideo();
                }
                isRecording = false;
                isRobotRecording = false;
            }
            if (mController != null)
            {
                mController.RemoveListener(BRIRERELKeys.Connection, OnIsRobotConenct, this);
                mController.RemoveListener(BRIRERELKeys.Camera_IsConnected, OnIsCameraInsert, this);
                mController.RemoveListener(BRIRERELKeys.Camera_StorageState_SDCardPresent, OnIsSDCardInsert, this);
                mController.RemoveListener(BRIRERELKeys.Camera_StorageState_SDCardStateError, OnIsSDCardError, this);
                mController.RemoveListener(BRIRERELKeys.Camera_StorageState_AvailableCaptureCount, OnAvailablePhotoCount, this);
                mController.RemoveListener(BRIRERELKeys.Camera_StorageState_AvailableRecordingTimeInSeconds, OnAvailableRecordingTimeInSeconds, this);
                mController.RemoveListener(BRIRERELKeys.TakePhoto, OnIsShootingPhoto, this);
                mController.RemoveListener(BRIRERELKeys.RecordVideo, OnIsRobotRecording, this);
                mController.RemoveListener(BRIRERELKeys.Robot_System_Sound_Enabled, OnRobomasterSystemSoundEnabled, this);
            }
            // These must match the Register calls in Awake, or EventMachine keeps calling handlers
            // on a destroyed panel.
            EventMachine.Unregister(CommonEventID.EventID_InBackground, OnInBackGround);
            EventMachine.Unregister(CommonEventID.Event_FetchThumbnailSuceed, OnFetchThunailSuceed);
            EventMachine.Unregister(CommonEventID.Event_RecordVideoTimeUpdate, OnRecordingTimeUpdate);
        }

        //------------------------UI按钮点击执行对应回调函数--------------------------
        /// <summary>
        /// 点击开启录像
        /// </summary>
        private void OnStartRecordButtonClick()
        {
            // A missing connection or camera blocks the start with a modal prompt and hides the
            // record warning badge. An SD card error, a missing card or a full card only raises a
            // warning toast, and recording still starts.
            if (!isRecording)
            {
                if (!isRobotConnect)
                {
                    InfoShow.ShowPrompt(Languages.GetTextByKey("media_popup_device_not_connect"), null, Languages.GetTextByKey("common_popup_normal"), "");
                    SetRecordWarningImageStatus(false);
                    return;
                }
                if (!isCameraInsert)
                {
                    InfoShow.ShowPrompt(Languages.GetTextByKey("media_popup_device_camera_not_connect"), null, Languages.GetTextByKey("common_popup_normal"), "");
                    SetRecordWarningImageStatus(false);
                    return;
                }
                if (isSDCardError)
                {
                    Toast.MakeMessage(Languages.GetTextByKey("media_toast_sdcard_error"), ToastSheme.Warning);
                }
                if (!isSDCardInsert)
                {
                    Toast.MakeMessage(Languages.GetTextByKey("media_toast_sdcard_not_connect"), ToastSheme.Warning);
                } else if (isSDCardFull)
                {
                    Toast.MakeMessage(Languages.GetTextByKey("media_toast_sdcard_not_vulom"), ToastSheme.Warning);
                }
                // The flag is set before the controller call, so a second click lands in the else
                // branch and gets an error toast.
                isRecording = true;
                if (RecordingTimeText != null)
                { 
                    RecordingTimeText.text = string.Format("{0:D2}:{1:D2}", 0, 0);
                }
                if (mController != null)
                {
                    mController.StartRecordVideo();
                }
                // Tells other listeners that recording started; other robot-side changes come back
                // through OnIsRobotRecording.
                EventMachine.SendEvent(CommonEventID.Event_RobotRecordVideo, true);
                if (_animator != null)
                {
                    _animator.Play(RecordStartAnimName);
                }
                if (videoRecordstart != null)
                {
                    AudioSource.PlayClipAtPoint(videoRecordstart, audioPlayPos);
                }    
            }
            else
            {
                Toast.MakeMessage(Languages.GetTextByKey("media_toast_starting_record"), ToastSheme.Error);
            }
        }
        /// <summary>
        /// 点击结束录像
        /// </summary>
        private void OnStopRecordButtonCLick()
        {
            // Runs unconditionally, even if nothing is recording. OnIsRobotConenct and
            // OnIsCameraInsert also call it when the link or camera drops mid-recording.
            isRecording = false;
            if (RecordingTimeText != null)
            {
                RecordingTimeText.text = string.Format("{0:D2}:{1:D2}", 0, 0);
            }
            if (mController != null)
            {
                mController.StopRecordVideo();
            }
            if (_animator != null)
            {
                _animator.Play(RecordStopAnimName);
            }
            // Greys out and disables the photo and record buttons and shows ShootingVideoImage.
            // IHideLoadingImage restores them after two seconds.
            if (TakePhotoButton != null && StartRecordButton != null)
            {
                TakePhotoButton.interactable = false;
                StartRecordButton.interactable = false;
                TakePhotoButton.GetComponent<Image>().color = Color.gray;
                StartRecordButton.GetComponent<Image>().color = Color.gray;
            }
            if (this.transform.Find("ShootingVideoImage") != null)
            {
                this.transform.Find("ShootingVideoImage").gameObject.SetActive(true);
            }
            if (videoRecordsend != null)
            {
                AudioSource.PlayClipAtPoint(videoRecordsend, audioPlayPos);
            }
            // StartCoroutine cannot run on an inactive GameObject, so the coroutine is only
            // started when the panel is active in the hierarchy.
            if (this.gameObject != null && this.gameObject.activeInHierarchy == true)
            {
                StopCoroutine(IHideLoadingImage());
                StartCoroutine(IHideLoadingImage());
            }
        }
        /// <summary>
        /// 点击拍照
        /// </summary>
        private void OnTakePhotoButtonCLick()
        {
            // Checks run in order: recording or a photo in progress gives an error toast, and each
            // device problem gives a modal prompt with the photo warning badge hidden. Unlike
            // recording, any SD card problem blocks the photo.
            if (isRecording)
            {
                Toast.MakeMessage(Languages.GetTextByKey("media_toast_starting_record_not_photo"), ToastSheme.Error);
                return;
            }
            if (isShootingPhoto)
            {
                Toast.MakeMessage(Languages.GetTextByKey("media_toast_starting_record_photo"), ToastSheme.Error);
                return;
            }
            if (!isRobotConnect)
            {
                InfoShow.ShowPrompt(Languages.GetTextByKey("media_popup_device_not_connect"), null, Languages.GetTextByKey("common_popup_normal"), "");
                SetPhotoWarningImageStatus(false);
                return;
            }
            if (!isCameraInsert)
            {
                InfoShow.ShowPrompt(Languages.GetTextByKey("media_toast_no_camera_photo"), null, Languages.GetTextByKey("common_popup_normal"), "");
                SetPhotoWarningImageStatus(false);
                return;
            }
            if (isSDCardError)
            {
                InfoShow.ShowPrompt(Languages.GetTextByKey("media_toast_sdcard_error_photo"), null, Languages.GetTextByKey("common_popup_normal"), "");
                SetPhotoWarningImageStatus(false);
                return;
            }
            if (!isSDCardInsert)
            {
                InfoShow.ShowPrompt(Languages.GetTextByKey("media_toast_sdcard_not_connect_photo"), null, Languages.GetTextByKey("common_popup_normal"), "");
                SetPhotoWarningImageStatus(false);
                return;
            } else if (isSDCardFull)
            {
                InfoShow.ShowPrompt(Languages.GetTextByKey("media_toast_sdcard_not_vulom_photo"), null, Languages.GetTextByKey("common_popup_normal"), "");
                SetPhotoWarningImageStatus(false);
                return;
            }
            // isShootingPhoto is not set here; it follows the robot's TakePhoto key through
            // OnIsShootingPhoto.
            if (mController != null)
            {
                mController.TakePhoto();
            }
            EventMachine.SendEvent(CommonEventID.Event_RobotTakePhoto);
            if (photoShoot != null)
            {
                AudioSource.PlayClipAtPoint(photoShoot, audioPlayPos);
            }
               
        }
        /// <summary>
        /// 点击语音
        /// </summary>
        private void OnVoiceButtonClick()
        {
            // isVoiceON is not flipped here. The request goes to the robot, and the
            // Robot_System_Sound_Enabled callback later updates the flag and the sprite. The
            // Display/Audio setting is written to match the requested state.
            if (!isRobotConnect)
            {
                InfoShow.ShowPrompt(Languages.GetTextByKey("media_popup_device_not_connect"), null, Languages.GetTextByKey("common_popup_normal"), "");
                SetVoiceWarningImageStatus(false);
                return;
            }
            if (isVoiceON)
            {
                if (mController != null)
                {
                    mController.SendAudio(false);
                }
                EventMachine.SendEvent(CommonEventID.Event_RobotVoice, false);
                SettingManager.SetValue(false, new string[] { "Display", "Audio" });
            }
            else
            {
                if (mController != null)
                {
                    mController.SendAudio(true);
                }
                EventMachine.SendEvent(CommonEventID.Event_RobotVoice, true);
                SettingManager.SetValue(true, new string[] { "Display", "Audio" });
            }
        }

        //****************************以下是对于Robot和Camera状态改变的事件回调****************************
        //是否连接机器人
        private void OnIsRobotConenct(params object[] args)
        {
            // args[0] must be a boxed bool; any other type makes the cast throw.
            isRobotConnect = (bool)args[0];
            Debug.Log("media------>OnIsRobotConenct:" + isRobotConnect);
            // A disconnect disables all three button sprites and ends an active recording through
            // the normal stop path, after a warning toast.
            if (!isRobotConnect)
            {
                //断开连接  设置拍照不可用
                SetRecordButtonStatus(false);
                SetTakePhotoButtonStatus(false);
                SetVoiceButtonStatus(false);
                //如果连接中断  停止录制并提示
                if (isRecording)
                {
                    Toast.MakeMessage(Languages.GetTextByKey("media_toast_stop_connnect"), ToastSheme.Warning);
                    OnStopRecordButtonCLick();
                }
            }
            else
            {
                SetVoiceButtonStatus(true);
                // On reconnect, the photo sprite is only switched back when every CanTakePhoto
                // condition holds; otherwise it keeps whatever sprite it had.
                if (CanTakePhoto)
                {
                    SetTakePhotoButtonStatus(true);
                }
                // The record sprite depends only on connection and camera; SD card state never
                // changes it.
                if (isCameraInsert)
                {
                    SetRecordButtonStatus(true);
                }
                else
                {
                    SetRecordButtonStatus(false);
                }
            }
        }
        private void OnIsCameraInsert(params object[] args)
        {
            // Losing the camera disables record and photo. An active recording is stopped only if
            // the robot is still connected, because a disconnect is already handled in
            // OnIsRobotConenct.
            isCameraInsert = (bool)args[0];
            Debug.Log("media------>OnIsCameraInsert:" + isCameraInsert);
            if (!isCameraInsert)
            {
                SetRecordButtonStatus(false);
                SetTakePhotoButtonStatus(false);
                //如果连接中断  停止录制并提示
                if (isRecording && isRobotConnect)
                {
                    Toast.MakeMessage(Languages.GetTextByKey("media_toast_stop_record_camera_error"), ToastSheme.Warning);
                    OnStopRecordButtonCLick();
                }
            }
            else
            {
                if (CanTakePhoto)
                {
                    SetTakePhotoButtonStatus(true);
                }
                // Camera back: record is re-enabled only while connected, and photo only when
                // CanTakePhoto holds.
                if (isRobotConnect)
                {
                    SetRecordButtonStatus(true);
                }
            }
        }
        private void OnIsSDCardInsert(params object[] args)
        {
            // SD presence affects only the photo button. During a recording a removed card only
            // produces a toast, and the recording is not stopped.
            isSDCardInsert = (bool)args[0];
            Debug.Log("media------>OnIsSDCardInsert:" + isSDCardInsert);
            if (!isSDCardInsert)
            {
                SetTakePhotoButtonStatus(false);
                if (isRecording && isRobotConnect && isCameraInsert)
                {
                    Toast.MakeMessage(Languages.GetTextByKey("media_toast_sdcard_not_connect"), ToastSheme.Warning);
                }
            }
            else
            {
                if (CanTakePhoto)
                {
                    SetTakePhotoButtonStatus(true);
                }
            }
        }
        private void OnIsSDCardError(params object[] args)
        {
            // Same pattern as SD presence: an error disables photo and warns during a recording,
            // and clearing the error re-checks CanTakePhoto.
            isSDCardError = (bool)args[0];
            Debug.Log("media------>OnIsSDCardError:" + isSDCardError);
            if (isSDCardError)
            {
                SetTakePhotoButtonStatus(false);
                if (isRecording && isRobotConnect && isCameraInsert)
                {
                    Toast.MakeMessage(Languages.GetTextByKey("media_toast_sdcard_error"), ToastSheme.Warning);
                }
            }
            else
            {
                if (CanTakePhoto)
                {
                    SetTakePhotoButtonStatus(true);
                }
            }
        }
        /// <summary>
        /// Both start at 100 so isSDCardFull is false until the robot reports real capacity.
        /// </summary>
        private long availablePhotoCount = 100;
        private long availableRecordingTimeInSeconds = 100; 
        private void OnAvailablePhotoCount(params object[] args)
        {
            // Unboxing with (long) needs a boxed long exactly; a boxed int would throw
            // InvalidCastException. This callback only stores the value and leaves the photo
            // sprite to the other state callbacks.
            availablePhotoCount = (long)args[0];
            Debug.Log("media------>OnAvailablePhotoCount:" + availablePhotoCount);
        }
        private void OnAvailableRecordingTimeInSeconds(params object[] args)
        {
            // This callback re-checks fullness and updates the photo sprite. Example: 0 seconds
            // left makes isSDCardFull true, so photo is disabled and, if recording with card, link
            // and camera present, a toast warns.
            availableRecordingTimeInSeconds = (long)args[0];
            Debug.Log("media------>OnAvailableRecordingTimeInSeconds:" + availableRecordingTimeInSeconds);
            //通过可用录制时长和可用拍照数量来判断SD卡是否填满
            if (isSDCardFull)
            {
                SetTakePhotoButtonStatus(false);
                if (isRecording && isSDCardInsert && isRobotConnect && isCameraInsert)
                {
                    Toast.MakeMessage(Languages.GetTextByKey("media_toast_sdcard_not_vulom"), ToastSheme.Warning);
                }
            }
            else
            {
                if (CanTakePhoto)
                {
                    SetTakePhotoButtonStatus(true);
                }
            }
        }
        private void OnIsShootingPhoto(params object[] args)
        {
            // A true value starts the photo feedback and greys both buttons; false only clears the
            // flag below, and the coroutine restores the buttons.
            bool mIsShootingPhoto = (bool)args[0];
            Debug.Log("media------>OnIsShootingPhoto:" + mIsShootingPhoto);
            if (mIsShootingPhoto)  //拍照是否开始
            {           
                if (_animator != null)
                {                
                    _animator.Play(TakePhotoAnimName);
                }
                if (this.transform.Find("ShootingPhotoImage") != null)
                {
                    this.transform.Find("ShootingPhotoImage").gameObject.SetActive(true);
                }
                if (TakePhotoButton != null && StartRecordButton != null)
                {
                    TakePhotoButton.interactable = false;
                    StartRecordButton.interactable = false;
                    TakePhotoButton.GetComponent<Image>().color = Color.gray;
                    StartRecordButton.GetComponent<Image>().color = Color.gray;
                }
                //start coroutine to hide ShootingPhotoImage and renew TakePhototButton
                if (this.gameObject != null && this.gameObject.activeInHierarchy == true)
                {
                    StopCoroutine(IHideLoadingImage());
                    StartCoroutine(IHideLoadingImage());
                }
            }
            // Stored after the branch, so OnTakePhotoButtonCLick rejects clicks while the robot
            // reports a photo in progress.
            isShootingPhoto = mIsShootingPhoto;
        }
        private void OnIsRobotRecording(params object[] args)
        {
            // A robot-side start while the panel is idle sets both flags and plays the start
            // feedback. Trace for a panel-started recording: the click sets isRecording true and
            // isRobotRecording stays false. The robot's true report then skips both branches and
            // stores isRobotRecording = true. A later false report then runs the stop branch.
            bool mIsRecording = (bool)args[0];
            Debug.Log("media----->OnIsRobotRecording:" + mIsRecording);       
            if (mIsRecording && isRecording == false) //录制是否开始
            {
                if (_animator != null)
                {
                    _animator.Play(RecordStartAnimName);
                }
                isRecording = true;
                isRobotRecording = true;
                if (videoRecordstart != null)
                {
                    AudioSource.PlayClipAtPoint(videoRecordstart, audioPlayPos);
                }
            }     
            // Runs only when the robot goes from recording to not recording while the panel still
            // thinks it records. It resets the panel and sends StopRecordVideo, but does not grey
            // the buttons the way the stop button does.
            if ((isRobotRecording == true) && (mIsRecording == false) && isRecording == true)
            {
                isRecording = false;
                if (mController != null)
                {
                    mController.StopRecordVideo();
                }
                if (RecordingTimeText != null)
                {
                    RecordingTimeText.text = string.Format("{0:D2}:{1:D2}", 0, 0);
                }
                if (_animator != null)
                {
                    _animator.Play(RecordStopAnimName);
                }
                if (videoRecordsend != null)
                {
                    AudioSource.PlayClipAtPoint(videoRecordsend, audioPlayPos);
                }
               
            }
            // Always records the robot's latest value, which the stop branch above compares
            // against on the next report.
            isRobotRecording = mIsRecording;
        }
        private void OnFetchThunailSuceed(params object[] args)
        {
            Debug.Log("media----->OnFetchThunailSuceed");
        }
        /// <summary>
        /// 延时隐藏拍照录像提示图片并恢复按钮
        /// </summary>
        /// <returns></returns>
        private System.Collections.IEnumerator IHideLoadingImage()
        {
            // After two seconds, it hides both shooting images and re-enables and whitens both
            // buttons. Nothing is restored unless all four objects are found.
            yield return new WaitForSeconds(2.0f);
            if (transform.Find("ShootingPhotoImage") != null && transform.Find("ShootingVideoImage") != null && TakePhotoButton != null && StartRecordButton != null)
            {
                transform.Find("ShootingPhotoImage").gameObject.SetActive(false);
                transform.Find("ShootingVideoImage").gameObject.SetActive(false);
                TakePhotoButton.interactable = true;
                StartRecordButton.interactable = true;
                TakePhotoButton.GetComponent<Image>().color = Color.white;
                StartRecordButton.GetComponent<Image>().color = Color.white;
            }
        }
        private void OnRecordingTimeUpdate(params object[] args)
        {
            // The value must be a boxed ulong of milliseconds. Example: 125000 ms gives 125 s,
            // which gives 2 minutes and 5 seconds, shown as "02:05". Minutes are not capped, and
            // D2 only pads, so 100 minutes shows as "100:00".
            ulong timeInMS = (ulong)args[0];
            ulong timeInSeconds = timeInMS / 1000;
            ulong timeInMinutes = timeInSeconds / 60;
            ulong timeInSecondsAfterMinutes = timeInSeconds % 60;
            Debug.Log("recordtime ui update---" + timeInMinutes + ":" + timeInSecondsAfterMinutes);
            if (RecordingTimeText != null)
            {
                RecordingTimeText.text = string.Format("{0:D2}:{1:D2}", timeInMinutes, timeInSecondsAfterMinutes);
            }
        }
        private void OnInBackGround(params object[] args)
        {
            // Going to background resets only the panel's recording state and display; no stop
            // command is sent to the controller here.
            bool value = (bool)args[0];
            Debug.Log("media----->进入后台,OnInBackGround:" + value);
            if (value)
            {
                isRecording = false;
                if (RecordingTimeText != null)
                {
                    RecordingTimeText.text = string.Format("{0:D2}:{1:D2}", 0, 0);
                }
                // Unity's bool conversion on the component is false both for null and for a
                // destroyed Animator.
                if (_animator)
                {
                    _animator.Play(RecordStopAnimName);
                }
            }
        }
        private void OnRobomasterSystemSoundEnabled(params object[] args)
        {
            // On: normal sprite. Off: the off sprite when connected, otherwise the disable sprite,
            // matching the choices in SetVoiceButtonStatus.
            isVoiceON = (bool)args[0];
            if (VoiceButton != null)
            {
                if (isVoiceON == true)
                {
                    VoiceButton.GetComponent<Image>().sprite = normalVoiceButtonSprite;
                }
                else
                {
                    if (isRobotConnect)
                    {
                        VoiceButton.GetComponent<Image>().sprite = offVoiceButtonSprite;
                    }
                    else
                    {
                        VoiceButton.GetComponent<Image>().sprite = disableVoiceButtonSprite;
                    }
                }
            }
        }
        /// <summary>
        /// Goes through the same checks, prompts and photo request as a button click.
        /// </summary>
        private void OnCommonEventTakePhoto(params object[] args)
        {
            //触发拍照
            OnTakePhotoButtonCLick();

        }
        /// <summary>
        /// A true request while idle starts recording through the click handler. Any request while
        /// recording stops it, with no sound or button greying. A false request while idle does
        /// nothing.
        /// </summary>
        private void OnCommonEventRecordVideo(params object[] args)
        {
            //触发录像
            if ((bool)args[0] && !isRecording)
            {
                OnStartRecordButtonClick();
            }
            else if (isRecording)
            {
                isRecording = false;
                if (RecordingTimeText != null)
                {
                    RecordingTimeText.text = string.Format("{0:D2}:{1:D2}", 0, 0);
                }
                if (mController != null)
                {
                    mController.StopRecordVideo();
                }
                if (_animator != null)
                {
                    _animator.Play(RecordStopAnimName);
                }
            }
        }
        /// <summary>
        /// Only the sprite and the warning badge change; interactable is untouched, so the click
        /// handlers still receive clicks and do their own checks. The badge is shown exactly when
        /// the button is disabled.
        /// </summary>
        private void SetRecordButtonStatus(bool status)
        {
            if (StartRecordButton != null)
            {
                StartRecordButton.GetComponent<Image>().sprite = status ? normalRecordButtonSprite : disableRecordButtonSprite;
                SetRecordWarningImageStatus(!status);
            }
        }
        private void SetTakePhotoButtonStatus(bool status)
        {
            if (TakePhotoButton != null)
            {
                TakePhotoButton.GetComponent<Image>().sprite = status ? normalTakePhotoButtonSprite : disableTakePhotoButtonSprite;
                SetPhotoWarningImageStatus(!status);
            }
        }
        /// <summary>
        /// When enabled, the sprite reflects isVoiceON, so call this after the sound flag is
        /// current.
        /// </summary>
        private void SetVoiceButtonStatus(bool status)
        {
            if (VoiceButton != null)
            {
                if (status)
                {
                    if (isVoiceON)
                    {
                        VoiceButton.GetComponent<Image>().sprite = normalVoiceButtonSprite;
                    }
                    else
                    {
                        VoiceButton.GetComponent<Image>().sprite = offVoiceButtonSprite;
                    }
                }
                else
                {
                    VoiceButton.GetComponent<Image>().sprite = disableVoiceButtonSprite;
                }
                SetVoiceWarningImageStatus(!status);
            }
        }
        /// <summary>
        /// Each button must have a child named WarningImage; Find would return null and SetActive
        /// would throw otherwise.
        /// </summary>
        private void SetRecordWarningImageStatus(bool status)
        {
            if (StartRecordButton != null)
            {
                StartRecordButton.transform.Find("WarningImage").gameObject.SetActive(status);
            }
        }
        private void SetPhotoWarningImageStatus(bool status)
        {
            if (TakePhotoButton != null)
            {
                TakePhotoButton.transform.Find("WarningImage").gameObject.SetActive(status);
            }
        }
        private void SetVoiceWarningImageStatus(bool status)
        {
            if (VoiceButton != null)
            {
                VoiceButton.transform.Find("WarningImage").gameObject.SetActive(status);
            }
        }
    }
}
