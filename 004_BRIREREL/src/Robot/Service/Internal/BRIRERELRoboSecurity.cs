/*
 * Same lookup inside the internal namespace: the index is sent as the Security event's subtype and
 * the string is read back through the bridge buffer.
 */
namespace BRIREREL.Robot.Service.Internal
{
    public class BRIRERELRoboSecurity
    {
        public static string GetSecurityKeyByKeyChainIndex(BRIRERELKeyChainIndex index)
        {
            var e = new BRIRERELUnityEvent(BRIRERELUnityEventType.Security, (uint)index);
            return BRIRERELUnityBridge.Instance().GetStringValueWithEvent(e);
        }
    }
}
