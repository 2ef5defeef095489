/*
 * Turns a key press and release into pointer-down and pointer-up calls on a DragProxy on the same
 * object, so a key can hold a drag handle. Awake builds the same optional semi-transparent key
 * label used for buttons and follows the FPV event that shows or hides it. Start caches the
 * DragProxy, the RectTransform and the EventSystem. Update sends a down only when the handle's
 * centre is the topmost raycast hit, and mIsKeyPressed ensures an up is sent only after a down was
 * sent.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Module.MediaLibrary;
using System.Collections.Generic;

namespace UI
{
    public class WinDragProxy : MonoBehaviour
	{
        /// <summary>
        /// Both the key that drives the handle and the source of the label text.
        /// </summary>
        public KeyCode mKeyCode;

        public bool mIsShowInfo;
        /// <summary>
        /// 信息文本相对于按钮的位置
        /// </summary>
        public Vector2 mOffset = Vector2.zero;
        public StyleType mStyle;

        /// <summary>
        /// Static within this class, so the font is loaded once per class rather than per instance.
        /// </summary>
        private static Font mFont;
        private GameObject mTextObj;
        private EventSystem mEventSystem;//这个对象用来获取鼠标的相关点击的碰撞器
        private GraphicRaycaster mGraphicRaycaster;
        private PointerEventData mPointerEventData;
        private List<RaycastResult> mRayResultList = new List<RaycastResult>();
        private DragProxy mDragProxy;
        private RectTransform mRectTransform;
        private Vector2 mTranPos;
        /// <summary>
        /// Set when a down was sent and cleared on release; it stops an up from reaching the proxy
        /// without a matching down.
        /// </summary>
        private bool mIsKeyPressed;

        private void Awake()
        {
            if (mIsShowInfo)
            {
                // Unlike the button helper, this builds the label whenever mIsShowInfo is set,
                // with no mode check.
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
                    // The pivot (0,1) places the label outside the handle, below and to the right
                    // of its bottom-right corner.
                    case StyleType.RightBottomOut:
                        rectTransform.anchorMax = new Vector2(1, 0);
                        rectTransform.anchorMin = new Vector2(1, 0);
                        rectTransform.pivot = new Vector2(0, 1);
                        text.alignment = TextAnchor.UpperLeft;
                        break;
                }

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
            // Sets the label's visibility from the current shortcut flag right away.
            OnIsInFPV(COMMON.StandaloneControl.IsShowkeyboardShortcuts);
            COMMON.EventMachine.Register(COMMON.CommonEventID.Event_RobotEnterFPV, OnIsInFPV);
        }

        private void OnDestroy()
        {
            COMMON.EventMachine.Unregister(COMMON.CommonEventID.Event_RobotEnterFPV, OnIsInFPV);
        }

        /// <summary>
        /// args[0] must be a bool; with no label, the event is ignored.
        /// </summary>
        private void OnIsInFPV(params object[] args)
        {
            if (mTextObj != null)
            {
                mTextObj.SetActive((bool)args[0]);
            }
        }

        /// <summary>
        /// For example LeftAlt gives "L_ALT", Alpha7 gives "7", and Space stays "Space".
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
			// Down is checked against the handle's state; up is sent for any press that was
			// delivered, even if the handle is covered when the key is released.
			if(Input.GetKeyDown(mKeyCode) && mDragProxy != null && isCanClick())
			{
                // Each call gets a new event with default fields, not the cached one used for
                // raycasting, so the proxy receives no real pointer position.
                mDragProxy.OnPointerDown(new PointerEventData(mEventSystem));
                mIsKeyPressed = true;
            }
            if (Input.GetKeyUp(mKeyCode) && mDragProxy != null && mIsKeyPressed)
            {
                mIsKeyPressed = false;
                mDragProxy.OnPointerUp(new PointerEventData(mEventSystem));
            }
        }

        private void Start()
        {
            mDragProxy = transform.GetComponent<DragProxy>();
            mRectTransform = transform.GetComponent<RectTransform>();
            mEventSystem = EventSystem.current;
            mGraphicRaycaster = GameObject.FindObjectOfType<GraphicRaycaster>();
            mPointerEventData = new PointerEventData(mEventSystem);
        }

        /// <summary>
        /// Returns false when the DragProxy is disabled, and otherwise tests whether the handle is
        /// the topmost element at its centre.
        /// </summary>
        private bool isCanClick()
        {
            if (!mDragProxy.enabled)
            {
                return false;
            }

            // The world position is taken as a screen point, as on a screen-space overlay canvas.
            mTranPos.x = mDragProxy.transform.position.x;
            mTranPos.y = mDragProxy.transform.position.y;
            // Moves the point from the pivot to the centre of the rectangle, in local units scaled
            // by the transform.
            Vector3 centreOffset = mRectTransform.TransformVector(new Vector3((0.5f - mRectTransform.pivot.x) * mRectTransform.sizeDelta.x, (0.5f - mRectTransform.pivot.y) * mRectTransform.sizeDelta.y, 0f));
            mTranPos.x += centreOffset.x;
            mTranPos.y += centreOffset.y;
            mPointerEventData.position = mTranPos;

            mRayResultList.Clear();//将存放碰撞目标的列表先清下空
            mEventSystem.RaycastAll(mPointerEventData, mRayResultList);//发射射线，检测碰撞，碰撞目标将返回到mRayResultList这个列表中
                                                                       //碰撞目标列表排序,按渲染顺序排序mRayResultList
            for (int i = 0; i < mRayResultList.Count; i++)
            {
                Debug.Log(mRayResultList[i].gameObject.name + "碰撞体信息:" + "index:" + mRayResultList[i].index + " depth:" + mRayResultList[i].depth +
                         " sortingLayer:" + mRayResultList[i].sortingLayer + " sortingOrder:" + mRayResultList[i].sortingOrder);
            }

            // Hits come sorted front to back, so only the first non-null hit is checked: the
            // handle or its child passes, anything else blocks the press.
            for (int i = 0; i < mRayResultList.Count; i++)
            {
                if (mRayResultList[i].gameObject == null)
                {
                    continue;
                }

                //按真正显示从上往下排序
                if (mRayResultList[i].gameObject == mDragProxy.gameObject || mRayResultList[i].gameObject.transform.IsChildOf(mDragProxy.transform))
                {
                    return true;
                }
                Debug.Log("被遮挡:" + mRayResultList[i].gameObject.name);
                return false;
            }
            // With no hit at the centre, the key press is not forwarded.
            return false;
        }
    }
}
