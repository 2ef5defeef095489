/*
 * Holds one static entry point per platform and brings the Windows layer up and down. Init is
 * guarded by mInit, so a repeat call returns early; it starts the native library before building
 * the Windows wrapper, whose constructor registers a native callback. Uninit disposes that wrapper
 * first and then shuts the library down. Init and Uninit touch only the Windows property.
 */
using BRIREREL.Native.Android;
using BRIREREL.Native.iOS;
using BRIREREL.Native.MacOS;
using BRIREREL.Native.Windows;
using BRIREREL.Native.Windows.Internal;
using UnityEngine;

namespace BRIREREL.Native
{
    public class BRIRERELNative
    {
        private static bool mInit = false;
        public static BRIRERELMacNative MacOS { get; internal set; }
        public static BRIRERELWindowsNative Windows { get; internal set; }
        public static BRIRERELAndroidNative Android { get; internal set; }
        public static DJIiOSNative iOS { get; internal set; }


        public static void Init()
        {
            if (mInit)
            {
                return;
            }
            mInit = true;
            
            BRIRERELWindowsNativeImpl.Init();
            Windows = new BRIRERELWindowsNative();
        }

        public static void Uninit()
        {
            if (!mInit)
            {
                return;
            }
            mInit = false;
            
            if (Windows != null)
            {
                Windows.Dispose();
                Windows = null;
            }
            BRIRERELWindowsNativeImpl.Uninit();
        }
    }
}
