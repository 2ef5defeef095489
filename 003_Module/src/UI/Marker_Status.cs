/*
 * Marker box states, set through VisionRectMarker.Status: idle, fading, shown, hidden.
 */
namespace UI
{
    public enum Marker_Status
    {
        None,
        Mirage,
        Detected,
        Lost
    }
}
