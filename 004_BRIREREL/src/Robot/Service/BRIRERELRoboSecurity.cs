/*
 * Gets a security key string for a key-chain index: the index becomes the Security event's
 * subtype, and the bridge fills and returns the reply synchronously.
 */
namespace BRIREREL.Robot.Service
{
    public class BRIRERELRoboSecurity
    {
        public static string GetSecurityKeyByKeyChainIndex(BRIRERELKeyChainIndex index)
        {
            var e = new Robot.Service.Internal.BRIRERELUnityEvent(Robot.Service.Internal.BRIRERELUnityEventType.Security, (uint)index);
            return Robot.Service.Internal.BRIRERELUnityBridge.Instance().GetStringValueWithEvent(e);
        }
    }
}
