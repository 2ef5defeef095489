/*
 * Bridges the phone's sensors to the robot control link. Awake picks the simulator or the real
 * control and registers listeners for three keys whose first argument is an on/off flag. Each
 * handler stores that flag and forwards it to the matching Enable…Push call. While attitude or
 * rotation pushing is on, Update sends the phone gyro's values to the control every frame. Gyro
 * use is tracked per subscriber type: the gyro's earlier enabled state is saved at the first
 * subscription and restored once no subscriber remains. Accelerometer values arrive through
 * OnEventCallback as comma-separated text.
 */
using COMMON;
using BRIREREL.Foundations;
using Base.TOOL;

using System.Collections.Generic;
using UnityEngine;
using BRIREREL.Robot.Service.Internal;
using BRIREREL.Robot.Service;
using Base.CONTROL;
using System;

namespace BRIREREL
{
    /// <summary>
    /// IEventHandler supplies OnEventCallback, through which native events reach this component.
    /// </summary>
    public class BRIRERELSubscribeController : MonoBehaviour, IEventHandler
    { 
        bool mSubscribeAcceleratorInfo;
        bool mSubscribeGyroAttitudeAngle;
        bool mSubscribeGyroRotationRate;
        bool mSubscribeGPSInfo;

        global::Base.CONTROL.IControl mControl;
        Vector3 mCurrentAccelerometerInfo;
        Vector3 mCurrentGyroAttitudeAngle;
        Vector3 mCurrentGyroRotationRate;
        /// <summary>
        /// Each subscriber type maps to true while it needs the gyro; the gyro stays on while any
        /// entry is true.
        /// </summary>
        Dictionary<BRIRERELRemoteSubscribeGyroInfoType, bool> mGyroReferenceMap;
        /// <summary>
        /// Holds the gyro's enabled state from just before the first subscriber turned it on;
        /// RefreshGyroState restores it.
        /// </summary>
        bool mPreActionGyroState;

        void Awake()
        {
            mSubscribeAcceleratorInfo = false;
            mSubscribeGyroAttitudeAngle = false;
            mSubscribeGyroRotationRate = false;

            mGyroReferenceMap = new Dictionary<BRIRERELRemoteSubscribeGyroInfoType, bool>();

            // GlobeValue.IsSimulator decides which control instance gets the listeners and the
            // sensor values.
            mControl = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.Simulator : ConnectMode.REAL_CONTROL);

            StartListen();
        }

        void OnDestroy()
        {
        }

        void Update()
        {
            UpdateAcceleratorInfo();
            UpdateGyroAttitudeAngle();
            UpdateGyroRotationRate();
        }

        void StartListen()
        {
            mControl.AddListener(BRIRERELKeys.GrogAccelerometerInfo, OnUpdateSubscribeAcceleratorInfoStatus, this);
            mControl.AddListener(BRIRERELKeys.GrogGyroAttitudeAnglePushEnabled, OnUpdateEnableGyroAttitudeAnglePush, this);
            mControl.AddListener(BRIRERELKeys.GrogGyroRotationRatePushEnabled, OnUpdateEnableGyroRotationRatePush, this);
        }

        void OnUpdateSubscribeAcceleratorInfoStatus(params object[] args)
        {
            // With no arguments, the flag and the push setting stay as they were, and only the log
            // line runs.
            if (args.Length > 0)
            {
                mSubscribeAcceleratorInfo = (bool)args[0];
                mControl.EnableAccelerometerInfoPush(mSubscribeAcceleratorInfo);
            }
            Debug.Log("subscribe controller : update subscribe accelerometer enable to " + mSubscribeAcceleratorInfo);
        }

        void OnUpdateEnableGyroAttitudeAnglePush(params object[] args)
        {
            if (args.Length > 0)
            {
                mSubscribeGyroAttitudeAngle = (bool)args[0];
                mControl.EnableGyroAttitudeAnglePush(mSubscribeGyroAttitudeAngle);
            }
            if (mSubscribeGyroAttitudeAngle)
            {
                Debug.Log("subscribe controller : subscribe attitude info");
                // No true entry means this is the first subscriber, so the earlier gyro state is
                // saved only now. For example, if the gyro is off and attitude then rotation
                // subscribe, the saved state stays off and is restored only after both
                // unsubscribe.
                if (!NeedEnableGyro())
                {
                    Debug.Log("subscribe controller : frist subscribe. need enable gyro,preaction gyro status:" + Input.gyro.enabled);
                    mPreActionGyroState = Input.gyro.enabled;
                }
                mGyroReferenceMap[BRIRERELRemoteSubscribeGyroInfoType.Attidude] = true;
                Input.gyro.enabled = true;
                // While subscribed, Unity samples the gyro every 0.1 seconds.
                Input.gyro.updateInterval = 0.1f;
            }
            else {
                Debug.Log("subscribe controller : unsubscribe attitude info");
                mGyroReferenceMap[BRIRERELRemoteSubscribeGyroInfoType.Attidude] = false;
                // The saved state is restored only if rotation is not still subscribed.
                RefreshGyroState();
            }
        }

