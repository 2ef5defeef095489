// Stand-in for the Unity engine (not Unity's code): UnityEngine.EventSystems. There is no pointer
// and no layout: a ray from a screen point meets what the transforms place there (RaycastAll);
// pointer events reach the app's handlers through the host's input calls (UnityEngine.StandIn.Host.Click
// and the others), which pass them up the parent chain to the nearest handler as the event system does.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    /// <summary>The base of the engine's UI components.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
        public bool used { get; private set; }
        public void Use() { used = true; }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public int pointerId { get; set; } = -1;
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public float distance;
        public int index;
        public int depth;
        public int sortingLayer;
        public int sortingOrder;
        public Vector3 worldPosition;
        public Vector2 screenPosition;
        public bool isValid { get { return gameObject != null; } }
    }

    public class StandaloneInputModule : UIBehaviour { }

    public class EventSystem : UIBehaviour
    {
        private GameObject mSelected;

        /// <summary>The event system most recently enabled.</summary>
        public static EventSystem current { get; set; }


        protected override void OnEnable() { current = this; }
        protected override void OnDisable() { if (current == this) current = null; }

        public void SetSelectedGameObject(GameObject selected) { mSelected = selected; }

        /// <summary>A ray meets the active objects taking a pointer (a raycast-target graphic, or a
        /// control, whose graphic a placeholder may lack) whose rect, where its transform places it,
        /// holds the point, under no CanvasGroup letting pointers through; the last drawn (last in
        /// the hierarchy) first.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            var targets = new List<UIBehaviour>();
            foreach (var root in Engine.SceneObjects().Where(g => g.transform.parent == null)) Engine.Collect(root.transform, false, targets);
            foreach (var go in targets.Where(c => c.enabled && (c is UI.Graphic g ? g.raycastTarget : c is UI.Selectable) && Holds(c.transform as RectTransform, eventData.position)
                                                  && !c.GetComponentsInParent<CanvasGroup>().Any(group => group.enabled && !group.blocksRaycasts))
                                      .Select(c => c.gameObject).Distinct().Reverse())
                raycastResults.Add(new RaycastResult { gameObject = go, index = raycastResults.Count });
        }

        private static bool Holds(RectTransform t, Vector2 point)
        {
            if (t == null) return false;
            Rect r = t.rect;
            Vector3 p = t.position;
            return point.x >= p.x + r.xMin && point.x <= p.x + r.xMax && point.y >= p.y + r.yMin && point.y <= p.y + r.yMax;
        }
    }
}
