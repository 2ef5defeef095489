/*
 * Shows a first-person video feed on a UI Image and runs screen effects over it. In real mode, raw
 * RGB24 frames from the robot video service are copied into a 1280x720 texture. In simulator mode,
 * a camera tagged VirtualCamera renders into a RenderTexture whose native pointer is wrapped as a
 * sprite. Awake copies the screen material, finds both reticles, subscribes to app background and
 * foreground, and builds a three-state machine (normal, dead, wait) that swaps the material's
 * shader. OnEnable picks the mode and starts Connect, and OnDisable stops the video listener and
 * coroutines. Going to the background disables the component, and returning to the foreground
 * reruns this cycle.
 */
using System.Collections;
using System.Collections.Generic;
using Base.TOOL;
using COMMON;
using DG.Tweening;
using BRIREREL;
using BRIREREL.Robot;
using BRIREREL.Robot.Component;
using UnityEngine;
using UnityEngine.UI;


namespace Modules.FPVTool
{
    public class FPVToolScreen : MonoBehaviour
    {
        /* 控制器接口类 */
        protected Base.CONTROL.IControl mController = null;
        /* 控制器种类 */
        private Base.CONTROL.ConnectMode mMode;

        /// <summary>
        /// This is a per-instance copy of the screen material, so the states' shader swaps and
        /// property writes affect only this screen.
        /// </summary>
        private Material mScreenMat = null;
        /// <summary>
        /// Only z is changed here: it decays toward 0 while connected and is forced to 1 while
        /// disconnected, and StateNormal sends it as _Offset.
        /// </summary>
        private Vector4 mNoiseOffset = Vector4.zero;
        private bool mIsScreenEffect = true;

        /// <summary>
        /// mCurrReticle stays null until SetReticleType picks A or B.
        /// </summary>
        private Image mReticleA = null, mReticleB = null, mCurrReticle = null;

        public Image mImageTex;


        private BRIRERELCamera mBRIRERELCamera = null;
        /// <summary>
        /// This is true only when Connect added the camera component itself, and OnDestroy uses it
        /// to destroy only a component it created.
        /// </summary>
        private bool mIsMyCreate = false;

        private void Awake()
        {
            Image screen = transform.Find("Screen").GetComponent<Image>();
            screen.enabled = true;

            Image screenImg = transform.Find("Screen").GetComponent<Image>();
            // The new material copies the properties of the Image's current material before it
            // replaces that material.
            mScreenMat = new Material(Shader.Find("Project/UI/EffectScreen"));
            mScreenMat.CopyPropertiesFromMaterial(screenImg.material);
            screenImg.material = mScreenMat;
            /* 载入准心 */
            mReticleA = transform.Find("Screen/reticleA").GetComponent<Image>();
            mReticleB = transform.Find("Screen/reticleB").GetComponent<Image>();

            // These subscriptions are removed in OnDestroy. The handlers toggle enabled, which
            // runs OnDisable or OnEnable.
            BRIRERELControllerManager.Instance().GetNativeController().AppDidEnterBackground += OnEnterBackground;
            BRIRERELControllerManager.Instance().GetNativeController().AppDidEnterForeground += OnEnterForeground;

            /* 注册状态机 */
            RegisterState();

            /* 隐藏 */
            StartCoroutine(IHide());
        }

        /* 隐藏 */
        private IEnumerator IHide()
        {
            // The two yields delay the mask fade by two frames after Awake.
            yield return null;

            yield return null;

            Transform maskPanel = transform.Find("MaskPanel");
            if (maskPanel != null)
            {
                // The fade takes the mask's alpha to 0 over 0.3 seconds; if there is no MaskPanel
                // child, nothing fades.
                maskPanel.GetComponent<Image>().DOFade(0f, 0.3f);
            }
        }

        private void OnEnable()
        {
            /* 载入控制器类型 */
            mMode = GlobeValue.IsSimulator ? Base.CONTROL.ConnectMode.UnReal : Base.CONTROL.ConnectMode.Real;

            // A fresh controller is fetched on every enable. Update calls IsConnect on it, and
            // OnDisable nulls it.
            mController = Base.CONTROL.ControllerFactory.GetControl(mMode);

            StartCoroutine(Connect());
        }

