using System;
using System.Collections.Generic;
using UnityEngine;

namespace COMMON
{
    /// <summary>
    /// Prompt dialogs (Module.InfoShow.View.ViewInfoShow). They stack on a prompt layer under the
    /// UI root: each is the view MT_InfoShow opened under the layer, numbered by
    /// CurrentInfoShowID (-1 while none is open), and filled by the Event_UIView_InfoShow that
    /// carries its number. ClosePrompt removes the layer with every prompt on it.
    /// </summary>
    public static class InfoShow
    {
        private const string kLayerName = "InfoShowLayer";
        private static GameObject sLayer;
        private static int sOpened;

        public static int CurrentInfoShowID = -1;

        /// <summary>A notice with one button.</summary>
        public static void ShowPrompt(string info, Action action = null, string title = "", string okText = "")
        {
            int id = Open();
            EventMachine.SendEvent(CommonEventID.Event_UIView_InfoShow, PromptType.Normal, info, action, title ?? "", okText ?? "", id);
        }

        /// <summary>A question with an OK and a cancel button.</summary>
        public static void ShowSelectPrompt(string info, Action ok = null, Action cancel = null, string title = "", string cancelText = "", string okText = "")
        {
            int id = Open();
            EventMachine.SendEvent(CommonEventID.Event_UIView_InfoShow, PromptType.Select, info, ok, cancel, title ?? "", cancelText ?? "", okText ?? "", id);
        }

        /// <summary>A list to pick one line from; row is the line picked at first.</summary>
        public static void ShowMultiSelectPrompt(List<string> list, int row, Action<int> ok, Action cancel = null, string title = "", string cancelText = null, string okText = null)
        {
            int id = Open();
            EventMachine.SendEvent(CommonEventID.Event_UIView_InfoShow, PromptType.MultiSelect, list, row, ok, cancel, title ?? "",
                cancelText ?? Languages.GetTextByKey("common_cancel"), okText ?? Languages.GetTextByKey("common_confirm"), id);
        }

        /// <summary>Closes every prompt: each open is paired with a close event (the menu counts
        /// them), then the layer goes.</summary>
        public static void ClosePrompt()
        {
            CurrentInfoShowID = -1;
            if (sLayer != null)
            {
                for (; sOpened > 0; sOpened--)
                {
                    EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_InfoShow, sLayer);
                }
                UnityEngine.Object.Destroy(sLayer);
                sLayer = null;
            }
        }

        private static int Open()
        {
            if (sLayer == null)
            {
                var root = GameObject.Find("UIViewRoot");
                sLayer = new GameObject(kLayerName);
                if (root != null)
                {
                    sLayer.transform.SetParent(root.transform, false);
                }
            }
            sLayer.transform.SetAsLastSibling();
            CurrentInfoShowID++;
            sOpened++;
            EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_InfoShow, sLayer);
            return CurrentInfoShowID;
        }
    }
}
