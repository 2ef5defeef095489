/*
 * Records where the input field's container sits and, when editing ends while isBounce is set,
 * tweens the container back there. The container is the field's parent, or its grandparent when
 * the parent is named "CodeImageCell".
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class InputFieldTheme : MonoBehaviour
{
    private float rootStartPosH;
    private InputField _inputField;
    private float inputfieldPosH;
    private Transform _moveTran;
    private bool isBounce;
    private float deltaH = 224;
    public bool isInLoginPage;

    private bool isIpad;
    private void Awake2() 
    {

    }
    void Awake()
    {
        _inputField = GetComponent<InputField>();
        if (_inputField!=null)
        {
           if(_inputField.transform.parent.name == "CodeImageCell")
            {
                _moveTran = _inputField.transform.parent.parent.GetComponent<RectTransform>();
                // World Y taken once in Awake; it is the height the restore tweens back to.
                rootStartPosH = _moveTran.position.y;
            }
            else
            {
                _moveTran = _inputField.transform.parent.GetComponent<RectTransform>();
                rootStartPosH = _moveTran.position.y;
            } 
            inputfieldPosH = _inputField.GetComponent<RectTransform>().position.y;
            _inputField.onEndEdit.AddListener((arg0) => {
                if (isBounce)
                {
                    _moveTran.DOMoveY(rootStartPosH, 0.2f);
                    Debug.Log("恢复");
                    // Clearing the flag stops later end-edit events from tweening again until it
                    // is set once more.
                    isBounce = false;
                }
            });
        }
    }

    void Update()
    {
        if (_inputField != null)
        {
            if (_inputField.isFocused)
            {
            }
        }
    }

    public int GetKeyboardHeight()
    {
        return 0;
    }
}
