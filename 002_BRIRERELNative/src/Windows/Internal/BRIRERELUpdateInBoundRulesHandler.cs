using System;
using AOT;

namespace BRIREREL.Native.Windows.Internal
{
    /// <summary>
    /// One-shot shared completion for the firewall-rule update. The message goes to subscribers
    /// without change.
    /// </summary>
    public static class BRIRERELUpdateInBoundRulesHandler
    {
        public static Action<BRIRERELNativeResult, string> Handler;

        [MonoPInvokeCallback(typeof(BRIRERELWindowsNativeCallback))]
        public static void OnUpdateInBoundRulesCompletion(int status, string msg)
        {
            Handler?.Invoke((BRIRERELNativeResult) status, msg);
            if (Handler != null)
            {
                // The snapshot lets handlers be removed while iterating. Removal happens after
                // invocation, so a handler added during the callback is removed too.
                foreach (Action<BRIRERELNativeResult, string> handler in Handler.GetInvocationList())
                {
                    Handler -= handler;
                }
            }
        }
    }
}
