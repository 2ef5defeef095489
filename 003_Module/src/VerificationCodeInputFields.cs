/*
 * Treats the first six child InputFields as one code: a change in any of the first five moves
 * focus to the next, VerificationCodeString joins every field's text in child order, and ClearAll
 * empties them all. Init reruns Awake to gather the fields again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Text;

public class VerificationCodeInputFields : MonoBehaviour
{
    List<InputField> _inputFields;

    public string VerificationCodeString
    {
        get
        {
            // Fields holding "1", "2" and four empty strings give "12".
            StringBuilder sb = new StringBuilder();
            foreach (var item in _inputFields)
            {
                sb.Append(item.text);
            }
            return sb.ToString();
        }
    }

    public void ClearAll()
    {
        foreach (var item in _inputFields)
        {
            // A field whose text changes here fires its onValueChanged handler, which requests
            // focus on the next field.
            item.text = "";
        }
    }

    void Awake()
    {
        // Fewer than six InputFields below this object makes Awake throw at the first missing
        // index.
        _inputFields = new List<InputField>(GetComponentsInChildren<InputField>());

        _inputFields[0].onValueChanged.AddListener(OnInputField0ValueChanged);
        _inputFields[1].onValueChanged.AddListener(OnInputField1ValueChanged);
        _inputFields[2].onValueChanged.AddListener(OnInputField2ValueChanged);
        _inputFields[3].onValueChanged.AddListener(OnInputField3ValueChanged);
        _inputFields[4].onValueChanged.AddListener(OnInputField4ValueChanged);
        _inputFields[5].onValueChanged.AddListener(OnInputField5ValueChanged);
    }

    public void Init()
    {
        Awake();
    }

    public void SetFocusAt(int index)
    {
        if (index >= _inputFields.Count || index < 0)
        {
            return;
        }
        _inputFields[index].ActivateInputField();
    }

    void OnInputField0ValueChanged(string value)
    {
        // Fires on any change, deletion included, so erasing a character also moves focus on.
        _inputFields[1].ActivateInputField();
    }

    void OnInputField1ValueChanged(string value)
    {
        _inputFields[2].ActivateInputField();
    }

    void OnInputField2ValueChanged(string value)
    {
        _inputFields[3].ActivateInputField();
    }

    void OnInputField3ValueChanged(string value)
    {
        _inputFields[4].ActivateInputField();
    }

    void OnInputField4ValueChanged(string value)
    {
        _inputFields[5].ActivateInputField();
    }

    void OnInputField5ValueChanged(string value)
    {
    }

    void Start()
    {
    }

    void Update()
    {
        
    }
}
