using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using BRIREREL.Foundations;
using BRIREREL.Robot.Service.Internal;

namespace BRIREREL.Robot.Service
{
    /// <summary>
    /// Hands the robot's video frames and its video transfer speed to the app. The robot is asked
    /// for video with the first listener and told to stop with the last. Frames come on the
    /// bridge thread and reach the listeners on the main thread; when frames come faster than
    /// frames are drawn, only the newest waits.
    /// </summary>
    public class BRIRERELVideoController : IEventHandler
    {
        private readonly List<Action<IntPtr, int>> mListeners = new List<Action<IntPtr, int>>();
        private readonly object mFrameLock = new object();
        private byte[] mPendingFrame;

        /// <summary>The transfer speed the robot reports, in bytes a second.</summary>
        public event Action<int> mVideoTransferSpeed;

        public void Init()
        {
            BRIRERELUnityBridge.Instance().RegisterEventHandler(this, BRIRERELUnityEventType.VideoDataRecv);
            BRIRERELUnityBridge.Instance().RegisterEventHandler(this, BRIRERELUnityEventType.VideoTransferSpeed);
        }

        public void UnInit()
        {
            BRIRERELUnityBridge.Instance().UnregisterEventHandler(this);
        }

        public void startListenVideoData(Action<IntPtr, int> callback)
        {
            if (callback == null || mListeners.Contains(callback))
            {
                return;
            }
            mListeners.Add(callback);
            if (mListeners.Count == 1)
            {
                BRIRERELUnityBridge.Instance().SendEvent(new BRIRERELUnityEvent(BRIRERELUnityEventType.StartVideo));
            }
        }

        public void stopListenVideoData(Action<IntPtr, int> callback)
        {
            if (mListeners.Remove(callback) && mListeners.Count == 0)
            {
                BRIRERELUnityBridge.Instance().SendEvent(new BRIRERELUnityEvent(BRIRERELUnityEventType.StopVideo));
            }
        }

        public void OnEventCallback(BRIRERELUnityEvent e, IntPtr data, int length, ulong tag)
        {
            if (data == IntPtr.Zero)
            {
                return;
            }
            if (e.Type == BRIRERELUnityEventType.VideoTransferSpeed)
            {
                int speed = Marshal.ReadInt32(data);
                BRIRERELThreading.Instance.DispatchOnMainThread(() => mVideoTransferSpeed?.Invoke(speed));
            }
            else if (e.Type == BRIRERELUnityEventType.VideoDataRecv && length > 0)
            {
                var frame = new byte[length];
                Marshal.Copy(data, frame, 0, length);
                lock (mFrameLock)
                {
                    bool waiting = mPendingFrame != null;
                    mPendingFrame = frame;
                    if (waiting)
                    {
                        return;
                    }
                }
                BRIRERELThreading.Instance.DispatchOnMainThread(DeliverFrame);
            }
        }

        private void DeliverFrame()
        {
            byte[] frame;
            lock (mFrameLock)
            {
                frame = mPendingFrame;
                mPendingFrame = null;
            }
            var handle = GCHandle.Alloc(frame, GCHandleType.Pinned);
            try
            {
                foreach (var listener in mListeners.ToArray())
                {
                    listener(handle.AddrOfPinnedObject(), frame.Length);
                }
            }
            finally
            {
                handle.Free();
            }
        }
    }
}
