/*
 * Outcome codes; Android file-dialog results are cast from Java integers.
 */
namespace BRIREREL.Native
{
    public enum BRIRERELNativeResult
    {
        Succeeded,
        Failed,
        Canceled,
        NoPermission,
        ParamError,
    }
}
