/*
 * Unpacks an integer SDK error code into its type, device and message fields.
 */
using System;


namespace BRIREREL{
    /// <summary>
    ///  用于转换sdk异常类。
    /// </summary>
    public class BRIRERELDeviceException
    {
        /// <summary>
        /// 错误码。
        /// </summary>
        public BRIRERELDeviceExceptionType Type { set; get; }

        /// <summary>
        /// 设备类型。
        /// </summary>
        public int DeviceID { set; get; }
     
        /// <summary>
        /// 错误内容。
        /// </summary>
        public int MessageID { set; get; }


        public BRIRERELDeviceException(int code)
        {
            // Bits 14–15 give Type, bits 8–13 give DeviceID (0–63) and bits 0–7 give MessageID;
            // for example, 0x4A05 yields type 1, device 10 and message 5.
            this.Type = (BRIRERELDeviceExceptionType)((code >> 14) & 3);
            this.DeviceID = (code >> 8) & 63;
            this.MessageID = code & 255;
        }
    }

}
