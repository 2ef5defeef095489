using System;
using UnityEngine;

namespace COMMON
{
    /// <summary>One message for the toast view (Module.Toast.View.ViewToast).</summary>
    public class ToastEntity
    {
        public string content;
        public ToastIconType iconType;
        /// <summary>A resident (pinned) message stays until cleared; its content is a language key.</summary>
        public bool isResident;
        /// <summary>Hides the resident message before this one shows.</summary>
        public bool isHide;
    }

    /// <summary>
    /// Short messages shown by the toast view, opened (MT_Toast) when it is not there. While
    /// ToastAction is set (the LAB web page shows its own toasts), MakeMessage hands the message
    /// to it instead; MakeDirectMessage always uses the view.
    /// </summary>
    public static class Toast
    {
        public static Action<string, ToastSheme> ToastAction;

        public static void MakeMessage(string content, ToastSheme sheme)
        {
            if (ToastAction != null)
            {
                ToastAction(content, sheme);
                return;
            }
            MakeDirectMessage(content, sheme);
        }

        public static void MakeDirectMessage(string content, ToastSheme sheme)
        {
            Show(new ToastEntity { content = content, iconType = IconOf(sheme) });
        }

        /// <summary>Pins the text of a language key until ClearCurrentResidentMessage.</summary>
        public static void MakeResidentMessage(string key)
        {
            Show(new ToastEntity { content = key, iconType = ToastIconType.Warning, isResident = true });
        }

        public static void HideResidentMessage(bool hide)
        {
            EventMachine.SendEvent(ToastEvent.HideResidentToast, hide);
        }

        public static void ClearCurrentResidentMessage()
        {
            EventMachine.SendEvent(ToastEvent.ClearResidentToast);
        }

        private static void Show(ToastEntity entity)
        {
            if (GameObject.Find("ViewToast") == null)
            {
                EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_Toast);
            }
            EventMachine.SendEvent(CommonEventID.Event_UIView_Toast, entity);
        }

        private static ToastIconType IconOf(ToastSheme sheme)
        {
            switch (sheme)
            {
                case ToastSheme.Sucess:
                    return ToastIconType.Sucess;
                case ToastSheme.Warning:
                    return ToastIconType.Warning;
                case ToastSheme.Error:
                    return ToastIconType.Error;
                default:
                    return ToastIconType.None;
            }
        }
    }
}
