using UnityEngine;

namespace COMMON
{
    /// <summary>
    /// The loading screen (UI.ViewLoading), opened as MT_Loading. It closes itself
    /// once its progress reaches 1.
    /// </summary>
    public static class Loading
    {
        public static bool Enable
        {
            get { return GameObject.Find("ViewLoading") != null; }
            set
            {
                if (value && !Enable)
                {
                    EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_Loading);
                }
                else if (!value && Enable)
                {
                    EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_Loading);
                }
            }
        }

        /// <summary>Progress from 0 to 1.</summary>
        public static void SetValue(float progress)
        {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Loading, progress);
        }

        /// <summary>Shows a tip for the module being loaded.</summary>
        public static void SetTipInfo(ModuleType type)
        {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Loading, -1f, type);
        }
    }
}
