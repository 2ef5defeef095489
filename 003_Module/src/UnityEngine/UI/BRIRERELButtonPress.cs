using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// A button that tells each part of a press: onPress when the finger goes down, onUp when it
    /// lifts, onLongPress once when it has been held for longPressTime seconds, and onClick for a
    /// tap that was not a long press.
    /// </summary>
    public class BRIRERELButtonPress : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonPressEvent : UnityEvent
        {
        }

        public float longPressTime = 0.5f;

        [SerializeField] private ButtonPressEvent m_OnClick = new ButtonPressEvent();
        [SerializeField] private ButtonPressEvent m_OnPress = new ButtonPressEvent();
        [SerializeField] private ButtonPressEvent m_OnUp = new ButtonPressEvent();
        [SerializeField] private ButtonPressEvent m_OnLongPress = new ButtonPressEvent();

        private bool mIsPressing;
        private bool mIsLongPressed;
        private float mPressTime;

        public ButtonPressEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
        public ButtonPressEvent onPress { get { return m_OnPress; } set { m_OnPress = value; } }
        public ButtonPressEvent onUp { get { return m_OnUp; } set { m_OnUp = value; } }
        public ButtonPressEvent onLongPress { get { return m_OnLongPress; } set { m_OnLongPress = value; } }

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            if (!IsActive() || !IsInteractable())
                return;
            mIsPressing = true;
            mIsLongPressed = false;
            mPressTime = 0;
            m_OnPress.Invoke();
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            base.OnPointerUp(eventData);
            if (!mIsPressing)
                return;
            mIsPressing = false;
            m_OnUp.Invoke();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable() || mIsLongPressed)
                return;
            m_OnClick.Invoke();
        }

        private void Update()
        {
            if (!mIsPressing || mIsLongPressed)
                return;
            mPressTime += Time.unscaledDeltaTime;
            if (mPressTime >= longPressTime)
            {
                mIsLongPressed = true;
                m_OnLongPress.Invoke();
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            mIsPressing = false;
        }
    }

    /// <summary>The same button under the name the media library's cells use.</summary>
    public class ButtonPress : BRIRERELButtonPress
    {
    }
}
