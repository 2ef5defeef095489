using System;
using System.Collections.Generic;
using System.Reflection;

namespace Base.TOOL
{
    /// <summary>
    /// One state of an IStateMachine; Root is the machine's owner.
    /// </summary>
    public abstract class IState<T>
    {
        public T Root { get; internal set; }

        public virtual void Enter() { }

        public virtual void Execute() { }

        public virtual void Exit() { }
    }

    /// <summary>
    /// A state machine whose states are the owner's nested classes named "State" + the name of
    /// each K value (State.Standy -> StateStandy). It starts in K's first value, entered.
    /// </summary>
    public class IStateMachine<T, K> where K : struct, Enum
    {
        private readonly Dictionary<K, IState<T>> mStates = new Dictionary<K, IState<T>>();
        private IState<T> mCurrentState;
        private K mCurrentKey;

        public IStateMachine(T root)
        {
            var keys = (K[])Enum.GetValues(typeof(K));
            foreach (K key in keys)
            {
                var type = typeof(T).GetNestedType("State" + key, BindingFlags.Public | BindingFlags.NonPublic);
                if (type == null)
                {
                    continue;
                }
                var state = (IState<T>)Activator.CreateInstance(type, true);
                state.Root = root;
                mStates[key] = state;
            }
            if (keys.Length > 0)
            {
                mCurrentKey = keys[0];
                mStates.TryGetValue(mCurrentKey, out mCurrentState);
                if (mCurrentState != null)
                {
                    mCurrentState.Enter();
                }
            }
        }

        public K CurrentStateKey()
        {
            return mCurrentKey;
        }

        /// <summary>Exits the current state and enters the one under key (also when it is the same).</summary>
        public void ChangeState(K key)
        {
            if (mCurrentState != null)
            {
                mCurrentState.Exit();
            }
            mCurrentKey = key;
            mStates.TryGetValue(key, out mCurrentState);
            if (mCurrentState != null)
            {
                mCurrentState.Enter();
            }
        }

        public void Update()
        {
            if (mCurrentState != null)
            {
                mCurrentState.Execute();
            }
        }
    }
}
