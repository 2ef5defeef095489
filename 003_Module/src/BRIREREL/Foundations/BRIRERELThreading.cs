using System;
using System.Collections.Concurrent;

namespace BRIREREL.Foundations
{
    /// <summary>
    /// Runs work handed in from any thread (native callbacks, sockets) on the main thread, in
    /// the order it came, once a frame.
    /// </summary>
    public class BRIRERELThreading : MonoSingleton<BRIRERELThreading>
    {
        private readonly ConcurrentQueue<Action> mActions = new ConcurrentQueue<Action>();

        public void DispatchOnMainThread(Action action)
        {
            if (action != null)
            {
                mActions.Enqueue(action);
            }
        }

        private void Update()
        {
            int count = mActions.Count;
            while (count-- > 0 && mActions.TryDequeue(out var action))
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogException(e);
                }
            }
        }
    }
}
