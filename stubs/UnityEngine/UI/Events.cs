// Stand-in for the Unity engine (not Unity's code): UnityEngine.Events. The persistent calls a
// prefab file sets (the inspector's wiring) run first, then the listeners added at run time, in
// order. A copy made by Instantiate gets the persistent calls, pointed at the copy's objects, and
// none of the run-time listeners (the engine does not copy them).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        private readonly List<Delegate> mListeners = new List<Delegate>();
        private readonly List<(Object target, MethodInfo method, bool dynamic, object argument)> mPersistent =
            new List<(Object, MethodInfo, bool, object)>();

        protected void Add(Delegate d) { if (d != null) mListeners.Add(d); }
        protected void Remove(Delegate d) { mListeners.Remove(d); }
        public void RemoveAllListeners() { mListeners.Clear(); }

        /// <summary>The type of the value the event passes, or null for none.</summary>
        internal Type ValueType
        {
            get
            {
                for (var t = GetType(); t != null; t = t.BaseType)
                    if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(UnityEvent<>)) return t.GetGenericArguments()[0];
                return null;
            }
        }

        /// <summary>A persistent call: the method on the target, given the event's value (dynamic)
        /// or the fixed argument (none when null).</summary>
        internal void AddPersistent(Object target, MethodInfo method, bool dynamic, object argument)
        {
            mPersistent.Add((target, method, dynamic, argument));
        }

        /// <summary>A new event of this kind with the persistent calls, their targets mapped.</summary>
        internal UnityEventBase CopyFor(Func<Object, Object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType());
            foreach (var p in mPersistent) copy.mPersistent.Add((map(p.target), p.method, p.dynamic, p.argument));
            return copy;
        }

        /// <summary>Runs the persistent calls whose target is alive, then each listener in the order
        /// they were added (a listener added or removed meanwhile counts from the next call).</summary>
        protected void Call(Action<Delegate> call, object value)
        {
            foreach (var p in mPersistent.ToArray())
            {
                if (p.target == null) continue;
                var args = p.dynamic ? new[] { value } : p.method.GetParameters().Length == 0 ? null : new[] { p.argument };
                try { p.method.Invoke(p.target, args); }
                catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
            foreach (var d in mListeners.ToArray()) call(d);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }
        public void Invoke() { Call(d => ((UnityAction)d)(), null); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }
        public void Invoke(T0 arg0) { Call(d => ((UnityAction<T0>)d)(arg0), arg0); }
    }
}
