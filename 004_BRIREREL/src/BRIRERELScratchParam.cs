/*
 * Defines the payload objects that the BRIREREL parameter layer carries, each deriving from
 * BRIRERELParamValue, plus a static helper that reads two entries from the robot key chain. Many
 * classes are plain data holders, and their [JsonProperty] members are what Json.NET writes and
 * reads. The bool, float, long and string wrappers route every set of their lower-case value
 * through a setter that also refreshes the base class's string Value, so the typed and text forms
 * stay paired. Two classes set EncodeType to Number and override EncodeNumber to pack their fields
 * into one 64-bit word, while two others override Decode to fill their properties from an incoming
 * string, either a decimal integer bit field or a JSON object. The MD5 structure turns a hex
 * string into a packed int inside its constructor.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using Newtonsoft.Json;

namespace BRIREREL
{
    /// <summary>
    /// Arm command sent as a single number: four 11-bit channel values, a 15-bit reserved field and
    /// five flag bits fill the 64-bit word exactly (4×11 + 15 + 5 = 64). None of these properties
    /// carries [JsonProperty]; EncodeNumber reads each of them.
    /// </summary>
    public class BRIRERELArmControlParamValue : BRIRERELParamValue
    {
        /// <summary>
        /// x方向是否有效
        /// </summary>
        public bool Valid_x { set; get; }
        /// <summary>
        /// y方向是否有效
        /// </summary>
        public bool Valid_y { set; get; }
        /// <summary>
        /// z方向是否有效
        /// </summary>
        public bool Valid_z { set; get; }
        /// <summary>
        /// 机械爪是否有效
        /// </summary>
        public bool Valid_claw { set; get; }
        public bool Mode { set; get; }
        /// <summary>
        /// 预留值
        /// </summary>
        public int Reserved { set; get; }
        public int Channel1 { set; get; }
        public int Channel2 { set; get; }
        public int Channel3 { set; get; }
        public int Channel4 { set; get; }

        /// <summary>
        /// Switches the base class to numeric encoding, which pairs with the EncodeNumber override
        /// below; without it the base default EncodeType stays in effect.
        /// </summary>
        public BRIRERELArmControlParamValue()
        {
            EncodeType = BRIRERELParamValueType.Number;
        }

        /// <summary>
        /// Final layout, low bit first: bit 0 Valid_x, 1 Valid_y, 2 Valid_z, 3 Valid_claw, 4 Mode,
        /// bits 5–19 Reserved, 20–30 Channel1, 31–41 Channel2, 42–52 Channel3, 53–63 Channel4.
        /// Example: Channel1 = 1024 and Valid_x true, everything else zero, gives (1024 &lt;&lt;
        /// 20) | 1 = 1073741825.
        /// </summary>
        public override UInt64 EncodeNumber()
        {
            // Reserved is forced to 0 on each call, so a value a caller stored in it never reaches
            // the encoded word, and the property reads 0 afterwards.
            Reserved = 0;
            // Channels are not masked, so each must lie in 0..2047. A wider or negative value ORs
            // into its neighbours' bits, because a negative int cast to UInt64 has all high bits
            // set. Channel4 bits above its 11 are pushed out of the word by the later shifts.
            UInt64 value = (((UInt64)Channel4 << 11 | (UInt64)Channel3) << 11 | (UInt64)Channel2) << 11 | (UInt64)Channel1;
            // Shifting by 15 opens the reserved field below the channels; after this line Channel1
            // starts at bit 15, and the five flag shifts below move it up to bit 20.
            value = value << 15 | (UInt64)Reserved;
            // Each step shifts left one place and ORs one flag into bit 0. Mode, ORed first,
            // therefore ends highest at bit 4, and Valid_x, ORed last, lands at bit 0.
            value = ((((value << 1 | (Mode ? (UInt64)1 : (UInt64)0)) << 1 | (Valid_claw ? (UInt64)1 : (UInt64)0)) << 1 | (Valid_z ? (UInt64)1 : (UInt64)0)) << 1 | (Valid_y ? (UInt64)1 : (UInt64)0)) << 1 | (Valid_x ? (UInt64)1 : (UInt64)0);
            return value;
        }
    }

    /// <summary>
    /// Camera date and time held as plain ints with no range checks, so a value such as month 13
    /// passes through unchanged.
    /// </summary>
    public class BRIRERELCameraDateParamValue : BRIRERELParamValue {
        [JsonProperty]
        public int year;
        [JsonProperty]
        public int  month;
        [JsonProperty]
        public int day;
        [JsonProperty]
        public int hour;
        [JsonProperty]
        public int minute;
        [JsonProperty]
        public int second;
    }

    public class BRIRERELVideoFormatParamValue : BRIRERELParamValue {

        [JsonProperty]
        public int resolution {
            set; get;
        }

        [JsonProperty]
        public int frameRate {
            set; get;
        }
    }
    
    /// <summary>
    /// Six claw blocking and limit flags, each serialized by Json.NET under its property name.
    /// </summary>
    public class BRIRERELClawStatusParamValue : BRIRERELParamValue
    {
        /// <summary>
        /// 开启运动受阻
        /// </summary>
        [JsonProperty]
        public bool isOpenBlocked
        {
            set;
            get;
        }
        /// <summary>
        /// 关闭运动受阻
        /// </summary>
        [JsonProperty]
        public bool isCloseBlocked
        {
            set;
            get;
        }
        /// <summary>
        /// 向上运动受阻
        /// </summary>
        [JsonProperty]
        public bool isMoveUpBlocked
        {
            set;
            get;
        }
        /// <summary>
        /// 向下运动受阻
        /// </summary>
        [JsonProperty]
        public bool isMoveDownBlocked
        {
            set;
            get;
        }
        /// <summary>
        /// 向上达到最大限位
        /// </summary>
        [JsonProperty]
        public bool isMoveUpReachMaxLimit
        {
            set;
            get;
        }
        /// <summary>
        /// 向下达到最大限位
        /// </summary>
        [JsonProperty]
        public bool isMoveDownReachMaxLimit
        {
            set;
            get;
        }
    }

    /// <summary>
    /// Wraps a bool so that the typed value and the base string Value always change together
    /// through the setter.
    /// </summary>
    public class BRIRERELBoolParamValue : BRIRERELParamValue
    {
        /// <summary>
        /// Backing store read by the getter; only the setter below writes it, which keeps it in
        /// step with Value.
        /// </summary>
        private bool mValue;
        /// <summary>
        /// value setter should always call Value = xxx.ToString()
        /// </summary>
        [JsonProperty]
        public bool value
        {
            // bool.ToString yields "True" or "False" with a capital first letter, and that text is
            // what Value holds.
            set
            {
                this.mValue = value;
                this.Value = value.ToString();
            }
            get { return mValue; }
        }

        /// <summary>
        /// Leaves mValue false and does not touch Value, so Value keeps whatever the base class
        /// gives it until the property is first set.
        /// </summary>
        public BRIRERELBoolParamValue()
        {
        }

        /// <summary>
        /// Goes through the property setter rather than the field, so Value is filled during
        /// construction.
        /// </summary>
        public BRIRERELBoolParamValue(bool value)
        {
            this.value = value;
        }
    }

    /// <summary>
    /// Float counterpart of the bool wrapper, with the same typed and string pairing.
    /// </summary>
    public class BRIRERELFloatParamValue : BRIRERELParamValue
    {
        private float mValue;
        /// <summary>
        /// value setter should always call Value = xxx.ToString()
        /// </summary>
        [JsonProperty]
        public float value
        {
            // Keeps the string Value in step. The invariant culture is used, so the decimal
            // separator is always a dot.
            set
            {
                this.mValue = value;
                this.Value = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            get { return mValue; }
        }

        public BRIRERELFloatParamValue()
        {
        }

        /// <summary>
        /// Uses the setter, so Value already holds invariant-culture text when construction ends;
        /// 0.5f becomes "0.5".
        /// </summary>
        public BRIRERELFloatParamValue(float value)
        {
            this.value = value;
        }
    }

    /// <summary>
    /// Carries a list of ints as its payload.
    /// </summary>
    public class BRIRERELListParamValue : BRIRERELParamValue
    {
        [JsonProperty]
        public List<int> list { set; get; }

        public BRIRERELListParamValue()
        {
            // Starts with an empty list so a new instance can be filled with Add without a null
            // check.
            list = new List<int>();
        }
    }
    /// <summary>
    /// Long counterpart of the bool wrapper; the setter keeps mValue and Value paired.
    /// </summary>
    public class BRIRERELLongParamValue : BRIRERELParamValue
    {
        private long mValue;
        /// <summary>
        /// value setter should always call Value = xxx.ToString()
        /// </summary>
        [JsonProperty]
        public long value
        {
            set
            {
                this.mValue = value;
                // long.ToString gives plain decimal digits; 42L becomes "42".
                this.Value = value.ToString();
            }
            get { return mValue; }
        }

        public BRIRERELLongParamValue()
        {
        }

        public BRIRERELLongParamValue(long value)
        {
            this.value = value;
        }
    }

    /// <summary>
    /// String wrapper; the getter returns the private field, while the setter also copies the text
    /// into the base Value.
    /// </summary>
    public class BRIRERELStringParamValue : BRIRERELParamValue
    {
        /// <summary>
        /// value setter should always call Value = value
        /// </summary>
        [JsonProperty]
        public string value
        {
            set
            {
                this.mValue = value;
                this.Value = value.ToString();
            }
            get { return mValue; }
        }

        /// <summary>
        /// Starts as an empty string, so the getter returns "" rather than null on an instance
        /// built with the parameterless constructor.
        /// </summary>
        private string mValue = "";

        public BRIRERELStringParamValue()
        {

        }

        /// <summary>
        /// Routes through the setter, so Value is set from strValue at construction.
        /// </summary>
        public BRIRERELStringParamValue(string strValue)
        {
            value = strValue;
        }
    }
    /// <summary>
    /// Integer pair; both components default to 0 with the parameterless constructor.
    /// </summary>
    public class BRIRERELVector2DIntParamValue : BRIRERELParamValue
    {
        [JsonProperty]
        public int X { get; set; }
        [JsonProperty]
        public int Y { get; set; }

        public BRIRERELVector2DIntParamValue()
        {

        }

        public BRIRERELVector2DIntParamValue(int x, int y)
        {
            this.X = x;
            this.Y = y;
        }
    }
    /// <summary>
    /// Three float components; all default to 0 with the parameterless constructor.
    /// </summary>
    public class BRIRERELVector3DFloatParamValue : BRIRERELParamValue
    {
        [JsonProperty]
        public float X { get; set; }
        [JsonProperty]
        public float Y { get; set; }
        [JsonProperty]
        public float Z { get; set; }

        public BRIRERELVector3DFloatParamValue()
        {

        }

        public BRIRERELVector3DFloatParamValue(float x, float y, float z)
        {
            this.X = x;
            this.Y = y;
            this.Z = z;
        }
    }
    /// <summary>
    /// Keyboard and mouse state read from one decimal integer string. Six key and button flags sit
    /// in bits 0–5, bits 6–7 are not read, MouseX takes bits 8–23 and MouseY bits 24–39. The
    /// properties carry no [JsonProperty] and are filled by Decode.
    /// </summary>
    public class DJIPCControlParamValue : BRIRERELParamValue
    {
        /// <summary>
        /// 按键W
        /// </summary>
        public bool KeyW { set; get; }
        /// <summary>
        /// 按键A
        /// </summary>
        public bool KeyA { set; get; }
        /// <summary>
        /// 按键S
        /// </summary>
        public bool KeyS { set; get; }
        /// <summary>
        /// 按键D
        /// </summary>
        public bool KeyD { set; get; }
        /// <summary>
        /// 左键
        /// </summary>
        public bool MouseLeft { set; get; }
        /// <summary>
        /// 右键
        /// </summary>
        public bool MouseRight { set; get; }
        /// <summary>
        /// 鼠标横向数值
        /// </summary>
        public int MouseX { set; get; }
        /// <summary>
        /// 鼠标纵向数值
        /// </summary>
        public int MouseY { set; get; }

        public DJIPCControlParamValue(string value) : base(value)
        {

        }

        /// <summary>
        /// Returns true whenever it returns at all; bad input surfaces as an exception from
        /// Int64.Parse rather than as false. Example: "257" is 0x101, which gives KeyW true, every
        /// other flag false, MouseX 1 and MouseY 0.
        /// </summary>
        public override bool Decode(string strValue)
        {
            // Int64.Parse throws for null, non-numeric or out-of-range text, and nothing here
            // catches it.
            long v = Int64.Parse(strValue);
            // Each flag is read by shifting its bit down to position 0 and testing it with the
            // mask 1.
            KeyW = ((v >> 0) & 0x00000001) != 0 ? true : false;
            KeyA = ((v >> 1) & 0x00000001) != 0 ? true : false;
            KeyS = ((v >> 2) & 0x00000001) != 0 ? true : false;
            KeyD = ((v >> 3) & 0x00000001) != 0 ? true : false;
            MouseLeft = ((v >> 4) & 0x00000001) != 0 ? true : false;
            MouseRight = ((v >> 5) & 0x00000001) != 0 ? true : false;
            // MouseX is read unsigned, giving 0..65535; no sign is restored from bit 23.
            MouseX = (int)((v >> 8) & 0x0000FFFF);
            // MouseY starts at bit 24, directly above MouseX, and is read the same unsigned way;
            // bits 40 and up are ignored.
            MouseY = (int)((v >> 24) & 0x0000FFFF);
            return true;
        }
    }
    /// <summary>
    /// Activation record with a flag, a duration and a serial string, all serialized through
    /// Json.NET.
    /// </summary>
    public class BRIRERELGamePadActivationSettingsParamValue : BRIRERELParamValue
    {
        /// <summary>
        /// 是否已激活
        /// </summary>
        [JsonProperty]
        public bool IsActivated
        {
            set;
            get;
        }
        /// <summary>
        /// 激活时长
        /// </summary>
        [JsonProperty]
        public int ActivateTime
        {
            set; get;
        }
        /// <summary>
        /// 激活序列号
        /// </summary>
        [JsonProperty]
        public string SerialNumber
        {
            set;
            get;
        }
    }

    /// <summary>
    /// Gimbal angle command with Int16 fields, so each value must fit in -32768..32767 when
    /// assigned.
    /// </summary>
    public class BRIRERELGimbalAngleRotationParamValue : BRIRERELParamValue
    {
        /// <summary>
        /// 俯仰轴角度
        /// </summary>
        [JsonProperty]
        public Int16 pitch
        {
            set;
            get;
        }
        /// <summary>
        /// 偏航轴角度
        /// </summary>
        [JsonProperty]
        public Int16 yaw
        {
            set;
            get;
        }
        /// <summary>
        /// 时间
        /// </summary>
        [JsonProperty]
        public Int16 time
        {
            set;
            get;
        }
    }
    /// <summary>
    /// Gimbal attitude and per-axis speeds as floats; this class fixes no units.
    /// </summary>
    public class BRIRERELGimbalAttitudeParamValue : BRIRERELParamValue
    {
        [JsonProperty]
        public float pitch
        {
            set;get;
        }
        [JsonProperty]
        public float roll
        {
            set; get;
        }
        [JsonProperty]
        public float yaw
        {
            set; get;
        }
        [JsonProperty]
        public float yawOpposite
        {
            set; get;
        }
        [JsonProperty]
        public float pitchSpeed
        {
            set;get;
        }
        [JsonProperty]
        public float rollSpeed
        {
            set; get;
        }
        [JsonProperty]
        public float yawSpeed
        {
            set; get;
        }
    }

    public class BRIRERELGimbalCalibrateStatusParamValue : BRIRERELParamValue
    {
        [JsonProperty]
        public GimbalCalibrationStatus status
        {
            set;
            get;
        }
    }

    /// <summary>
    /// The same Int16 range of -32768..32767 applies to the three axis values here.
    /// </summary>
    public class BRIRERELGimbalSpeedRotationParamValue : BRIRERELParamValue
    {
        /// <summary>
        /// 俯仰轴角度
        /// </summary>
        [JsonProperty]
        public Int16 pitch
        {
            set;
            get;
        }
        /// <summary>
        /// 横滚轴角度
        /// </summary>
        [JsonProperty]
        public Int16 roll
        {
            set;
            get;
        }
        /// <summary>
        /// 偏航轴角度
        /// </summary>
        [JsonProperty]
        public Int16 yaw
        {
            set;
            get;
        }
    }
    public class BRIRERELArmServoIDParamValue : BRIRERELParamValue
    {
        /// <summary>
        /// Public static and not readonly, so any assignment to it changes the value every reader
        /// sees; it holds 255.
        /// </summary>
        public static int kInvalidServoID = 0xFF;
        /// <summary>
        /// 主机械臂ID
        /// </summary>
        [JsonProperty]
        public int MainServoID
        {
            set;
            get;
        }
        /// <summary>
        /// 副机械臂ID
        /// </summary>
        [JsonProperty]
        public int ViceServoID
        {
            set;
            get;
        }
    }

    /// <summary>
    /// Chassis position task; controlMode codes follow the summary below, but the int accepts any
    /// value.
    /// </summary>
    public class BRIRERELChassisPositionParamValue : BRIRERELParamValue
    {
        /// <summary>
        /// 任务ID
        /// </summary>
        [JsonProperty]
        public int taskId { set; get; }
        /// <summary>
        /// 任务取消标示位
        /// </summary>
        [JsonProperty]
        public int isCancel { set; get; }
        /// <summary>
        /// 目标任务类型 0x00-自动 0x01-跟随云台
        /// </summary>
        [JsonProperty]
        public int  controlMode { set; get; }
        /// <summary>
        /// X
        /// </summary>
        [JsonProperty]
        public float positionX { set; get; }
        /// <summary>
        /// Y
        /// </summary>
        [JsonProperty]
        public float positionY { set; get; }
        /// <summary>
        /// 与目标方向夹角
        /// </summary>
        [JsonProperty]
        public float positionYaw { set; get; }
    }

    /// <summary>
    /// 上面对应IMUCalibrationCurrSide
    /// </summary>
    public class DJIIMUCalibrateCurrSideParamValue : BRIRERELParamValue
    {
        [JsonProperty]
        public IMUCalibrationCurrSide curr_side
        {
            set;
            get;
        }
    }

    /// <summary>
    /// 对应IMUCalibrationStatus
    /// </summary>
    public class DJIIMUCalibrateStatusParamValue : BRIRERELParamValue
    {
        [JsonProperty]
        public IMUCalibrationStatus status
        {
            set;
            get;
        }
    }

    /// <summary>
    /// Joystick and touch state that, like the arm command, is sent as one number through
    /// EncodeNumber.
    /// </summary>
    public class BRIRERELRealControlParamValue : BRIRERELParamValue
    {
        /// <summary>
        /// 左侧摇杆Y轴的值
        /// </summary>
        [JsonProperty]
        public int LeftVerticalInput
        {
            set;
            get;
        }
        /// <summary>
        /// 左侧摇杆X轴的值
        /// </summary>
        [JsonProperty]
        public int LeftHorizontalInput
        {
            set;
            get;
        }

        /// <summary>
        /// 右侧摇杆Y轴的值
        /// </summary>
        [JsonProperty]
        public int RightVerticalInput
        {
            set;
            get;
        }

        /// <summary>
        /// 右侧摇杆X轴的值
        /// </summary>
        [JsonProperty]
        public int RightHorizontalInput
        {
            set;
            get;
        }
        /// <summary>
        /// 左侧摇杆触碰
        /// </summary>
        [JsonProperty]
        public bool IsLeftInputTouched
        {
            set;
            get;
        }
        /// <summary>
        /// 右侧摇杆触碰
        /// </summary>
        [JsonProperty]
        public bool IsRightInputTouched
        {
            set;
            get;
        }

        /// <summary>
        /// 偏航跟随方式
        /// </summary>
        [JsonProperty]
        public BRIRERELYawFollowMode YawFollowMode
        {
            set;get;
        }
        /// <summary>
        /// Selects numeric encoding to pair with the EncodeNumber override below.
        /// </summary>
        public BRIRERELRealControlParamValue()
        {
            EncodeType = BRIRERELParamValueType.Number;
        }
        /// <summary>
        /// Layout, low bit first: bits 0–10 LeftVerticalInput, 11–21 LeftHorizontalInput, 22–32
        /// RightVerticalInput, 33–43 RightHorizontalInput, 44 left touch, 45 right touch, and 46,
        /// set only when YawFollowMode is Free. Bits 47–63 stay 0 for in-range, non-negative input.
        /// </summary>
        public override UInt64 EncodeNumber()
        {
            // Only LeftVerticalInput is masked to 11 bits, so 2049 & 0x7FF = 1. The other three
            // axes are shifted as given and must stay in 0..2047 to keep their fields apart.
            // Example: LeftVerticalInput 1024, RightHorizontalInput 1 and left touched give 1024 +
            // 2^33 + 2^44 = 17600775980032.
            UInt64 value = ((UInt64)(LeftVerticalInput & 0x7FF) | (UInt64)LeftHorizontalInput << 11 | (UInt64)RightVerticalInput << 22 | (UInt64)RightHorizontalInput << 33 | (IsLeftInputTouched ? 1UL << 44 : 0) | (IsRightInputTouched ? 1UL << 45 : 0) | (YawFollowMode == BRIRERELYawFollowMode.Free ? 1UL << 46 : 0));
            return value;
        }
    }

    /// <summary>
    /// Chassis speed held in public fields; the zSpeed summary gives degrees per second, and the
    /// other two state no unit.
    /// </summary>
    public class RMRobomasterChassisSpeedParamValue : BRIRERELParamValue {
        /// <summary>
        /// x方向速度
        /// </summary>
        [JsonProperty]
        public float xSpeed;
        /// <summary>
        /// y方向速度
        /// </summary>
        [JsonProperty]
        public float ySpeed;
        /// <summary>
        /// 输入和执行的z方向旋转速度，单位： 度/秒
        /// </summary>
        [JsonProperty]
        public float zSpeed;
    }

    
    
    /// <summary>
    /// Value type, so assigning it to tPoint copies all three floats.
    /// </summary>
    public struct Marker3DPoint{
        public float x;
        public float y;
        public float z;

        public Marker3DPoint(float x, float y, float z) {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

      
    /// <summary>
    /// Four-component value that holds w first; Decode fills it from q_w, q_x, q_y and q_z in that
    /// order.
    /// </summary>
    public struct Marker4Element{
        public float w;
        public float x;
        public float y;
        public float z;

        public Marker4Element(float w, float x, float y, float z) {
            this.w = w;
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    /// <summary>
    /// Marker detection result filled from a JSON string by Decode; its properties carry no
    /// [JsonProperty].
    /// </summary>
    public class BRIRERELPerceptionMarkerResultParamValue : BRIRERELParamValue {       
        /// <summary>
        /// 时间戳
        /// </summary>
        /// <value></value>
        public int timestamp {
            get;set;
        }

        /// <summary>
        /// 健康状况
        /// </summary>
        /// <value></value>
        public int health {
            get;set;
        }

        /// <summary>
        /// AI算法返回的该二维码检测结果编号
        /// </summary>
        /// <value></value>
        public int markerId {
            get;set;
        }

        /// <summary>
        /// 图像坐标中检测到的二维码第一个点
        /// </summary>
        /// <value></value>
        public Marker2DPoint point1 {
            set; get;
        }

        /// <summary>
        /// 图像坐标中检测到的二维码第二个点
        /// </summary>
        /// <value></value>
        public Marker2DPoint point2 {
            set; get;
        }

        /// <summary>
        /// 图像坐标中检测到的二维码第三个点
        /// </summary>
        /// <value></value>
        public Marker2DPoint point3 {
            set; get;
        }

        /// <summary>
        /// 图像坐标中检测到的二维码第四个点
        /// </summary>
        /// <value></value>
        public Marker2DPoint point4 {
            set; get;
        }


        /// <summary>
        /// 规定相机光心为坐标系的原点，X由相机指向前方，Y由光心指向图像左侧，Z由光心指向图像上方
        ///它是相机上的点坐标
        /// </summary>
        /// <value></value>
        public Marker3DPoint tPoint {
            set; get;
        }

        /// <summary>
        /// 它对应的是tPoint里点的四元数
        /// </summary>
        /// <value></value>
        public Marker4Element qElement {
            set; get;
        }

        public BRIRERELPerceptionMarkerResultParamValue(string value) : base(value)
        {

        }

        /// <summary>
        /// Returns true only if every key was read. Any parse or lookup failure is caught, logged
        /// through Unity's Debug.Log and turned into false.
        /// </summary>
        public override bool Decode(string strValue)
        {

            // Fields are assigned one at a time, so when a later key fails, the earlier properties
            // already hold the new values while the rest keep their old ones.
            try {
              // 解析成Json
              Newtonsoft.Json.Linq.JToken token = Newtonsoft.Json.Linq.JToken.Parse(strValue);
              // A missing key makes the object indexer return null, and the ToObject call that
              // follows then throws, which lands in the catch below.
              timestamp = token["timestamp"].ToObject<int>();
              health = token["health"].ToObject<int>();
              // The JSON key is "marker_id" while the property is markerId; renaming either side
              // breaks the match.
              markerId = token["marker_id"].ToObject<int>();
              // The four corner points come from the key pairs x1/y1 through x4/y4, each read as
              // an int.
              point1 = new Marker2DPoint(token["x1"].ToObject<int>(), token["y1"].ToObject<int>());
              point2 = new Marker2DPoint(token["x2"].ToObject<int>(), token["y2"].ToObject<int>());
              point3 = new Marker2DPoint(token["x3"].ToObject<int>(), token["y3"].ToObject<int>());
              point4 = new Marker2DPoint(token["x4"].ToObject<int>(), token["y4"].ToObject<int>());
              // Translation is read from t_x, t_y and t_z as floats, in the axis frame given on
              // tPoint.
              tPoint = new Marker3DPoint(token["t_x"].ToObject<float>(), token["t_y"].ToObject<float>(), token["t_z"].ToObject<float>());
              qElement = new Marker4Element(token["q_w"].ToObject<float>(), token["q_x"].ToObject<float>(), token["q_y"].ToObject<float>(), token["q_z"].ToObject<float>());
            }catch(Exception e) {
                UnityEngine.Debug.Log("BRIRERELPerceptionMarkerResultParamValue parase error: " + e.ToString());
                return false;
            }

            return true;
        }


    }


    public class BRIRERELProductParamValue : BRIRERELParamValue
    {
        [JsonProperty]
        public BRIRERELProductCategory productCategory { set; get; }
        [JsonProperty]
        public BRIRERELProductType productType { set; get; }

        public BRIRERELProductParamValue(BRIRERELProductCategory category, BRIRERELProductType type)
        {
            productCategory = category;
            productType = type;
        }
    }
    public class BRIRERELAbilitiesAttackParamValue : BRIRERELParamValue
    {
        /// <summary>
        /// 执行能力发送方
        /// </summary>
        [JsonProperty]
        public int playerID
        {
            get;
            set;
        }
        /// <summary>
        /// 执行能力领域
        /// </summary>
        [JsonProperty]
        public int skillID
        {
            get;
            set;
        }

        /// <summary>
        /// 能力发生设备
        /// </summary>
        [JsonProperty]
        public BRIRERELAbilitiesSendDevice deviceID
        {
            get;
            set;
        }

        public BRIRERELAbilitiesAttackParamValue() { }

        /// <summary>
        /// Parameters come in the order device, sender, abilities, which differs from the property
        /// order. The int cast to BRIRERELAbilitiesSendDevice is unchecked, so any int is stored
        /// even when no enum member matches it.
        /// </summary>
        public BRIRERELAbilitiesAttackParamValue(int device, int sender, int abilities)
        {
            deviceID = (BRIRERELAbilitiesSendDevice)device;
            playerID = sender;
            skillID = abilities;
        }
    }

    /// <summary>
    /// Armor damage report; the index and attackType codes are listed in the summaries below and
    /// are stored without range checks.
    /// </summary>
    public class BRIRERELArmorUnderAttackParamValue : BRIRERELParamValue
    {
        /// <summary>
        /// ACC数值
        /// </summary>
        [JsonProperty]
        public int accValue
        {
            get;
            set;
        }
        /// <summary>
        /// 麦克风声音损伤值
        /// </summary>
        [JsonProperty]
        public int micValue
        {
            get;
            set;
        }
        /// <summary>
        /// 装甲损伤点ID：0：前发射装置，1：左装甲片，2：后装甲片，3：右装甲片，4：上装甲片
        /// </summary>
        [JsonProperty]
        public int index
        {
            get;
            set;
        }
        /// <summary>
        /// 损伤原因：0：通用损伤，1：声光效果损伤，2：ACC检测损伤
        /// </summary>
        [JsonProperty]
        public BRIRERELArmorUnderAttackType attackType
        {
            get;
            set;
        }
        /// <summary>
        /// 战队ID
        /// </summary>
        [JsonProperty]
        public int teamID
        {
            get;
            set;
        }
        /// <summary>
        /// 机器人ID
        /// </summary>
        [JsonProperty]
        public int playerID
        {
            get;
            set;
        }
        /// <summary>
        /// 损伤数值
        /// </summary>
        [JsonProperty]
        public float damage
        {
            set; get;
        }
    }


    /// <summary>
    /// Fire mode, gun type and an unsigned parameter, all serialized through Json.NET.
    /// </summary>
    public class BRIRERELWaterGunFireModeParamValue : BRIRERELParamValue
    {
        [JsonProperty]
        public BRIRERELWaterGunFireMode mode { set; get; }
        [JsonProperty]
        public BRIRERELGunType type { set; get; }
        [JsonProperty]
        public uint param { set; get; }
    }

    /// <summary>
    /// Names a Scratch item by guid and sign for the control action given in type.
    /// </summary>
    public class BRIRERELControlScratchParamValue : BRIRERELParamValue
    {
        /// <summary>
        /// 控制Scratch的类型
        /// </summary>
        [JsonProperty]
        public BRIRERELControlScratchType type
        {
            set; get;
        }
        [JsonProperty]
        public string guid
        {
            set; get;
        }

        [JsonProperty]
        public string sign
        {
            set; get;
        }
    }
    /// <summary>
    /// One attribute entry made of a type code and a text argument.
    /// </summary>
    public class BRIRERELCustomUIParamStruct{
        //[attribute]: 增强属性包含[width, invisible, opacity, font, text, image]
        [JsonProperty]
        public int type;
        //[value]: 增强属性参数
        [JsonProperty]
        public string value;

        public BRIRERELCustomUIParamStruct(int t,string v){
            type = t;
            value = v;
        }
        /// <summary>
        /// The parameterless constructor lets Json.NET create the object before it fills the
        /// fields.
        /// </summary>
        public BRIRERELCustomUIParamStruct(){}
    }
    /// <summary>
    /// Attribute change for one UI widget; attributeParams stays null until something assigns it.
    /// </summary>
    public class BRIRERELCustomUIAttributeInfoParamValue : BRIRERELParamValue
    {
        //[widgetType]: 组件类型,与5.4组件接口与功能定义中的参数意义一致(1:LABLE 2:BUTTON 3:IMAGE)
        [JsonProperty]
        public int widgetType;
        //[widgetIndex]: 组件Index编号[2byte]
        [JsonProperty]
        public int widgetIndex;
        //[invokeFunction]: 调用功能[1:帧率转换 2:音量变化 3:刷新刷新 4:删除]
        [JsonProperty]
        public int invokeFunction;
        //[attributeParams]: 增强属性参数
        [JsonProperty]
        public List<BRIRERELCustomUIParamStruct> attributeParams;
    }

    /// <summary>
    /// Same shape for an event raised by a widget; attributeParams again starts null.
    /// </summary>
    public class BRIRERELCustomUIFunctionEventInfoParamValue : BRIRERELParamValue
    {
        //[widgetType]: 组件类型,与5.4组件接口与功能定义中的参数意义一致(1:LABLE 2:BUTTON 3:IMAGE 4:JOYSTICK)
        [JsonProperty]
        public int widgetType;
        //[widgetIndex]: 组件Index编号[2byte]
        [JsonProperty]
        public int widgetIndex;
        //[eventType]: 调用事件类型[参考5.4.2.5任务事件主体中SCRATCH_TRIGGERED_EVT_TYPE中的定义]
        [JsonProperty]
        public int eventType;
        //[attributeParams]: 增强属性参数[按摇杆方向时的摇杆坐标值]
        [JsonProperty]
        public List<BRIRERELCustomUIParamStruct> attributeParams;
    }

    /// <summary>
    /// Request carrying a guid and sign, both set by the constructor.
    /// </summary>
    public class BRIRERELInquiryDspMd5ParamValue : BRIRERELParamValue{
        public BRIRERELInquiryDspMd5ParamValue(string pGuid, string pSign) {
            guid = pGuid;
            sign = pSign;
        }
        [JsonProperty]
        public string guid
        {
            set; get;
        }

        [JsonProperty]
        public string sign
        {
            set; get;
        }
    }

    /// <summary>
    /// Reply with a return code and a match value, both set by the constructor.
    /// </summary>
    public class BRIRERELInquiryDspMd5AckParamValue : BRIRERELParamValue{
        [JsonProperty]
        public int retCode{
            set;get;
        }

        [JsonProperty]
        public int match {
        set; get;
        }
        public BRIRERELInquiryDspMd5AckParamValue(int pRetCode, int pMatch) {
            retCode = pRetCode;
            match = pMatch;
        }
    }

    /// <summary>
    /// Pairs a file ID with the first four MD5 bytes packed into an int, both parsed from strings
    /// in the constructor.
    /// </summary>
    public class BRIRERELDspResourceMd5Struct {
        [JsonProperty]
        public int fileID;
        [JsonProperty]
        public int md5;
        public BRIRERELDspResourceMd5Struct(string pFileID, string pMd5) {
            fileID = 0;
            // An unparsable or null pFileID leaves fileID at 0.
            if(!int.TryParse(pFileID, out fileID))
                fileID = 0;

            // Md5 需要转成4个字节，Json传输的是字符串，需要解析
            if (!String.IsNullOrEmpty(pMd5)) {
                // Only the first 8 hex characters, that is four bytes, are used; any further
                // characters are ignored.
                for(int i = 0; i < pMd5.Length && i < 8; i += 2) {
                    // Each two-character slice is read as base 16; a non-hex slice makes
                    // Convert.ToInt32 throw, and the exception leaves the constructor.
                    int temp_arg = Convert.ToInt32(pMd5.Substring(i, 2), 16);
                    // Byte k goes to bits 8k..8k+7, so the first byte ends up least significant:
                    // "0a1b2c3d" becomes 0x3D2C1B0A. A fourth byte of 0x80 or more makes md5
                    // negative while keeping its bits.
                    this.md5 |= (temp_arg << i/2 * 8);
                }
            }
        }
    }
    public class BRIRERELInquiryDspResourceMd5ParamValue : BRIRERELParamValue{
        /// <summary>
        /// EOther follows EAudio and so has the value 1.
        /// </summary>
        public enum EResourceType
        {
            EAudio = 0, // 音频文件,只有c版本支持，python版本不支持
            EOther,     // 出音频之外的其他类型文件，目前python版本只支持用户上传的图片文件(JPEG,JPG,PNG格式)
        };


        /// <summary>
        /// Stores the caller's list reference as is, so later changes to that list show here.
        /// </summary>
        public BRIRERELInquiryDspResourceMd5ParamValue(string pGuid, EResourceType pType, List<BRIRERELDspResourceMd5Struct> list) {
            guid = pGuid;
            type = pType;
            resList = list;
        }
        [JsonProperty]
        public List<BRIRERELDspResourceMd5Struct> resList;
        /// <summary>
        /// /上传文件guild，范围[61,4194301]
        /// </summary>
        [JsonProperty]
        public string guid
        {
            set; get;
        }
        /// <summary>
        /// 音频文件类型
        /// </summary>
        [JsonProperty]
        public EResourceType type{
            set; get;
        }
    }

    /// <summary>
    /// Per-file result entry holding a file ID and a match value.
    /// </summary>
    public class BRIRERELInquiryDspResourceMd5AckStruct {
        [JsonProperty]
        public int fileID;
        [JsonProperty]
        public int match;
        public BRIRERELInquiryDspResourceMd5AckStruct(string pFileID, string pMd5) {

        }
    }

    public class BRIRERELInquiryDspResourceMd5AckParamValue : BRIRERELParamValue{

        /// <summary>
        /// Stores pResList by reference, together with the return code and resource type.
        /// </summary>
        public BRIRERELInquiryDspResourceMd5AckParamValue(int pRetCode, BRIRERELInquiryDspResourceMd5ParamValue.EResourceType pType, List<BRIRERELInquiryDspResourceMd5AckStruct> pResList) {
            retCode = pRetCode;
            type = pType;
            resList = pResList;
        }
        [JsonProperty]
        public List<BRIRERELInquiryDspResourceMd5AckStruct> resList;
        /// <summary>
        /// 成功失败码
        /// </summary>
        [JsonProperty]
        public int retCode
        {
            set; get;
        }

        /// <summary>
        /// 文件类型
        /// </summary>
        [JsonProperty]
        public BRIRERELInquiryDspResourceMd5ParamValue.EResourceType type
        { 
            set; get;
        }
    }

    /// <summary>
    /// Install request naming a Scratch item by guid and sign together with a skill slot index.
    /// </summary>
    public class BRIRERELInstallScratchSkillParamValue : BRIRERELParamValue
    {
        [JsonProperty]
        public string guid
        {
            set; get;
        }

        [JsonProperty]
        public string sign
        {
            set; get;
        }

        [JsonProperty]
        public int SkillIndex
        {
            set; get;
        }
    }
    /// <summary>
    /// Callback result for the Scratch item named by key.
    /// </summary>
    public class BRIRERELScratchCallbackParamValue : BRIRERELParamValue
    {
        [JsonProperty]
        public string key
        {
            set; get;
        }

        [JsonProperty]
        public BRIRERELScratchResult resultCode
        {
            set; get;
        }
    }
    /// <summary>
    /// Error report: key, error line and message as public fields.
    /// </summary>
    public class BRIRERELScratchErrorInfoParamValue : BRIRERELParamValue
    {
        [JsonProperty]
        public string key;
        [JsonProperty]
        public int errorLine;
        [JsonProperty]
        public string errorMsg;
    }
    /// <summary>
    /// Execution log entry with a level and text content.
    /// </summary>
    public class BRIRERELScratchExecuteStateParamValue : BRIRERELParamValue
    {
        [JsonProperty]
        public BRIRERELScratExecuteStatusLogLevel level
        {
            set; get;
        }
        [JsonProperty]
        public string content
        {
            get;set;
        }
    }
    /// <summary>
    /// One variable snapshot; index matches the index sent down with the variable.
    /// </summary>
    public class BRIRERELScratchVariableInfo{
        ///  变量索引，和下发变量index对应
        [JsonProperty]
        public int index;
    ///  变量值
        [JsonProperty]
        public float value;
    }

    /// <summary>
    /// One list element snapshot, located by listIndex and then variableIndex.
    /// </summary>
    public class BRIRERELScratchListVariableInfo{
        // list列表索引，和下发变量index对应
        [JsonProperty]
        public int listIndex;
    // ; listIndex对应列表中Varibale索引
        [JsonProperty]
        public int variableIndex;
       // ; listIndex，Varibale索引对应的值
        [JsonProperty]
        public float value;
    }
    /// <summary>
    /// Running state of a Scratch program and its current block, with variable and list snapshots;
    /// both lists stay null until assigned.
    /// </summary>
    public class BRIRERELScratchStateParamValue : BRIRERELParamValue
    {
       
            /// <summary>
            /// key
            /// </summary>
            [JsonProperty]
            public string key
            {
                set; get;
            }
            /// <summary>
            /// 代码运行状态
            /// </summary>
            [JsonProperty]
            public BRIRERELScratchState state
            {
                set; get;
            }

            /// <summary>
            /// 代码块id
            /// </summary>
            [JsonProperty]
            public string blockId
            {
                set; get;
            }
            /// <summary> 
            /// 代码块的状态， 1 -代表STEP_SUCCESS, 2 -代表STEP_ERROR
            ///blockExecuteState
            /// </summary>
            [JsonProperty]
            public int blockExecuteState
            {
                set; get;
            }
            /// <summary> 
            /// 代码块的类型
            /// </summary>
            [JsonProperty]
            public int blockType
            {
                set; get;
            }


            /// <summary>
            /// Plain int; this class enforces no percentage range.
            /// </summary>
            [JsonProperty]
            public int blockExecutePercentage
            {
                set; get;
            }


           ///  变量信息
            [JsonProperty]
            public List<BRIRERELScratchVariableInfo> variables
            {
                set; get;
            }

            ///  变量列表信息
            [JsonProperty]
             public List<BRIRERELScratchListVariableInfo> lists
            {
                set; get;
            }
    }

    /// <summary>
    /// Static lookups of two entries in the robot key chain.
    /// </summary>
    public static class BRIRERELScratchTool {
        /// <summary>
        /// Returns whatever the security service gives back for the encrypt key index.
        /// </summary>
        public static string GetDspEncryptKey() {
            return BRIREREL.Robot.Service.BRIRERELRoboSecurity.GetSecurityKeyByKeyChainIndex(BRIREREL.Robot.Service.BRIRERELKeyChainIndex.BRIRERELDspEncryptKey);
        }

        /// <summary>
        /// Same lookup with the vector index; the two helpers differ only in that index.
        /// </summary>
        public static string GetDspEncryptVector() {
            return BRIREREL.Robot.Service.BRIRERELRoboSecurity.GetSecurityKeyByKeyChainIndex(BRIREREL.Robot.Service.BRIRERELKeyChainIndex.BRIRERELDspEncryptVector);
        }
    }
    /// <summary>
    /// Scratch upload that carries the program text inline in rawContent.
    /// </summary>
    public class BRIRERELUploadScratchParamValue : BRIRERELParamValue
    {
        [JsonProperty]
        public int SkillIndex
        {
            set; get;
        }
        [JsonProperty]
        public string guid
        {
            set; get;
        }

        [JsonProperty]
        public string sign
        {
            set; get;
        }

        [JsonProperty]
        public string rawContent
        {
            set; get;
        }
    }

    /// <summary>
    /// Same fields as the upload above, with filePath in place of rawContent, for transfer by FTP.
    /// </summary>
    public class BRIRERELUploadScratchByFTPParamValue : BRIRERELParamValue
    {
        [JsonProperty]
        public int SkillIndex
        {
            set; get;
        }
        [JsonProperty]
        public string guid
        {
            set; get;
        }

        [JsonProperty]
        public string sign
        {
            set; get;
        }

        [JsonProperty]
        public string filePath
        {
            set; get;
        }
    }
}
