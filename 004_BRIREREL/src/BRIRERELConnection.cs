/*
 * Declares the connection events for the remote control and the aircraft, and the serializable
 * containers for connection results, callbacks, texture frames and Wi-Fi SSID lists. Outside code
 * can only subscribe to the events; other code in the assembly fires them through the internal
 * call methods.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace BRIREREL
{
    public class BRIRERELConnectEvent
    {
        public event OnDeviceAdded mRemoteControlAddEvent;
        public event OnDeviceRemoved mRemoteControlRemovedEvent;

        public event OnDeviceAdded mAircraftAddEvent;
        public event OnDeviceRemoved mAircraftRemovedEvent;

        public delegate void OnDeviceAdded();

        public delegate void OnDeviceRemoved();

        internal void callRemoteControlAdd()
        {
            // Checks for subscribers first, because invoking an event with no handlers attached
            // would throw NullReferenceException.
            if (mRemoteControlAddEvent != null)
            {
                mRemoteControlAddEvent();
            }
        }

        internal void callRemoteControlRemoved()
        {
            if (mRemoteControlRemovedEvent != null)
            {
                mRemoteControlRemovedEvent();
            }
        }

        internal void callAircraftAdd()
        {
            if (mAircraftAddEvent != null)
            {
                mAircraftAddEvent();
            }
        }

        internal void callAircraftRemoved()
        {
            if (mAircraftRemovedEvent != null)
            {
                mAircraftRemovedEvent();
            }
        }
    }

    /// <summary>
    /// Pairs a 32-bit key with an int value, an error code and a description; the class has no
    /// access modifier, so it is internal to the assembly.
    /// </summary>
    [Serializable]
    class BRIRERELConnectionData
    {
        public UInt32 Key;
        public int Value;
        public int ErrorCode;
        public string ErrorDesc;
    }

    /// <summary>
    /// Pairs a 32-bit code with a result string.
    /// </summary>
    [Serializable]
    public class BRIRERELCallBackData
    {
        public UInt32 Code;
        public string Result;
    }

    [Serializable]
    class DJIGLTextureData
    {
        public Int64 Texture;
        public int FrameWidth;
        public int FrameHeight;
    }

    [Serializable]
    public class BRIRERELWifiSSIDListData
    {
        public List<BRIRERELWiFiSSIDInfo> list;
    }
}
