/*
 * Drives a simulated robot in the running Unity scene through the IControl overrides.
 * CreateConnect can load a scene additively, then polls for a tagged robot object by name and
 * keeps its IVirtualRobot component in mRobot, which later commands call into. Continuous gimbal,
 * chassis and burst-fire commands run as coroutines that call Move or Fire every frame or
 * interval. Each new gimbal or chassis command stops the coroutine before it. Photo capture reads
 * a render texture and writes a full JPG and a thumbnail to disk, while many device commands have
 * empty bodies.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Base.TOOL;
using COMMON;
using BRIREREL;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Base.CONTROL
{
	public class UnRealController : IControl
	{
		/// <summary>
		/// Static slot for the one accepted instance: Awake fills it with the first instance, and
		/// the Instance property reads it.
		/// </summary>
		protected static IControl mInstance;

		/// <summary>
		/// Holds the robot found by Connect, and is null from CreateConnect until the search
		/// succeeds. Methods here that call it without a null check need it set.
		/// </summary>
		public IVirtualRobot mRobot;

		private bool mIsConnect = true;

		private LinkMode mLinkMode = LinkMode.Station;

		private GimbalAttitude mGimbalAttitude;

		private int mGimbalControlMode;

		private UnderpanMode underpanMode;

		private float mOldYaw;

		private float mOldPitch;

		private float mYaw;

		private float mPitch;

		private float mThrottle;

		private float mRoll;

		/// <summary>
		/// Handles of the running coroutines, kept so that a later command can stop the one already
		/// moving the chassis or gimbal.
		/// </summary>
		private IEnumerator underpanCoroutine;

		private IEnumerator gimbalCoroutine;

		private IEnumerator fireCoroutine;

		private IEnumerator recordTimeUpdateCoroutine;

		public static IControl Instance => mInstance;

		/// <summary>
		/// Keeps the first instance; any later one logs an error and destroys this component,
		/// leaving mInstance on the first.
		/// </summary>
		private void Awake()
		{
			if (mInstance == null)
			{
				mInstance = this;
			}
			else
			{
				Debuger.LogError("RealController: There can only be one instance.");
				Object.Destroy(this);
			}
		}

		public VirtualRobot GetVirtualRobot()
		{
			return (VirtualRobot)mRobot;
		}

		public override bool IsConnect()
		{
			return mIsConnect;
		}

		public override LinkMode GetLinkMode()
		{
			return mLinkMode;
		}

		public override GimbalAttitude GetGimbalAttitude()
		{
			return mGimbalAttitude;
		}

		public override int GimbalControlMode
		{
			get
			{
				return mGimbalControlMode;
			}
			set
			{
				mGimbalControlMode = value;
			}
		}

		/// <summary>
		/// Clears the robot and the connected flag before the search starts, so IsConnect reports
		/// false until Connect finishes.
		/// </summary>
		public override void CreateConnect(string search, string scene)
		{
			mRobot = null;
			mIsConnect = false;
			StartCoroutine(Connect(search, scene));
		}

		/// <summary>
		/// The scene name "none" skips loading. Any other name loads additively and becomes the
		/// active scene before the robot search.
		/// </summary>
		private IEnumerator Connect(string search, string scene)
		{
			if (scene != "none")
			{
				AsyncOperation asyncOp = SceneManager.LoadSceneAsync(scene, LoadSceneMode.Additive);
				if (asyncOp.progress != 1f)
				{
					yield return asyncOp;
				}
				SceneManager.SetActiveScene(SceneManager.GetSceneByName(scene));
			}
			// Polls every 0.1 s for an object tagged VirtualRobot whose name equals search. A name
			// match without an IVirtualRobot component leaves mRobot null, so polling goes on.
			while (mRobot == null)
			{
				GameObject[] gos = GameObject.FindGameObjectsWithTag("VirtualRobot");
				foreach (GameObject go in gos)
				{
					if (go != null && go.name == search)
					{
						mRobot = go.GetComponent<IVirtualRobot>();
						break;
					}
				}
				yield return new WaitForSeconds(0.1f);
			}
			// IsConnect turns true only here, after a robot has been found.
			mRobot.IsControlSelf = false;
			mIsConnect = true;
			Debuger.Log(mRobot.ToString() + " Robot Connecting!");
		}

		/// <summary>
		/// The Wi-Fi, reboot and country-code requests have no effect on the simulated robot.
		/// </summary>
		public override void SendWifiSSID(string ssid)
		{
		}

		public override void SendWifiPassword(string password)
		{
		}

		public override void SendWifiReboot()
		{
		}

		public override void SendRebootDevice()
		{
		}

		public override void SendCountryCode(string countryCode)
		{
		}

		/// <summary>
		/// Listeners are registered on the robot's own event machine, so calls made before a
		/// connection are dropped rather than queued.
		/// </summary>
		public override void AddListener(BRIRERELKeys key, BaseEventMachine.OnEvent callback, object listener)
		{
			if (mRobot != null)
			{
				mRobot.Listener.Add(key, callback);
			}
		}

		public override void RemoveListener(BRIRERELKeys key, BaseEventMachine.OnEvent callback, object listener)
		{
			if (mRobot != null)
			{
				mRobot.Listener.Remove(key, callback);
			}
		}

		/// <summary>
		/// Answers only HP and MaxHP, synchronously; for any other key the callback is never
		/// called. mRobot must be set.
		/// </summary>
		public override void GetAvailableValue(BRIRERELKeys key, BaseEventMachine.OnEvent callback)
		{
			switch (key)
			{
			case BRIRERELKeys.HP:
				callback(mRobot.HP);
				break;
			case BRIRERELKeys.MaxHP:
				callback(mRobot.MaxHP);
				break;
			}
		}

		/// <summary>
		/// Only AllLEDColor is answered, with the robot's LEDColor; other keys get no callback.
		/// </summary>
		public override void PullValue(BRIRERELKeys key, BaseEventMachine.OnEvent callback)
		{
			if (key == BRIRERELKeys.AllLEDColor)
			{
				callback(mRobot.LEDColor);
			}
		}

		/// <summary>
		/// With ControlLock set, all four sticks read as zero, so the robot still receives a Move,
		/// but with zero inputs.
		/// </summary>
		public override void SendPose(float lv, float lh, float rv, float rh, bool isLeftCtl, bool isRightCtl, ulong ctrlMode, ulong reserved)
		{
			if (ControlLock)
			{
				lv = 0f;
				lh = 0f;
				rv = 0f;
				rh = 0f;
			}
			if (mRobot != null)
			{
				// Scales stick values into Move inputs, negating the right stick and the left
				// horizontal axis. For example, lv 0.5 gives throttle 50 and lh 0.2 gives roll
				// -10.
				mYaw = (0f - rh) * 10f;
				mPitch = (0f - rv) * 10f;
				mThrottle = lv * 100f;
				mRoll = (0f - lh) * 50f;
				mRobot.Move(mThrottle, mRoll, mPitch, mYaw, underpanMode);
				// Stores the raw right-stick values, not the scaled ones.
				mOldYaw = rh;
				mOldPitch = rv;
			}
		}

		public override void SendFire(long id, int isFromRecorder = 0)
		{
			// A locked control turns any shot into id 0, and the long id is truncated to int.
			if (ControlLock)
			{
				id = 0L;
			}
			if (!(mRobot == null))
			{
				mRobot.Fire((int)id);
			}
		}

		public override void SendInfraredRay(int skillID)
		{
		}

		public override void SendCameraDigitalZoom(long zoom, bool isSmooth)
		{
			Debuger.Log("Camera Digital Zoom : [" + zoom + "]");
			mRobot.SendCameraDigitalZoom(zoom, isSmooth);
		}

		public override void SendBattleBegin(int teamNum, int playerID)
		{
			Debuger.Log("BRIRERELRobomasterSystemGameRoleConfig:[" + playerID + "]\tTeamNUM:[" + teamNum + "]");
			if (!(mRobot == null))
			{
				mRobot.BattleBegin(teamNum, playerID);
			}
		}

		public override void SendBattleEnd(int result)
		{
			Debuger.Log("not implement");
		}

		public override void SendBattleConfigSkillTable()
		{
		}

		public override void SendRobotColor(Color color)
		{
			if (!(mRobot == null))
			{
				mRobot.SendRobotColor(color);
			}
		}

		public override void SendRobotHeadLightBrightness(float brightness)
		{
		}

		public override void SendLEDColor(BRIRERELArmorLED deviceID, ushort time, Color color)
		{
			if (!(mRobot == null))
			{
				mRobot.SendLEDColor(deviceID, time, color);
			}
		}

		public override void SendLEDClose(BRIRERELArmorLED deviceID)
		{
			if (!(mRobot == null))
			{
				mRobot.SendLEDClose(deviceID);
			}
		}

		public override void SendLEDReset()
		{
			mRobot.SendLEDReset();
		}

		public override void SendGimbalReset()
		{
			if (!(mRobot == null))
			{
				mRobot.ResetGimbal();
			}
		}

		/// <summary>
		/// Replaces any running gimbal motion with a new per-frame movement on the given axis.
		/// </summary>
		public override void SendGimbalSpeedPose(int speed, int axis)
		{
			if (gimbalCoroutine != null)
			{
				StopCoroutine(gimbalCoroutine);
			}
			gimbalCoroutine = StartGimbalMove(speed, axis);
			StartCoroutine(gimbalCoroutine);
		}

		/// <summary>
		/// Runs until stopped, calling Move every frame. Axis 0 feeds the third Move argument (the
		/// pitch slot in SendPose) and axis 1 the fourth (the yaw slot). For speed 40, axis 0 gives
		/// -40/40*15/11 ≈ -1.36 and axis 1 gives -40/40*20/30 ≈ -0.67. Any other axis ends after
		/// one frame without moving.
		/// </summary>
		private IEnumerator StartGimbalMove(int speed, int axis)
		{
			if (axis == 0)
			{
				float adjustSpeed = (float)(-speed) / 40f * 15f / 11f;
				while (true)
				{
					mRobot.Move(0f, 0f, adjustSpeed, 0f, UnderpanMode.UnderpanModeTank);
					yield return true;
				}
			}
			if (axis == 1)
			{
				float adjustSpeed2 = (float)(-speed) / 40f * 20f / 30f;
				while (true)
				{
					mRobot.Move(0f, 0f, 0f, adjustSpeed2, UnderpanMode.UnderpanModeTank);
					yield return true;
				}
			}
			yield return true;
		}

		/// <summary>
		/// Turns angle over duration into a constant speed, truncated to int. For example, angle 90
		/// over duration 2 gives speed 45, while angle 1 over duration 2 truncates to 0.
		/// </summary>
		public override void SendGimbalAnglePose(int angle, int axis, float duration)
		{
			if (gimbalCoroutine != null)
			{
				StopCoroutine(gimbalCoroutine);
			}
			float speed = (float)angle / duration;
			gimbalCoroutine = StartGimbalMove((int)speed, axis);
			StartCoroutine(gimbalCoroutine);
			IEnumerator angleCoroutine = gimbalCoroutine;
			// When the timer fires, it stops the gimbal only if this command's coroutine is still
			// the current one.
			Singleton<ClockMachine>.It.CreateClock(duration, delegate
			{
				if (gimbalCoroutine == angleCoroutine)
				{
					StopCoroutine(gimbalCoroutine);
					SendStopGimbal();
				}
			});
		}

		public override void SendGimbalAbsoluteAnglePose(int angle, int axis, float duration)
		{
		}

		/// <summary>
		/// Stops any per-frame gimbal coroutine, then the robot's gimbal; mRobot must be set.
		/// </summary>
		public override void SendStopGimbal()
		{
			if (gimbalCoroutine != null)
			{
				StopCoroutine(gimbalCoroutine);
			}
			mRobot.StopGimbal();
		}

		public override void SendUnderpanControlMode(ControlMode mode, System.Action sucessCallBack = null)
		{
			Debuger.Log("SendUnderpanControlMode in UnrealController");
		}

		public override void SendUnderpanMode(UnderpanMode mode)
		{
		}

		/// <summary>
		/// Replaces any running chassis motion; the new one repeats until SendUnderpanStop or
		/// another SendUnderpanMove.
		/// </summary>
		public override void SendUnderpanMove(float speedX, float speedY, float speedZ)
		{
			if (underpanCoroutine != null)
			{
				StopCoroutine(underpanCoroutine);
			}
			underpanCoroutine = StartUnderpanMove(speedX, speedY, speedZ);
			StartCoroutine(underpanCoroutine);
		}

		public override void SendUnderpanPosition(float pX, float pY, float pYaw)
		{
		}

		/// <summary>
		/// Converts the speeds into Move inputs: x times 25, y times -25, and z divided by 7.6 then
		/// times 0.67. So speedX 0.5 becomes 12.5 and speedZ 7.6 becomes 0.67. The third Move
		/// argument stays 0, and angular-velocity chassis mode is sent every frame.
		/// </summary>
		private IEnumerator StartUnderpanMove(float speedX, float speedY, float speedZ)
		{
			speedX *= 25f;
			speedY *= -25f;
			speedZ /= 7.6f;
			speedZ *= 0.67f;
			while (true)
			{
				mRobot.Move(speedX, speedY, 0f, speedZ, UnderpanMode.UnderpanModeAngularVelocity);
				yield return true;
			}
		}

		/// <summary>
		/// Stops the chassis coroutine before the robot's own stop, so the next frame does not move
		/// the robot again.
		/// </summary>
		public override void SendUnderpanStop()
		{
			if (!(mRobot == null))
			{
				if (underpanCoroutine != null)
				{
					StopCoroutine(underpanCoroutine);
				}
				mRobot.StopUnderpan();
			}
		}

		/// <summary>
		/// A single shot fires at once, and other counts go to a coroutine. A new burst does not
		/// stop an earlier one still running.
		/// </summary>
		public override void SendWaterGunFire(int times)
		{
			if (!(mRobot == null))
			{
				if (times == 1)
				{
					mRobot.Fire(1);
					mRobot.Fire(0);
				}
				else
				{
					fireCoroutine = Fire(times);
					StartCoroutine(fireCoroutine);
				}
			}
		}

		/// <summary>
		/// Spreads the shots over about one second: times 4 waits 0.25 s after each shot. Each shot
		/// is Fire(1) followed by Fire(0), and a count of zero or less fires nothing.
		/// </summary>
		private IEnumerator Fire(int times)
		{
			float t = 1f / (float)times;
			while ((float)times > 0f)
			{
				mRobot.Fire(1);
				mRobot.Fire(0);
				times--;
				yield return new WaitForSeconds(t);
			}
		}

		public override void SendCustomSkill(System.Action<bool> sucessAction = null)
		{
		}

		public override void StopCustomSkill(System.Action<bool> sucessAction = null)
		{
		}

		public override void SendRunScript(string key, string sign, bool start, System.Action<bool> callback)
		{
		}

		public override string GetRunningSkillKey()
		{
			return null;
		}

		/// <summary>
		/// Ignores the given state and refills HP to MaxHP, while SendKill below sets HP to zero.
		/// Both need a connected robot.
		/// </summary>
		public override void SetRobotState(RobotState robotState)
		{
			mRobot.HP = mRobot.MaxHP;
		}

		public override void SendKill()
		{
			mRobot.HP = 0f;
		}

		public override void SendDetectionEnable(BRIRERELDetectionType type, System.Action<bool> callback)
		{
		}

		public override void SendUserConfirmAutoAim(BRIRERELDetectionType type, bool isActive, System.Action<bool> callback)
		{
		}

		public override void SendAutoFollowTracking(UnityEngine.Vector2 point, System.Action<bool> callback)
		{
		}

		public override void SendVisionTrackingDistance(float value)
		{
		}

		/// <summary>
		/// Rebuilds the inherited list on every call with every value of the device enum, so all
		/// devices are reported as working.
		/// </summary>
		public override List<BRIRERELRobotDeviceType> GetWorkingDeviceIDList()
		{
			WorkingDeviceList = new List<BRIRERELRobotDeviceType>();
			BRIRERELRobotDeviceType[] array = (BRIRERELRobotDeviceType[])System.Enum.GetValues(typeof(BRIRERELRobotDeviceType));
			foreach (BRIRERELRobotDeviceType value in array)
			{
				WorkingDeviceList.Add(value);
			}
			return WorkingDeviceList;
		}

		/// <summary>
		/// Built on the first call, mapping every device type to an empty list; later calls return
		/// the same dictionary.
		/// </summary>
		public override Dictionary<BRIRERELRobotDeviceType, List<int>> GetWorkingDeviceState()
		{
			if (mWorkingDeviceState == null)
			{
				mWorkingDeviceState = new Dictionary<BRIRERELRobotDeviceType, List<int>>();
				BRIRERELRobotDeviceType[] array = (BRIRERELRobotDeviceType[])System.Enum.GetValues(typeof(BRIRERELRobotDeviceType));
				foreach (BRIRERELRobotDeviceType key in array)
				{
					mWorkingDeviceState[key] = new List<int>();
				}
			}
			return mWorkingDeviceState;
		}

		public override List<int> GetWorkingDeviceMessageList()
		{
			if (WorkingDeviceMessageList == null)
			{
				WorkingDeviceMessageList = new List<int>();
			}
			return WorkingDeviceMessageList;
		}

		/// <summary>
		/// Capture runs as a coroutine because the pixels are read only after the frame has
		/// finished rendering.
		/// </summary>
		public override void TakePhoto()
		{
			Debuger.Log("拍照");
			StartCoroutine(StartTakePhoto());
		}

		private IEnumerator StartTakePhoto()
		{
			GameObject main = GameObject.FindWithTag("RTT");
			yield return new WaitForEndOfFrame();
			// Copies the GameRenderTexture resource into a readable texture. It does this by
			// making that resource the active render target for ReadPixels, then restoring the
			// previous target.
			RenderTexture ss = Resources.Load<RenderTexture>("GameRenderTexture");
			Texture2D uvtexRead = new Texture2D(ss.width, ss.height, TextureFormat.ARGB32, mipChain: false);
			RenderTexture backup_rt = RenderTexture.active;
			RenderTexture.active = ss;
			uvtexRead.ReadPixels(new Rect(0f, 0f, ss.width, ss.height), 0, 0);
			RenderTexture.active = backup_rt;
			// Fits the longer side to 256 for the thumbnail without ever enlarging. A 1920x1080
			// capture gives scale 0.133 and a 256x144 thumbnail, while a 200x100 image keeps scale
			// 1.
			float max = Mathf.Max(uvtexRead.width, uvtexRead.height);
			float scale = 256f / max;
			if (scale > 1f)
			{
				scale = 1f;
			}
			Texture2D scalTex = ScaleTexture(uvtexRead, (int)((float)uvtexRead.width * scale), (int)((float)uvtexRead.height * scale));
			// The full-size capture, not the thumbnail, becomes the main JPG.
			byte[] datajpg = uvtexRead.EncodeToJPG();
			if (datajpg == null)
			{
				Debuger.LogError("保存图片失败");
				yield return true;
			}
			string path2 = Application.persistentDataPath + Path.DirectorySeparatorChar + "Media" + Path.DirectorySeparatorChar;
			if (!Directory.Exists(path2))
			{
				Directory.CreateDirectory(path2);
			}
			// Rebuilds the current local time at whole-second precision for the file name.
			// ConvertDateTimeInt gives seconds since the local-time epoch, and appending seven
			// zeros multiplies that by 10^7 to get 100 ns ticks. For example, 1000 s becomes
			// 10000000000 ticks, which added to the epoch is 1000 s after it.
			System.DateTime epoch = System.TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
			long lTime2 = long.Parse(ConvertDateTimeInt(System.DateTime.Now) + "0000000");
			System.TimeSpan toNow2 = new System.TimeSpan(lTime2);
			string fileName = "rm_pic_" + epoch.Add(toNow2).ToString("yyyy_MM_dd_HH_mm_ss") + ".jpg";
			File.WriteAllBytes(path2 + fileName, datajpg);
			byte[] dataThumjpg = scalTex.EncodeToJPG();
			// The thumbnail shares the photo's name, with .thum.jpg appended.
			File.WriteAllBytes(path2 + fileName + ".thum.jpg", dataThumjpg);
			// Waits one more frame before destroying both textures.
			yield return true;
			Object.Destroy(uvtexRead);
			Object.Destroy(scalTex);
		}

		/// <summary>
		/// Fills the target pixel array row by row. Index j maps to column j % targetWidth and row
		/// j / targetWidth, sampled bilinearly at column/targetWidth and row/targetHeight, since
		/// incX and incY reduce to 1/targetWidth and 1/targetHeight. For width 256, j 300 is column
		/// 44, row 1.
		/// </summary>
		private Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight)
		{
			Texture2D res = new Texture2D(targetWidth, targetHeight, source.format, mipChain: true);
			Color[] data = res.GetPixels(0);
			float incX = 1f / (float)source.width * ((float)source.width / (float)targetWidth);
			float incY = 1f / (float)source.height * ((float)source.height / (float)targetHeight);
			for (int j = 0; j < data.Length; j++)
			{
				data[j] = source.GetPixelBilinear(incX * ((float)j % (float)targetWidth), incY * Mathf.Floor(j / targetWidth));
			}
			res.SetPixels(data, 0);
			res.Apply();
			return res;
		}

		/// <summary>
		/// Whole seconds between time and the Unix epoch taken as local time, truncated to int.
		/// </summary>
		private static int ConvertDateTimeInt(System.DateTime time)
		{
			System.DateTime startTime = System.TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
			return (int)(time - startTime).TotalSeconds;
		}

		/// <summary>
		/// Recording is only logged; no video is produced.
		/// </summary>
		public override void StartRecordVideo()
		{
			Debuger.Log("开始录像");
		}

		private IEnumerator RecordTimeUpdate()
		{
			while (true)
			{
				yield return new WaitForSeconds(1f);
			}
		}

		public override void StopRecordVideo()
		{
			Debuger.Log("结束录像");
		}

		public override void SendEscEncodingFlag(int flag)
		{
		}

		public override void SendAddressing(BRIRERELRobotDeviceType deviceType, BRIRERELAddressingParamValue addressingParamValue, System.Action<bool> callback)
		{
		}

		public override void SendMainControllerWheelSpeed(BRIRERELChassisWheelSpeedParamValue value)
		{
		}

		public override void SendVideoResolution(int type)
		{
		}

		public override void SendAntiFlicker(int type)
		{
		}

		public override void SendAudio(bool value)
		{
		}

		public override void SendFirmwareUpgrade()
		{
		}

		public override void SendSDCardFormat()
		{
		}

		public override void SendCurrState(BRIRERELAppPage state, BRIRERELAppScene scene)
		{
		}

		/// <summary>
		/// Always reports the game page, and SendCurrState does not change it.
		/// </summary>
		public override BRIRERELAppPage GetCurrState()
		{
			return BRIRERELAppPage.PageGame;
		}

		public override void SendSystemSafeMode(BRIRERELSystemSafeMode mode)
		{
		}

		public override void SendControlClaw(float claw, float height)
		{
		}

		public override void SendArmorEnterResetID()
		{
		}

		public override void SendArmorCancelResetID()
		{
		}

		public override void SendArmorResetIDSkip()
		{
		}

		public override void SendGamePadParameter(BRIRERELKeys key, BRIRERELParamValue paramValue)
		{
		}

		public override void SendJudgeConfiguration(string value, System.Action<bool> callback)
		{
		}

		public override void SendBattleInfo(string value, System.Action<bool> callback)
		{
		}

		public override void SendSightRect(UnityEngine.Vector2 value)
		{
		}

		public override void SendDeviceSpeakerLanguage(BRIRERELLanguageType value)
		{
		}

		public override void SendDeviceSpeakerVolumn(long value)
		{
		}

		public override void SendSystemChassisSpeedLevel(long value)
		{
		}

		public override void SendSystemChassisParam(BRIRERELKeys key, float value)
		{
		}

		public override void SendAutoBackWhenDisconnect(bool value)
		{
		}

		public override void SendAcceleratorInfo(float x, float y, float z)
		{
		}

		public override void SendGyroAttitudeAngle(float x, float y, float z)
		{
		}

		public override void SendGyroRotationRate(float x, float y, float z)
		{
		}

		public override void EnableAccelerometerInfoPush(bool enable)
		{
		}

		public override void EnableGyroAttitudeAnglePush(bool enable)
		{
		}

		public override void EnableGyroRotationRatePush(bool enable)
		{
		}

		public override void SendRobomasterSystemBarrelCoolDown()
		{
		}

		public override void RobomasterSystemResetBarrelOverheat()
		{
		}

		public override void StartGimbalAutoCalibrate(System.Action<bool> callback)
		{
		}

		public override void StartMainControllerIMUCalibrate(System.Action<bool> callback)
		{
		}

		public override void StopMainControllerIMUCalibrate(System.Action<bool> callback)
		{
		}

		public override void SendRobomasterSystemFunctionEnable(BRIRERELFunctionEnableParamValue pFunctionEnableParam)
		{
		}

		public override void SendRobotShutdown(System.Action<bool> callback)
		{
		}

		public override void SendwifiChannelSelectionMode(BRIRERELWiFiChannelSelectionMode mode)
		{
		}

		public override void SendWiFiLinkSNRPushEnabled(bool value)
		{
		}

		public override void SendWiFiLinkCurrentChannelNumber(long value)
		{
		}

		public override void SetLowPowerConsumption(bool isOn, int time = 300, System.Action<bool> callback = null)
		{
		}

		public override void SetLowPowerConsumptionEnterOrExit(bool isEnter, System.Action<bool> callback = null)
		{
		}

		public override void SendCustomUIFunctionEventInfo(BRIRERELCustomUIFunctionEventInfoParamValue functionEventInfoParamValue)
		{
		}

		public override void SendRobotArmPose(bool valid_x, bool valid_y, bool valid_z, bool valid_claw, bool mode, float chanel1, float chanel2, float chanel3, float chanel4)
		{
		}

		public override void SendRoboticArmCalibrate(System.Action<bool> callback)
		{
		}

		public override void SendRoboticArmInstall(int mainServoID, int viceServoID, System.Action<bool> callback)
		{
		}

		public override void SendRoboticArmUnInstall(System.Action<bool> callback)
		{
		}

		public override void SendDeviceLEDColor(BRIRERELRobotDeviceType deviceType, DJILEDColorParamValue colorParamValue)
		{
		}

		public override void SendRoboticArmControlMode(BRIRERELArmControlMode mode, System.Action<bool> callback)
		{
		}
	}
}
