/*
 * Shows a waiting indicator whose Image spins without end. It moves itself to the last sibling
 * whenever any view opens, so it stays on top. It takes new text or hides through
 * Event_UIView_Watting, and asks to close itself on each logic state entry.
 */
using Base;
using Base.TOOL;
using COMMON;
using DG.Tweening;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class ViewWaitting : UIView
    {
        void Awake()
        {
            EventMachine.Register(CommonEventID.Event_UIView_Open, OnCreateUIView);
            EventMachine.Register(CommonEventID.Event_UIView_Watting, OnSetWaittingInfo);
            EventMachine.Register(CommonEventID.Event_Logic_StateEnter, OnLogicStateChange);
        }
        void OnDestroy()
        {
            EventMachine.Unregister(CommonEventID.Event_UIView_Open, OnCreateUIView);
            EventMachine.Unregister(CommonEventID.Event_UIView_Watting, OnSetWaittingInfo);
            EventMachine.Unregister(CommonEventID.Event_Logic_StateEnter, OnLogicStateChange);
        }
        // Start is called before the first frame update
        void Start()
        {
            // One full turn each second; a loop count of -1 makes DOTween repeat it forever.
            transform.Find("Image").DORotate(Vector3.forward * 360, 1, RotateMode.FastBeyond360)
           .SetLoops(-1);
        }

        void OnCreateUIView(params object[] args)
        {
            transform.SetAsLastSibling();
        }

        void OnSetWaittingInfo(params object[] args)
        {
            // No args hides the view through alpha 0 while it stays open; one arg sets the text,
            // and more args are ignored.
            if (args.Length == 0)
                this.GetComponent<CanvasGroup>().alpha = 0;
            else if (args.Length == 1)
            {
                transform.Find("Text").GetComponent<Text>().text = (string)args[0];
            }
        }

        void OnLogicStateChange(params object[] args)
        {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_Waitting);
        }

    }
}
