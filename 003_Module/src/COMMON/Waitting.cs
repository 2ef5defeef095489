using UnityEngine;

namespace COMMON
{
    /// <summary>
    /// The waiting overlay (Module.Waitting.View.ViewWaitting), opened and closed as MT_Waitting.
    /// Value tells and sets whether it shows.
    /// </summary>
    public static class Waitting
    {
        public static bool Value
        {
            get { return GameObject.Find("ViewWaitting") != null; }
            set
            {
                if (value)
                {
                    ShowWaitting();
                }
                else
                {
                    CloseWitting();
                }
            }
        }

        /// <summary>Shows the overlay, with a message when one is given.</summary>
        public static void ShowWaitting(string info = null)
        {
            if (!Value)
            {
                EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_Waitting);
            }
            if (info != null)
            {
                EventMachine.SendEvent(CommonEventID.Event_UIView_Watting, info);
            }
        }

        public static void CloseWitting()
        {
            if (Value)
            {
                EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_Waitting);
            }
        }
    }
}