        private void OnDisable()
        {
            mController = null;

            /* 界面关闭，停止解析实时视频 */
            if (mMode == Base.CONTROL.ConnectMode.Real)
            {
                // Only real mode registers this listener in Connect, so only real mode removes it.
                BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Video.stopListenVideoData(onUpdateTextureData);
            }

            // This also ends Connect if it is still polling for the service or the camera tag.
            StopAllCoroutines();
        }

        private void OnDestroy()
        {
            BRIRERELControllerManager.Instance().GetNativeController().AppDidEnterBackground -= OnEnterBackground;
            BRIRERELControllerManager.Instance().GetNativeController().AppDidEnterForeground -= OnEnterForeground;

            //如果是我创建的，我自己去销毁，不需要flight保持3d时一直处于开启状态
            if (mBRIRERELCamera != null && mIsMyCreate)
            {
                Debug.LogWarning("race----->toolScreen destroy brirerelCamera");
                // A camera component found already on UIViewRoot is left in place, since
                // mIsMyCreate is false for it.
                DestroyImmediate(mBRIRERELCamera);
            }
        }

        void Update()
        {
            // The lerp factor is deltaTime × 10; at 60 fps that is about 0.167, so a z of 1 drops
            // to about 0.83 after one frame.
            mNoiseOffset.z = Mathf.Lerp(mNoiseOffset.z, 0.0f, Time.deltaTime * 10f);
            /* 未连接，显示噪点到100% */
            mNoiseOffset.z = mController.IsConnect() ? mNoiseOffset.z : 1f;

            // mStateMachine is built in Awake, so this relies on Awake having run.
            mStateMachine.Update();
        }

        public void EnableScreenEffect(bool b)
        {
            mIsScreenEffect = b;
        }

        public void SetReticleType(int i)
        {
            // The old reticle is hidden first. A value other than 0 or 1 keeps the previous
            // reticle, which is then shown again, so i = 2 after A leaves A visible.
            if (mCurrReticle != null)
                mCurrReticle.gameObject.SetActive(false);
            if (i == 0)
                mCurrReticle = mReticleA;
            else if (i == 1)
                mCurrReticle = mReticleB;
            if (mCurrReticle != null)
                mCurrReticle.gameObject.SetActive(true);
        }

