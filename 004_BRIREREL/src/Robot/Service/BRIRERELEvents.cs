using System;

namespace BRIREREL.Robot.Service
{
    // ReSharper disable InconsistentNaming

    // ReSharper disable CheckNamespace


    namespace Internal
    {
        /// <summary>
        /// 对etEvents.h中的枚举值的复写, 以免引用 UnityEngine 库
        /// </summary>
        public enum BRIRERELUnityEventType
        {
            // 参数调用
            SetValue = 0,

            /// <summary>
            /// Values mirror the native event enum, so each number must match the native side
            /// exactly.
            /// </summary>
            GetValue = 1,

            GetAvailableValue = 2,

            PerformAction = 3,

            StartListening = 4,

            StopListening = 5,

            Activation = 6,
            BRIRERELActivationEventType = Activation,

            LocalAblum = 7,

            FirmwareUpgrade = 8,

            OnevtData = 9,

            // 连接
            Connection = 100,

            // 安全性
            Security = 101,

            RCLOST = 102,

            // 打印日志
            PrintLog = 200,
            RDK = 201,
            BRIRERELUnityEventType_Debug = 202,

            // 视频数据
            StartVideo = 300,
            StopVideo = 301,
            Render = 302,
            GetNativeTexture = 303,

            /// <summary>
            /// Reports video details such as frame rate, bit rate and link quality.
            /// </summary>
            VideoTransferSpeed = 304,   // 视频相关信息, 如 帧率, 码率, 链路质量

            // 原生调用功能, 及回调
            AudioDataRecv = 305,
            VideoDataRecv = 306,
            /// <summary>
            /// Native function calls use the separate key set in BRIRERELNativeFunctionKeys.
            /// </summary>
            NativeFunctions = 500,
        }

        /// <summary>
        /// Subtypes of the RDK event.
        /// </summary>
        public enum BRIRERELUnityEventInfoType
        {
            DebugInfo = 0,
        }

        /// <summary>
        /// Subtypes of pushes the robot sends outside the key protocol.
        /// </summary>
        public enum BRIRERELListenType
        {
            GrogAccelerometerPush = 0,
        }

        public enum BRIRERELUnityDataType
        {
            String = 0,
            Number = 1,
        }

        /// <summary>
        /// The receiver gets the raw data pointer and its byte length; the tag pairs a callback
        /// with its request.
        /// </summary>
        public interface IEventHandler
        {
            void OnEventCallback(BRIRERELUnityEvent e, IntPtr data, int length, ulong tag);
        }
    }
}
