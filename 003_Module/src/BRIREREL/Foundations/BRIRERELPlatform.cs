/*
 * Reports which platform the player runs on, with the desktop editors counted as their desktop
 * platforms.
 */
using UnityEngine;

namespace BRIREREL.Foundations
{
    public static class BRIRERELPlatform
    {
        public static bool Android { get { return Application.platform == RuntimePlatform.Android; } }
        public static bool IOS { get { return Application.platform == RuntimePlatform.IPhonePlayer; } }
        public static bool MacOS { get { return Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor; } }
        public static bool Windows { get { return Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor; } }

        /// <summary>The platform's name as the servers are told it.</summary>
        public static string CurrentPlatform()
        {
            if (Android) return "android";
            if (IOS) return "ios";
            if (MacOS) return "macos";
            // Anything that is not Android, iOS or macOS is reported as "windows", Linux included.
            return "windows";
        }
    }
}
