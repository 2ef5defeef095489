/*
 * Reads and sets the selected child Toggle as an index, and hands one callback to each child's
 * OnToggleChangeBase. Toggles are gathered in Awake, and InitToggles gathers them again.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleGroupSelect : MonoBehaviour
{
    Toggle[] _toggles;
    public int selectID
    {
        get {
            // Returns the first switched-on toggle's index, or -1 when none is on.
            for (int i = 0; i < _toggles.Length; i++)
            {
                if (_toggles[i].isOn)
                {
                    return i;
                }
            }

            return -1;
        }
        set{
            // Values past the end are ignored; any negative value switches every toggle off.
            if (value >= _toggles.Length)
            {
                return;
            }

            if (selectID >= 0)
            {
                if (value != selectID)
                {
                    // For example, setting 2 while 0 is on turns 0 off, then 2 on.
                    _toggles[selectID].isOn = false;
                }
            }
            if (value < 0)
            {
                foreach (var item in _toggles)
                {
                    item.isOn = false;
                }
            }
            else
            {
                _toggles[value].isOn = true;
            }
        }
    }

void Awake()
    {
        _toggles = GetComponentsInChildren<Toggle>();
    }

    public void InitToggles()
    {
        _toggles = GetComponentsInChildren<Toggle>();
    }

    public void SetSelectAction(System.Action<bool> _action)
    {
        if(_toggles==null)
        {
            return;
        }

        for (int i = 0; i < _toggles.Length; i++)
        {
            // Only empty callbacks are filled, so an action assigned earlier is kept.
            if (_toggles[i].GetComponent<OnToggleChangeBase>().SelecgtAction == null)
            {
                _toggles[i].GetComponent<OnToggleChangeBase>().SelecgtAction = _action;
            }
        }
    }

}
