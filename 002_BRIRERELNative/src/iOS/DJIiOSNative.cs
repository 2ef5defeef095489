/*
 * Gathers iOS device queries, permission requests, sharing, sensors and native event subscriptions
 * behind one object. The constructor creates the Wi-Fi and push-notification parts, then links the
 * app-status and DSP-file events to their static handlers before registering the native callbacks.
 * Authorization and share calls add the caller's callback to a one-shot static handler, while
 * accelerometer and screenshot callbacks persist until their Stop method nulls the handler.
 * Dispose clears the event handlers and unregisters their native callbacks.
 */
using System;
using BRIREREL.Native.iOS.Internal;
using UnityEngine;

namespace BRIREREL.Native.iOS
{
    public class DJIiOSNative : IDisposable
    {
        public DJIiOSWiFiManager WiFi { get; internal set; }
        public DJIiOSPushNotification PushNotification { get; internal set; }
        public event Action<string> OnRecvDSPFile;
        public event Action<AppStatus> OnAppStatusChanged;
        /// <summary>
        /// Last path reported by the native DSP-file callback.
        /// </summary>
        public string DSPFilePath { get; internal set; }
        
        public DJIiOSNative()
        {
            WiFi = new DJIiOSWiFiManager();
            PushNotification = new DJIiOSPushNotification();
            BRIRERELAppStatusChangedHandler.Handler += status =>
            {
                OnAppStatusChanged?.Invoke(status);
            };
            DJIiOSNativeImpl.SetAppStatusChangedCallback(BRIRERELAppStatusChangedHandler.OnAppStatusChanged);
            BRIRERELRecvDSPFileHandler.Handler += filepath =>
            {
                // Stored first, so a subscriber that reads DSPFilePath sees the same path it is
                // given.
                DSPFilePath = filepath;
                OnRecvDSPFile?.Invoke(filepath);
            };
            DJIiOSNativeImpl.SetRecvDSPCallback(BRIRERELRecvDSPFileHandler.OnRecvDSPFile);
        }

        public string GetBuildVersion()
        {
            return DJIiOSNativeImpl.GetBuildVersion();
        }

        public void PlaySystemSound(DJIiOSSystemSound soundId)
        {
            // The enum value is sent as its declaration index, so NewMail goes as 1.
            DJIiOSNativeImpl.PlaySystemSound((int) soundId);
        }

        public string GetCountryCode()
        {
            return DJIiOSNativeImpl.GetCountryCode();
        }
        
        public string GetCountryName()
        {
            return DJIiOSNativeImpl.GetCountryName();
        }

        public string GetBrand()
        {
            return DJIiOSNativeImpl.GetBrand();
        }

        public int GetNotchHeight()
        {
            return DJIiOSNativeImpl.GetNotchHeight();
        }

        public int GetBrightness()
        {
            return DJIiOSNativeImpl.GetBrightness();
        }

        public void SetBrightness(int brightness)
        {
            // The int converts implicitly to the float that the native method takes.
            DJIiOSNativeImpl.SetBrightness(brightness);
        }

        public void OpenSettingsView()
        {
            DJIiOSNativeImpl.OpenSettingsView();
        }

        public bool GetLocationServiceEnabled()
        {
            return DJIiOSNativeImpl.GetLocationServiceEnabled();
        }

        public ServiceAuthorizationStatus GetServiceAuthorizationStatus(Service service)
        {
            // Both enums cross as ints, so reordering either one changes what is sent and how the
            // result is read.
            return (ServiceAuthorizationStatus) DJIiOSNativeImpl.GetServiceAuthorizationStatus((int) service);
        }

        public void RequestServiceAuthorization(Service service, Action<ServiceAuthorizationStatus> completionCallback)
        {
            // Added without a wrapper; the handler removes it after the first result, so each
            // callback runs once and overlapping requests share that result.
            BRIRERELServiceAuthorizationHandler.Handler += completionCallback;
            DJIiOSNativeImpl.RequestServiceAuthorization((int) service, BRIRERELServiceAuthorizationHandler.OnServiceAuthorization);
        }

        public void ShareFile(string filePath, Action<BRIRERELNativeResult, string> completion)
        {
            BRIRERELShareFileResultHandler.Handler += completion;
            DJIiOSNativeImpl.ShareFile(filePath, BRIRERELShareFileResultHandler.OnShareCompletedWithResult);
        }

        public void StartAccelerometerUpdates(Action<float, float, float> callback)
        {
            // Callbacks accumulate across Start calls, and all of them receive each x, y, z sample
            // until Stop sets the handler to null.
            BRIRERELAccelerometerUpdateHandler.Handler += callback;
            DJIiOSNativeImpl.StartAccelerometerUpdates(BRIRERELAccelerometerUpdateHandler.OnAccelerometerUpdates);
        }

        public void StopAccelerometerUpdates()
        {
            BRIRERELAccelerometerUpdateHandler.Handler = null;
            DJIiOSNativeImpl.StopAccelerometerUpdates();
        }
        
        public void StartListeningUserTakeScreenshot(Action callback)
        {
            // As with the accelerometer, callbacks stack, and the native callback is registered
            // again on each call.
            BRIRERELUserTakeScreenshotHandler.Handler += callback;
            DJIiOSNativeImpl.SetScreenshotCallback(BRIRERELUserTakeScreenshotHandler.OnUserScreenshot);
        }
        
        public void StopListenUserTakeScreenshot()
        {
            BRIRERELUserTakeScreenshotHandler.Handler = null;
            DJIiOSNativeImpl.SetScreenshotCallback(null);
        }

        public void Dispose()
        {
            WiFi.Dispose();
            PushNotification.Dispose();
            // These assignments drop every subscriber on the shared static handlers, including
            // ones added by another instance.
            BRIRERELAppStatusChangedHandler.Handler = null;
            BRIRERELRecvDSPFileHandler.Handler = null;
            BRIRERELUserTakeScreenshotHandler.Handler = null;
            DJIiOSNativeImpl.SetRecvDSPCallback(null);
            DJIiOSNativeImpl.SetAppStatusChangedCallback(null);
            DJIiOSNativeImpl.SetScreenshotCallback(null);
        }
    }
}