        void OnUpdateEnableGyroRotationRatePush(params object[] args)
        {
            if (args.Length > 0)
            {
                mSubscribeGyroRotationRate = (bool)args[0];
                mControl.EnableGyroRotationRatePush(mSubscribeGyroRotationRate);
            }
            if (mSubscribeGyroRotationRate)
            {
                Debug.Log("subscribe controller : subscribe rotation info");
                if (!NeedEnableGyro())
                {
                    Debug.Log("subscribe controller : frist subscribe. need enable gyro,preaction gyro status:" + Input.gyro.enabled);
                    mPreActionGyroState = Input.gyro.enabled;
                }

                mGyroReferenceMap[BRIRERELRemoteSubscribeGyroInfoType.Rotation] = true;
                Input.gyro.enabled = true;
                Input.gyro.updateInterval = 0.1f;    
            }
            else {
                Debug.Log("subscribe controller : unsubscribe rotation info");
                mGyroReferenceMap[BRIRERELRemoteSubscribeGyroInfoType.Rotation] = false;
                // The saved state is restored only if attitude is not still subscribed.
                RefreshGyroState();
            }
        }

        void UpdateAcceleratorInfo()
        {
        }

        void UpdateGyroAttitudeAngle()
        {
            if (mSubscribeGyroAttitudeAngle )
            {
                if (mCurrentGyroAttitudeAngle != Input.gyro.attitude.eulerAngles)
                {
                    mCurrentGyroAttitudeAngle = Input.gyro.attitude.eulerAngles;
                }
                // The angles are sent every frame while subscribed, even when unchanged; Unity
                // gives them in degrees.
                mControl.SendGyroAttitudeAngle(mCurrentGyroAttitudeAngle.x, mCurrentGyroAttitudeAngle.y, mCurrentGyroAttitudeAngle.z);
            }
        }

        void UpdateGyroRotationRate()
        {
            if (mSubscribeGyroRotationRate)
            {
                if (mCurrentGyroRotationRate != Input.gyro.rotationRate)
                {
                    mCurrentGyroRotationRate = Input.gyro.rotationRate;
                }
                // The rate is also sent every frame; Unity reports it in radians per second.
                mControl.SendGyroRotationRate(mCurrentGyroRotationRate.x, mCurrentGyroRotationRate.y, mCurrentGyroRotationRate.z);
            }
        }

        public void OnEventCallback(BRIRERELUnityEvent e, IntPtr ptr, int length, ulong tag)
        {
            switch (e.SubType)
            {
                // Only the accelerometer push subtype is handled, and every other subtype is
                // ignored.
                case (uint)BRIRERELListenType.GrogAccelerometerPush:
                    string args = "";
                    if (ptr != IntPtr.Zero)
                    {
                        args = BRIRERELTextCoding.StringFromPtr(ptr);
                    }
                    // A null pointer gives an empty string, which splits into one element and
                    // leaves the values unchanged. The text "0.1,0.2,9.8" sets x, y and z to 0.1,
                    // 0.2 and 9.8, and any extra fields are ignored.
                    var accelerometerVlaues = args.Split(new char[] { ',' });
                    if (accelerometerVlaues.Length > 2)
                    {
                        mCurrentAccelerometerInfo.x = float.Parse(accelerometerVlaues[0]);
                        mCurrentAccelerometerInfo.y = float.Parse(accelerometerVlaues[1]);
                        mCurrentAccelerometerInfo.z = float.Parse(accelerometerVlaues[2]);
                    }
                    break;
                default:
                    break;
            }
        }

        void RefreshGyroState()
        {
            if (!NeedEnableGyro())
            {
                Debug.Log("subscribe controller : all gyro function unsubscribed.recover gyro state : "+mPreActionGyroState);
                Input.gyro.enabled = mPreActionGyroState;
            }
        }

        bool NeedEnableGyro()
        {
            // Returns true if any subscriber type is still marked; an empty map gives false.
            foreach (bool reference in mGyroReferenceMap.Values)
            {
                if (reference)
                    return true;
            }

            return false;
        }
    }
}
