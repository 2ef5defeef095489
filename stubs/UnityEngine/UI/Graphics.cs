// Stand-in for the Unity engine (not Unity's code): canvases and the UI's graphics. Nothing is
// drawn: a graphic keeps its colour, sprite, texture or text, and Text and Image tell the host's
// Tree() what they show.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }

    public sealed class Canvas : Behaviour { }

    /// <summary>Its alpha, interactable and blocksRaycasts apply to the objects below it:
    /// the host's input calls refuse objects under a group that is not interactable or lets
    /// pointers through.</summary>
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }
}

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
        public float matchWidthOrHeight { get; set; }
    }

    /// <summary>Nothing is drawn, so nothing is hit.</summary>
    public class GraphicRaycaster : UIBehaviour
    {
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) { }
    }

    public abstract class Graphic : UIBehaviour
    {
        private float mCrossFadeAlpha = 1f;
        private UnityAction mDirtyVertices;
        public virtual Color color { get; set; } = Color.white;
        public virtual Material material { get; set; }
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
        /// <summary>No renderer: the fade is done at once, and kept.</summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { mCrossFadeAlpha = alpha; }
        public virtual Texture mainTexture { get { return null; } }
        /// <summary>Tree() shows a texture the app gave the graphic (a made picture) by its size.</summary>
        internal override string Describe() { return mainTexture != null ? "texture " + mainTexture.width + "x" + mainTexture.height : null; }
        internal void SetVerticesDirty() { mDirtyVertices?.Invoke(); }
        public void RegisterDirtyVerticesCallback(UnityAction action) { mDirtyVertices += action; }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        private string mText = "";
        public virtual string text
        {
            get { return mText; }
            set
            {
                if (mText == (value ?? "")) return;
                mText = value ?? "";
                SetVerticesDirty();
            }
        }
        public Font font { get; set; } = new Font("Arial");
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public HorizontalWrapMode horizontalOverflow { get; set; }
        public VerticalWrapMode verticalOverflow { get; set; }

        /// <summary>A plain estimate with no font behind it: half the font size a narrow
        /// character, the whole size a wide one, for the longest line.</summary>
        public float preferredWidth
        {
            get
            {
                float best = 0;
                foreach (var line in mText.Split('\n'))
                {
                    float w = 0;
                    foreach (var ch in line) w += ch < 0x2E80 ? fontSize * 0.5f : fontSize;
                    best = Math.Max(best, w);
                }
                return best;
            }
        }
        public float preferredHeight { get { return mText.Split('\n').Length * fontSize; } }

        internal override string Describe() { return "\"" + mText.Replace("\n", "\\n") + "\""; }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        private float mFillAmount = 1f;
        public Sprite sprite { get; set; }
        public Type type { get; set; }
        public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
        public override Texture mainTexture { get { return sprite?.texture; } }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
        public override Texture mainTexture { get { return texture; } }
    }
}
