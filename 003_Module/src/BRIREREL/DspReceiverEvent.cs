/*
 * Receiver event IDs; GetDspPath, at 0, is the only member.
 */
namespace BRIREREL
{
    public enum DspReceiverEvent
    {
        GetDspPath = 0,
    }
}
