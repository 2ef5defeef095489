using System;
using System.Collections.Generic;

namespace Base.TOOL
{
    /// <summary>
    /// One state of a StateMachine&lt;T&gt;; each step is given the machine's owner.
    /// </summary>
    public abstract class State<T>
    {
        public virtual void Enter(T owner) { }

        public virtual void Execute(T owner) { }

        public virtual void Exit(T owner) { }
    }

    /// <summary>
    /// States are added under enum keys. One state is current (entered by SetCurrentState or
    /// ChangeState, executed by every Update); global states run on top of it until removed.
    /// </summary>
    public class StateMachine<T>
    {
        private readonly T mOwner;
        private readonly Dictionary<Enum, State<T>> mStates = new Dictionary<Enum, State<T>>();
        private readonly List<State<T>> mGlobalStates = new List<State<T>>();
        private State<T> mCurrentState;
        private Enum mCurrentKey;

        public StateMachine(T owner)
        {
            mOwner = owner;
        }

        public void Add(Enum key, State<T> state)
        {
            mStates[key] = state;
        }

        public void Add<S>(Enum key) where S : State<T>, new()
        {
            Add(key, new S());
        }

        public State<T> Get(Enum key)
        {
            State<T> state;
            mStates.TryGetValue(key, out state);
            return state;
        }

        public Enum CurrentStateKey()
        {
            return mCurrentKey;
        }

        /// <summary>Makes the state current and enters it; the state before is not exited.</summary>
        public void SetCurrentState(Enum key)
        {
            mCurrentKey = key;
            mCurrentState = Get(key);
            if (mCurrentState != null)
            {
                mCurrentState.Enter(mOwner);
            }
        }

        /// <summary>Exits the current state and enters the one under key (also when it is the same).</summary>
        public void ChangeState(Enum key)
        {
            if (mCurrentState != null)
            {
                mCurrentState.Exit(mOwner);
            }
            SetCurrentState(key);
        }

        public void Update()
        {
            for (int i = 0; i < mGlobalStates.Count; i++)
            {
                mGlobalStates[i].Execute(mOwner);
            }
            if (mCurrentState != null)
            {
                mCurrentState.Execute(mOwner);
            }
        }

        public void SetGlobalState(Enum key)
        {
            var state = Get(key);
            if (state != null && !mGlobalStates.Contains(state))
            {
                mGlobalStates.Add(state);
                state.Enter(mOwner);
            }
        }

        public void RemoveGlobalState(State<T> state)
        {
            if (mGlobalStates.Remove(state))
            {
                state.Exit(mOwner);
            }
        }

        public bool IsGlobalStateActive(Enum key)
        {
            var state = Get(key);
            return state != null && mGlobalStates.Contains(state);
        }

        /// <summary>Exits the global states and the current state; the machine is left without one.</summary>
        public void End()
        {
            while (mGlobalStates.Count > 0)
            {
                RemoveGlobalState(mGlobalStates[mGlobalStates.Count - 1]);
            }
            if (mCurrentState != null)
            {
                var state = mCurrentState;
                mCurrentState = null;
                state.Exit(mOwner);
            }
        }
    }
}
