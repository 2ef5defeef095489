/*
 * Shows one debug rectangle whose center, size and color come from DebugRectInfo results. The
 * listener only stores the values, and Update maps them onto the screen every frame, so a screen
 * resize is followed at once. Position and size act as fractions of the screen: on 1920x1080 the
 * default center (0.5, 0.5) lands at (960, -540) and the default size 0.05 gives 96x54. Until the
 * first result arrives, the box stays centered, small and red.
 */
using UnityEngine;
using UnityEngine.UI;
using BRIREREL;
using Base.TOOL;

namespace Module.InnerTools.View
{
    public class ViewDrawRect : U3DSingleton<ViewDrawRect>
    {
        public enum DrawType
        {
            Rect,
            Circle
        }

        public Vector2 mPos = Vector2.one * 0.5f;
        public Vector2 mSize = Vector2.one * 0.05f;
        public Color mColor = Color.red;

        private RectTransform mRect;
        private Image mImage;

        private void Awake()
        {
            mRect = transform.Find("Rect").GetComponent<RectTransform>();
            mImage = mRect.GetComponent<Image>();
        }

        void Start()
        {
            BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.DebugRectInfo, this, result =>
            {
                if (result.Succeeded)
                {
                    // The callback writes only fields; Update applies them, so new values appear
                    // on the next frame.
                    BRIRERELVisionDebugRectParamValue info = result.Value as BRIRERELVisionDebugRectParamValue;

                    mPos.x = info.X;
                    mPos.y = info.Y;
                    mSize.x = info.Width;
                    mSize.y = info.Height;
                    mColor.r = info.R;
                    mColor.g = info.G;
                    mColor.b = info.B;
                    mColor.a = info.A;
                    Debug.Log($"Center : ({info.X},{info.Y})\tRect : ({info.Width},{info.Height})");
                }
            }, true);
        }

        void OnDestroy()
        {
            BRIRERELServiceManager.Instance.Command.StopListening(this);
        }

        void Update()
        {
            var height = Screen.height;
            var width = Screen.width;

            // y is negated so a larger mPos.y moves the box down the screen.
            mRect.anchoredPosition = new Vector2(mPos.x * Screen.width, -mPos.y * Screen.height);
            mRect.sizeDelta = new Vector2(mSize.x * Screen.width, mSize.y * Screen.height);
            mImage.color = mColor;
        }
    }
}
