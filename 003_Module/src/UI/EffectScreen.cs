/*
 * Drives a screen effect on this object's Image by giving it a private material and feeding shader
 * properties from timers that Fire, Knock and Hieted restart. Update advances those timers, fades
 * the noise and the four red hit borders, and then ticks a three-state machine. The current state
 * picks the shader and writes its parameters: offsets in normal, a black-and-white fade in dead,
 * and a noise and colour fade in wait. Two display settings are applied in Awake and then followed
 * through listeners. While IsEffectLock is set, the state-change requests do nothing.
 */
using Base.TOOL;
using COMMON;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class EffectScreen : U3DSingleton<EffectScreen>
    {
        /// <summary>
        /// Shapes of the fire and knock shakes, sampled at mFireTime and mKnockTime, which run from
        /// 0 up to 1 after each restart.
        /// </summary>
        [SerializeField]private AnimationCurve mFireCurve;
        [SerializeField]private AnimationCurve mKnockCurve;

        private Material mScreenMat;

        private float mFireTime;
        private float mKnockTime;

        private Image mHitedImage_t;
        private Image mHitedImage_b;
        private Image mHitedImage_l;
        private Image mHitedImage_r;

        /// <summary>
        /// While not connected, or while interfered, Update pins the noise strength
        /// (mNoiseOffset.z) at 1.
        /// </summary>
        private bool mIsConnect = false;
        private bool mIsInterferance = false;

        //gunshake
        private float mClock = 0f;

        //手柄参数
        private IDataNode mHandheldVibrateSetting;

        void Awake()
        {
            GetComponent<Image>().enabled = true;
            // A new material is built from the effect shader and takes the Image material's
            // property values, so the shader swaps and Set calls below change only this instance,
            // not the material it was copied from.
            mScreenMat = new Material(Shader.Find("Project/UI/EffectScreen"));
            mScreenMat.CopyPropertiesFromMaterial(GetComponent<Image>().material);
            GetComponent<Image>().material = mScreenMat;

            mHitedImage_t = transform.Find("hited_t").GetComponent<Image>();
            mHitedImage_b = transform.Find("hited_b").GetComponent<Image>();
            mHitedImage_l = transform.Find("hited_l").GetComponent<Image>();
            mHitedImage_r = transform.Find("hited_r").GetComponent<Image>();

            // Each setting is applied once now and again whenever its listener reports a change.
            // The listener passes the new value as object, which is cast to bool here.
            IDataNode screenNode = SettingManager.GetSettingData("Display", "FPVEffect");
            EnableScreenEffect(screenNode.GetValue<bool>());
            screenNode.StartListener(delegate (object obj)
            {
                EnableScreenEffect((bool)obj);
            });

            IDataNode FPVNode = SettingManager.GetSettingData("Display", "FPVFullDisplay");
            SetFPVSize(FPVNode.GetValue<bool>());
            FPVNode.StartListener(delegate (object value)
             {
                 SetFPVSize((bool)value);
             });

            int input = SettingManager.GetValue<int>("Control", "Controller");

            mHandheldVibrateSetting = SettingManager.GetSettingData("Control", "HandheldVibrate");
            // Update ticks mStateMachine every frame, so it has to exist by the end of Awake.
            RegisterState();
        }

        void Update()
        {
            // This is the Fire cooldown; Fire ignores calls until it drops to 0 or below.
            if (mClock > 0)
            {
                mClock -= Time.deltaTime;
            }

            // The timers rise by 5 and 15 per second and stop at 1. After a restart at 0, the
            // knock curve is swept in 0.2 s and the fire curve in about 0.067 s.
            mKnockTime = Mathf.Clamp(mKnockTime + Time.deltaTime * 5, -1, 1);
            mFireTime = Mathf.Clamp(mFireTime + Time.deltaTime * 15, -1, 1);

            // Noise strength eases toward 0 from the 0.5 a hit sets. The next two lines override
            // it with 1 when the link is down or interfered, and either condition alone is enough.
            mNoiseOffset.z = Mathf.Lerp(mNoiseOffset.z, 0, Time.deltaTime * 10);
            mNoiseOffset.z = mIsConnect ? mNoiseOffset.z : 1;
            mNoiseOffset.z = mIsInterferance ? 1 : mNoiseOffset.z;

            // Each border eases toward mHitedCol, which is red with alpha 0, so a border set to
            // solid red by Hieted fades out. At 60 fps, each frame keeps about 83% of the
            // remaining difference.
            mHitedImage_r.color = Color.Lerp(mHitedImage_r.color, mHitedCol, Time.deltaTime * 10);
            mHitedImage_l.color = Color.Lerp(mHitedImage_l.color, mHitedCol, Time.deltaTime * 10);
            mHitedImage_t.color = Color.Lerp(mHitedImage_t.color, mHitedCol, Time.deltaTime * 10);
            mHitedImage_b.color = Color.Lerp(mHitedImage_b.color, mHitedCol, Time.deltaTime * 10);

            mStateMachine.Update();
        }

        private Vector4 mFireOffset = Vector4.zero;
        private Vector4 mKnockOffset = Vector4.zero;
        private Vector4 mNoiseOffset = Vector4.zero;
        private Color mHitedCol = new Color(1, 0, 0, 0);
        /// <summary>
        /// dir fills x, y and z with w at 0 and becomes the knock offset, which the normal state
        /// scales by the knock curve. Resetting the timer replays that curve from the start.
        /// </summary>
        public void Knock(Vector3 dir)
        {
            mKnockTime = 0;
            mKnockOffset = new Vector4(dir.x, dir.y, dir.z);
        }

        public void Fire()
        {
            // A call within 0.2 s of the last accepted one does nothing, including no vibration.
            if (mClock > 0) return;
            mClock = 0.2f;
            HandheldVibrate.CreateVibrateLevel1();
            mFireTime = 0;
        }

        public void Hieted(int id)
        {
            Debug.LogWarning("-------------->Hieted " + id);

            // Every hit sets the noise to 0.5 and restarts the knock timer. Ids 1 to 4 light the
            // bottom, top, left and right borders with a 0.1 offset along x or y. Ids 5 and 6
            // repeat 3 and 4. Any other id only adds noise and replays the previous knock offset.
            mNoiseOffset = new Vector4(0, 0, 0.5f, 0);
            switch (id)
            {
                case 1:
                    mHitedImage_b.color = Color.red;
                    mKnockOffset = new Vector4(-0.1f, 0.0f, 0, 0);
                    break;
                case 2:
                    mHitedImage_t.color = Color.red;
                    mKnockOffset = new Vector4(0.1f, 0.0f, 0, 0);
                    break;
                case 3:
                    mHitedImage_l.color = Color.red;
                    mKnockOffset = new Vector4(0f, 0.1f,0 , 0);
                    break;
                case 4:
                    mHitedImage_r.color = Color.red;
                    mKnockOffset = new Vector4(0.0f, -0.1f, 0, 0);
                    break;
                case 5:
                    mHitedImage_l.color = Color.red;
                    mKnockOffset = new Vector4(0f, 0.1f, 0, 0);
                    break;
                case 6:
                    mHitedImage_r.color = Color.red;
                    mKnockOffset = new Vector4(0.0f, -0.1f, 0, 0);
                    break;
            }
            mKnockTime = 0;
        }

        /// <summary>
        /// 是否有连接FDR信号（FDR连接，FDRD断开）
        /// </summary>
        public bool IsConnect
        {
            get
            {
                return mIsConnect;
            }

            set
            {
                mIsConnect = value;
                // Losing the connection requests the normal state, which does nothing if that
                // state is already current or IsEffectLock is set.
                if (!mIsConnect)
                {
                    SetStateNormal();
                }
            }
        }

        /// <summary>
        /// 信号是否受干扰
        /// </summary>
        public bool IsInterferance
        {
            get
            {
                return mIsInterferance;
            }

            set
            {
                // Read by Update, which pins noise to 1 while this is true.
                mIsInterferance = value;
            }
        }

        /// <summary>
        /// 设置FPVSize
        /// </summary>
        /// <param name="value"></param>
        public void SetFPVSize(bool value)
        {
            // The size comes from Common.GetFPVSize for the chosen mode; the mask layout below
            // uses the same call.
            GetComponent<RectTransform>().sizeDelta = Common.GetFPVSize(value);
        }

        private Image mMaskImage_t;
        private Image mMaskImage_b;
        private Image mMaskImage_l;
        private Image mMaskImage_r;
        /// <summary>
        /// 刷新遮罩
        /// </summary>
        private void UpdateMaskImage(bool value)
        {
            // The four black masks are created on the first call and reused. Each is anchored at
            // the middle of one edge of this rect with its pivot on the far side, so it extends
            // outward from that edge.
            if (mMaskImage_t == null)
            {
                mMaskImage_t = new GameObject("mask_t", typeof(Image)).GetComponent<Image>();
                mMaskImage_t.transform.parent = transform;
                RectTransform rt_t = mMaskImage_t.GetComponent<RectTransform>();
                rt_t.anchorMax = new Vector2(0.5f, 1);
                rt_t.anchorMin = new Vector2(0.5f, 1);
                rt_t.pivot = new Vector2(0.5f, 0);
                rt_t.anchoredPosition = Vector2.zero;
                mMaskImage_t.color = Color.black;
                mMaskImage_t.transform.localScale = Vector3.one;
            }

            if (mMaskImage_b == null)
            {
                mMaskImage_b = new GameObject("mask_b", typeof(Image)).GetComponent<Image>();
                mMaskImage_b.transform.parent = transform;
                RectTransform rt_b = mMaskImage_b.GetComponent<RectTransform>();
                rt_b.anchorMax = new Vector2(0.5f, 0);
                rt_b.anchorMin = new Vector2(0.5f, 0);
                rt_b.pivot = new Vector2(0.5f, 1);
                rt_b.anchoredPosition = Vector2.zero;
                mMaskImage_b.color = Color.black;
                mMaskImage_b.transform.localScale = Vector3.one;
            }


            if (mMaskImage_l == null)
            {
                mMaskImage_l = new GameObject("mask_l", typeof(Image)).GetComponent<Image>();
                mMaskImage_l.transform.parent = transform;
                RectTransform rt_l = mMaskImage_l.GetComponent<RectTransform>();
                rt_l.anchorMax = new Vector2(0, 0.5f);
                rt_l.anchorMin = new Vector2(0, 0.5f);
                rt_l.pivot = new Vector2(1, 0.5f);
                rt_l.anchoredPosition = Vector2.zero;
                mMaskImage_l.color = Color.black;
                mMaskImage_l.transform.localScale = Vector3.one;
            }

            if (mMaskImage_r == null)
            {
                mMaskImage_r = new GameObject("mask_r", typeof(Image)).GetComponent<Image>();
                mMaskImage_r.transform.parent = transform;
                RectTransform rt_r = mMaskImage_r.GetComponent<RectTransform>();
                rt_r.anchorMax = new Vector2(1, 0.5f);
                rt_r.anchorMin = new Vector2(1, 0.5f);
                rt_r.pivot = new Vector2(0, 0.5f);
                rt_r.anchoredPosition = Vector2.zero;
                mMaskImage_r.color = Color.black;
                mMaskImage_r.transform.localScale = Vector3.one;
            }

            // Each mask fills half the gap between the parent's size and the FPV size. For
            // example, a 1920x1080 parent with a 1920x810 view gives 1920x135 top and bottom masks
            // and 0-wide side masks.
            Vector2 vs = Common.GetFPVSize(value);
            Vector2 fatherSize = transform.parent.GetComponent<RectTransform>().rect.size;
            //计算遮罩层高
            mMaskImage_t.GetComponent<RectTransform>().sizeDelta = new Vector2(fatherSize.x, (fatherSize.y - vs.y) * 0.5f);
            mMaskImage_b.GetComponent<RectTransform>().sizeDelta = new Vector2(fatherSize.x, (fatherSize.y - vs.y) * 0.5f);
            //计算遮罩层宽
            mMaskImage_l.GetComponent<RectTransform>().sizeDelta = new Vector2((fatherSize.x - vs.x) * 0.5f, fatherSize.y);
            mMaskImage_r.GetComponent<RectTransform>().sizeDelta = new Vector2((fatherSize.x - vs.x) * 0.5f, fatherSize.y);
        }

        /// <summary>
        /// 开关屏幕效果
        /// </summary>
        /// <param name="b"></param>
        public void EnableScreenEffect(bool b)
        {
            mIsScreenEffect = b;
            // The Image is also the video's (FPVScreen.mImageTex), so it stays on; without the
            // effect it draws with the default material.
            GetComponent<Image>().material = mIsScreenEffect ? mScreenMat : null;
        }

        //效果是否有效
        private bool mIsScreenEffect = true;

        #region 状态
        private enum State
        {
            normal = 1,
            dead = 2,
            wait = 3,
        }

        /// <summary>
        /// Only each state's Enter writes this. Before any Enter runs it is 0, which matches no
        /// member, so the guards below let the first change through.
        /// </summary>
        private State mState;
        private StateMachine<EffectScreen> mStateMachine;

        //正常状态
        public void SetStateNormal()
        {
            // A request is dropped if that state is already current or IsEffectLock is true.
            if (mState != State.normal && !IsEffectLock)
                mStateMachine.ChangeState(State.normal);
        }

        //死亡状态
        public void SetStateDead()
        {
            if (mState != State.dead && !IsEffectLock)
                mStateMachine.ChangeState(State.dead);
        }

        //等待状态
        public void SetStateWait()
        {
            if (mState != State.wait && !IsEffectLock)
                mStateMachine.ChangeState(State.wait);
        }

        //设置状态的时候不改变当前状态
        public bool IsEffectLock
        {
            get;
            set;
        }

        //注册状态机
        private void RegisterState()
        {
            // Each state object is created once here and reused on every entry, so its fields keep
            // their values between visits unless its Enter or Exit resets them.
            mStateMachine = new StateMachine<EffectScreen>(this);
            mStateMachine.Add(State.normal, new StateNormal());
            mStateMachine.Add(State.dead, new StateDead());
            mStateMachine.Add(State.wait, new StateWait());
            mStateMachine.SetCurrentState(State.normal);
        }

        /// <summary>
        /// 正常状态
        /// </summary>
        private class StateNormal : State<EffectScreen>
        {
            public override void Enter(EffectScreen root)
            {
                root.mState = State.normal;
                root.mScreenMat.shader = Shader.Find("Project/UI/EffectScreen");
            }
            public override void Execute(EffectScreen root)
            {
                // Sums three offsets: fire and knock, each scaled by its curve at the current
                // timer, plus the noise vector, whose z carries the strength set in Update.
                root.mScreenMat.SetVector("_Offset", root.mFireOffset * root.mFireCurve.Evaluate(root.mFireTime) 
                                                   + root.mKnockOffset * root.mKnockCurve.Evaluate(root.mKnockTime) 
                                                   + root.mNoiseOffset);
            }
        }

        /// <summary>
        /// 死亡状态
        /// </summary>
        private class StateDead : State<EffectScreen>
        {
            private float mBWOffset = 1;
            private float mCurrBWOffset;
            public override void Enter(EffectScreen root)
            {
                root.mState = State.dead;
                root.mScreenMat.shader = Shader.Find("Project/UI/EffectScreenWB");
                // Restarting from 0 on each entry makes every death fade in again rather than
                // resume at the previous strength.
                mCurrBWOffset = 0;
            }

            public override void Execute(EffectScreen root)
            {
                // Eases toward 1; at 60 fps, each frame closes about 8% of the remaining gap.
                mCurrBWOffset = Mathf.Lerp(mCurrBWOffset, mBWOffset, Time.deltaTime * 5);
                root.mScreenMat.SetFloat("_WBOffset", mCurrBWOffset);
            }
        }

        /// <summary>
        /// 等待状态
        /// </summary>
        private class StateWait : State<EffectScreen>
        {
            float mCurrNoiseOffset = 0.0f;
            float mNoiseOffset = 0.0f;
            float mCurrColorOffset = 0.0f;
            float mColorOffset = 0.0f;

            public override void Enter(EffectScreen root)
            {
                root.mState = State.wait;
                root.mScreenMat.shader = Shader.Find("Project/UI/EffectScreeFnuzzy");
                // The handler is attached only while this state is current and removed in Exit, so
                // FPVFnuzzy events outside the wait state do not reach it.
                EventMachine.Register(CommonEventID.Event_Effect_FPVFnuzzy, OnSetFPVFnuzzy);

            }

            public override void Exit(EffectScreen root)
            {
                EventMachine.Unregister(CommonEventID.Event_Effect_FPVFnuzzy, OnSetFPVFnuzzy);
                // Only the current values reset. The targets keep the last event's values, so
                // re-entering fades toward whatever was last requested.
                mCurrNoiseOffset = 0;
                mCurrColorOffset = 0;

            }

            public override void Execute(EffectScreen root)
            {
                mCurrNoiseOffset = Mathf.Lerp(mCurrNoiseOffset, mNoiseOffset, Time.deltaTime * 5);
                root.mScreenMat.SetFloat("_NoiseOffset", mCurrNoiseOffset);
                mCurrColorOffset = Mathf.Lerp(mCurrColorOffset, mColorOffset, Time.deltaTime * 5);
                root.mScreenMat.SetFloat("_ColorOffset", mCurrColorOffset);
            }

            private void OnSetFPVFnuzzy(params object[] args)
            {
                // A true args[0] targets noise 0.15 and colour 1, and false targets 0 for both;
                // Execute eases toward them.
                mNoiseOffset = (bool)args[0] ? 0.15f : 0;
                mColorOffset = (bool)args[0] ? 1 : 0;
            }
        }
        #endregion
    }
}
