/*
 * Turns a JSON reply into a keyed result. It reads the sequence tag, the key and the error code,
 * and on success the value, whose concrete payload type comes from the key's KeyPropertyAttribute.
 * Every failure leaves ErrorCode nonzero, and any error description set along the way is logged
 * once parsing ends.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace BRIREREL
{
    public class BRIRERELResult
    {
        public BRIRERELKeys Key { get; private set; }

        public UInt32 SequenceNumber { get; private set; }

        public BRIRERELParamValue Value
        {
            get; private set;
        }

        public Int64 ErrorCode { get; private set; }

        public string ErrorDesc { get; private set; }

        public bool Succeeded
        {
            get { return ErrorCode == 0; }
        }

        /// <summary>
        /// Builds a result from a key alone: ErrorCode stays 0, so Succeeded is true while Value is
        /// null.
        /// </summary>
        public BRIRERELResult(BRIRERELKeys key)
        {
            Key = key;
        }

        public BRIRERELResult(string jsonStr)
        {
            parseJsonData(jsonStr);
        }

        private void parseJsonData(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                ErrorCode = -1;
                ErrorDesc = "数据为空!";
            }
            else
            {
                try
                {
                    JToken jToken = JToken.Parse(str);
                    // Tag is read as a long and then narrowed to UInt32. A missing Tag, Key or
                    // Error field makes the indexer return null, so the call throws and the catch
                    // below handles it.
                    SequenceNumber = (UInt32)jToken["Tag"].ToObject<long>();
                    UInt32 key = jToken["Key"].ToObject<UInt32>();
                    // Key values not in the key table map to BRIRERELKeyNone; this lookup also
                    // fills the key cache on its first use.
                    Key = BRIRERELKeyHelper.GetKeyByKeyValue(key);
                    ErrorCode = jToken["Error"].ToObject<Int64>();

                    if (ErrorCode == 0)
                    {
                        // For a JSON string token the text is its content without quotes; for an
                        // object it is the object's JSON.
                        String value = jToken["Value"].ToString();
                        Value = CreateParamValueFromValue(value);
                        // A null payload means creation failed, so the success code is replaced by
                        // -1.
                        if (Value == null)
                        {
                            //Create object failed!
                            ErrorCode = -1;
                        }
                    }
                    else {
                        ErrorDesc = "命令执行超时或错误：" + ErrorCode;
                    }
                }
                catch (Exception)
                {
                    // Any parse or conversion failure, including a missing field, ends here with
                    // -1.
                    ErrorCode = -1;
                    ErrorDesc = "JSON数据解析错误！";
                }
            }
            // Logs only when some step set a description.
            if (ErrorDesc != null) Debug.Log("Error: " + ErrorDesc + "  Data:" + str);

        }

        /// <summary>
        /// Picks the payload type from the key's attribute and returns null, with a description,
        /// whenever no payload can be built.
        /// </summary>
        private BRIRERELParamValue CreateParamValueFromValue(string value){
            BRIRERELParamValue paramValue = null;
            var attribute = BRIRERELKeyHelper.GetKeyProperty(Key);
            if (attribute != null) {
                // IsSubclassOf is false for BRIRERELParamValue itself, so a key typed as the base
                // class falls through to the error branch.
                if (attribute.DataType.IsSubclassOf(typeof(BRIRERELParamValue))){
                    try
                    {
                        if (string.IsNullOrEmpty(value))
                        {
                            // Empty text creates a default instance through the parameterless
                            // constructor, e.g. a BRIRERELWiFiChannelsParamValue with an empty
                            // channels list.
                            paramValue = (BRIRERELParamValue)Activator.CreateInstance(attribute.DataType);
                        }
                        else
                        {
                            // Deserialization fills the type's JsonProperty members from the text;
                            // any exception it throws is caught and described.
                            paramValue = (BRIRERELParamValue)JsonConvert.DeserializeObject(value, attribute.DataType);
                        }
                    }catch(Exception e){
                        ErrorDesc = "Key("+Key+")创建对象失败！Type:"+attribute.DataType+" Exception:" + e.ToString();
                    }
                }else if (attribute.DataType == typeof(void)) {
                    // Keys typed void carry a simple scalar: the text goes through Value and is
                    // parsed into the bool, long and float views.
                    paramValue = new BRIRERELParamValue(value);
                }else {
                    ErrorDesc = "Key(" + Key + ")不是DJIParamValue的子类！Type:" + attribute.DataType;
                }
            }else {
                ErrorDesc = "Key(" + Key + ")属性未定义！";
            }
            return paramValue;
        }
    }
}
