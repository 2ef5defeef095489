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
            Action<BRIRERELNativeResult, string> current = Handler;
            if (current != null)
            {
                // The snapshot lets handlers be removed while iterating. Removal happens before
                // invocation, so a handler added during the callback stays.
                foreach (Action<BRIRERELNativeResult, string> handler in current.GetInvocationList())
                {
                    Handler -= handler;
                }
            }
            current?.Invoke((BRIRERELNativeResult) status, msg);
        }
    }
}
