using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// A slider that also tells where a drag ended (onPointerUp, with the value) and takes a value
    /// from elsewhere without raising onValueChanged (SetValue), so a value the robot reports is
    /// shown without being sent back to it.
    /// </summary>
    public class UICustomSlider : Slider
    {
        [Serializable]
        public class PointerUpEvent : UnityEvent<float>
        {
        }

        [SerializeField] private PointerUpEvent m_OnPointerUp = new PointerUpEvent();

        public PointerUpEvent onPointerUp
        {
            get { return m_OnPointerUp; }
            set { m_OnPointerUp = value; }
        }

        public void SetValue(float input)
        {
            SetValueWithoutNotify(input);
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            base.OnPointerUp(eventData);
            m_OnPointerUp.Invoke(value);
        }
    }
}
