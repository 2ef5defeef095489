/*
 * Declares the macOS entry points of the native library as static P/Invoke methods, with strings
 * marshaled by the default rules. Callback parameters take a BRIRERELMacNativeCallback delegate;
 * the callers shown pass either a static MonoPInvokeCallback method, so native code can call back
 * under ahead-of-time compilation, or null.
 */
using System.Runtime.InteropServices;

namespace BRIREREL.Native.MacOS.Internal
{
    public class BRIRERELMacNativeImpl
    {
        [DllImport("djinative", EntryPoint = "Init")]
        public static extern void Init();
        
        [DllImport("djinative", EntryPoint = "Uninit")]
        public static extern void Uninit();

        [DllImport("djinative", EntryPoint = "GetWiFiSSID")]
        public static extern string GetWiFiSSID();
        
        [DllImport("djinative", EntryPoint = "GetWiFiBSSID")]
        public static extern string GetWiFiBSSID();

        [DllImport("djinative", EntryPoint = "SetWiFiChangedCallback")]
        public static extern void SetWiFiChangedCallback(BRIRERELMacNativeCallback callback);

        [DllImport("djinative", EntryPoint = "ShowNetworkPanel")]
        public static extern void ShowNetworkPanel();
        
        /// <summary>
        /// The status and message reach BRIRERELOpenFileResultHandler, which splits the message on
        /// '|' into paths only when the status is 0.
        /// </summary>
        [DllImport("djinative", EntryPoint = "ShowOpenFilePanel")]
        public static extern void ShowOpenFilePanel(string fileType, BRIRERELMacNativeCallback callback);
        
        [DllImport("djinative", EntryPoint = "ShowSaveFilePanel")]
        public static extern void ShowSaveFilePanel(string filePath, BRIRERELMacNativeCallback callback);
    }
}
