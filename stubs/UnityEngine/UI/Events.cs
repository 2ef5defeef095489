// Stand-in for the Unity engine (not Unity's code): UnityEngine.Events. Listeners added at run
// time, called in order when the event is invoked. A copy made by Instantiate gets its own events
// with no listeners (the engine does not copy them).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        private readonly List<Delegate> mListeners = new List<Delegate>();

        protected void Add(Delegate d) { if (d != null) mListeners.Add(d); }
        protected void Remove(Delegate d) { mListeners.Remove(d); }
        public void RemoveAllListeners() { mListeners.Clear(); }

        /// <summary>Calls each listener in the order they were added (a listener added or removed
        /// meanwhile counts from the next call).</summary>
        protected void Call(Action<Delegate> call)
        {
            foreach (var d in mListeners.ToArray()) call(d);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }
        public void Invoke() { Call(d => ((UnityAction)d)()); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }
        public void Invoke(T0 arg0) { Call(d => ((UnityAction<T0>)d)(arg0)); }
    }
}
