/*
 * Drives a Unity camera settings panel by mirroring device camera keys into UI labels and sending
 * button, slider and input actions back through the shared service manager's Command object. Awake
 * first caches the Text components, then subscribes listeners whose callbacks recolor labels and
 * rewrite the action button caption, and OnDestroy unsubscribes with the same owner object. State
 * the device reports (mode, recording flag, elapsed seconds, sound switch) is cached in fields,
 * and OnCameraAction and OnPlaySoundSwitchButtonClicked choose what to send from that cache, not
 * from a fresh read. The two static volume fields stop one slider write-back right after
 * getVoiceFixed loads values into the sliders.
 */
using System;
using UnityEngine;
using BRIREREL;
using BRIREREL.Foundations;
using UnityEngine.UI;

namespace Module.InnerTools.View
{
	/// <summary>
	/// Each handler sends its value through
	/// Singleton&lt;BRIRERELServiceManager&gt;.Instance.Command, so this class holds no connection
	/// state of its own.
	/// </summary>
	public class ViewCamera : UITool
	{
		private Text mCameraActionButtonText;
		/// <summary>
		/// Set by the elapsed-time listener, cleared to 0 when recording stops, and formatted by
		/// GetCurrentRecordingTime.
		/// </summary>
		private int mRecordingTimeInSeconds;
		/// <summary>
		/// Cached by UpdateUI; OnCameraAction reads it to choose between photo and video actions.
		/// </summary>
		private BRIRERELCameraMode mCameraMode;
		/// <summary>
		/// Updated only by the recording-state listener, so after a tap it keeps its old value
		/// until the device reports back.
		/// </summary>
		private bool mIsRecording;
		/// <summary>
		/// Public and not looked up in InitUI, so these must be assigned elsewhere before UpdateUI
		/// runs, or SetActive throws.
		/// </summary>
		public GameObject mCameraVideoSize;
		public GameObject mCameraPhotoSize;

		private Text mCameraCaptureText;
		private Text mCameraVideoText;

		private Text mCameraVideo720P30Text;
		private Text mCameraVideo720P60Text;
		private Text mCameraVideo1080P30Text;
		private Text mCameraVideo1080P60Text;

		private Text mCameraPhotoSize720Text;
		private Text mCameraPhotoSize1080Text;
		private Text mCameraPhotoSize2KText;

		private Text mPlaySoundButtonText;
		/// <summary>
		/// Static, so shared by every instance and reset to -1 by each Awake; any other value means
		/// "loaded from the device, skip the next write-back".
		/// </summary>
		static int playVoiceValue;
		static int recordVoiceValue;
		/// <summary>
		/// Mirrors the device's sound-switch key; only the listener in Awake changes it.
		/// </summary>
		private bool mPlaySoundEnabled;

		public override string GetName()
		{
			return "相机";
		}

		private void OnDestroy()
		{
			// Passes this, the same owner object given to each StartListeningOnKey call in Awake.
			Singleton<BRIRERELServiceManager>.Instance.Command.StopListening(this);
		}

		private void UpdateUI()
		{
			// Reads the mode synchronously and tests Value for null instead of Succeeded; if Value
			// is null, the labels and cached mode stay as they were.
			BRIRERELResult result = Singleton<BRIRERELServiceManager>.Instance.Command.GetAvailableValueForKey(BRIRERELKeys.BRIRERELCameraMode);
			if (result.Value != null)
			{
				Debug.Log("RM: BRIRERELCameraMode " + result.Value.IntValue);
				mCameraMode = (BRIRERELCameraMode)result.Value.IntValue;
				// Any mode other than capture, including unknown values, takes the video layout
				// and shows elapsed time on the action button.
				if (mCameraMode == BRIRERELCameraMode.CAMERA_MODE_CAPTURE)
				{
					mCameraCaptureText.color = Color.yellow;
					mCameraVideoText.color = Color.white;
					mCameraActionButtonText.text = "拍照";
					mCameraVideoSize.SetActive(false);
					mCameraPhotoSize.SetActive(true);
				}
				else
				{
					mCameraCaptureText.color = Color.white;
					mCameraVideoText.color = Color.yellow;
					mCameraActionButtonText.text = "开始录像 " + GetCurrentRecordingTime();
					mCameraVideoSize.SetActive(true);
					mCameraPhotoSize.SetActive(false);
				}
			}
		}

