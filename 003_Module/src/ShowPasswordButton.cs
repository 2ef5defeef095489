/*
 * Switches the parent InputField between masked and plain text on each click, swapping the child
 * "Image" sprite between a loaded show icon and the sprite it had at Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowPasswordButton : MonoBehaviour
{
    Sprite ShowPasswordIcon;
    Sprite HidePasswordIcon;
    InputField _inputField;
    bool isShow = false;//密码显示隐藏
    Button _button;
    void Awake()
    {
        ShowPasswordIcon = Resources.Load<Sprite>("UIs/Login_See_on");
        // The starting sprite becomes the hide icon, matching isShow starting false.
        HidePasswordIcon = transform.Find("Image").GetComponent<Image>().sprite;
        _inputField = GetComponentInParent<InputField>();
        if (_inputField == null)
        {
            Debug.LogError("ShowPasswordButton _inputField null");
            return;
        }
        _button = GetComponent<Button>();
        if (_button == null)
        {
            Debug.LogError("ShowPasswordButton _button null");
            // After either early return, no click listener is added.
            return;
        }
        _button.onClick.AddListener(OnShowPasswordBtnClick);
    }

    /// <summary>
    /// Flips isShow and the field's content type; the closing cast requires the parent field to be
    /// a MyInputField, and any other InputField makes that last call fail.
    /// </summary>
    void OnShowPasswordBtnClick()
    {
        if (isShow)
        {
            _inputField.contentType = InputField.ContentType.Password;
            transform.Find("Image").GetComponent<Image>().sprite = HidePasswordIcon;
            isShow = false;
        }
        else
        {
            _inputField.contentType = InputField.ContentType.Standard;
            transform.Find("Image").GetComponent<Image>().sprite = ShowPasswordIcon;
            isShow = true;
        }
        (_inputField as MyInputField).UpdateInputLabel();
    }
    void Start()
    {
    }

    void Update()
    {
        
    }
}
