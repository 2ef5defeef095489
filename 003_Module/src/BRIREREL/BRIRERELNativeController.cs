/*
 * Wraps native platform calls behind one object: window control, file dialogs, permissions, device
 * info and app life-cycle events. The constructor initializes the native layer, and each method
 * branches on BRIRERELPlatform. Only the Windows branches call into native code here. The other
 * branches are empty, so those methods return their fallback value, such as "0", null, 0, true or
 * false, on every platform. On Windows the open and save dialogs hide the app window. Their
 * completion callbacks are posted to the main thread, which raises OnOpenFiles or OnSaveFileResult
 * and shows the window again.
 */
using BRIREREL.Foundations;
using BRIREREL.Native;
using BRIREREL.Native.Android;
using BRIREREL.Native.iOS;
using UnityEngine;
using BRIREREL;
using System;

using System.Collections.Generic;
using COMMON;

namespace BRIREREL
{
    /// <summary>
    /// 用于管理原生系统调用，比如文件对话框、窗口显示等。
    /// </summary>
    public class BRIRERELNativeController
    {
        /// <summary>
        /// Every new instance calls BRIRERELNative.Init again, before any other method on it can
        /// run.
        /// </summary>
        public BRIRERELNativeController()
        {
            BRIRERELNative.Init();
        }

        /// <summary>
        /// Attach listeners before showing a dialog, since dialog results are delivered only
        /// through these events.
        /// </summary>
        public event Action AppDidEnterBackground;
        public event Action AppDidEnterForeground;
        public event Action AppWillBecomeActive;
        public event Action AppWillBecomeInactive;

        /// <summary>
        /// Of these events, the code here raises only OnOpenFiles and OnSaveFileResult.
        /// </summary>
        public event Action<int> OnWLANWiFiSelectedCallback;
        public event Action<List<BRIRERELWiFiSSIDInfo>> OnWLANWiFiListUpdated;
        public event Action<List<string>> OnOpenFiles;
        public event Action<BRIRERELNativeResult> OnSaveFileResult;
        public event Action<BRIRERELNativeResult> OnShareFileResult;

        public event Action<bool> OnRequestMicroPhonePermissionCallback;
        public event Action<bool> OnRequestLocationPermissionCallback;
        public event Action<bool> OnRequestReadStoragePermissionCallback;
        public event Action<bool> OnRequestWriteStoragePermissionCallback;

        public event Action OnUserTakeScreenshot;

        void OniOSAppStatusChanged(Native.iOS.AppStatus status)
        {
        }

        void OnAndroidAppStatusChanged(Native.Android.AppStatus status)
        {
        }

        /// <summary>
        /// 获取构建版本号。
        /// </summary>
        /// <returns></returns>
        public string GetBuildVersion()
        {
            if (BRIRERELPlatform.IOS)
            {
            }
            else if (BRIRERELPlatform.Android)
            {
            }
            // This value is returned on every platform, because the platform branches above are
            // empty.
            return "0";
        }

        /// <summary>
        /// 获取SIM卡国家码。
        /// </summary>
        /// <returns></returns>
        public string GetCountryCodeFromSIM()
        {
            if (BRIRERELPlatform.IOS)
            {
            }
            else if (BRIRERELPlatform.Android)
            {
            }

            // Callers get null on every platform and must handle it.
            return null;
        }

        /// <summary>
        /// 获取是否允许手机支持5G网络
        /// </summary>
        /// <returns></returns>
        public bool GetIsMobileSupport5G()
        {
            if (BRIRERELPlatform.Android)
            {
            }

            // Reports true everywhere, Android included.
            return true;
        }

        /// <summary>
        /// 产生震动。
        /// </summary>
        /// <param name="soundId">震动参数。</param>
        public void PerformVibrate(BRIRERELSystemSoundID soundId)
        {
            if (BRIRERELPlatform.IOS)
            {
            }
        }

        /// <summary>
        /// 打开设置页面。
        /// </summary>
        /// <param name="page">需要打开的界面。</param>
        public void OpenSettingsView(BRIRERELOpenAppSettingPage page)
        {
            if (BRIRERELPlatform.IOS)
            {
            }
            else if (BRIRERELPlatform.Android)
            {
            }
            else if (BRIRERELPlatform.MacOS)
            {
            }
        }

        /// <summary>
        /// 获取刘海屏高度。
        /// </summary>
        /// <returns></returns>
        public int GetNotchHeight()
        {
            if (BRIRERELPlatform.IOS)
            {
            }
            else if (BRIRERELPlatform.Android)
            {
            }
            // Returns 0 on every platform.
            return 0;
        }

        /// <summary>
        /// 获取屏幕亮度，为0-255的值。
        /// </summary>
        /// <returns></returns>
        public int GetBrightness()
        {
            if (BRIRERELPlatform.IOS)
            {
            }
            else if (BRIRERELPlatform.Android)
            {
            }
            // Returns 0 on every platform, the low end of the 0–255 range.
            return 0;
        }

        /// <summary>
        /// 设置屏幕亮度。
        /// </summary>
        /// <param name="brightness">0-255的值。</param>
        public void SetBrightness(int brightness)
        {
            if (BRIRERELPlatform.IOS)
            {
            }
            else if (BRIRERELPlatform.Android)
            {
            }
        }

        /// <summary>
        /// Acts only on Windows; on other platforms showing and hiding the window do nothing.
        /// </summary>
        public void ShowWindow()
        {
            if (BRIRERELPlatform.Windows)
            {
                BRIRERELNative.Windows.ShowWindow();
            }
        }

