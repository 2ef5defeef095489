/*
 * Drives an auto-follow overlay through a state machine keyed by the nested State enum. Start
 * enters Search, announces that the overlay is open, and listens for robot follow-state changes
 * and close requests. Every state request goes through OnAutoFollowStateChange, which drops
 * repeats and passes the rest to the state machine. Each state class toggles child objects and
 * resizes the shared joystick. OnDestroy undoes this: it announces closing, unregisters both
 * handlers, and forces None.
 */
using Base.TOOL;
using COMMON;
using Element.S1;
using UnityEngine;
using UnityEngine.UI;

namespace Module.SinglePlayer.View
{
    public class ViewVisionFollow : MonoBehaviour
    {
        /// <summary>
        /// Last requested state, used only to drop repeat requests; starting at None lets the first
        /// Search request through.
        /// </summary>
        private State mState = State.None;
        private IStateMachine<ViewVisionFollow, State> mStateMachine;

        private void Start()
        {
            mStateMachine = new IStateMachine<ViewVisionFollow, State>(this);
            // Must come after the machine is built, because the handler calls ChangeState on it.
            OnAutoFollowStateChange(State.Search);
            EventMachine.SendEvent(SPEventID.Event_UI2AutoFollow,true);

            EventMachine.Register(SPEventID.Event_RobotAutoFollowStateChange, OnAutoFollowStateChange);
            EventMachine.Register(SPEventID.Event_CloseAutoFollow, OnCloseAutoFollow);
        }

        /// <summary>
        /// Scales the panel to 70% of the FPV size, e.g. (1000, 600) becomes (700, 420).
        /// </summary>
        void SetFPVSize(bool isFullDisplay)
        {
            transform.Find("ViewFollow/AutoFollowPanel").GetComponent<RectTransform>().sizeDelta = Common.GetFPVSize(isFullDisplay) * 0.7f;
        }

        private void OnDestroy()
        {
            EventMachine.SendEvent(SPEventID.Event_UI2AutoFollow,false);
            EventMachine.Unregister(SPEventID.Event_RobotAutoFollowStateChange, OnAutoFollowStateChange);
            EventMachine.Unregister(SPEventID.Event_CloseAutoFollow, OnCloseAutoFollow);

            // Runs after unregistering, so no incoming event can switch the state back away from
            // None.
            OnAutoFollowStateChange(State.None);
        }

        enum State
        {
            None,
            Search,
            LockTarget,
            FollowTarget,
        }

        class StateNone : IState<ViewVisionFollow>
        {
            public override void Enter()
            {
                // Hides the overlay and restores the joystick to its full (1, 1, 1, 1) size.
                Root.gameObject.SetActive(false);
                U3DSingleton<S1_Joystick>.Instance.JoystickSize = new Vector4(1, 1, 1, 1);
                EventMachine.SendEvent(CommonEventID.Event_RobotLockGun, false);
            }

            public override void Exit()
            {
                // Leaving None re-shows the overlay before any other state's Enter changes its
                // children.
                Root.gameObject.SetActive(true);

                EventMachine.SendEvent(CommonEventID.Event_RobotLockGun, true);
            }
        }

        class StateSearch : IState<ViewVisionFollow>
        {
            public override void Enter()
            {
                Root.transform.Find("Toast1").gameObject.SetActive(true);
                Root.transform.Find("Toast2").gameObject.SetActive(false);
                Root.transform.Find("AutoFollowPanel").gameObject.SetActive(true);
                Root.transform.Find("ViewFollow").gameObject.SetActive(true);
                U3DSingleton<S1_Joystick>.Instance.JoystickSize = new Vector4(0.5f, 0.5f, 0.5f, 0.5f);
            }
        }

        class StateLockTarget : IState<ViewVisionFollow>
        {
            public override void Enter()
            {
                Root.transform.Find("Toast1").gameObject.SetActive(false);
                Root.transform.Find("Toast2").gameObject.SetActive(true);
                Root.transform.Find("AutoFollowPanel").gameObject.SetActive(false);
                Root.transform.Find("ViewFollow").gameObject.SetActive(false);
                U3DSingleton<S1_Joystick>.Instance.JoystickSize = new Vector4(0.5f, 0.5f, 0.5f, 0.5f);
            }
        }

        class StateFollowTarget : IState<ViewVisionFollow>
        {
            private int countdown = 0;
            public override void Enter()
            {
                Root.transform.Find("Toast1").gameObject.SetActive(false);
                Root.transform.Find("Toast2").gameObject.SetActive(false);
                Root.transform.Find("ViewFollow").gameObject.SetActive(false);
                Root.transform.Find("AutoFollowPanel").gameObject.SetActive(false);
                // Keeps only the x component at 0.5 and zeroes the other three.
                U3DSingleton<S1_Joystick>.Instance.JoystickSize = new Vector4(0.5f, 0, 0, 0);
                // Registered on entry and removed in Exit, so joystick input is handled only while
                // following.
                EventMachine.Register(ElementEventID.Event_JoystickValue, OnJoystick);
            }

            public override void Exit()
            {
                EventMachine.Unregister(ElementEventID.Event_JoystickValue, OnJoystick);
            }

            void OnJoystick(params object[] args)
            {
                // Cycles 0→1→2→0, so starting at 0 the third, sixth and later every-third events
                // reach the send below.
                countdown = (countdown == 2) ? 0 : countdown + 1; // 接受到指令间隔大于3次循环发送摄像头控制

                if (countdown == 0)
                {
                    // Sends the y value read from the joystick singleton; the event arguments are
                    // ignored.
                    EventMachine.SendEvent(SPEventID.Event_UIVisionDistance,
                        U3DSingleton<S1_Joystick>.Instance.JoystickValue.y);
                }
            }
        }

        private void OnAutoFollowStateChange(params object[] args)
        {
            // args[0] must be a State, or the cast throws; a repeated state returns early so Enter
            // and Exit do not rerun.
            if (this.mState == (State)args[0]) return;
            this.mState = (State)args[0];
            this.mStateMachine.ChangeState(this.mState);
        }

        /// <summary>
        /// Adapter matching the event handler signature; it ignores the arguments.
        /// </summary>
        void OnCloseAutoFollow(params object[] args)
        {
            OnCloseAutoFollow();
        }

        public void OnCloseAutoFollow()
        {
            // Destroying the object triggers OnDestroy, which performs the cleanup.
            Destroy(gameObject);
        }
    }
}
