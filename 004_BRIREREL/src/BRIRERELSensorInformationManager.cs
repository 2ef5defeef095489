/*
 * Defines payload classes for subscription and detection parameters, with each member marked for
 * Newtonsoft.Json serialization. Most of these types derive from BRIRERELParamValue. The
 * list-holding ones create empty lists in their constructors, so a new instance never exposes a
 * null list. The laser position type also overrides Decode to unpack two scaled coordinates from
 * one integer string.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BRIREREL
{
	/// <summary>
	/// One adapter's readings as plain integers; several of these are carried in
	/// BRIRERELSensorAdapterDataSubscribeParamValue.
	/// </summary>
	public class BRIRERELSensorAdapterData
	{
        [Newtonsoft.Json.JsonProperty]
        public int SensorAdapterID { get; set; }
        [Newtonsoft.Json.JsonProperty]
        public int ValueIO1 { get; set; }
        [Newtonsoft.Json.JsonProperty]
        public int ValueIO2 { get; set; }
        [Newtonsoft.Json.JsonProperty]
        public int ValueADC1 { get; set; }
        [Newtonsoft.Json.JsonProperty]
        public int ValueADC2 { get; set; }
    }

    public class BRIRERELSensorAdapterDataSubscribeParamValue : BRIRERELParamValue
    {
        [Newtonsoft.Json.JsonProperty]
        public List<BRIRERELSensorAdapterData> SensorAdapterData { get; set; }
        public BRIRERELSensorAdapterDataSubscribeParamValue() : base()
        {
            SensorAdapterData = new List<BRIRERELSensorAdapterData>();
        }
    }

	/// <summary>
	/// Per-servo entry of BRIRERELServoInfoSubscribeParamValue.Datas.
	/// </summary>
	public class ServoSubscribeData
	{
        [Newtonsoft.Json.JsonProperty]
        public int ServoID { get; set; }
        [Newtonsoft.Json.JsonProperty]
        public bool IsValid { get; set; }
        [Newtonsoft.Json.JsonProperty]
        public int Speed { get; set; }
        [Newtonsoft.Json.JsonProperty]
        public int Angle { get; set; }
    }

    public class BRIRERELServoInfoSubscribeParamValue : BRIRERELParamValue
    {
        [Newtonsoft.Json.JsonProperty]
        public List<ServoSubscribeData> Datas { get; set; }
        public BRIRERELServoInfoSubscribeParamValue() : base()
        {
            Datas = new List<ServoSubscribeData>();
        }
    }

    /// <summary>
    /// 推送订阅信号参数
    /// </summary>
    public class BRIRERELServoSpeedParamValue : BRIRERELParamValue
    {
        [Newtonsoft.Json.JsonProperty]
        public int ServoID { get; set; }
        [Newtonsoft.Json.JsonProperty]
        public int Speed { get; set; }
    }

    public class BRIRERELChassisBatteryParamValue : BRIRERELParamValue
    {
        [Newtonsoft.Json.JsonProperty]
        public int voltage { get; set; }
        [Newtonsoft.Json.JsonProperty]
        public int temperature { get; set; }
        [Newtonsoft.Json.JsonProperty]
        public int current { get; set; }
        [Newtonsoft.Json.JsonProperty]
        public int powerPercent { get; set; }
    }

    public class BRIRERELChassisEscParamValue : BRIRERELParamValue
    {
        [Newtonsoft.Json.JsonProperty]
        public int speed { get; set; }
        [Newtonsoft.Json.JsonProperty]
        public int degree { get; set; }
    }

    /// <summary>
    /// Uses public fields instead of properties; JsonProperty still includes them in serialization.
    /// </summary>
    public class DJITOFSubscribeData
    {
        [Newtonsoft.Json.JsonProperty]
        public int TOFID;
        [Newtonsoft.Json.JsonProperty]
        public int Distance;
    }

    public class DJITOFDistanceParamValue : BRIRERELParamValue
    {
        [Newtonsoft.Json.JsonProperty]
        public List<DJITOFSubscribeData> DistanceDatas;

        public DJITOFDistanceParamValue() : base()
        {
            DistanceDatas = new List<DJITOFSubscribeData>();
        }

    }

    public class BRIRERELDetectionEnableParamValue : BRIRERELParamValue
    {
        [Newtonsoft.Json.JsonProperty]
        public BRIRERELDetectionType type {
            get;
            set;
        }
        public BRIRERELDetectionEnableParamValue() : base()
        {
        }

        public void OpneDeetection(BRIRERELDetectionType target)
        {
        }

        public void CloseDetection(BRIRERELDetectionType target)
        {
        }
    }
    public class BRIRERELLaserPositionParamValue : BRIRERELParamValue
    {
        [Newtonsoft.Json.JsonProperty]
        public float X {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty]
        public float Y {
            get;
            set;
        }
        public BRIRERELLaserPositionParamValue() : base()
        {
        }

        /// <summary>
        /// Reads one signed 64-bit integer: the low 32 bits, taken as an unsigned value, become Y,
        /// and the high 32 bits, shifted arithmetically so they keep their sign, become X, both
        /// scaled by 1e-7. For "4294967296" (1 &lt;&lt; 32), X is 1e-7 and Y is 0; for "20000000",
        /// Y is 2 and X is 0. Non-numeric text returns false and leaves X and Y unchanged.
        /// </summary>
        public override bool Decode (string strValue)
        {
            long l_value = 0;
            if (long.TryParse (strValue, out l_value)) {
                // Masking keeps Y non-negative, from 0 up to about 429.5.
                Y = (float)((l_value & 0xFFFFFFFF) * 1e-7);
                // A negative input gives a negative X; for example, "-4294967296" gives X = -1e-7
                // and Y = 0.
                X = (float)(((l_value >> 32)) * 1e-7);
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Rectangle given by X, Y, Width and Height as floats, with no Decode override of its own.
    /// </summary>
    public class BRIRERELTrackingRectParamValue : BRIRERELParamValue
    {
        [Newtonsoft.Json.JsonProperty]
        public float X {
            get;
            set;
        }
        [Newtonsoft.Json.JsonProperty]
        public float Y {
            get;
            set;
        }
        [Newtonsoft.Json.JsonProperty]
        public float Width {
            get;
            set;
        }
        [Newtonsoft.Json.JsonProperty]
        public float Height {
            get;
            set;
        }
        public BRIRERELTrackingRectParamValue() : base()
        {
        }
    }
}
