using System;

namespace ValnoRex
{
    /// <summary>
    /// Static entry to the app's main-thread dispatcher, BRIREREL.Foundations.BRIRERELThreading.
    /// Initialize makes the dispatcher on the main thread, so work can then be handed to it from
    /// any thread.
    /// </summary>
    public static class BRIRERELThreading
    {
        public static void Initialize()
        {
            _ = BRIREREL.Foundations.BRIRERELThreading.Instance;
        }

        public static void DispatchOnMainThread(Action action)
        {
            BRIREREL.Foundations.BRIRERELThreading.Instance.DispatchOnMainThread(action);
        }
    }
}
