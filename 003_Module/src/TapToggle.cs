/*
 * Makes a list of Toggles act as tabs and reports the selected index through a UnityEvent with an
 * int argument. OnTapChange handles user clicks. SetType selects a tab from code without firing
 * that event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class TapToggle : MonoBehaviour
{
    public List<Toggle> mToggleList;

    /// <summary>
    /// Starts at -1, so the first real selection always counts as a change.
    /// </summary>
    private int mType = -1;

    [Serializable]
    public class ValueChangedEvent : UnityEvent<int>
    {
    }

    [SerializeField] private ValueChangedEvent m_onValueChanged;

    public ValueChangedEvent onValueChanged
    {
        get { return m_onValueChanged; }
        set { m_onValueChanged = value; }
    }

    public void OnTapChange(bool isOn)
    {
        // Turning a toggle off is ignored, which leaves only the notification for the toggle that
        // became on.
        if (isOn && mToggleList != null)
        {
            for (var i = 0; i < mToggleList.Count; i++)
            {
                if (mToggleList[i].isOn)
                {
                    // If the same tab is reported again, the event is not fired twice.
                    if (mType == i)
                    {
                        break;
                    }

                    // Example: with toggles A, B and C and mType 0, B turning on sets mType to 1
                    // and invokes the event with 1. The first toggle found on wins.
                    mType = i;

                    // mType is already updated, so a missing event only skips the notification.
                    if (m_onValueChanged == null)
                        break;

                    m_onValueChanged.Invoke(mType);

                    return;
                }
            }
        }
    }

    /// <summary>
    /// 自带的方法会触发Toggle onValueChanged，导致 OnTapChange调用
    /// 外部通过设置type设置选择状态
    /// </summary>
    /// <param name="type"></param>
    public void SetType(int type)
    {
        if (mToggleList != null)
        {
            for (var i = 0; i < mToggleList.Count; i++)
            {
                var handle = mToggleList[i].onValueChanged;
				// Each toggle's listeners are swapped for an empty event while isOn is set, then
				// restored. This also stops onValueChanged from firing here.
				mToggleList[i].onValueChanged = new Toggle.ToggleEvent(); 
                // A type outside the list turns every toggle off and leaves mType unchanged.
                if (i == type)
                {
                    mType = type;
                    mToggleList[i].isOn = true;
                }
                else
                {
                    mToggleList[i].isOn = false;
                }
                mToggleList[i].onValueChanged = handle;
            }
        }
    }
}
