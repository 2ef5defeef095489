using System;
using System.Collections.Generic;

namespace Base.TOOL
{
    /// <summary>
    /// Handlers registered under enum keys; Send calls every handler of the key with the
    /// arguments, in the order they were added. A handler may add or remove handlers while it
    /// runs; that takes effect from the next Send.
    /// </summary>
    public class BaseEventMachine
    {
        public delegate void OnEvent(params object[] args);

        private readonly Dictionary<Enum, OnEvent> mEvents = new Dictionary<Enum, OnEvent>();

        public void Add(Enum key, OnEvent function)
        {
            OnEvent handlers;
            mEvents.TryGetValue(key, out handlers);
            mEvents[key] = handlers + function;
        }

        public void Remove(Enum key, OnEvent function)
        {
            OnEvent handlers;
            if (mEvents.TryGetValue(key, out handlers))
            {
                handlers -= function;
                if (handlers == null)
                {
                    mEvents.Remove(key);
                }
                else
                {
                    mEvents[key] = handlers;
                }
            }
        }

        public void Send(Enum key, params object[] args)
        {
            OnEvent handlers;
            if (mEvents.TryGetValue(key, out handlers))
            {
                handlers(args);
            }
        }
    }
}
