/*
 * Bridges Java callback interfaces to C# delegates. Each class extends AndroidJavaProxy with a
 * fully qualified Java interface name. When Java calls an interface method, Unity finds the C#
 * method with the same name and arguments by reflection, so the lowercase method names here must
 * match the Java interface exactly. Each proxy stores one delegate and skips the call when it is
 * null. Calls arrive on the invoking Java thread, which may not be Unity's main thread.
 */
using System;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace BRIREREL.Native.Android.Internal
{
    public class BRIRERELWiFiChangedHandler: AndroidJavaProxy
    {
        private Action<string> mHandler = null;
        
        public BRIRERELWiFiChangedHandler(Action<string> handler) : base("com.brirerel.androidnative.BRIRERELWiFiManager$BRIRERELWiFiChangedCallback")
        {
            mHandler = handler;
        }

        /// <summary>
        /// Receives the new SSID after each Wi-Fi change reported by Java.
        /// </summary>
        protected void onWiFiChanged(string ssid)
        {
            mHandler?.Invoke(ssid);
        }
    }

    public class BRIRERELAppStatusChangedHandler: AndroidJavaProxy
    {
        private Action<AppStatus> mHandler = null;

        public BRIRERELAppStatusChangedHandler(Action<AppStatus> handler) : base("com.brirerel.androidnative.BRIRERELCallback$AppStatusCallback")
        {
            mHandler = handler;
        }

        private void onStart()
        {
            mHandler?.Invoke(AppStatus.Start);
        }

        private void onStop()
        {
            mHandler?.Invoke(AppStatus.Stop);
        }

        private void onPause()
        {
            mHandler?.Invoke(AppStatus.Pause);
        }

        private void onResume()
        {
            mHandler?.Invoke(AppStatus.Resume);
        }
    }

    public class BRIRERELOpenFileResultHandler : AndroidJavaProxy
    {
        private Action<BRIRERELNativeResult, string> mHandler = null;

        public BRIRERELOpenFileResultHandler(Action<BRIRERELNativeResult, string> handler) : base("com.brirerel.androidnative.BRIRERELCallback$OpenFileResultCallback")
        {
            mHandler = handler;
        }

        /// <summary>
        /// The int status is cast straight to BRIRERELNativeResult, so the Java codes must follow
        /// that enum's order: 0 Succeeded, 1 Failed, 2 Canceled, and so on.
        /// </summary>
        private void onOpenFileResult(int status, string path)
        {
            mHandler?.Invoke((BRIRERELNativeResult)status, path);
        }
    }

    public class BRIRERELRequestPermissionResultHandler : AndroidJavaProxy
    {
        private int mRequestCode;
        private Action<bool> mHandler = null;

        public BRIRERELRequestPermissionResultHandler(int requestCode, Action<bool> handler) : base("com.brirerel.androidnative.BRIRERELCallback$RequestPermissionResultCallback")
        {
            mRequestCode = requestCode;
            mHandler = handler;
        }
        
        /// <summary>
        /// Called from Java through the interface; it returns the Permission ordinal set by
        /// RequestPermission, for example 3 for RECORD_AUDIO.
        /// </summary>
        public int getRequestCode()
        {
            return mRequestCode;
        }

        /// <summary>
        /// The grant flag alone reaches the C# callback.
        /// </summary>
        public void onRequestPermissionResult(bool granted)
        {
            mHandler?.Invoke(granted);
        }
    }

    public class BRIRERELRecvDSPFileHandler : AndroidJavaProxy
    {
        private Action<string> mHandler = null;
        
        public BRIRERELRecvDSPFileHandler(Action<string> handler) : base("com.brirerel.androidnative.BRIRERELCallback$RecvDSPFileCallback")
        {
            mHandler = handler;
        }

        /// <summary>
        /// Receives the path of a received DSP file, which BRIRERELAndroidNative stores as
        /// DSPFilePath.
        /// </summary>
        public void onRecvDSPFile(string filepath)
        {
            mHandler?.Invoke(filepath);
        }
    }

    public class BRIRERELPushMessageHandler : AndroidJavaProxy
    {
        private Action<BRIRERELAndroidNotificationMessage> mHandler = null;

        public BRIRERELPushMessageHandler(Action<BRIRERELAndroidNotificationMessage> handler) : base("com.brirerel.androidnative.BRIRERELCallback$IPushMessageHandler")
        {
            mHandler = handler;
        }

        /// <summary>
        /// Parsing happens on the Java callback thread before the handler runs, and a malformed
        /// payload still yields a message with its unread fields null.
        /// </summary>
        public void onRecvPushMessage(string message)
        {
            var msg = new BRIRERELAndroidNotificationMessage(message);
            mHandler?.Invoke(msg);
        }
    }
}
