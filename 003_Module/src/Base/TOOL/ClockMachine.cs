using System;
using System.Collections.Generic;

namespace Base.TOOL
{
    /// <summary>
    /// Clocks that run an action once after a delay, or again every interval until destroyed.
    /// The app's root drives them each frame: CustomUpdate with the game time passed, and
    /// RealTimeUpdate with the unscaled time for the clocks made with realTime. A clock made under
    /// a key can be destroyed by it; making one under a key in use replaces the old one.
    /// </summary>
    public class ClockMachine : Singleton<ClockMachine>
    {
        private class Clock
        {
            public string Key;
            public float Duration;
            public float Remaining;
            public bool Loop;
            public bool RealTime;
            public Action Action;
        }

        private readonly List<Clock> mClocks = new List<Clock>();

        public void CreateClock(float duration, Action action, bool realTime = false)
        {
            Add(null, duration, action, false, realTime);
        }

        public void CreateClock(string key, float duration, Action action, bool realTime = false)
        {
            Add(key, duration, action, false, realTime);
        }

        public void CreateLoopClock(string key, float duration, Action action, bool realTime = false)
        {
            Add(key, duration, action, true, realTime);
        }

        public void DestroyClock(string key)
        {
            mClocks.RemoveAll(c => c.Key == key);
        }

        public void CustomUpdate(float deltaTime)
        {
            Tick(deltaTime, false);
        }

        public void RealTimeUpdate(float unscaledDeltaTime)
        {
            Tick(unscaledDeltaTime, true);
        }

        private void Add(string key, float duration, Action action, bool loop, bool realTime)
        {
            if (key != null)
            {
                DestroyClock(key);
            }
            mClocks.Add(new Clock { Key = key, Duration = duration, Remaining = duration, Loop = loop, RealTime = realTime, Action = action });
        }

        private void Tick(float deltaTime, bool realTime)
        {
            // A snapshot, so actions may make or destroy clocks while the clocks are walked.
            foreach (var clock in mClocks.ToArray())
            {
                if (clock.RealTime != realTime || !mClocks.Contains(clock))
                {
                    continue;
                }
                clock.Remaining -= deltaTime;
                if (clock.Remaining > 0f)
                {
                    continue;
                }
                if (clock.Loop)
                {
                    clock.Remaining += clock.Duration;
                }
                else
                {
                    mClocks.Remove(clock);
                }
                clock.Action?.Invoke();
            }
        }
    }
}
