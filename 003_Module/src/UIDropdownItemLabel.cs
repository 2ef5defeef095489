/*
 * Colours a dropdown item's label by its Toggle: a fixed highlight colour when on, white when off.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDropdownItemLabel : MonoBehaviour
{
    /// <summary>
    /// Must be assigned, because both methods write its colour without a null check.
    /// </summary>
    public Text mLabel;

    public void Awake()
    {
        // Only a Toggle on this same object is read. Without one, the label keeps its authored
        // colour.
        var toggle = transform.GetComponent<Toggle>();

        if (toggle != null)
        {
            if (toggle.isOn)
                mLabel.color = new Color(47f / 255f, 210 / 255f, 235f / 255f);
            else
                mLabel.color = new Color(255f / 255f, 255f / 255f, 255f / 255f);
        }
    }

    /// <summary>
    /// Takes the bool a Toggle value-change event passes, so the colour follows later changes.
    /// </summary>
    public void OnValueChange(bool value)
    {
        if (value)
            mLabel.color = new Color(47f / 255f, 210 / 255f, 235f / 255f);
        else
            mLabel.color = new Color(255f / 255f, 255f / 255f, 255f / 255f);
    }
}
