using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UI
{
    /// <summary>
    /// Forwards each pointer press on this UI element to the inspector-assigned OnTouch event,
    /// passing the screen position where the press began.
    /// </summary>
    public class TouchPanel : MonoBehaviour, IPointerDownHandler
    {
        [System.Serializable]
        public class TouchEvent : UnityEngine.Events.UnityEvent<Vector2> { }

        [SerializeField]
        TouchEvent OnTouch;

        public virtual void OnPointerDown(PointerEventData pointerEventData)
        {
            OnTouch.Invoke(pointerEventData.pressPosition);
        }
    }
}