        public void HideWindow()
        {
            if (BRIRERELPlatform.Windows)
            {
                BRIRERELNative.Windows.HideWindow();
            }
        }

        /// <summary>
        /// 获取手机品牌信息
        /// </summary>
        /// <returns></returns>
        public string GetBrand()
        {
            if (BRIRERELPlatform.IOS)
            {
            }
            else if (BRIRERELPlatform.Android)
            {
            }
            else if (BRIRERELPlatform.MacOS)
            {
                return "Apple";
            }
            // Only MacOS reports "Apple"; iOS, Android and every other platform fall through to
            // Unity's device model string.
            return SystemInfo.deviceModel;
        }


        public void ShowOpenFileDialog(string fileType)
        {
            // Only the Windows branch opens a dialog; on other platforms the call returns without
            // raising OnOpenFiles.
            if (BRIRERELPlatform.Android)
            {
            }
            else if (BRIRERELPlatform.Windows)
            {
                // The window is hidden while the native dialog is open and shown again once the
                // dialog closes, whatever the result.
                HideWindow();
                // fileType is passed to the native dialog unchanged.
                BRIRERELNative.Windows.ShowOpenFileDialog(fileType, (result, filePaths) =>
            {
                // On cancel or failure only ShowWindow runs; listeners hear of successful picks.
                if (result == BRIRERELNativeResult.Succeeded)
                {
                    // Work is posted to the main thread because Unity APIs and listeners expect it
                    // there, whatever thread runs the native callback.
                    BRIRERELThreading.Instance.DispatchOnMainThread(() =>
                    {
                        // Listeners receive a new list copied from filePaths, and the window is
                        // shown again only after they have run.
                        OnOpenFiles?.Invoke(new List<string>(filePaths));
                        ShowWindow();
                    });
                }
                else
                {
                    BRIRERELThreading.Instance.DispatchOnMainThread(ShowWindow);
                }
            });
            }
            else if (BRIRERELPlatform.MacOS)
            {
            }
        }

        public void ShowSaveFileDialog(string filePath)
        {
            if (BRIRERELPlatform.Windows)
            {
                // As with the open dialog, the window is restored whatever the save result is.
                HideWindow();
                // The result is forwarded whatever its value, so listeners must check for
                // Succeeded themselves.
                BRIRERELNative.Windows.ShowSaveFileDialog(filePath, result =>
                {
                    BRIRERELThreading.Instance.DispatchOnMainThread(() =>
                    {
                        // Listeners run before the window is shown again.
                        OnSaveFileResult?.Invoke(result);
                        ShowWindow();
                    });
                });
            }
            else if (BRIRERELPlatform.MacOS)
            {
            }
        }

        public void ShowShareFile(string filePath)
        {
            if (BRIRERELPlatform.IOS)
            {
            }
            else if (BRIRERELPlatform.Android)
            {
            }
        }

        public void SaveToLocalAlbum(string filePath)
        {
            if (BRIRERELPlatform.Android)
            {
            }
        }

        /// <summary>
        /// Returns false on every platform, so location is always reported as off.
        /// </summary>
        public bool GetLocationServiceEnbled()
        {
            if (BRIRERELPlatform.IOS)
            {
            }
            else if (BRIRERELPlatform.Android)
            {
            }

            return false;
        }

        public bool GetMicroPhoneEnabled()
        {
            if (BRIRERELPlatform.IOS)
            {
            }
            else if (BRIRERELPlatform.Android)
            {
            }
            // Microphone access is reported as granted on every platform.
            return true;
        }



        /// <summary>
        /// 安卓系统可用。是否授予读取权限
        /// </summary>
        /// <returns></returns>
        public bool GetReadStorageEnabled()
        {
            if (BRIRERELPlatform.Android)
            {
            }
            // Read access is reported as granted on every platform, Android included.
            return true;
        }

        /// <summary>
        ///安卓系统可用。是否授予写入权限
        /// </summary>
        /// <returns></returns>
        public bool GetWriteStorageEnabled()
        {
            if (BRIRERELPlatform.Android)
            {
            } 
            return true;
        }

        public void RequestMicroPhonePermission()
        {
            // No request is made on any platform, so OnRequestMicroPhonePermissionCallback is
            // never raised from here.
            if (BRIRERELPlatform.IOS)
            {
            }
            else if (BRIRERELPlatform.Android)
            {
            }
        }

        public void RequestLocationPermission()
        {
            if (BRIRERELPlatform.IOS)
            {
            }
            else if (BRIRERELPlatform.Android)
            {
            }
        }
        /// <summary>
        /// 安卓系统可用：请求读取权限
        /// </summary>
        public void RequestReadStoragePermission()
        {
            if (BRIRERELPlatform.Android)
            {
            }
        }

        /// <summary>
        /// 安卓系统可用:请求写入权限
        /// </summary>
        public void RequestWriteStoragePermission()
        {
            if (BRIRERELPlatform.Android)
            {
             }
        }

        /// <summary>
        /// The listen argument has no effect on any platform.
        /// </summary>
        public void ListenUserTakeScreenshot(bool listen)
        {
            if (BRIRERELPlatform.IOS)
            {
            }
        }

        void OnSaveFileDone(BRIRERELNativeResult result)
        {
            // Forwards a save result on the main thread, like the Windows save callback, but does
            // not show the window again.
            BRIRERELThreading.Instance.DispatchOnMainThread(() =>
            {
                OnSaveFileResult?.Invoke(result);
            });
        }
    }
}
