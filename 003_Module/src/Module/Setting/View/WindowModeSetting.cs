/*
 * Static helpers that switch between windowed and fullscreen mode and offer window sizes based on
 * Unity's Screen.resolutions. Sizes are passed as "W * H" strings and parsed by splitting on '*'.
 * The last entry of Screen.resolutions is treated as the largest, and offered sizes are 16:9,
 * lower than its height and at least MinimumHeight tall. Fixed sizes are used when no resolutions
 * are reported.
 */
using System.Collections.Generic;
using COMMON;
using UnityEngine;

namespace Module.Setting.View
{
    public static class WindowModeSetting
    {
        /// <summary>
        /// Lower bound for the heights offered by GetAvailableWindowSize and
        /// GetMaxAvailableResolution.
        /// </summary>
        public static int MinimumHeight = 576;
        public static int MinimumWidth = 1024;

        /// <summary>
        /// "1280 * 720" splits into "1280 " and " 720"; int.Parse accepts the surrounding spaces,
        /// giving 1280 and 720. A string without '*' or with non-numeric parts throws.
        /// </summary>
        public static void ConvertToWidthHeight(string resolution, out int width, out int height)
        {
            string [] size = resolution.Split('*');
            width = int.Parse(size[0]);
            height = int.Parse(size[1]);
        }

        public static void SetWindowModeResolution(int width, int height)
        {
            Screen.SetResolution(width, height, false);
        }

        public static void SetWindowModeResolution(string resolution)
        {
            int width,height;
            ConvertToWidthHeight(resolution, out width, out height);
            SetWindowModeResolution(width, height);
        }

        /// <summary>
        /// true means windowed and false means fullscreen. For fullscreen, the resolution switches
        /// to the last reported entry only if the current size differs, or to 1920x1080 when none
        /// are reported, before fullScreen is set.
        /// </summary>
        public static void SetWindowMode(bool value) 
        {
            if (!value) 
            {
                if (Screen.resolutions.Length > 0)
                {
                    int index = Screen.resolutions.Length - 1;
                    if (Screen.width != Screen.resolutions[index].width || Screen.height != Screen.resolutions[index].height)
                    {
                        Screen.SetResolution(Screen.resolutions[index].width, Screen.resolutions[index].height, true);
                    }
                }
                else
                {
                    Screen.SetResolution(1920, 1080, true);
                }
            }

            Screen.fullScreen = !value;
        }

        public static List<string> GetAvailableWindowSize()
        {
            List<string> list = new List<string>();
            if (Screen.resolutions.Length == 0) 
            {
                list.Add(string.Format("{0} * {1}", 1920, 1080));
                list.Add(string.Format("{0} * {1}", 1600, 900));
                list.Add(string.Format("{0} * {1}", 1280, 720));
                list.Add(string.Format("{0} * {1}", 1024, 576));
            }
            else
            {
                int index = Screen.resolutions.Length - 1;
                int maxNativeWidth = Screen.resolutions[index].width;
                int maxNativeHeight = Screen.resolutions[index].height;
                // Index 0 is skipped and the maximum itself is excluded by the height test. The
                // 16:9 check uses integer division: 1366x768 gives 85 == 85 and is accepted, while
                // 1280x1024 gives 80 vs 113 and is rejected. Contains drops the same size reported
                // at different refresh rates.
                for (int i = Screen.resolutions.Length - 1; i > 0; i--)
                {
                    int nativeWidth = Screen.resolutions[i].width;
                    int nativeHeight = Screen.resolutions[i].height;

                    if (nativeWidth / 16 == nativeHeight / 9 && nativeHeight < maxNativeHeight && nativeHeight >= MinimumHeight)
                    {
                        string str = string.Format("{0} * {1}", nativeWidth, nativeHeight);
                        if (!list.Contains(str))
                        {
                            list.Add(str);
                        }
                    }
                }

                // Fallback that derives a 16:9 height from each width divisible by 16: 1280 gives
                // 1280/16*9 = 720, while 1366 is skipped.
                if (list.Count == 0) 
                {
                    for (int i = Screen.resolutions.Length - 1; i > 0; i--)
                    {
                        int nativeWidth = Screen.resolutions[i].width;
                        int nativeHeight = nativeWidth / 16 * 9;
                        if (nativeWidth % 16 == 0 && nativeHeight < maxNativeHeight && nativeHeight >= MinimumHeight)
                        {
                            string str = string.Format("{0} * {1}", nativeWidth, nativeHeight);
                            if (!list.Contains(str))
                            {
                                list.Add(str);
                            }
                        }
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Uses the same two criteria as GetAvailableWindowSize, but scans from the end and returns
        /// the first match, which is the largest qualifying size. It returns "1600 * 900" when
        /// nothing qualifies or no resolutions are reported.
        /// </summary>
        public static string GetMaxAvailableResolution() 
        {
            string defaultResolution = string.Format("{0} * {1}", 1600, 900);
            if (Screen.resolutions.Length > 0)
            {
                int index = Screen.resolutions.Length - 1;
                int maxNativeWidth = Screen.resolutions[index].width;
                int maxNativeHeight = Screen.resolutions[index].height;
                for (int i = Screen.resolutions.Length - 1; i > 0; i--)
                {
                    int nativeWidth = Screen.resolutions[i].width;
                    int nativeHeight = Screen.resolutions[i].height;

                    if (nativeWidth / 16 == nativeHeight / 9 && nativeHeight < maxNativeHeight && nativeHeight >= MinimumHeight)
                    {
                        return string.Format("{0} * {1}", nativeWidth, nativeHeight);
                    }
                }

                for (int i = Screen.resolutions.Length - 1; i > 0; i--)
                {
                    int nativeWidth = Screen.resolutions[i].width;
                    int nativeHeight = nativeWidth / 16 * 9;
                    if (nativeWidth % 16 == 0 && nativeHeight < maxNativeHeight && nativeHeight >= MinimumHeight)
                    {
                        return string.Format("{0} * {1}", nativeWidth, nativeHeight);
                    }
                }
            }
       
            return defaultResolution;
        }

        /// <summary>
        /// Compares width, then height; if either exceeds the maximum, the whole maximum is
        /// returned. With max "1600 * 900", "1920 * 1080" and "1280 * 1024" both become "1600 *
        /// 900", while "1280 * 720" is returned unchanged.
        /// </summary>
        public static string ClampResolutionToScreen(string resolution) 
        {
            string maxResolution = GetMaxAvailableResolution();
            string[] maxSizes = maxResolution.Split('*');
            string[] sizes = resolution.Split('*');
            for (int i = 0; i < maxSizes.Length; i++) 
            {
                if (int.Parse(maxSizes[i]) < int.Parse(sizes[i])) 
                {
                    return maxResolution;
                }
            }
            return resolution;
        }
    }
}
