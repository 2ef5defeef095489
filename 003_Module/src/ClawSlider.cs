/*
 * Turns a slider into a spring-back control whose fill grows up or down from its vertical middle.
 * Each frame, Update stretches the fill rect between the centre line (0.5) and the handle's top
 * anchor. Ending a drag or lifting the pointer sets the slider value back to 0.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ClawSlider : MonoBehaviour, IEndDragHandler, IPointerUpHandler
{
    [SerializeField] private RectTransform m_FillRect;
    [SerializeField] private RectTransform m_HandlRect;
    private Slider m_Slider;

    private void Awake()
    {
        m_Slider = GetComponent<Slider>();
    }

    private void Update()
    {
        // The Slider is fetched in Awake. Until it and both serialized rects exist, Update leaves
        // the fill alone.
        if (m_FillRect == null || m_HandlRect == null || m_Slider == null)
            return;
        // Example: a handle anchor of 0.8 makes the fill span 0.5 to 0.8, and 0.2 makes it span
        // 0.2 to 0.5. The fill therefore always touches the middle.
        if (m_HandlRect.anchorMax.y > 0.5f)
        {
            m_FillRect.anchorMax = new Vector2(m_FillRect.anchorMax.x, m_HandlRect.anchorMax.y);
            m_FillRect.anchorMin = new Vector2(m_FillRect.anchorMin.x, 0.5f);
        }
        else
        {
            m_FillRect.anchorMax = new Vector2(m_FillRect.anchorMax.x, 0.5f);
            m_FillRect.anchorMin = new Vector2(m_FillRect.anchorMin.x, m_HandlRect.anchorMax.y);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        m_Slider.value = 0f;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        m_Slider.value = 0f;
    }
}
