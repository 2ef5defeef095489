/*
 * Names the app setting pages that can be opened; Wifi is 1 and AppDetailSetting is 2.
 */
using UnityEngine;
using Object = UnityEngine.Object;

namespace BRIREREL
{
    public enum BRIRERELOpenAppSettingPage
    {
        Wifi = 1,
        AppDetailSetting,
    }
}
