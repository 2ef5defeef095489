using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An input field whose label can be redrawn on demand: the label shows the text, as '*' while
/// the field is a password field. The label follows each edit; UpdateInputLabel redraws it after
/// the content type changes (showing or hiding a password).
/// </summary>
public class MyInputField : InputField
{
    [SerializeField] private Text m_TextComponent;

    private void Awake()
    {
        onValueChanged.AddListener(value => UpdateInputLabel());
    }

    public void UpdateInputLabel()
    {
        m_TextComponent.text = contentType == ContentType.Password ? new string('*', text.Length) : text;
    }
}
