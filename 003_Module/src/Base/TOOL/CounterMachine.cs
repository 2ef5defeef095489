using System;
using System.Collections.Generic;

namespace Base.TOOL
{
    /// <summary>
    /// Counters that run an action after a number of frames: each CustomUpdate (once a frame, from
    /// the app's root, on the main thread) counts one down. Counters may be made from any thread,
    /// so work from another thread can be handed to the main thread.
    /// </summary>
    public class CounterMachine : Singleton<CounterMachine>
    {
        private class Counter
        {
            public int Count;
            public Action Action;
        }

        private readonly List<Counter> mCounters = new List<Counter>();

        public void CreateCounter(int count, Action action)
        {
            lock (mCounters)
            {
                mCounters.Add(new Counter { Count = count, Action = action });
            }
        }

        public void CustomUpdate()
        {
            var due = new List<Counter>();
            lock (mCounters)
            {
                foreach (var counter in mCounters)
                {
                    if (--counter.Count <= 0)
                    {
                        due.Add(counter);
                    }
                }
                mCounters.RemoveAll(due.Contains);
            }
            foreach (var counter in due)
            {
                counter.Action?.Invoke();
            }
        }
    }
}
