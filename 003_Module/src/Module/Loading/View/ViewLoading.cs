/*
 * Drives a loading screen: a state machine plays intro animations, then waits until progress
 * reaches 1 and fades the view out before asking for it to close. Progress and the tip choice both
 * arrive through the loading event. Its first argument is either a progress value or a negative
 * flag asking for a random tip keyed by module type. Update ticks the state machine and eases the
 * slider toward the latest progress. The view also moves itself to the top whenever another view
 * opens.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using COMMON;

namespace UI
{
    public class ViewLoading : UIView
    {
        private enum State
        {
            Init,       // 初始化
            Wait,       // 等待加载
            End,        // 加载结束
        };

        /// <summary>
        /// Holds the three states, and each state class reaches back into this view through its
        /// root argument.
        /// </summary>
        Base.TOOL.StateMachine<ViewLoading> mStateMachine;
        /// <summary>
        /// Stays null until StateInit.Enter finds it, which is why Update checks it before use.
        /// </summary>
        Slider mSlider;
        float mProgress = 0;
        public float Progress { get { return mProgress; } set { mProgress = value; } }
        /// <summary>
        /// Any value of 1 or more counts as finished, and StateWait polls this every frame.
        /// </summary>
        bool IsEnd { get { return mProgress >= 1; } }

        #region 生命周期

        void Awake()
        {
            // Both handlers are removed in OnDestroy, and the registrations must stay paired so
            // that no callback reaches a destroyed view.
            EventMachine.Register(CommonEventID.Event_UIView_Loading, OnUIViewLoading);
            EventMachine.Register(CommonEventID.Event_UIView_Open, OnCreateUIView);

            mStateMachine = new Base.TOOL.StateMachine<ViewLoading>(this);
            mStateMachine.Add(State.Init, new StateInit());
            mStateMachine.Add(State.Wait, new StateWait());
            mStateMachine.Add(State.End, new StateEnd());

            // Init is the starting state, and its Enter sets up animations and then switches to
            // Wait.
            mStateMachine.SetCurrentState(State.Init);
        }

        void OnDestroy()
        {
            EventMachine.Unregister(CommonEventID.Event_UIView_Loading, OnUIViewLoading);
            EventMachine.Unregister(CommonEventID.Event_UIView_Open, OnCreateUIView);
        }

        void Update()
        {
            mStateMachine.Update();
            if(mSlider != null)
                mSlider.value = Mathf.Lerp(mSlider.value, mProgress, Time.deltaTime * 10);
        }
        

        #endregion




        #region 事件

        void OnUIViewLoading(params object[] args)
        {
            // A non-negative first argument is a progress update and ends the handler, while a
            // negative one means the second argument is a module type used to pick a tip.
            float progress = (float)args[0];
            if (progress >= 0)
            {
                mProgress = progress;
                return;
            }
            string key = "";
            int keyindex = 1;
            ModuleType type = (ModuleType)args[1];
            switch (type)
            {
                case ModuleType.MT_Menu:
                case ModuleType.MT_LoginAndRegister:
                case ModuleType.MT_Drama:
                case ModuleType.MT_MediaLibrary:
                case ModuleType.MT_DeviceActivation:
                case ModuleType.MT_FPVTool:
                case ModuleType.MT_FirmwareUpgrade:
                    // Unity's integer Random.Range excludes its upper bound, so this yields 1 or
                    // 2.
                    keyindex = Random.Range(1, 3);
                    key = "loading_tip_default_" + keyindex;
                    break;
                case ModuleType.MT_SinglePlayer:
                    // Yields 1 through 9, so single-player tips have nine variants.
                    keyindex = Random.Range(1, 10);
                    key = "loading_tip_single_" + keyindex;
                    break;
                case ModuleType.MT_Battle:
                    keyindex = Random.Range(1, 3);
                    key = "loading_tip_battle_" + keyindex;
                    break;
                case ModuleType.MT_LAB:
                    keyindex = Random.Range(1, 3);
                    key = "loading_tip_lab_" + keyindex;
                    break;
                // Unknown types leave key empty, so no tip is shown below.
                default:
                    Debug.LogWarning("ViewLoading: Not Supported ModuleType:" + type);
                    break;
            }

            if (!string.IsNullOrEmpty(key))
            {
                // The localized text takes the key, and the Tip group then fades in over 0.3
                // seconds.
                transform.Find("Tip/TipTitle/TipContent").GetComponent<TextLanguages>().Key = key;
                transform.Find("Tip").GetComponent<CanvasGroup>().DOFade(1f, 0.3f);
            }
        }

        void OnCreateUIView(params object[] args)
        {
            // Moving to the last sibling makes this view draw above any view opened after it.
            transform.SetAsLastSibling();
        }

        #endregion

        #region 状态机

        private class StateInit : Base.TOOL.State<ViewLoading>
        {
            public override void Enter(ViewLoading root)
            {
                // These tweens loop forever: the text pulses toward alpha 0.4 and back, and the
                // icon spins once every 2.4 seconds.
                root.transform.Find("LoadingText").GetComponent<Text>().DOFade(0.4f, 0.5f).SetLoops(-1, LoopType.Yoyo);
                root.mSlider = root.transform.Find("Slider").GetComponent<Slider>();
                root.transform.Find("LoadingIcon").DORotate(-Vector3.forward * 360, 2.4f, RotateMode.FastBeyond360).SetLoops(-1).SetEase(Ease.Linear);

                // Sets how many background images can be chosen: 5 for one product type and 3 for
                // all others.
                int num = BRIREREL.ProductIdentifyManager.defaultManager().ProductType == BRIREREL.BRIRERELProductType.Air3S ? 5 : 3;
                // The upper bound is exclusive, so with num 3 the index runs 0 to 3, which covers
                // loading_bg_0 through loading_bg_3.
                int index = Random.Range(0, num + 1); 
                root.transform.Find("Background").GetComponent<Image>().DOColor(new Color(1, 1, 1, 1), 0.3f);
                root.transform.Find("Gird").GetComponent<Image>().DOColor(new Color(1, 1, 1, 1), 0.3f);
                Image img = root.transform.Find("Image").GetComponent<Image>();
                img.sprite = Resources.Load<Sprite>("LoadingImages/loading_bg_" + index);
                img.DOColor(new Color(0.8f, 0.8f, 0.8f, 1), 0.3f);

                // Setup runs once, and control then passes to Wait.
                root.mStateMachine.ChangeState(State.Wait);
            }
        }

        private class StateWait : Base.TOOL.State<ViewLoading>
        {
            public override void Execute(ViewLoading root)
            {
                // Only the progress value can move the view on to End.
                if (root.IsEnd)
                    root.mStateMachine.ChangeState(State.End);
            }
        }

        private class StateEnd : Base.TOOL.State<ViewLoading>
        {
            public override void Enter(ViewLoading root)
            {
                CanvasGroup cg = root.GetComponent<CanvasGroup>();
                // Alpha is reset to 1 so the fade always starts from fully visible.
                cg.alpha = 1f;
                // Waits 1 second, fades over 0.5 seconds, and then sends the close event for the
                // loading view.
                cg.DOFade(0, 0.5f).SetDelay(1f).OnComplete(() =>
                {
                    EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_Loading);
                });
            }
        }
        #endregion
    }
}
