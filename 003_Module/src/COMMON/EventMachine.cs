/*
 * Gives one lazily created event machine shared through It, plus static shortcuts that forward
 * registration, removal and sending to it.
 */
using Base.TOOL;
using System;
using System.Collections.Generic;
namespace COMMON
{
    public class EventMachine : BaseEventMachine
    {
        private static EventMachine gInstance;
        public static EventMachine It
        {
            get
            {
                if (gInstance == null)
                {
                    gInstance = new EventMachine();
                }
                return gInstance;
            }
        }

        public static void SetNull()
        {
            // The next access to It builds a new instance, so handlers registered on the old one
            // are no longer reached.
            gInstance = null;
        }

        public static void Register(Enum key, OnEvent function)
        {
            It.Add(key, function);
        }

        public static void Unregister(Enum key, OnEvent function)
        {
            It.Remove(key, function);
        }

        public static void SendEvent(Enum key, params object[] args)
        {
            It.Send(key, args);
        }
    }
}