		public void Awake()
		{
			// Must run before the subscriptions and UpdateUI, since every callback writes into the
			// Text fields it fills.
			InitUI();
			playVoiceValue = -1;
			recordVoiceValue = -1;

			Singleton<BRIRERELServiceManager>.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELCameraMode, this, (BRIRERELResult result) =>
			{
				UpdateUI();
			}, true);
			// Called directly as well as from the listener so the panel matches the current mode
			// even before any change event arrives.
			UpdateUI();

			Singleton<BRIRERELServiceManager>.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELCameraRecordingTimeInSeconds, this, (BRIRERELResult result) =>
			{
				if (result.Succeeded)
				{
					// On every tick the button caption is rebuilt, with the caption picked by
					// mIsRecording, so the time keeps counting on the label.
					mRecordingTimeInSeconds = result.Value.IntValue;
					if (mIsRecording)
					{
						mCameraActionButtonText.text = "停止录像 " + GetCurrentRecordingTime();
					}
					else
					{
						mCameraActionButtonText.text = "开始录像 " + GetCurrentRecordingTime();
					}

				}
			}, true);

			Singleton<BRIRERELServiceManager>.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELCameraIsRecording, this, result =>
			{
				if (result.Succeeded)
				{
					Debug.Log("RM: BRIRERELCameraIsRecording " + result.Value.BoolValue.ToString());
					mIsRecording = result.Value.BoolValue;

					if (result.Value.BoolValue)
					{
						mCameraActionButtonText.text = "停止录像 " + GetCurrentRecordingTime();
						mCameraActionButtonText.color = Color.red;
					}
					else
					{
						mCameraActionButtonText.color = Color.black;
						// Clearing the seconds first makes the idle caption show 00:00 rather than
						// the last recorded duration.
						mRecordingTimeInSeconds = 0;
						mCameraActionButtonText.text = "开始录像 " + GetCurrentRecordingTime();
					}
				}
			}, true);

			Singleton<BRIRERELServiceManager>.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELCameraPhotoSize, this, (BRIRERELResult result) =>
			{
				if (result.Succeeded)
				{
					Debug.Log("RM: BRIRERELCameraPhotoSize " + result.Value.IntValue);
					BRIRERELCameraPhotoSize brireRelCameraPhotoSize = (BRIRERELCameraPhotoSize)result.Value.IntValue;
					// Exactly one label turns yellow: T1080 highlights the label held in
					// mCameraPhotoSize720Text, T4000 the one in mCameraPhotoSize1080Text, and any
					// other value the 2K label.
					if (brireRelCameraPhotoSize == BRIRERELCameraPhotoSize.T1080)
					{
						mCameraPhotoSize2KText.color = Color.white;
						mCameraPhotoSize1080Text.color = Color.white;
						mCameraPhotoSize720Text.color = Color.yellow;
					}
					else if (brireRelCameraPhotoSize == BRIRERELCameraPhotoSize.T4000)
					{
						mCameraPhotoSize2KText.color = Color.white;
						mCameraPhotoSize1080Text.color = Color.yellow;
						mCameraPhotoSize720Text.color = Color.white;
					}
					else
					{
						mCameraPhotoSize2KText.color = Color.yellow;
						mCameraPhotoSize1080Text.color = Color.white;
						mCameraPhotoSize720Text.color = Color.white;
					}
				}
			}, true);

			Singleton<BRIRERELServiceManager>.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELCameraVideoSize, this, (BRIRERELResult result) =>
			{
				if (result.Succeeded)
				{
					Debug.Log("RM: BRIRERELCameraVideoSize " + result.Value.IntValue);
					// Only the two listed formats change colors; any other reported value leaves
					// all four labels as they were.
					switch ((BRIRERELCameraVideoFormat)result.Value.IntValue)
					{
					case BRIRERELCameraVideoFormat.VIDEO_RESOLUTION_720_30FPS:
						mCameraVideo720P30Text.color = Color.yellow;
						mCameraVideo720P60Text.color = Color.white;
						mCameraVideo1080P30Text.color = Color.white;
						mCameraVideo1080P60Text.color = Color.white;
						break;
					case BRIRERELCameraVideoFormat.VIDEO_RESOLUTION_720_60FPS:
						mCameraVideo720P30Text.color = Color.white;
						mCameraVideo720P60Text.color = Color.white;
						mCameraVideo1080P30Text.color = Color.yellow;
						mCameraVideo1080P60Text.color = Color.white;
						break;
					default:
						break;
					}
				}
			}, true);

			Singleton<BRIRERELServiceManager>.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELCameraTestSwitchSounEnable, this, (BRIRERELResult result) =>
			{
				if (result.Succeeded)
				{
					mPlaySoundEnabled = result.Value.BoolValue;
					// The caption is chosen from the new state; the button's next tap sends the
					// opposite state.
					mPlaySoundButtonText.text = (mPlaySoundEnabled ? "关" : "开");
				}
			}, true);



			Singleton<BRIRERELServiceManager>.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELCamera_SSD_File_Num, this, (BRIRERELResult result) =>
			{
				if (result.Succeeded)
				{
					// Only logs the reported count; no UI reflects it.
					Debug.Log("Camera: current index: " + result.Value.IntValue);
				}
			}, true);
		}

		public void OnCaptureModeButtonClicked()
		{
			// The mode is written as a raw number, 0 here and 1 for video; the UI updates only
			// once the mode listener fires.
			Singleton<BRIRERELServiceManager>.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELCameraMode, 0L, null);
		}

		public void OnVideoModeButtonClicked()
		{
			Singleton<BRIRERELServiceManager>.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELCameraMode, 1L, null);
		}

		public void On720P30FpsVideoSizeButtonClicked()
		{
			Singleton<BRIRERELServiceManager>.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELCameraVideoSize, 0L, null);
		}

		public void On720P60FpsVideoSizeButtonClicked()
		{
		}

		public void On1080P30FpsVideoSizeButtonClicked()
		{
			Singleton<BRIRERELServiceManager>.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELCameraVideoSize, 1L, null);
		}

		public void On1080P60FpsVideoSizeButtonClicked()
		{
		}

		public void On720PPhotoSizeButtonClicked()
		{
			// Photo sizes are sent as raw numbers: this button sends 1, the 1080 button 0, and the
			// 2K button 2.
			Singleton<BRIRERELServiceManager>.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELCameraPhotoSize, 1L, null);
		}

		public void On1080PPhotoSizeButtonClicked()
		{
			Singleton<BRIRERELServiceManager>.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELCameraPhotoSize, 0L, null);
		}

		public void On2KPhotoSizeButtonClicked()
		{
			Singleton<BRIRERELServiceManager>.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELCameraPhotoSize, 2L, null);
		}

		public void OnMainCameraButtonClicked()
		{
			// Camera index 0 here and 1 in OnSecondaryCameraButtonClicked; the result is only
			// logged.
			BRIRERELLongParamValue value = new BRIRERELLongParamValue(0);
			Singleton<BRIRERELServiceManager>.Instance.Command.performAction(BRIRERELKeys.BRIRERELCameraAction_KeySwitchCamera, value, (BRIRERELResult result) =>
			{
				if (result.Succeeded)
				{
					Debug.Log("Camera: switch succeeded");
				}
				else
				{
					Debug.Log("Camera: switch failed");
				}
			});
		}

		public void OnSecondaryCameraButtonClicked()
		{
			BRIRERELLongParamValue value = new BRIRERELLongParamValue(1);
			Singleton<BRIRERELServiceManager>.Instance.Command.performAction(BRIRERELKeys.BRIRERELCameraAction_KeySwitchCamera, value, (BRIRERELResult result) =>
			{
				if (result.Succeeded)
				{
					Debug.Log("Camera: switch succeeded");
				}
				else
				{
					Debug.Log("Camera: switch failed");
				}
			});
		}

		public void OnCameraDigitalZoomValueChanged(float value)
		{
			Debug.Log("RM: OnCameraDigitalZoomValueChanged " + value);
			// The slider value is scaled by ten and truncated toward zero, so 2.37 is sent as 23.
			Singleton<BRIRERELServiceManager>.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELCameraDigitalZoomFactor, (long)(value * 10), null);
		}

		public void OnCameraAction()
		{
			Debug.Log("RM: OnCameraAction ");
			// Decides from cached state: in video mode it stops or starts recording according to
			// mIsRecording, and in any other mode it shoots a photo.
			if (mCameraMode == BRIRERELCameraMode.CAMERA_MODE_RECORD_VIDEO)
			{
				if (mIsRecording)
				{
					Debug.Log("RM: BRIRERELCameraStopRecordVideo ");
					Singleton<BRIRERELServiceManager>.Instance.Command.performAction(BRIRERELKeys.BRIRERELCameraStopRecordVideo, null);
				}
				else
				{
					Debug.Log("RM: BRIRERELCameraStartRecordVideo ");
					Singleton<BRIRERELServiceManager>.Instance.Command.performAction(BRIRERELKeys.BRIRERELCameraStartRecordVideo, null);
				}
			}
			else
			{
				Debug.Log("RM: BRIRERELCameraStartShootPhoto ");
				Singleton<BRIRERELServiceManager>.Instance.Command.performAction(BRIRERELKeys.BRIRERELCameraStartShootPhoto, null);
			}
		}

		public void getVoiceFixed()
		{
			// Both reads are asynchronous, and each success loads the device value into its slider
			// through onUpdateRecordVoice or onUpdatePlayVoice, which also mark the static guard
			// fields.
			Singleton<BRIRERELServiceManager>.Instance.Command.GetValueForKey(BRIRERELKeys.BRIRERELCameraSoundOnSD, (BRIRERELResult result) =>
			{
				if (result.Succeeded)
				{
					onUpdateRecordVoice(BRIRERELKeys.BRIRERELCameraSoundOnSD, result.Value.IntValue);
				}
			});

			Singleton<BRIRERELServiceManager>.Instance.Command.GetValueForKey(BRIRERELKeys.BRIRERELCameraSoundOnApp, (BRIRERELResult result) =>
			{
				if (result.Succeeded)
				{
					onUpdatePlayVoice(BRIRERELKeys.BRIRERELCameraSoundOnApp, result.Value.IntValue);
				}
			});
		}
		public void setRecordState(int state)
		{
			Singleton<BRIRERELServiceManager>.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELCameraSoundOnSDState, (long)state, null);
		}
		public void setPlayAttribute()
		{
			// Parses the input text on each call; empty, non-numeric or out-of-range text throws
			// FormatException or OverflowException, which is logged, and nothing is sent.
			Text playAttribute = transform.Find("Viewport/Content/playNode/InputField/Text").GetComponent<Text>();
			int effectID = -1;
			try
			{
				effectID = int.Parse(playAttribute.text);
			}
			catch (Exception e)
			{
				Debug.LogError("PlayRecord EffectID not value : " + e.ToString());
				return;
			}
			Singleton<BRIRERELServiceManager>.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELCameraSoundOnSDEffect, (long)effectID, null);
		}
		public void setPlayVoice()
		{
			Slider voiceSlider = transform.Find("Viewport/Content/voiceNode/playSlider").GetComponent<Slider>();
			// When onUpdatePlayVoice has just loaded a device value, this call sends nothing and
			// only clears the guard; every later call sends the slider value, truncated to an int.
			if (playVoiceValue == -1)
			{
				Singleton<BRIRERELServiceManager>.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELCameraSoundOnAppState, (long)(int)voiceSlider.value, null);
			}
			playVoiceValue = -1;
		}
		public void setRecordVoice()
		{
			Slider voiceSlider = transform.Find("Viewport/Content/recordVoiceNode/playSlider").GetComponent<Slider>();
			// Same guard as setPlayVoice, using recordVoiceValue and the record slider.
			if (recordVoiceValue == -1)
			{
				Singleton<BRIRERELServiceManager>.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELCameraSoundOnSDStart, (long)(int)voiceSlider.value, null);
			}
			recordVoiceValue = -1;
		}

		public void OnPlaySoundSwitchButtonClicked()
		{
			// Sends the opposite of the cached switch state together with the matching stop or
			// start test id; the two writes are issued back to back without waiting for the first
			// result.
			long state = mPlaySoundEnabled ? 0 : 1;
			long id = mPlaySoundEnabled ? BRIRERELCommonTestID.StopRecordSound : BRIRERELCommonTestID.StartRecordSound;
			Singleton<BRIRERELServiceManager>.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELCameraTestSwitchSounEnable, new BRIRERELBoolParamValue(state == 1 ? true : false), (BRIRERELResult result) =>
			{
				if (result.Succeeded)
				{
					Debug.Log("RM: Set Succeeded");
				}
			});
			Singleton<BRIRERELServiceManager>.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELCameraTestID, id, null);
		}

		public void OnPlayCacheSoundButtonClicked()
		{
			// These test buttons each write one fixed BRIRERELCommonTestID value to the test-id
			// key, with no callback.
			Singleton<BRIRERELServiceManager>.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELCameraTestID, BRIRERELCommonTestID.PlayRecordSound, null);
		}

		public void OnStartVideoCacheButtonClicked()
		{
			Singleton<BRIRERELServiceManager>.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELCameraTestID, BRIRERELCommonTestID.StartRecordVideo, null);
		}

		public void OnStopVideoCacheButtonClicked()
		{
			Singleton<BRIRERELServiceManager>.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELCameraTestID, BRIRERELCommonTestID.StopRecordVideo, null);
		}

		public void OnPlayVideoCacheButtonClicked()
		{
			Singleton<BRIRERELServiceManager>.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELCameraTestID, BRIRERELCommonTestID.PlayRecordVideo, null);
		}

		private void InitUI()
		{
			// A failed lookup is logged, and the fields after it stay null, so later writes to
			// them will throw.
			try
			{
				mCameraActionButtonText = transform.Find("Viewport/Content/CameraActionNode/Button/Text").GetComponent<Text>();
				mCameraActionButtonText.text = "拍照";

				mCameraVideoText = transform.Find("Viewport/Content/CameraModeNode/RecordVideo").GetComponent<Text>();
				mCameraCaptureText = transform.Find("Viewport/Content/CameraModeNode/TakePhoto").GetComponent<Text>();

				mCameraVideo720P30Text = transform.Find("Viewport/Content/CameraVideoSizeNode/T720_30").GetComponent<Text>();
				mCameraVideo720P60Text = transform.Find("Viewport/Content/CameraVideoSizeNode/T720_60").GetComponent<Text>();
				mCameraVideo1080P30Text = transform.Find("Viewport/Content/CameraVideoSizeNode/T1080_30").GetComponent<Text>();
				mCameraVideo1080P60Text = transform.Find("Viewport/Content/CameraVideoSizeNode/T1080_60").GetComponent<Text>();

				// The child names map in reverse order: Text3 is the 720 label and Text1 the 2K
				// label.
				mCameraPhotoSize720Text = transform.Find("Viewport/Content/CameraPhotoSizeNode/Text3").GetComponent<Text>();
				mCameraPhotoSize1080Text = transform.Find("Viewport/Content/CameraPhotoSizeNode/Text2").GetComponent<Text>();
				mCameraPhotoSize2KText = transform.Find("Viewport/Content/CameraPhotoSizeNode/Text1").GetComponent<Text>();

				mPlaySoundButtonText = transform.Find("Viewport/Content/PlaySoundNode/PlaySoundButton/Text").GetComponent<Text>();
			}
			catch (Exception exception)
			{
				Debug.Log("RM: InitUI Exception " + exception.ToString());
			}
		}

		private string GetCurrentRecordingTime()
		{
			// Shows minutes and seconds only, dropping whole hours: 3725 seconds gives s = 5, m =
			// 62 % 60 = 2, and "02:05".
			int s = mRecordingTimeInSeconds % 60;
			int m = (mRecordingTimeInSeconds / 60) % 60;
			return string.Format("{0:D2}:{1:D2}", m, s);
		}
		private void onUpdatePlayVoice(BRIRERELKeys key, int message)
		{
			Slider voiceSlider = transform.Find("Viewport/Content/voiceNode/playSlider").GetComponent<Slider>();
			// Setting the guard before the slider value makes the next setPlayVoice call skip
			// sending this loaded value back to the device; the key parameter is unused.
			playVoiceValue = message;
			voiceSlider.value = message;
		}

		private void onUpdateRecordVoice(BRIRERELKeys key, int message)
		{
			Slider voiceSlider = transform.Find("Viewport/Content/recordVoiceNode/playSlider").GetComponent<Slider>();
			recordVoiceValue = message;
			voiceSlider.value = message;
		}

		public void OnNormalButtonClicked()
		{
			// Each quality button sends a fixed float bitrate (2.4, 3.4 or 6) to the same key and
			// only logs on success.
			BRIRERELFloatParamValue value = new BRIRERELFloatParamValue(2.4f);
			Singleton<BRIRERELServiceManager>.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELCameraRecordBitRate, value, (BRIRERELResult result) =>
			{
				if (result.Succeeded)
				{
					Debug.Log("BRIRERELCameraVideoTransRate Set 2.4Mbps");
				}
			});
		}
		public void OnGoodButtonClicked()
		{
			BRIRERELFloatParamValue value = new BRIRERELFloatParamValue(3.4f);
			Singleton<BRIRERELServiceManager>.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELCameraRecordBitRate, value, (BRIRERELResult result) =>
			{
				if (result.Succeeded)
				{
					Debug.Log("BRIRERELCameraVideoTransRate Set 3.4Mbps");
				}
			});
		}
		public void OnBestButtonClicked()
		{
			BRIRERELFloatParamValue value = new BRIRERELFloatParamValue(6);
			Singleton<BRIRERELServiceManager>.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELCameraRecordBitRate, value, (BRIRERELResult result) =>
			{
				if (result.Succeeded)
				{
					Debug.Log("BRIRERELCameraVideoTransRate Set 6.0Mbps");
				}
			});
		}
	}
}
