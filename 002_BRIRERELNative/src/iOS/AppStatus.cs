/*
 * iOS app lifecycle transitions reported through the native status callback.
 */
namespace BRIREREL.Native.iOS
{
    public enum AppStatus
    {
        EnterBackground,
        EnterForeground,
        BecomeActive,
        ResignActive,
    }
}
