/*
 * A single inner-tools event id, ITEventID_Oscillosco, valued 0.
 */
namespace Module.InnerTools
{
    public enum InnerToolsEventID
    {
        ITEventID_Oscillosco = 0,
    }
}
