/*
 * Forwards value changes of the Toggle on this object to SelecgtAction, a single callback assigned
 * by other code; nothing is forwarded while it is null or when no Toggle was found.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnToggleChangeBase : MonoBehaviour
{
    [HideInInspector]
    public System.Action<bool> SelecgtAction;
    Toggle _toggle;

    void Awake()
    {
        _toggle = GetComponent<Toggle>();
        if (_toggle == null)
        {
            Debug.LogError("OnToggleChangeColor _toggle null");
            return;
        }

        _toggle.onValueChanged.AddListener(OnToggleValueChanged);
    }

    void OnToggleValueChanged(bool enable)
    {
        if(SelecgtAction!=null)
        {
            SelecgtAction(enable);
        }
    }
}