        public void SetReticleYOffset(float f)
        {
            RectTransform rt = mReticleA.GetComponent<RectTransform>();
            // f is a fraction of half the screen height. Example: f 0.5 at a height of 1080 gives
            // y 270. Both reticles move, so switching type keeps the offset.
            rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, f * Screen.height * 0.5f);
            rt = mReticleB.GetComponent<RectTransform>();
            rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, f * Screen.height * 0.5f);
        }

        public void SetReticleXOffset(float f)
        {
            RectTransform rt = mReticleA.GetComponent<RectTransform>();
            // As with the y offset, f scales half the screen width and both reticles are moved.
            rt.anchoredPosition = new Vector2(f * Screen.width * 0.5f, rt.anchoredPosition.y);
            rt = mReticleB.GetComponent<RectTransform>();
            rt.anchoredPosition = new Vector2(f * Screen.width * 0.5f, rt.anchoredPosition.y); ;
        }

        private IEnumerator Connect()
        {
            if (mMode == Base.CONTROL.ConnectMode.Real)
            {
                /* 等待连接 */
                while (BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Command == null)
                {
                    yield return new WaitForSeconds(0.25f);
                }

                // The lookup runs only while no camera component is held, so a re-enable reuses
                // the one found before.
                if (mBRIRERELCamera == null)
                {
                    //找是不是flight创建了类
                    mBRIRERELCamera = UI.UIViewRoot.Instance.gameObject.GetComponent<BRIRERELCamera>();
                    if (mBRIRERELCamera == null)
                    {
                        mIsMyCreate = true;
                        mBRIRERELCamera = UI.UIViewRoot.Instance.gameObject.AddComponent<BRIRERELCamera>();
                        Debug.LogWarning("race----->toolScreen add brirerelCamera");
                    }
                    else
                    {
                        mIsMyCreate = false;
                    }
                }

                // Frames arrive through onUpdateTextureData until OnDisable stops listening.
                BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Video.startListenVideoData(onUpdateTextureData);
            }
            /* 仿真 */
            else if (mMode == Base.CONTROL.ConnectMode.UnReal)
            {
                GameObject camobj = GameObject.FindGameObjectWithTag("VirtualCamera");
                // This polls every 0.25 seconds until an object tagged VirtualCamera exists.
                while (camobj == null)
                {
                    camobj = GameObject.FindGameObjectWithTag("VirtualCamera");
                    yield return new WaitForSeconds(0.25f);
                }

                RenderTexture renderTex = Resources.Load<RenderTexture>("GameRenderTexture");
                // The texture is released before its size changes, because a RenderTexture that is
                // already created cannot be resized.
                renderTex.Release();
                Rect rect = mImageTex.GetComponent<RectTransform>().rect;
                // The size follows the image rect in UI units, with fractions cut off by the int
                // cast.
                renderTex.width = (int)rect.width;
                renderTex.height = (int)rect.height;
                camobj.GetComponent<Camera>().targetTexture = renderTex;
                // The simulator texture is shown through its native pointer, cast to a 64-bit
                // value.
                onUpdateTexture(renderTex.GetNativeTexturePtr().ToInt64(), renderTex.width, renderTex.height);
            }
        }

        //Unity回调通知UI显示新的纹理。
        public void onUpdateTexture(long textureID, int width, int height)
        {
            //创建织图，然后画给UITexture。
            // 使用Texture2D.CreateExternalTexture。
            Texture2D nativeTexture = Texture2D.CreateExternalTexture(width, height, TextureFormat.RGBA32, false, false, (System.IntPtr)textureID);
            nativeTexture.wrapMode = TextureWrapMode.MirrorOnce;//必须要设置
            
            // The Image's material is read before the sprite changes and assigned back afterwards.
            Material mat = mImageTex.material;
            // The sprite spans the whole texture with its pivot at the bottom-left corner.
            mImageTex.sprite = Sprite.Create(nativeTexture, new Rect(0, 0, nativeTexture.width, nativeTexture.height), new Vector2(0f, 0f));
           
            mImageTex.material = mat;
        }

      
        private Texture2D mRawVideoTexture = null;
        private byte[] mBytes = null;
        public void onUpdateTextureData(System.IntPtr ptr, int length)
        {
            // The texture and buffer are created on the first frame only. The texture is fixed at
            // 1280x720 RGB24, which is 2,764,800 bytes, while the buffer takes the first call's
            // length.
            if (mRawVideoTexture == null)
            {
                mRawVideoTexture = new Texture2D(1280, 720, TextureFormat.RGB24, false);
                Material mat = mImageTex.material;
                mImageTex.sprite = Sprite.Create(mRawVideoTexture, new Rect(0, 0, mRawVideoTexture.width, mRawVideoTexture.height), new Vector2(0f, 0f));               
                mImageTex.material = mat;
                mBytes = new byte[length];
            }

            // The frame is copied from native memory into the managed buffer. LoadRawTextureData
            // then fills the texture, and Apply uploads it.
            System.Runtime.InteropServices.Marshal.Copy(ptr, mBytes, 0, length);
            mRawVideoTexture.LoadRawTextureData(mBytes);
            mRawVideoTexture.Apply();

        }

        private void OnEnterBackground()
        {
            Debug.Log("[UC] APP Enter Background！！");
            // Disabling runs OnDisable, which drops the controller, stops video listening and
            // stops coroutines. Enabling again reruns OnEnable and Connect.
            this.enabled = false;
        }

        private void OnEnterForeground()
        {
            Debug.Log("[UC] APP Enter Foreground！！");
            this.enabled = true;
        }


        /* 状态机 */
        private enum State
        {
            /// <summary>
            /// These keys select the state objects registered in RegisterState.
            /// </summary>
            normal = 1,
            dead = 2,
            wait = 3,
        }

        public void SetStateNormal()
        {
            // The guard skips re-entering the current state, so its Enter does not run twice.
            if (mState != State.normal)
                mStateMachine.ChangeState(State.normal);
        }

        public void SetStateDead()
        {
            if (mState != State.dead)
                mStateMachine.ChangeState(State.dead);
        }

        public void SetStateWait()
        {
            if (mState != State.wait)
                mStateMachine.ChangeState(State.wait);
        }

        /// <summary>
        /// Each state's Enter writes this field, so it holds the state entered last, starting at
        /// normal.
        /// </summary>
        private State mState = State.normal;

        private StateMachine<FPVToolScreen> mStateMachine = null;

        private void RegisterState()
        {
            // All three states are added with the screen as their root, and normal is set as the
            // start state.
            mStateMachine = new StateMachine<FPVToolScreen>(this);

            mStateMachine.Add(State.normal, new StateNormal());
            mStateMachine.Add(State.dead, new StateDead());
            mStateMachine.Add(State.wait, new StateWait());

            /* 默认状态 */
            mStateMachine.SetCurrentState(State.normal);
        }

        class StateNormal : Base.TOOL.State<FPVToolScreen>
        {
            public override void Enter(FPVToolScreen root)
            {
                // Entering normal restores the default effect shader, which dead and wait replace.
                root.mState = State.normal;

                root.mScreenMat.shader = Shader.Find("Project/UI/EffectScreen");
            }

            public override void Execute(FPVToolScreen root)
            {
                // The decaying or forced noise value computed in Update is pushed every frame.
                root.mScreenMat.SetVector("_Offset", root.mNoiseOffset);
            }
        }

        class StateDead : Base.TOOL.State<FPVToolScreen>
        {
            /// <summary>
            /// The blend eases toward 1 and restarts from 0 on each Enter.
            /// </summary>
            private float mBWOffset = 1f, mCurrBWOffset = 0f;

            public override void Enter(FPVToolScreen root)
            {
                root.mState = State.dead;

                root.mScreenMat.shader = Shader.Find("Project/UI/EffectScreenWB");
                mCurrBWOffset = 0;
            }

            public override void Execute(FPVToolScreen root)
            {
                /* 可以设置黑白比例 */
                mCurrBWOffset = Mathf.Lerp(mCurrBWOffset, mBWOffset, Time.deltaTime * 5f);
                // At a factor of deltaTime × 5, about 0.083 at 60 fps, the first frame moves the
                // blend from 0 to about 0.083.
                root.mScreenMat.SetFloat("_WBOffset", mCurrBWOffset);
            }
        }

        class StateWait : Base.TOOL.State<FPVToolScreen>
        {
            /// <summary>
            /// These are the targets, and the current values start at 0. Enter does not reset the
            /// current values, so a later entry continues from where the last one stopped.
            /// </summary>
            private float mNoiseOffset = 0.15f;
            private float mColorOffset = 1;

            private float mCurrNoiseOffset = 0;
            private float mCurrColorOffset = 0;


            public override void Enter(FPVToolScreen root)
            {
                root.mState = State.wait;
                root.mScreenMat.shader = Shader.Find("Project/UI/EffectScreeFnuzzy");
                // The event handler is registered only while in wait, and Exit unregisters it.
                EventMachine.Register(CommonEventID.Event_Effect_FPVFnuzzy, OnSetFPVFnuzzy);
            }

            public override void Exit(FPVToolScreen root)
            {
                EventMachine.Unregister(CommonEventID.Event_Effect_FPVFnuzzy, OnSetFPVFnuzzy);
            }

            public override void Execute(FPVToolScreen root)
            {
                mCurrNoiseOffset = Mathf.Lerp(mCurrNoiseOffset, mNoiseOffset, Time.deltaTime * 5f);
                root.mScreenMat.SetFloat("_NoiseOffset", mCurrNoiseOffset);
                mCurrColorOffset = Mathf.Lerp(mCurrColorOffset, mColorOffset, Time.deltaTime * 5f);
                root.mScreenMat.SetFloat("_ColorOffset", mCurrColorOffset);
            }

            private void OnSetFPVFnuzzy(params object[] args)
            {
                // args[0] must be a bool: true sets the targets to 0.15 and 1, and false sets both
                // to 0. Execute then eases toward them.
                mNoiseOffset = (bool)args[0] ? 0.15f : 0f;
                mColorOffset = (bool)args[0] ? 1f : 0f;
            }
        }
    }


}
