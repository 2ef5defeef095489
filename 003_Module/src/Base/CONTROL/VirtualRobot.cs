/*
 * Simulates a four-wheeled robot in a Unity scene, with a yawing gimbal, a pitching gun node and
 * armor LEDs. Awake caches child transforms, wheels, rigidbodies and LEDs by fixed paths, and
 * every other method relies on those references. Move turns stick inputs into per-wheel angles and
 * torques and into gimbal rotation, according to the chosen UnderpanMode. Fire spawns bullets on a
 * cooldown. Both are altered by buffs that SkillRun counts in mSkills for five seconds each. HP,
 * ammo, zoom and the per-frame gimbal angles are sent out through a lazily created RobotListener.
 */
using System.Collections;
using System.Collections.Generic;
using Base.TOOL;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Base.CONTROL
{
    public class VirtualRobot : MonoBehaviour, IVirtualRobot
    {
        [SerializeField] private float speed = 1;
        /// <summary>
        /// HP starts full at 800, and ArmorBeHited removes a flat 50 per hit, so 16 hits take a
        /// full robot to 0.
        /// </summary>
        private float mHP = 800, mMaxHP = 800;
        [SerializeField] private GameObject mBulletPrefab;
        private bool mIsControlSelf = false;
        /// <summary>
        /// These change only through the Bullets and MaxBullets setters, and each setter broadcasts
        /// the new value.
        /// </summary>
        private ushort mBullets = 0, mMaxBullets = 0;
        private int mRoleID;

        /// <summary>
        /// Every path below must exist, or Awake throws. The gimbal is found before its Node, the
        /// Node before the Gun, and the Gun before the muzzle. The underpan is the robot's own
        /// root. LEDs come from all children in hierarchy order.
        /// </summary>
        private void Awake()
        {
            flWheel = transform.Find("Wheels/Wheel_FL").GetComponent<MecanumWheel>();
            frWheel = transform.Find("Wheels/Wheel_FR").GetComponent<MecanumWheel>();
            blWheel = transform.Find("Wheels/Wheel_BL").GetComponent<MecanumWheel>();
            brWheel = transform.Find("Wheels/Wheel_BR").GetComponent<MecanumWheel>();
            mUnderpan = transform;
            mGimbal = transform.Find("Gimbal");
            mGimbleNode = mGimbal.Find("Node");
            mGun = mGimbleNode.Find("Gun");
            mBullet = mGun.Find("BullatTransform");
            mUnderpanRigidbody = mUnderpan.GetComponent<Rigidbody>();
            mGimbleRigidbody = mGimbal.GetComponent<Rigidbody>();
            var leds = GetComponentsInChildren<VirtualLED>();
            mLedList = new List<VirtualLED>(leds);
        }

        public bool IsControlSelf
        {
            get { return mIsControlSelf; }
            set { mIsControlSelf = value; }
        }

        public float HP
        {
            get { return mHP; }
            set
            {
                mHP = value;
                // The Explosion child is shown while HP is 0 or less and hidden again once HP
                // rises above 0.
                transform.Find("Explosion").gameObject.SetActive(mHP <= 0);
                // Setters go through Listener, which creates the listener on first use.
                Listener.Send(BRIREREL.BRIRERELKeys.BATTLE_ROBOT_CURR_HP, mHP);
            }
        }

        public float MaxHP
        {
            get { return mMaxHP; }
            set
            {
                mMaxHP = value;
                Listener.Send(BRIREREL.BRIRERELKeys.BATTLE_ROBOT_MAX_HP, mMaxHP);
            }
        }

        public ushort Bullets
        {
            get { return mBullets; }
            set
            {
                mBullets = value;
                Listener.Send(BRIREREL.BRIRERELKeys.BATTLE_AMMO_INFO, mBullets);
            }
        }

        public ushort MaxBullets
        {
            get { return mMaxBullets; }
            set
            {
                mMaxBullets = value;
                // This reports under the same BATTLE_AMMO_INFO key as Bullets.
                Listener.Send(BRIREREL.BRIRERELKeys.BATTLE_AMMO_INFO, mMaxBullets);
            }
        }

        public int RoleID
        {
            get { return mRoleID; }
            set
            {
                mRoleID = value;
                // The setter also renames the GameObject, e.g. RoleID 5 gives "Robot-5".
                name = $"Robot-{mRoleID}";
            }
        }

        public int TeamNum { get; set; }

        public int TeamID
        {
            // Integer division splits 16 role slots across the teams. For example, TeamNum 2 gives
            // 8 slots per team, so RoleID 11 is in team 1. TeamNum must be between 1 and 16 before
            // this is read; 0 or anything above 16 makes a divisor 0 and throws.
            get { return RoleID / (16 / TeamNum); }
        }

        private void Update()
        {
            //发送云台角度
            var eulerx = mGimbleNode.localRotation.eulerAngles.x;
            // Euler angles come back in [0, 360), and this maps them to [-180, 180), so 350
            // becomes -10.
            eulerx = eulerx < 180 ? eulerx : eulerx - 360;
            var eulery = mGimbal.eulerAngles.y;
            eulery = eulery < 180 ? eulery : eulery - 360;
            var eulerz = 0f;
            // Pitch is negated and read from the node's local rotation, yaw is the gimbal's world
            // yaw, and the third angle is always 0.
            Listener.Send(BRIREREL.BRIRERELKeys.BATTLE_GIMBAL_INFO, -eulerx, eulery, eulerz);
            //准星线条
            TargetLine();
        }

        #region LED灯
        /// <summary>
        /// This reads the first LED, so at least one VirtualLED child is required.
        /// </summary>
        private List<VirtualLED> mLedList = new List<VirtualLED>();

        public Color LEDColor
        {
            get { return mLedList[0].color; }
        }
        #endregion

        #region move 移动控制
        /// <summary>
        /// The flag is set while the gimbal's local yaw is in [0, 90), cleared in (270, 360), and
        /// left alone in between, so it remembers which side the gimbal came from.
        /// </summary>
        private bool mLimitRotateFlag = true;

        /// <summary>
        /// A robot with HP 0 or less ignores all input, gimbal included. MagneticStorm replaces the
        /// inputs with a fixed yaw of 20, and ReverseOperation negates afterwards, so with both
        /// buffs active the yaw is -20.
        /// </summary>
        public void Move(float throttle, float roll, float pitch, float yaw, UnderpanMode underpanMode = UnderpanMode.UnderpanModeYawFollow)
        {
            if (HP <= 0) return;
            if (mSkills.ContainsKey(SkillType.MagneticStorm))
            {
                throttle = 0;
                roll = 0;
                pitch = 0;
                yaw = 20;
            }
            if(mSkills.ContainsKey(SkillType.ReverseOperation))
            {
                throttle *= -1;
                roll *= -1;
                pitch *= -1;
                yaw *= -1;
            }

            #region underpan
            // Pitch does not count toward braking. When throttle, roll and yaw are all 0, the
            // steering block below is skipped, and each wheel keeps its last Angle and Torque.
            bool isbrake = (throttle == 0 && roll == 0 && yaw == 0);
            flWheel.IsBreak = isbrake;
            frWheel.IsBreak = isbrake;
            blWheel.IsBreak = isbrake;
            brWheel.IsBreak = isbrake;

            // The magnitude is divided by the value of the curve's last key, evaluated, and then
            // given back its sign. With a last key of 1, an input of -0.5 becomes -Evaluate(0.5).
            float maxThrottle = mThrottleCurve.keys[mThrottleCurve.keys.Length - 1].value;
            throttle = mThrottleCurve.Evaluate(Mathf.Abs(throttle) / maxThrottle) * (throttle > 0 ? 1 : -1);
            float maxRoll = mRollCurve.keys[mRollCurve.keys.Length - 1].value;
            roll = mRollCurve.Evaluate(Mathf.Abs(roll) / maxRoll) * (roll > 0 ? 1 : -1);

            if (!isbrake)
            {
                Vector3 flDir = Vector3.zero;
                Vector3 frDir = Vector3.zero;
                Vector3 blDir = Vector3.zero;
                Vector3 brDir = Vector3.zero;
                // Default steering points all four wheels alike: forward by throttle and toward -x
                // by roll.
                flDir = Vector3.forward * throttle - Vector3.right * roll;
                frDir = Vector3.forward * throttle - Vector3.right * roll;
                blDir = Vector3.forward * throttle - Vector3.right * roll;
                brDir = Vector3.forward * throttle - Vector3.right * roll;

                // Tank mode ignores roll for direction. The front wheels get 0 or -180 and the
                // rear wheels the mirror of that. Roll instead spins the body directly and
                // multiplies torque by 1 + |roll|.
                if (underpanMode == UnderpanMode.UnderpanModeTank)
                {
                    flDir = Vector3.forward * throttle;
                    frDir = Vector3.forward * throttle;
                    blDir = Vector3.forward * throttle;
                    brDir = Vector3.forward * throttle;
                    flWheel.Angle = Vector3.Angle(Vector3.forward, flDir) * (flDir.x > 0 ? 1 : -1);
                    frWheel.Angle = Vector3.Angle(Vector3.forward, frDir) * (frDir.x > 0 ? 1 : -1);
                    blWheel.Angle = -Vector3.Angle(Vector3.forward, blDir) * (blDir.x > 0 ? 1 : -1);
                    brWheel.Angle = -Vector3.Angle(Vector3.forward, brDir) * (brDir.x > 0 ? 1 : -1);
                    float vel = Mathf.Sqrt(throttle * throttle + roll * roll);
                    flWheel.Torque = vel * speed * (1 + Mathf.Abs(roll));
                    frWheel.Torque = vel * speed * (1 + Mathf.Abs(roll));
                    blWheel.Torque = vel * speed * (1 + Mathf.Abs(roll));
                    brWheel.Torque = vel * speed * (1 + Mathf.Abs(roll));
                    // This overwrites the body's spin, e.g. roll 1 at deltaTime 0.02 gives 0.2
                    // about the underpan's up axis.
                    mUnderpanRigidbody.angularVelocity = mUnderpan.up * roll * Time.deltaTime * 10;
                }
                else if (underpanMode == UnderpanMode.UnderpanModeFPV)
                {
                    // The input is built from the gimbal's forward and right vectors. Each wheel's
                    // angle is measured from the underpan's forward and signed by the cross
                    // product, so the body drives toward the gimbal's heading without turning.
                    var gforward = mGimbal.forward;
                    var gright = mGimbal.right;
                    flDir = gforward * throttle - gright * roll;
                    dir = flDir;
                    var forward = mUnderpan.forward;
                    float sign = Vector3.Cross(forward, flDir).y > 0 ? 1 : -1;
                    flWheel.Angle = Vector3.Angle(forward, flDir) * sign;
                    frWheel.Angle = Vector3.Angle(forward, flDir) * sign;
                    blWheel.Angle = Vector3.Angle(forward, flDir) * sign;
                    brWheel.Angle = Vector3.Angle(forward, flDir) * sign;
                    wheelAngle = flWheel.Angle;
                    float vel = Mathf.Sqrt(throttle * throttle + roll * roll);
                    flWheel.Torque = vel * speed;
                    frWheel.Torque = vel * speed;
                    blWheel.Torque = vel * speed;
                    brWheel.Torque = vel * speed;
                }
                else if (underpanMode == UnderpanMode.UnderpanModeYawFollow)
                {
                    flWheel.Angle = Vector3.Angle(Vector3.forward, flDir) * (flDir.x > 0 ? 1 : -1);
                    frWheel.Angle = Vector3.Angle(Vector3.forward, frDir) * (frDir.x > 0 ? 1 : -1);
                    blWheel.Angle = Vector3.Angle(Vector3.forward, blDir) * (blDir.x > 0 ? 1 : -1);
                    brWheel.Angle = Vector3.Angle(Vector3.forward, brDir) * (brDir.x > 0 ? 1 : -1);
                    float vel = Mathf.Sqrt(throttle * throttle + roll * roll);
                    flWheel.Torque = vel * speed;
                    frWheel.Torque = vel * speed;
                    blWheel.Torque = vel * speed;
                    brWheel.Torque = vel * speed;
                }
                else if (underpanMode == UnderpanMode.UnderpanModeAngularVelocity)
                {
                    // A nonzero yaw overrides throttle and roll and turns every direction
                    // sideways. The rear pair is mirrored by angle = -1, so the body spins in
                    // place. For yaw 1, the front wheels get -90, the rear wheels 90, and the
                    // torque is 2 × speed. A yaw of 0 falls back to default steering.
                    float angle = yaw == 0f ? 1 : -1;
                    if (yaw != 0f)
                    {
                        flDir = -Vector3.right * yaw;
                        frDir = -Vector3.right * yaw;
                        blDir = -Vector3.right * yaw;
                        brDir = -Vector3.right * yaw;
                    }
                    flWheel.Angle = Vector3.Angle(Vector3.forward, flDir) * (flDir.x > 0 ? 1 : -1);
                    frWheel.Angle = Vector3.Angle(Vector3.forward, frDir) * (frDir.x > 0 ? 1 : -1);
                    blWheel.Angle = Vector3.Angle(Vector3.forward, blDir) * (blDir.x > 0 ? 1 : -1) * angle;
                    brWheel.Angle = Vector3.Angle(Vector3.forward, brDir) * (brDir.x > 0 ? 1 : -1) * angle;
                    float vel = yaw == 0f ? Mathf.Sqrt(throttle * throttle + roll * roll) : Mathf.Sqrt(yaw * yaw);
                    flWheel.Torque = vel * speed * (1 + Mathf.Abs(yaw));
                    frWheel.Torque = vel * speed * (1 + Mathf.Abs(yaw));
                    blWheel.Torque = vel * speed * (1 + Mathf.Abs(yaw));
                    brWheel.Torque = vel * speed * (1 + Mathf.Abs(yaw));
                }
                else if (underpanMode == UnderpanMode.UnderpanModeWayPoint)
                {
                    Debug.LogError("not implement");
                    flWheel.Angle = Vector3.Angle(Vector3.forward, flDir) * (flDir.x > 0 ? 1 : -1);
                    frWheel.Angle = Vector3.Angle(Vector3.forward, frDir) * (frDir.x > 0 ? 1 : -1);
                    blWheel.Angle = Vector3.Angle(Vector3.forward, blDir) * (blDir.x > 0 ? 1 : -1);
                    brWheel.Angle = Vector3.Angle(Vector3.forward, brDir) * (brDir.x > 0 ? 1 : -1);
                    float vel = Mathf.Sqrt(throttle * throttle + roll * roll);
                    flWheel.Torque = vel * speed;
                    frWheel.Torque = vel * speed;
                    blWheel.Torque = vel * speed;
                    brWheel.Torque = vel * speed;
                }

                //补偿扭转+探测碰撞
                flWheel.Offset = ((throttle - roll) > 0 ? 1 : -1) * mUnderpanRigidbody.velocity.magnitude - ((yaw > 0) ? 1 : -1) * mUnderpanRigidbody.angularVelocity.magnitude * 0.3f;
                // Each Offset is the body's linear speed, signed by throttle - roll for fl and br
                // and by throttle + roll for fr and bl. Then 0.3 of its angular speed, signed by
                // yaw, is subtracted on the left wheels and added on the right. A yaw of exactly 0
                // counts as negative.
                frWheel.Offset = ((throttle + roll) > 0 ? 1 : -1) * mUnderpanRigidbody.velocity.magnitude + ((yaw > 0) ? 1 : -1) * mUnderpanRigidbody.angularVelocity.magnitude * 0.3f;
                blWheel.Offset = ((throttle + roll) > 0 ? 1 : -1) * mUnderpanRigidbody.velocity.magnitude - ((yaw > 0) ? 1 : -1) * mUnderpanRigidbody.angularVelocity.magnitude * 0.3f;
                brWheel.Offset = ((throttle - roll) > 0 ? 1 : -1) * mUnderpanRigidbody.velocity.magnitude + ((yaw > 0) ? 1 : -1) * mUnderpanRigidbody.angularVelocity.magnitude * 0.3f;
            }
            #endregion

            #region gimbal 云台
            // Scaling by deltaTime × 60 leaves the input unchanged at 60 fps and doubles it at 30
            // fps. The underpan section above used the unscaled yaw.
            yaw *= Time.deltaTime * 60;
            pitch *= Time.deltaTime * 60;
            if (underpanMode != UnderpanMode.UnderpanModeAngularVelocity)
            {
                // In angular-velocity mode yaw already spins the body, so here it leaves the
                // gimbal alone.
                mGimbleRigidbody.angularVelocity = -mGimbal.up * yaw * 0.5f;
            }
            // Pitch accumulates into the node's local x on every call, and the clamp at the end
            // keeps it in range.
            mGimbleNode.localRotation *= Quaternion.Euler(pitch * 0.5f , 0, 0);

            if (underpanMode == UnderpanMode.UnderpanModeYawFollow)
            {
                // MathHelpers.AngleSigned between the underpan and gimbal forwards, times
                // deltaTime × 10, becomes the body's spin, e.g. 30 at 0.02 gives 6.
                float sign_angle = MathHelpers.AngleSigned(mUnderpan.forward, mGimbal.forward, Vector3.up);
                mUnderpanRigidbody.angularVelocity = mUnderpan.up * sign_angle * Time.deltaTime * 10;
            }
            else if (underpanMode == UnderpanMode.UnderpanModeTank || underpanMode == UnderpanMode.UnderpanModeAngularVelocity)
            {
                //0 ~ 270
                if (mGimbal.localRotation.eulerAngles.y >= 0 && mGimbal.localRotation.eulerAngles.y < 90)
                {
                    mLimitRotateFlag = true;
                }
                if (mGimbal.localRotation.eulerAngles.y < 360 && mGimbal.localRotation.eulerAngles.y > 270)
                {
                    mLimitRotateFlag = false;
                }
                // Coming from the [0, 90) side, yaw may go past 180 up to 190 and is snapped to
                // -170 (read back as 190) beyond that. Coming from the (270, 360) side, it may go
                // down to 170. Each snap zeroes the gimbal's spin, so yaw cannot wrap all the way
                // around.
                if (mLimitRotateFlag)
                {
                    if (mGimbal.localRotation.eulerAngles.y > 190 && mGimbal.localRotation.eulerAngles.y <= 360f)
                    {
                        mGimbleRigidbody.angularVelocity = Vector3.zero;
                        mGimbal.localRotation = Quaternion.Euler(new Vector3( 0, -170, 0));
                    }
                }
                if (!mLimitRotateFlag)
                {
                    if (mGimbal.localRotation.eulerAngles.y < 170 && mGimbal.localRotation.eulerAngles.y >= 0f)
                    {
                        mGimbleRigidbody.angularVelocity = Vector3.zero;
                        mGimbal.localRotation = Quaternion.Euler(new Vector3( 0, 170, 0));
                    }
                }
            }

            // Pitch stays between -35 and 25. Local x in (25, 180] snaps to 25, and in (180, 325)
            // snaps to -35, which reads back as 325. Each snap also zeroes y and z.
            if (mGimbleNode.localRotation.eulerAngles.x > 25f && mGimbleNode.localRotation.eulerAngles.x <= 180f)
            {
                mGimbleNode.localRotation = Quaternion.Euler(new Vector3( 25, 0, 0));
            }
            if (mGimbleNode.localRotation.eulerAngles.x < 325f && mGimbleNode.localRotation.eulerAngles.x > 180f)
            {
                mGimbleNode.localRotation = Quaternion.Euler(new Vector3( -35, 0, 0));
            }
            #endregion
        }
        #endregion

        #region gimbal 云台 物理力 重置云台
        //停止
        public void StopGimbal()
        {
            // Only the gimbal's yaw spin stops; the node's pitch and the body are left alone.
            mGimbleRigidbody.angularVelocity = Vector3.zero;
        }

        //重置云台
        public void ResetGimbal()
        {
            // Pitch resets at once, and yaw returns gradually. Each call starts another coroutine,
            // and Move, outside angular-velocity mode, also writes the gimbal's spin, so the last
            // write in a frame wins.
            mGimbleNode.localRotation = Quaternion.Euler(0, 0, 0);
            StartCoroutine(StartResetGimbal());
        }

        /// <summary>
        /// Once per frame, the gimbal's spin is set in proportion to the signed angle, until it is
        /// within 1 of the underpan's forward. The spin's sign depends on mLimitRotateFlag and on
        /// the sign of the angle.
        /// </summary>
        IEnumerator StartResetGimbal()
        {
            float angle = MathHelpers.AngleSigned(mGimbal.forward, mUnderpan.forward, Vector3.up);
            float resetSpeed = 1f;
            while (angle > 1f || angle < -1)
            {
                if (mLimitRotateFlag && angle < 0)
                {
                    mGimbleRigidbody.angularVelocity = mUnderpan.up * angle * Time.deltaTime * resetSpeed;
                }
                else if (!mLimitRotateFlag && angle > 0)
                {
                    mGimbleRigidbody.angularVelocity = mUnderpan.up * angle * Time.deltaTime * resetSpeed;
                }
                else
                {
                    mGimbleRigidbody.angularVelocity = -mUnderpan.up * angle * Time.deltaTime * resetSpeed;
                }
                angle = MathHelpers.AngleSigned(mGimbal.forward, mUnderpan.forward, Vector3.up);
                yield return true;
            }
        }
        #endregion

        #region public Underpan 底盘
        public void StopUnderpan()
        {
            // The body's linear velocity and the wheels' brake state are left unchanged.
            flWheel.Angle = 0;
            frWheel.Angle = 0;
            blWheel.Angle = 0;
            brWheel.Angle = 0;
            mUnderpanRigidbody.angularVelocity = Vector3.zero;
            flWheel.Torque = 0;
            frWheel.Torque = 0;
            blWheel.Torque = 0;
            brWheel.Torque = 0;
        }
        #endregion

        #region Digital Zoom 模拟变焦
        /// <summary>
        /// Zoom 100 to 400 maps linearly onto a field of view of 80 down to 20, so 250 gives 50.
        /// Mathf.Lerp clamps, so values outside that range give 80 or 20.
        /// </summary>
        private long mTargetZoom = 100;
        private long mCurrZoom = 100;
        private long mRealMinZoom = 100;
        private long mRealMaxZoom = 400;
        private long mUnRealMinZoom = 80;
        private long mUnRealMaxZoom = 20;

        /// <summary>
        /// The zoom is broadcast before it is applied. Each smooth call starts another coroutine,
        /// and all of them chase the shared mTargetZoom. An instant call sets mCurrZoom equal to
        /// the target, which ends any running coroutine.
        /// </summary>
        public void SendCameraDigitalZoom(long zoom, bool isSmooth)
        {
            //发送摄像头的缩放值
            Listener.Send(BRIREREL.BRIRERELKeys.BATTLE_CAMERA_ZOOM, (int)zoom);
            mTargetZoom = zoom;
            if (isSmooth)
            {
                StartCoroutine(LerpCameraDigitalZoom());
            }
            else
            {
                mCurrZoom = zoom;
                U3DSingleton<VirtualCamera>.Instance.GetComponent<Camera>().fieldOfView = Mathf.Lerp(mUnRealMinZoom, mUnRealMaxZoom, (zoom - mRealMinZoom) * 1f / (mRealMaxZoom - mRealMinZoom));
            }
        }

        private IEnumerator LerpCameraDigitalZoom()
        {
            while (mTargetZoom != mCurrZoom)
            {
                // Each frame covers 10 × deltaTime of the remaining gap. From 100 toward 400 at
                // deltaTime 0.02 this gives 160, then 208, then 247 (the ceiling of 246.4).
                var nextZoom = Mathf.Lerp(mCurrZoom, mTargetZoom, Time.deltaTime * 10f);
                mCurrZoom = (long)(mTargetZoom > mCurrZoom ? Mathf.Ceil(nextZoom) : Mathf.Floor(nextZoom));
                // Rounding toward the target keeps the lerp moving, and a gap under 2 snaps it
                // to the target.
                mCurrZoom = Mathf.Abs((mTargetZoom - mCurrZoom)) < 2 ? mTargetZoom : mCurrZoom;
                U3DSingleton<VirtualCamera>.Instance.GetComponent<Camera>().fieldOfView = Mathf.Lerp(mUnRealMinZoom, mUnRealMaxZoom, (mCurrZoom - mRealMinZoom) * 1f / (mRealMaxZoom - mRealMinZoom));
                yield return true;
            }
        }
        #endregion

        #region Bullets 子弹开火
        /// <summary>
        /// This is the time left before another shot may fire.
        /// </summary>
        private float mFireSpaceTime = 0; //发射间隔

        /// <summary>
        /// Dead robots do not fire, and BulletInvalid turns each call into a release. A value of 0
        /// clears the cooldown, so the next nonzero call fires at once. While held, only nonzero
        /// calls count the cooldown down, and the call that takes it to 0 or below does not fire.
        /// Called every frame at 60 fps, it fires on call 0 and again on call 9.
        /// </summary>
        public void Fire(int value)
        {
            if (HP <= 0) return;
            if (mSkills.ContainsKey(SkillType.BulletInvalid))
            {
                value = 0;
            }
            //发射间隔
            if (value == 0)
            {
                mFireSpaceTime = 0;
            }
            else
            {
                if (mFireSpaceTime <= 0)
                {
                    mFireSpaceTime = 0.12f;
                    if (mBulletPrefab != null)
                    {
                        var go = Object.Instantiate(mBulletPrefab, mBullet.position, mBullet.rotation);
                        // The bullet takes the muzzle's world scale.
                        go.transform.localScale = mBullet.transform.lossyScale;
                    }
                    // The bullet-hole message is sent even when no prefab is assigned.
                    Listener.Send(BRIREREL.BRIRERELKeys.BATTLE_BULLET_HOLE, mBullet.transform.position, mBullet.transform.rotation);
                }
                else
                {
                    mFireSpaceTime -= Time.deltaTime;
                }
            }
        }
        #endregion

        public void ArmorBeHited(int id, int value,int attackID)
        {
            Debug.Log($"[{name}] Armor [{id}] being hit. Value [{value}].");
            // Every hit costs a flat 50, whatever the value, clamped to [0, MaxHP]. Going through
            // HP runs the explosion check and the HP broadcast before the reason message.
            HP = Mathf.Clamp(HP - 50, 0, MaxHP);
            Listener.Send(BRIREREL.BRIRERELKeys.BATTLE_HP_DEDUCTION_REASON, id, value, attackID);
        }

        #region Robot Instruction Handle
        /// <summary>
        /// Custom-id LEDs are changed only by SendLEDColor addressed to that id or by SendLEDReset.
        /// </summary>
        public void SendRobotColor(Color color)
        {
            for (var i = 0; i < mLedList.Count; ++i)
            {
                if (mLedList[i].LedID != BRIREREL.BRIRERELArmorLED.BRIRERELArmorLEDCustom)
                {
                    mLedList[i].SetLEDColor(color);
                }
            }
        }

        // 设置 LED 灯
        public void SendLEDColor(BRIREREL.BRIRERELArmorLED deviceID, ushort time, Color color)
        {
            if (deviceID == BRIREREL.BRIRERELArmorLED.BRIRERELArmorLEDAll)
            {
                for (var i = 0; i < mLedList.Count; ++i)
                {
                    if (mLedList[i].LedID != BRIREREL.BRIRERELArmorLED.BRIRERELArmorLEDCustom)
                    {
                        mLedList[i].SetLEDColor(time, color);
                    }
                }
            }
            else
            {
                for (var i = 0; i < mLedList.Count; ++i)
                {
                    if (mLedList[i].LedID == deviceID)
                    {
                        mLedList[i].SetLEDColor(time, color);
                    }
                }
            }
        }

        // 关闭 LED 灯
        public void SendLEDClose(BRIREREL.BRIRERELArmorLED deviceID)
        {
            if (deviceID == BRIREREL.BRIRERELArmorLED.BRIRERELArmorLEDAll)
            {
                for (var i = 0; i < mLedList.Count; ++i)
                {
                    if (mLedList[i].LedID != BRIREREL.BRIRERELArmorLED.BRIRERELArmorLEDCustom)
                    {
                        mLedList[i].SetLEDColorClose();
                    }
                }
            }
            else
            {
                for (var i = 0; i < mLedList.Count; ++i)
                {
                    // Closing by id never touches custom LEDs.
                    if (mLedList[i].LedID == deviceID && mLedList[i].LedID != BRIREREL.BRIRERELArmorLED.BRIRERELArmorLEDCustom)
                    {
                        mLedList[i].SetLEDColorClose();
                    }
                }
            }
        }

        public void SendLEDReset()
        {
            for (var i = 0; i < mLedList.Count; ++i)
            {
                mLedList[i].SetLEDColorReset();
            }
        }

        /// <summary>
        /// Setting RoleID also renames the robot, and setting TeamNum makes TeamID usable.
        /// </summary>
        public void BattleBegin(int teamCount, int roleID)
        {
            RoleID = roleID;
            TeamNum = teamCount;
        }

        public void SetLEDLihtColor(Color color)
        {
            // Each child must exist. Reading Renderer.material gives each renderer its own
            // material instance, so the tint stays on this robot.
            transform.Find("Underpan").GetComponent<Renderer>().material.color = color;
            transform.Find("Underpan/node1").GetComponent<Renderer>().material.color = color;
            transform.Find("Gimbal/Node").GetComponent<Renderer>().material.color = color;
            transform.Find("Gimbal/Node/node1").GetComponent<Renderer>().material.color = color;
            transform.Find("Gimbal/Node/Gun").GetComponent<Renderer>().material.color = color;
            transform.Find("Gimbal/Node/Gun/node1").GetComponent<Renderer>().material.color = color;
        }

        public void SendInfraredRay(int abilities, int deviceID)
        {
            Listener.Send(BRIREREL.BRIRERELKeys.BATTLE_INFRARED_RAYS_LIGHT_UP, abilities, deviceID);
            InfraredRayTrigger(abilities, deviceID);
        }

        public void InfraredRayTrigger(int abilities, int deviceID)
        {
            // Id 6 hits every other robot with a collider within 1.5 of this robot, once per
            // collider in range. Ids other than 6 and 1 only get the broadcast.
            if (deviceID == 6)
            {
                mGun.Find("InfraredRay2").gameObject.GetComponent<Animator>().Play("Default", 0, 0f);
                Collider[] hitColliders = Physics.OverlapSphere(transform.position, 1.5f);
                for (int i = 0; i < hitColliders.Length; i++)
                {
                    VirtualRobot robot = hitColliders[i].GetComponentInParent<VirtualRobot>();
                    if (robot != null && robot != this)
                    {
                        robot.Listener.Send(BRIREREL.BRIRERELKeys.BATTLE_INFRARED_RAYS_HIT, mRoleID, abilities, deviceID);
                    }
                }
            }
            else if (deviceID == 1)
            {
                mGun.Find("InfraredRay1").gameObject.GetComponent<Animator>().Play("Default", 0, 0f);
                // Only the first collider hit within 10 along the muzzle is checked, and its
                // owning robot receives the hit.
                if ( Physics.SphereCast(mBullet.position,0.2f,mBullet.forward, out RaycastHit info,10f ))
                {
                    VirtualRobot robot = info.collider.GetComponentInParent<VirtualRobot>();
                    if (robot != null )
                    {
                        robot.Listener.Send(BRIREREL.BRIRERELKeys.BATTLE_INFRARED_RAYS_HIT, mRoleID, abilities, deviceID);
                    }
                }
            }
        }

        /// <summary>
        /// This counts active activations per buff. A key exists only while its count is above 0.
        /// </summary>
        Dictionary<SkillType, int> mSkills = new Dictionary<SkillType, int>();

        /// <summary>
        /// Every buff lasts 5 seconds, and abilities is cast straight to SkillType.
        /// </summary>
        public void SendBuffActive(int senderID, int abilities)
        {
            float clock = 5;
            StartCoroutine(SkillRun(senderID, (SkillType)abilities, clock));
        }
        #endregion

        [SerializeField]UnityEngine.AnimationCurve mThrottleCurve;
        [SerializeField]UnityEngine.AnimationCurve mRollCurve;
        [SerializeField]UnityEngine.AnimationCurve mYawCurve;
        [SerializeField]UnityEngine.AnimationCurve mPitchCurve;

        private RobotListener mListener;

        public RobotListener Listener
        {
            get
            {
                if (mListener == null)
                    mListener = new RobotListener();
                return mListener;
            }
        }

        private LineRenderer mLine;

        //路线
        private void TargetLine()
        {
            // The gun's node1 LineRenderer is cached on first use.
            if (mLine == null)
            {
                mLine = mGun.Find("node1").GetComponent<LineRenderer>();
            }
            Vector3 acc = Vector3.down * 0.0001f;
            Vector3 pos = mLine.transform.position;
            Vector3 vel = mLine.transform.up * 0.049f;
            List<Vector3> points = new List<Vector3>();
            points.Add(pos);
            int i = 0;
            // At step i, i × acc is added to the velocity and i × vel to the position. Step 0
            // repeats the start point. The loop stops once world y reaches 0, so a muzzle at or
            // below 0 yields one point.
            while (pos.y > 0)
            {
                vel += i * acc;
                pos += i * vel;
                points.Add(pos);
                i++;
            }
            mLine.positionCount = points.Count;
            for(int ii = 0;ii < points.Count; ii++)
            {
                mLine.SetPosition(ii, points[ii]);
            }
        }

        Vector3 dir = Vector3.zero;

        private IEnumerator SkillRun(int senderID, SkillType abilities, float clock)
        {
            // Activations of the same buff stack, so two that start 2 seconds apart keep it active
            // for 7 seconds.
            if (!mSkills.ContainsKey(abilities))
            {
                mSkills.Add(abilities, 0);
            }
            mSkills[abilities]++;
            while (clock > 0)
            {
                // The countdown uses scaled game time, so it follows Time.timeScale.
                clock -= Time.deltaTime;
                yield return null;
            }
            mSkills[abilities]--;
            if (mSkills[abilities] == 0)
            {
                mSkills.Remove(abilities);
            }
        }

        #region model
        private Transform mGimbal;
        private Transform mGimbleNode;
        private Transform mGun;
        private Transform mBullet;
        private Transform mUnderpan;
        private Rigidbody mUnderpanRigidbody;
        private Rigidbody mGimbleRigidbody;
        private MecanumWheel flWheel;
        private MecanumWheel frWheel;
        private MecanumWheel blWheel;
        private MecanumWheel brWheel;
        private float wheelAngle;
        #endregion
    }
}
