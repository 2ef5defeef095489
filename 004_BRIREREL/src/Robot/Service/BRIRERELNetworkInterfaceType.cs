/*
 * Numbers the kinds of network interface: unknown, wireless and Ethernet.
 */
namespace BRIREREL.Robot.Service
{
    public enum BRIRERELNetworkInterfaceType
    {
        Unknown = 0,
        Wireless = 1,
        Ethernet = 2
    }
}
