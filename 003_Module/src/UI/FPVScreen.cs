/*
 * Shows the robot's first-person view on an Image and turns robot events into screen effects and
 * phone vibration. In real mode, a coroutine waits for the SDK command service, then streams raw
 * video frames into a texture and starts audio. In simulator mode, it points a tagged scene camera
 * at a resized render texture and shows that texture. OnEnable and OnDisable set up and tear down
 * listeners, video and coroutines. Awake and OnDestroy own the app background hooks that toggle
 * enabled, so going to background runs OnDisable and returning runs OnEnable again.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;
using COMMON;
using Base.CONTROL;
using System.Collections;
using BRIREREL;
using BRIREREL.Robot.Component;
using Base.TOOL;
using BRIREREL.Foundations;
using BRIREREL.Robot.Advance;

namespace UI
{
    public class FPVScreen : MonoBehaviour
    {
        /// <summary>
        /// Fetched again on every OnEnable and cleared in OnDisable, so it holds a controller only
        /// while the component is enabled.
        /// </summary>
        protected IControl mController;
        private ConnectMode mMode;
        private bool mIsInterferance = false;

        public Image mImageTex;

        //视频流使用
        private BRIRERELCamera mBRIRERELCamera;
        /// <summary>
        /// Managed copy buffer for one video frame, sized from the first frame's length and reused
        /// for every later frame.
        /// </summary>
        private byte[] mBytes;
        /// <summary>
        /// Created lazily by the first video frame and kept across frames and across disable/enable
        /// cycles.
        /// </summary>
        private Texture2D mRawVideoTexture;

        void OnEnable()
        {

            mMode = GlobeValue.IsSimulator ? ConnectMode.UnReal : ConnectMode.Real;
            mController = ControllerFactory.GetControl(mMode);
            // Connect runs as a coroutine because it may poll over many frames before the video
            // source exists; StopAllCoroutines in OnDisable cancels it if it is still waiting.
            StartCoroutine(Connect());

            mIsInterferance = false;



            mController.AddListener(BRIRERELKeys.SDK_Flight_Control_Active, OnRobotIsConnect, this);

            //事件监听
            COMMON.EventMachine.Register(CommonEventID.Event_RobotBeHited, OnRobotBehited);
            COMMON.EventMachine.Register(CommonEventID.Event_RobotFire, OnRobotFire);
            COMMON.EventMachine.Register(CommonEventID.Event_RobotInterference, OnRobotInterference);
            COMMON.EventMachine.Register(CommonEventID.Event_RobotHPChange, OnRobotHPChange);


        }

        void OnDisable()
        {
            // The listener is removed before the reference is cleared, because this is the last
            // point where the controller is held.
            mController.RemoveListener(BRIRERELKeys.SDK_Flight_Control_Active, OnRobotIsConnect, this);
            mController = null;

            //视频
            if (mMode == ConnectMode.Real)
            {
                BRIRERELServiceManager.Instance.Video.stopListenVideoData(onUpdateTextureData);

                BRIRERELAudioController.Instance().StopPlayAudio();
            }


            StopAllCoroutines();

            //事件监听注销
            COMMON.EventMachine.Unregister(CommonEventID.Event_RobotBeHited, OnRobotBehited);
            COMMON.EventMachine.Unregister(CommonEventID.Event_RobotFire, OnRobotFire);
            COMMON.EventMachine.Unregister(CommonEventID.Event_RobotInterference, OnRobotInterference);
            COMMON.EventMachine.Unregister(CommonEventID.Event_RobotHPChange, OnRobotHPChange);
        }

        /// <summary>
        /// The background hooks are attached here rather than in OnEnable, because they must keep
        /// firing while the component is disabled in order to enable it again.
        /// </summary>
        private void Awake()
        {
            BRIRERELControllerManager.Instance().GetNativeController().AppDidEnterBackground += OnEnterBackground;
            BRIRERELControllerManager.Instance().GetNativeController().AppDidEnterForeground += OnEnterForeground;
        }

        void OnDestroy()
        {
            BRIRERELControllerManager.Instance().GetNativeController().AppDidEnterBackground -= OnEnterBackground;
            BRIRERELControllerManager.Instance().GetNativeController().AppDidEnterForeground -= OnEnterForeground;

            if (null != mBRIRERELCamera)
            {
                Debug.LogWarning("race----->fpvscreen destroy brirerelCamera");
                DestroyImmediate(mBRIRERELCamera);
            }
        }

        //监听机器人是否连接
        private void OnRobotIsConnect(params object[] args)
        {
            if (EffectScreen.Instance != null)
            {
                // args[0] is the flight-control-active flag; the update is skipped while no
                // EffectScreen instance exists.
                EffectScreen.Instance.IsConnect = (bool)args[0];
            }
        }

        private void OnRobotBehited(params object[] args)
        {
            int id = (int)args[0];

            EffectScreen.Instance.Hieted(id);
        }

        private void OnRobotFire(params object[] args)
        {
            EffectScreen.Instance.Fire();
        }

        private void OnRobotInterference(params object[] args)
        {
            mIsInterferance = (bool)args[0];
            EffectScreen.Instance.IsInterferance = mIsInterferance;
        }

        private void OnRobotHPChange(params object[] args)
        {
            // HP arrives as two boxed floats, current then previous. Example: 0 after 100 gives
            // the strongest vibration and the dead state; 80 after 100 gives the milder vibration
            // and the normal state; a rise from 80 to 100 gives no vibration, only the normal
            // state.
            float currentHp = (float)args[0];
            float oldHp = (float)args[1];

            // 阵亡
            if ((int) currentHp == 0 && oldHp > 0)
            {
                HandheldVibrate.CreateVibrateLevel3();
            }
            else if (currentHp > 0 && oldHp > 0 && currentHp < oldHp)
            {
                HandheldVibrate.CreateVibrateLevel2();
            }


            if (currentHp <= 0)
            {
                EffectScreen.Instance.SetStateDead();
            }
            else if (currentHp > 0)
            {
                EffectScreen.Instance.SetStateNormal();
            }
        }

        private IEnumerator Connect()
        {
            if (mMode == ConnectMode.Real)
            {
                // Polls every 0.25 s until the SDK command service exists; video and audio start
                // only after that.
                while (BRIRERELServiceManager.Instance.Command == null)
                {
                    yield return new WaitForSeconds(0.25f);
                }
                if (null == mBRIRERELCamera)
                {
                    // The camera component lives on the UI root: an existing one is reused and one
                    // is added only if absent, and OnDestroy destroys whichever one this screen
                    // holds.
                    mBRIRERELCamera = UIViewRoot.Instance.gameObject.GetComponent<BRIRERELCamera>();
                    if(null == mBRIRERELCamera)
                    {
                        mBRIRERELCamera = UIViewRoot.Instance.gameObject.AddComponent<BRIRERELCamera>();
                        Debug.LogWarning("race----->fpvscreen add brirerelCamera");
                    }
                }

                BRIRERELServiceManager.Instance.Video.startListenVideoData(onUpdateTextureData);
                BRIRERELAudioController.Instance().StartPlayAudio();
            }
            else if (mMode == ConnectMode.UnReal)
            {
                // Checks for an object tagged VirtualCamera and waits 0.25 s between checks until
                // one appears in the scene.
                GameObject camobj = GameObject.FindGameObjectWithTag("VirtualCamera");
                while (camobj == null)
                {
                    camobj = GameObject.FindGameObjectWithTag("VirtualCamera");
                    yield return new WaitForSeconds(0.25f);
                }



                var tex = Resources.Load<RenderTexture>("GameRenderTexture");
                // Unity accepts width and height changes only on a released render texture; it is
                // recreated at the new size when the camera next renders into it.
                tex.Release();

                var rect = mImageTex.GetComponent<RectTransform>().rect;
                // Size follows the Image's rect, truncated to whole pixels; for example, 1280.6 x
                // 720.2 becomes 1280 x 720.
                tex.width = (int)rect.width;
                tex.height = (int)rect.height;

                camobj.GetComponent<Camera>().targetTexture = tex;
                
                // ToInt64 keeps the full native pointer, which onUpdateTexture takes as a
                // long.
                onUpdateTexture(tex.GetNativeTexturePtr().ToInt64(), tex.width, tex.height);
            }


            // Pulls the current flight-control-active value once, so IsConnect is set without
            // waiting for the next change event.
            mController.PullValue(BRIRERELKeys.SDK_Flight_Control_Active, OnRobotIsConnect);
        }

        public void onUpdateTexture(long textureID, int width, int height)
        {
            // Wraps the existing native texture handle, so the Image shows whatever the camera
            // renders into it with no per-frame pixel upload.
            Texture2D rawVideoTexture = Texture2D.CreateExternalTexture(width, height, TextureFormat.RGB24, false, false, (System.IntPtr)(textureID));
            rawVideoTexture.wrapMode = TextureWrapMode.MirrorOnce;

            // The material is read before and assigned back after the sprite swap, so the Image
            // keeps the same material.
            var mat = mImageTex.material;
            // Pivot (0,0) puts the sprite origin at its bottom-left corner.
            mImageTex.sprite = Sprite.Create(rawVideoTexture, new Rect(0, 0, rawVideoTexture.width, rawVideoTexture.height), new Vector2(0f, 0f));
            mImageTex.material = mat;
        }



        //回調視頻幀數據
        public void onUpdateTextureData(System.IntPtr ptr, int length)
        {
            // The texture and buffer are created on the first frame only; later frames overwrite
            // their contents.
            if (mRawVideoTexture == null)
            {
                mRawVideoTexture = new Texture2D(1280, 720, TextureFormat.RGB24, false);

                var mat = mImageTex.material;
                mImageTex.sprite = Sprite.Create(mRawVideoTexture, new Rect(0, 0, mRawVideoTexture.width, mRawVideoTexture.height), new Vector2(0f, 0f));
                mImageTex.material = mat;
                mBytes = new byte[length];
            }

            // Each frame is copied from native memory into the managed buffer, uploaded with
            // LoadRawTextureData and sent to the GPU by Apply; the bytes are read as RGB24, three
            // per pixel.
            Marshal.Copy(ptr, mBytes, 0, length);
            mRawVideoTexture.LoadRawTextureData(mBytes);
            mRawVideoTexture.Apply(); 
        }

        private void ShowColor(byte[] bytes)
        {
            Debug.LogWarning("RGB[" + bytes[0] + "," +
                bytes[1] + "," +
                bytes[2] + "]"
                );
        }

        private void OnEnterBackground()
        {
            Debug.Log("[UC] APP Enter Background！！");
            // Disabling runs OnDisable, which stops video, audio and coroutines while the app is
            // in background.
            enabled = false;
        }

        private void OnEnterForeground()
        {
            Debug.Log("[UC] APP Enter Foreground！！");
            // Re-enabling runs OnEnable, which fetches the controller and starts Connect again.
            enabled = true;
        }
    }

}
