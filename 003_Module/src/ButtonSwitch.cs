using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// An on/off switch drawn as a button. A tap flips it and onToggle tells the new state; setting
/// isOn does the same. SetIsOnImmediately shows a state without telling anyone, for a value that
/// comes from elsewhere (the robot, a saved setting). The handle slides to the right end when on
/// and to the left end when off.
/// </summary>
public class ButtonSwitch : MonoBehaviour, IPointerClickHandler
{
    [Serializable]
    public class ToggleEvent : UnityEvent<bool>
    {
    }

    [SerializeField] private bool m_IsOn;
    [SerializeField] private RectTransform m_Handle;
    [SerializeField] private ToggleEvent m_OnToggle = new ToggleEvent();

    /// <summary>Seconds the handle takes to slide across.</summary>
    private const float SlideTime = 0.15f;
    private float mHandlePos;

    public ToggleEvent onToggle
    {
        get { return m_OnToggle; }
        set { m_OnToggle = value; }
    }

    public bool isOn
    {
        get { return m_IsOn; }
        set
        {
            if (m_IsOn == value)
                return;
            m_IsOn = value;
            m_OnToggle.Invoke(m_IsOn);
        }
    }

    public void SetIsOnImmediately(bool value)
    {
        m_IsOn = value;
        mHandlePos = m_IsOn ? 1 : 0;
        PlaceHandle();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        isOn = !isOn;
    }

    private void Awake()
    {
        mHandlePos = m_IsOn ? 1 : 0;
        PlaceHandle();
    }

    private void Update()
    {
        float target = m_IsOn ? 1 : 0;
        if (mHandlePos == target)
            return;
        mHandlePos = Mathf.MoveTowards(mHandlePos, target, Time.unscaledDeltaTime / SlideTime);
        PlaceHandle();
    }

    private void PlaceHandle()
    {
        if (m_Handle == null)
            return;
        m_Handle.anchorMin = new Vector2(mHandlePos, m_Handle.anchorMin.y);
        m_Handle.anchorMax = new Vector2(mHandlePos, m_Handle.anchorMax.y);
        m_Handle.pivot = new Vector2(mHandlePos, m_Handle.pivot.y);
        m_Handle.anchoredPosition = new Vector2(0, m_Handle.anchoredPosition.y);
    }
}
