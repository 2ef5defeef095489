// Stand-in for Unity UI Extensions' UILineRenderer (UnityEngine.UI.Extensions), written here from
// the calls the app makes; not the library's code. A UI graphic that draws a line through its
// points: nothing is drawn here, the points and the colour are kept.
namespace UnityEngine.UI.Extensions
{
    public class UILineRenderer : MaskableGraphic
    {
        private Vector2[] mPoints = new Vector2[0];
        public Vector2[] Points { get { return mPoints; } set { mPoints = value ?? new Vector2[0]; } }
    }
}
