/*
 * Passes each drag event from the EventSystem to OnDragAction, and ignores it when no handler is
 * set.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class DragPopItem : MonoBehaviour, IDragHandler
{
    public Action<PointerEventData> OnDragAction;

    public void OnDrag(PointerEventData eventData)
    {
        if (OnDragAction != null)
        {
            OnDragAction(eventData);
        }
    }
}
