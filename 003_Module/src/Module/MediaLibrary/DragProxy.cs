/*
 * Relays Unity pointer down, up and drag events on this object to assignable callbacks. A pressed
 * flag lets the up and drag callbacks run only after the down callback has run. Disabling the
 * component or losing application focus clears the flag without calling the up callback.
 */
using UnityEngine.EventSystems;

namespace Module.MediaLibrary
{
    public class DragProxy : UnityEngine.MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        public global::System.Action<PointerEventData> OnPointerDownAction;
        public global::System.Action<PointerEventData> OnPointerUpAction;
        public global::System.Action<PointerEventData> OnDragAction;

        /// <summary>
        /// Set only when the down callback runs, so with no down callback assigned the up and drag
        /// callbacks never fire.
        /// </summary>
        bool isDown;
        public void OnPointerDown(PointerEventData eventData)
        {
            if (OnPointerDownAction != null && !isDown)
            {
                isDown = true;
                OnPointerDownAction.Invoke(eventData);
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (OnPointerUpAction != null && isDown)
            {
                isDown = false;
                OnPointerUpAction.Invoke(eventData);
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (OnDragAction != null && isDown)
            {
                OnDragAction.Invoke(eventData);
            }
        }

        private void OnDisable()
        {
            if (isDown)
            {
                isDown = false;
            }
        }

        private void OnApplicationFocus(bool focus)
        {
            if (!focus && isDown)
            {
                isDown = false;
            }
        }
    }
}
