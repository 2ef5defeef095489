/*
 * Lets a keyboard key or the right mouse button fire a UI Button's onClick, but only when the
 * button is interactable, enabled and not covered by another element at its centre. Awake may
 * create a semi-transparent label naming the key (key mode) or show a child "InfoImage"
 * (right-click mode), and it follows the FPV event that toggles the label. Start caches the
 * Button, the RectTransform and the raycast objects, and Update polls input every frame.
 * isCanClick raycasts at the button's centre and accepts only if the topmost hit is the button or
 * one of its children. ButtonInvoke runs the same test for code that clicks a button directly.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

namespace UI
{
    public class WinButtonClick : MonoBehaviour
    {
        /// <summary>
        /// Selects which input Update polls; only EKeyDown and EMouseButtonRightDown have an
        /// effect.
        /// </summary>
        public ClickType mClickType;
        /// <summary>
        /// Used both as the key polled in EKeyDown mode and as the source of the label text.
        /// </summary>
        public KeyCode mKeyCode;

        public bool mIsShowInfo;
        /// <summary>
        /// 信息文本相对于按钮的位置
        /// </summary>
        public Vector2 mOffset = Vector2.zero;
        /// <summary>
        /// Picks the corner of the button that the label is anchored to.
        /// </summary>
        public StyleType mStyle;

        /// <summary>
        /// Static, so the font is loaded once and shared by all instances.
        /// </summary>
        private static Font mFont;
        private GameObject mTextObj;
        private EventSystem mEventSystem;//这个对象用来获取鼠标的相关点击的碰撞器
        private GraphicRaycaster mGraphicRaycaster;
        /// <summary>
        /// Reused for every check; only its position is changed.
        /// </summary>
        private PointerEventData mPointerEventData;
        /// <summary>
        /// Reused and cleared on each check, so a new list is not allocated per key press.
        /// </summary>
        private List<RaycastResult> mRayResultList = new List<RaycastResult>();
        private Button mButton;
        private RectTransform mRectTransform;
        private Vector2 mTranPos;
        private void Awake()
        {
            if (mIsShowInfo)
            {
                // The text label is built only in key mode; right-click mode uses a prefab child
                // instead.
                if (mClickType == ClickType.EKeyDown)
                {
                    mTextObj = new GameObject("InfoText", typeof(Text));
                    mTextObj.transform.parent = transform;
                    mTextObj.transform.localScale = Vector3.one;
                    RectTransform rectTransform = mTextObj.GetComponent<RectTransform>();
                    Text text = mTextObj.GetComponent<Text>();
                    switch (mStyle)
                    {
                        case StyleType.Bottom:
                            rectTransform.anchorMax = new Vector2(0.5f, 0);
                            rectTransform.anchorMin = new Vector2(0.5f, 0);
                            rectTransform.pivot = new Vector2(0.5f, 0);
                            text.alignment = TextAnchor.LowerCenter;
                            break;
                        case StyleType.RightBottom:
                            rectTransform.anchorMax = new Vector2(1, 0);
                            rectTransform.anchorMin = new Vector2(1, 0);
                            rectTransform.pivot = new Vector2(1, 0);
                            text.alignment = TextAnchor.LowerRight;
                            break;
                        // The pivot (0,1) at the bottom-right anchor puts the label outside the
                        // button, below and to the right of that corner.
                        case StyleType.RightBottomOut:
                            rectTransform.anchorMax = new Vector2(1, 0);
                            rectTransform.anchorMin = new Vector2(1, 0);
                            rectTransform.pivot = new Vector2(0, 1);
                            text.alignment = TextAnchor.UpperLeft;
                            break;
                    }

                    // mOffset is measured from the anchor chosen above.
                    rectTransform.anchoredPosition = mOffset;
                    text.fontStyle = FontStyle.Normal;
                    text.fontSize = 28;
                    text.horizontalOverflow = HorizontalWrapMode.Overflow;
                    text.verticalOverflow = VerticalWrapMode.Overflow;
                    text.color = new Color(1, 1, 1, 0.5f);
                    text.raycastTarget = false;
                    text.text = GetKeyCodeText();

                    if (mFont == null)
                    {
                        mFont = Resources.Load<Font>("UIs/Font/QTypeSquare-Medium");
                    }
                    text.font = mFont;
                }
                else if (mClickType == ClickType.EMouseButtonRightDown)
                {
                    // The child InfoImage must exist, or Find returns null and this line throws.
                    transform.Find("InfoImage").gameObject.SetActive(true);
                }
            }
            // Applies the current shortcut flag at once, rather than leaving the label in its
            // default state until the first event arrives.
            OnIsInFPV(COMMON.StandaloneControl.IsShowkeyboardShortcuts);
            // Registered in Awake and removed in OnDestroy, so the handler stays active while the
            // component is disabled.
            COMMON.EventMachine.Register(COMMON.CommonEventID.Event_RobotEnterFPV, OnIsInFPV);
        }

        private void OnDestroy()
        {
            COMMON.EventMachine.Unregister(COMMON.CommonEventID.Event_RobotEnterFPV, OnIsInFPV);
        }

        /// <summary>
        /// args[0] must be a bool. The handler only shows or hides the text label; the right-click
        /// InfoImage is not affected.
        /// </summary>
        private void OnIsInFPV(params object[] args)
        {
            if (mTextObj!=null)
            {
                mTextObj.SetActive((bool)args[0]);
            }
        }

        /// <summary>
        /// Named cases get short labels, and None gives an empty label. Other names are used as
        /// they are, except that "Alpha3" loses its first five characters and becomes "3".
        /// </summary>
        private string GetKeyCodeText()
        {
            switch (mKeyCode)
            {
                case KeyCode.Escape:
                    return "ESC";
                case KeyCode.RightShift:
                    return "R_SHIFT";
                case KeyCode.LeftShift:
                    return "L_SHIFT";
                case KeyCode.RightAlt:
                    return "R_ALT";
                case KeyCode.LeftAlt:
                    return "L_ALT";
                case KeyCode.None:
                    return "";
                default:
                    string text = mKeyCode.ToString();
                    if (text.Contains("Alpha"))
                    {
                        return text.Remove(0, 5);
                    }
                    else
                    {
                        return mKeyCode.ToString();
                    }
            }
        }

        /// <summary>
        /// 检测输入并且回调
        /// </summary>
        private void Update()
        {
            if (mClickType == ClickType.EKeyDown)
            {
                // Return and KeypadEnter act as the same key, so a button bound to either one
                // responds to both.
                if (Input.GetKeyDown(mKeyCode) || ((mKeyCode == KeyCode.Return && Input.GetKeyDown(KeyCode.KeypadEnter) || (mKeyCode == KeyCode.KeypadEnter && Input.GetKeyDown(KeyCode.Return)))))
                {
                    if (mButton != null && mButton.interactable && isCanClick())
                    {
                        mButton.onClick.Invoke();
                    }
                }
            }
            else if (mClickType == ClickType.EMouseButtonRightDown)
            {
                // A right click is ignored while any touch is active.
                if (Input.GetMouseButtonDown(1) && Input.touchCount == 0 && mButton != null && mButton.interactable && isCanClick())
                {
                    mButton.onClick.Invoke();
                }
            }
        }

        private void Start()
        {
            mButton = transform.GetComponent<Button>();
            mRectTransform = transform.GetComponent<RectTransform>();
            mEventSystem = EventSystem.current;
            mGraphicRaycaster = GameObject.FindObjectOfType<GraphicRaycaster>();
            mPointerEventData = new PointerEventData(mEventSystem);
        }

        /// <summary>
        /// Depends on the fields cached in Start; calling it before Start has run throws.
        /// </summary>
        private bool isCanClick()
        {
            if (!mButton.enabled)
            {
                return false;
            }

            // The world position is used as a screen point, which matches a screen-space overlay
            // canvas, where world units are pixels.
            mTranPos.x = mButton.transform.position.x;
            mTranPos.y = mButton.transform.position.y;
            // Moves the point from the pivot to the rectangle's centre; with pivot (0,0) and size
            // (200,80) the point moves by (100,40) local units, scaled by the transform. sizeDelta
            // is the real size only when the anchors do not stretch.
            Vector3 centreOffset = mRectTransform.TransformVector(new Vector3((0.5f - mRectTransform.pivot.x) * mRectTransform.sizeDelta.x, (0.5f - mRectTransform.pivot.y) * mRectTransform.sizeDelta.y, 0f));
            mTranPos.x += centreOffset.x;
            mTranPos.y += centreOffset.y;
            mPointerEventData.position = mTranPos;

            mRayResultList.Clear();//将存放碰撞目标的列表先清下空
            mEventSystem.RaycastAll(mPointerEventData, mRayResultList);//发射射线，检测碰撞，碰撞目标将返回到mRayResultList这个列表中
            //碰撞目标列表排序,按渲染顺序排序mRayResultList
            for (int i = 0; i < mRayResultList.Count; i++)
            {
                // Logs every hit each time a check runs, including once per key press.
                Debug.Log(mRayResultList[i].gameObject.name + "碰撞体信息:" + "index:" + mRayResultList[i].index + " depth:" + mRayResultList[i].depth +
                         " sortingLayer:" + mRayResultList[i].sortingLayer + " sortingOrder:" + mRayResultList[i].sortingOrder);
            }

            // EventSystem.RaycastAll sorts hits front to back, so the first non-null hit decides:
            // the button itself or its child means visible, anything else means covered.
            for (int i = 0; i < mRayResultList.Count; i++)
            {
                if (mRayResultList[i].gameObject == null)
                {
                    continue;
                }

                //按真正显示从上往下排序
                if (mRayResultList[i].gameObject == mButton.gameObject || mRayResultList[i].gameObject.transform.IsChildOf(mButton.transform))
                {
                    return true;
                }
                Debug.Log("被遮挡:" + mRayResultList[i].gameObject.name);
                return false;
            }
            // No hits, for example when the centre is off screen or no raycast target lies under
            // it, counts as not clickable.
            return false;
        }

        /// <summary>
        /// The public form of the check; it also returns false before Start has cached the Button.
        /// </summary>
        public bool ButtonisCanClick()
        {
            if (mButton != null && mButton.interactable && isCanClick())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks only activeSelf, not whether a parent is inactive. A button without a
        /// WinButtonClick is invoked with no interactable or covering check.
        /// </summary>
        public static void ButtonInvoke(Button button)
        {
            if (!button.gameObject.activeSelf)
            {
                return;
            }
            WinButtonClick winButtonClick = button.GetComponent<WinButtonClick>();
            if (winButtonClick !=null && !winButtonClick.ButtonisCanClick())
            {
                return;
            }
            button.onClick.Invoke();
        }
    }
}
