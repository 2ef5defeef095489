/*
 * Names must match android.Manifest.permission fields; ordinals become request codes.
 */
namespace BRIREREL.Native.Android
{
    public enum Permission
    {
        READ_EXTERNAL_STORAGE,
        WRITE_EXTERNAL_STORAGE,
        ACCESS_COARSE_LOCATION,
        RECORD_AUDIO,
        ACCESS_FINE_LOCATION,
    }
}
