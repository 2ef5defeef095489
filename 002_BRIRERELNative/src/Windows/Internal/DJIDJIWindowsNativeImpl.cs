/*
 * Native callback signature pairing an integer status with a message.
 */
namespace BRIREREL.Native.Windows.Internal
{
    public delegate void BRIRERELWindowsNativeCallback(int status, string msg);
}
