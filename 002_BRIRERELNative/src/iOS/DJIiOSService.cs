/*
 * Device services whose authorization can be checked, and the possible authorization states.
 */
namespace BRIREREL.Native.iOS
{
    public enum Service
    {
        Location,
        Microphone,
        Album,
        Camera,
    }

    public enum ServiceAuthorizationStatus
    {
        NotDetermined,
        Restricted,
        Denied,
        Authorized,
    }
}
