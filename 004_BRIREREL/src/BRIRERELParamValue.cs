/*
 * Base payload for every parameter. It holds a raw string and, each time that string is set,
 * parses it into bool, long and float views. Decode fills the string from a JSON object's "value"
 * field, and Encode serializes the object's JsonProperty members. Subclasses add those members, or
 * they set EncodeType to Number or Struct and override EncodeNumber or EncodeStruct.
 */
using Newtonsoft.Json;
using System;
using System.Globalization;
using UnityEngine;
using Newtonsoft.Json.Linq;

namespace BRIREREL
{
    /// <summary>
    /// With OptIn, only members marked JsonProperty are serialized; this class marks none, so
    /// Encode on a plain instance writes an empty object.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class BRIRERELParamValue
    {
        public BRIRERELParamValueType EncodeType { get; set; }

        private string mStringValue = "";
        private bool mBoolValue;
        private float mFloatValue;
        private long mLongValue;

        public string Value
        {
            get
            {
                return mStringValue;
            }
            set
            {
                // Every assignment reparses, so the typed getters always match the latest string.
                mStringValue = value;
                Parse();
            }
        }

        public bool BoolValue
        {
            get
            {
                return mBoolValue;
            }
        }

        public int IntValue
        {
            get
            {
                return (int)mLongValue;
            }
        }

        public long LongValue
        {
            get
            {
                return mLongValue;
            }
        }

        public float FloatValue
        {
            get
            {
                return mFloatValue;
            }
        }

        public double DoubleValue
        {
            get
            {
                // Widens the stored float, so precision is a float's: "0.1" reads back as about
                // 0.100000001.
                return mFloatValue;
            }
        }

        public string StringValue
        {
            get
            {
                return Value;
            }
        }

        /// <summary>
        /// Set only by Decode, to true or false; empty input to Decode leaves it unchanged.
        /// </summary>
        public bool IsValid { get; set; }

        public BRIRERELParamValue()
        {
            // The parameterless form, which subclass constructors call implicitly, defaults to
            // String encoding.
            EncodeType = BRIRERELParamValueType.String;
        }

        /// <summary>
        /// This constructor and the long one do not set EncodeType, so it keeps its default, which
        /// is the first BRIRERELParamValueType member and not necessarily String.
        /// </summary>
        public BRIRERELParamValue(string value)
        {
            Value = value;
        }

        public BRIRERELParamValue(long value)
        {
            Value = value.ToString();
        }

        private void Parse()
        {
            // A null or empty string clears all three views to false and zero.
            if (string.IsNullOrEmpty(mStringValue))
            {
                mBoolValue = false;
                mLongValue = 0;
                mFloatValue = 0f;
                return;
            }
            // bool.TryParse accepts "true" or "false" in any letter case; a bool also sets the
            // numbers to 1 or 0.
            if (bool.TryParse(mStringValue, out mBoolValue))
            {
                mLongValue = mBoolValue ? 1 : 0;
                mFloatValue = mBoolValue ? 1f : 0f;
                return;
            }
            // An integer sets the bool to whether it is positive: "42" gives true and "-2" gives
            // false, and both also parse below as floats 42 and -2.
            if (long.TryParse(mStringValue, out mLongValue))
            {
                mBoolValue = mLongValue > 0L;
            }
            else
            {
                // Non-integers such as "3.5" or "1,000" zero the long and the bool; the float
                // parse below still gives 3.5 or 1000, because thousands separators are allowed.
                mLongValue = 0;
                mBoolValue = false;
            }
            // float.TryParse uses the invariant culture, so the decimal separator is always a dot
            // whatever the device locale.
            if (!float.TryParse(mStringValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out mFloatValue))
            {
                mFloatValue = 0f;
            }
        }

        public override string ToString()
        {
            return mStringValue;
        }

        public virtual bool Decode(string strValue)
        {
            // Empty input sets Value to null, which Parse treats as all zeros, and returns without
            // touching IsValid.
            if (string.IsNullOrEmpty(strValue))
            {
                Value = null;
                return true;
            }

            try
            {
                // Expects a JSON object with a "value" field, read as a string whatever its JSON
                // type, so {"value":5} gives "5". Malformed JSON or a missing field throws, and
                // the catch below handles it.
                JToken jToken = JToken.Parse(strValue);
                Value = jToken["value"].ToObject<string>();
                Debug.Log("RM: Decode succeeded: " + Value);
                IsValid = true;
            }
            catch (Exception)
            {
                Debug.Log("RM: Decode failed: " + strValue);
                IsValid = false;
            }

            // Returns true on every path, so callers learn of a failed parse only through IsValid.
            return true;
        }

        public virtual string Encode()
        {
            try
            {
                // Writes the JsonProperty members without indentation; any serializer exception is
                // logged and turned into a null return.
                return JsonConvert.SerializeObject(this, Formatting.None);
            }
            catch (Exception e)
            {
                Debug.Log("Error: Encode Exception " + e.ToString());
                return null;
            }
        }

        public virtual IntPtr EncodeStruct()
        {
            // Default for payloads with no native struct form; BRIRERELSkillTableParamValue
            // overrides it.
            return IntPtr.Zero;
        }

        public virtual ulong EncodeNumber()
        {
            // Default of 0; payloads using Number encoding, such as the claw control, override it.
            return 0;
        }
    }
}
