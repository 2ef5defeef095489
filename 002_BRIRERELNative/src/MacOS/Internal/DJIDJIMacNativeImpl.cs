/*
 * Native callback signature pairing an integer status with a message.
 */
namespace BRIREREL.Native.MacOS.Internal
{
    public delegate void BRIRERELMacNativeCallback(int status, string msg);
}
