/*
 * Declares the Windows native entry points and adds two helpers that turn native Wi-Fi strings
 * into managed ones. GetSSID and GetBSSID copy the text with Marshal.PtrToStringAnsi, release the
 * pointer through FreePtr, and return null when the pointer is zero. Callback delegates reach the
 * native side as function pointers.
 */
using System;
using System.Runtime.InteropServices;

namespace BRIREREL.Native.Windows.Internal
{
    public class BRIRERELWindowsNativeImpl
    {
        [DllImport("djinative", EntryPoint = "Init")]
        public static extern void Init();
        
        [DllImport("djinative", EntryPoint = "Uninit")]
        public static extern void Uninit();

        [DllImport("djinative", EntryPoint = "ShowAppWindow")]
        public static extern void ShowAppWindow();
        
        [DllImport("djinative", EntryPoint = "HideAppWindows")]
        public static extern void HideAppWindows();

        [DllImport("djinative", EntryPoint = "ShowOpenFileDialog")]
        public static extern void ShowOpenFileDialog(string fileType, BRIRERELWindowsNativeCallback callback);
        
        [DllImport("djinative", EntryPoint = "ShowSaveFileDialog")]
        public static extern void ShowSaveFileDialog(string filePath, BRIRERELWindowsNativeCallback callback);
        
        /// <summary>
        /// Returns a pointer rather than a string, so the buffer can be released with FreePtr after
        /// copying.
        /// </summary>
        [DllImport("djinative", EntryPoint = "GetWiFiSSID")]
        public static extern IntPtr GetWiFiSSID();
        
        [DllImport("djinative", EntryPoint = "GetWiFiBSSID")]
        public static extern IntPtr GetWiFiBSSID();

        [DllImport("djinative", EntryPoint = "SetWiFiChangedCallback")]
        public static extern void SetWiFiChangedCallback(BRIRERELWindowsNativeCallback callback);
        
        [DllImport("djinative", EntryPoint = "FreePtr")]
        public static extern void FreePtr(IntPtr ptr);


        [DllImport("djinative", EntryPoint = "UpdateInBoundRules")]
        public static extern void UpdateInBoundRules(String ruleName, String appPath, BRIRERELWindowsNativeCallback callback);

        public static string GetSSID()
        {
            string ssid = null;
            // The text is copied before the free, because once FreePtr runs the buffer must not be
            // read again.
            IntPtr chars = GetWiFiSSID();
            if (chars != IntPtr.Zero)
            {
                // Reads ANSI bytes up to the first zero byte into a new managed string.
                ssid = Marshal.PtrToStringAnsi(chars);
                FreePtr(chars);
            }
            

            return ssid;
        }
        
        public static string GetBSSID()
        {
            string bssid = null;
            IntPtr chars = GetWiFiBSSID();
            if (chars != IntPtr.Zero)
            {
                bssid = Marshal.PtrToStringAnsi(chars);
                FreePtr(chars);
            }
            
            return bssid;
        }
    }
}
