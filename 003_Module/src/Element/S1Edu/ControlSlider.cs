/*
 * Drives a one-axis slider whose handle follows a held pointer and eases back when released, and
 * exposes Delta in [-1,1] and IsTouch. A press records the pointer id and start position. Each
 * Update then moves the handle by the clamped pointer offset and fades one of two background
 * images by the direction and size of the movement. Sprites switch between normal, active and
 * limit sets in the pointer handlers and SetLimitedStatus, and SetHandleTransformPostion puts the
 * handle at an end. Start must run before Update or the setters, because it finds the handle and
 * sets the slider size.
 */
using Base;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
namespace Element.S1Edu
{
    public class ControlSlider : MonoBehaviour,IPointerDownHandler,IPointerUpHandler
    {
        /// <summary>
        /// -2 means no pointer is held; IsTouch, Delta and Update all test for this value.
        /// </summary>
        private int PointID=-2;
        public bool isHorizonal;
        /// <summary>
        /// When false, Update does nothing, so a handle placed by SetHandleTransformPostion stays
        /// where it is.
        /// </summary>
        public bool isNeedUpdateHandlePosition = true;
        private Vector2 mCurHandlePosition;
        private Vector2 mDefaultHandlePosition;
        private Transform HandleTransform;
        /// <summary>
        /// Half of this is the handle's travel each way, in world pixels.
        /// </summary>
        private Vector2 SizeDelta;
        public Image BgImage;
        public Image HandleImage;
        public Image BgImage1;
        public Image BgImage2;
        public Sprite NormalBGSprite;
        public Sprite NormalHandleSprite;
        public Sprite ActiveHandleSprite;
        public Sprite LimitBgSprite;
        public Sprite LimitHandleSprite;

        #region 
        /// <summary>
        /// 1 when Delta rose since the last frame, -1 when it fell, and unchanged when it stayed
        /// equal.
        /// </summary>
        int direction = 0;
        int oldDirection = 0;
        #endregion
        void Awake()
        {
           
        }


        void Start()
        {
            // The default position is captured once here, so later moves of the slider are not
            // reflected.
            HandleTransform= this.transform.Find("BackgroundImage/Handle");
            mDefaultHandlePosition = HandleTransform.position;

            Vector2 temp = GameObject.Find("UIViewRoot").GetComponent<RectTransform>().localScale;
            // The size is the layout 254 by 108 scaled by the UI root, swapped for vertical
            // sliders. E.g. scale 0.5 gives (127,54) when horizontal, so the handle travels 63.5
            // each way.
            if(isHorizonal)
                SizeDelta = new Vector2(254*temp.x,108*temp.y);
            else
                SizeDelta = new Vector2(108 * temp.x, 254 * temp.y);
        }
        private void OnDestroy()
        {
            
        }

        #region 
        Vector2 pointStartPos;
        Vector2 moveDelta = Vector2.zero;
        float  OldDelta = 0.0f;
        #endregion
        void Update()
        {
            if (!isNeedUpdateHandlePosition)
                return;
            // When idle, the handle covers Time.deltaTime*10 of the remaining gap each frame,
            // about a sixth at 60 fps, and the sprites and hidden backgrounds go back to normal.
            if (this.PointID==-2)
            {
                HandleTransform.position = Vector3.Lerp(HandleTransform.position, mDefaultHandlePosition,Time.deltaTime*10);
                moveDelta = Vector2.zero;
                direction = 0;
                BgImage1.GetComponent<CanvasGroup>().alpha = 0;
                BgImage2.GetComponent<CanvasGroup>().alpha = 0;
                BgImage1.sprite = NormalBGSprite;
                BgImage2.sprite = NormalBGSprite;
                HandleImage.sprite = NormalHandleSprite;
            }
            else
            {
                // When held, the handle sits at the default position plus the clamped offset, on
                // its own axis only.
                if (this.isHorizonal)
                    HandleTransform.position = new Vector3(mDefaultHandlePosition.x + MoveDelta, HandleTransform.position.y, HandleTransform.position.z);
                else 
                    HandleTransform.position = new Vector3(HandleTransform.position.x, mDefaultHandlePosition.y + MoveDelta, HandleTransform.position.z);

                if (Delta - OldDelta > 0)
                    direction = 1;
                else if (Delta - OldDelta < 0)
                    direction = -1;

                // On the frame direction turns from 1 to -1, oldDirection is still 1, so this
                // branch runs once more.
                if (direction == 1 ||
                    oldDirection == 1)
                {
                    HandleImage.transform.rotation = Quaternion.Euler(0, 0, 180);
                    // (Delta+1)/2 maps [-1,1] to [0,1], so Delta 1 shows BgImage1 fully and Delta
                    // 0 at half. The other branch mirrors this and shows BgImage2 fully at Delta
                    // -1.
                    BgImage1.GetComponent<CanvasGroup>().alpha = Mathf.Lerp(0, 1, (Delta + 1) / 2f);
                    BgImage2.GetComponent<CanvasGroup>().alpha = 0;
                }
                else if (direction == -1 ||
                    oldDirection == -1)
                {
                    HandleImage.transform.rotation = Quaternion.identity;
                    BgImage1.GetComponent<CanvasGroup>().alpha = 0;
                    BgImage2.GetComponent<CanvasGroup>().alpha = Mathf.Lerp(1, 0, (Delta + 1) / 2f);
                }
            }
            // Saved every frame, including idle ones where Delta is 0, so the next press is
            // compared against 0.
            OldDelta = Delta;
            oldDirection = direction;
        }


        //当滑动条首位顶部时,handle的图片路径会跟随着0度和180度旋转.

        public void OnPointerDown(PointerEventData eventData)
        {
            // There is no check for a pointer already held, so a new press takes over tracking.
            this.PointID = eventData.pointerId;
            pointStartPos = GetTouchPosition();

            HandleImage.sprite = ActiveHandleSprite;
            // The limit sprites override the active handle sprite set just above.
            if (isLimited)
            {
                BgImage1.sprite = LimitBgSprite;
                BgImage2.sprite = LimitBgSprite;
                HandleImage.sprite = LimitHandleSprite;
            }
            else
            {
                BgImage1.sprite = NormalBGSprite;
                BgImage2.sprite = NormalBGSprite;
                HandleImage.sprite = ActiveHandleSprite; ;
            }
        }
        public void OnPointerUp(PointerEventData eventData)
        {
            // Only the pointer currently tracked can release the slider.
            if (PointID != eventData.pointerId)
                return;

            this.PointID = -2;

            HandleImage.sprite = NormalHandleSprite;
            BgImage1.sprite = NormalBGSprite;
            BgImage2.sprite = NormalBGSprite;

        }


        private Vector2 GetTouchPosition()
        {
            // On phones the finger is matched by fingerId, and the result is Vector2.zero if it is
            // gone; elsewhere the mouse position is used.
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                var touch = Input.touches;
                for (int i = 0; i < touch.Length; i++)
                {
                    if (touch[i].fingerId == PointID)
                    {
                        return touch[i].position;
                    }
                }
                return Vector2.zero;
            }
            else
            {
               return Input.mousePosition;
            }
        }
       

        #region 
        /// <summary>
        /// 横向摇杆为xDelta,纵向摇杆为yDelta
        /// </summary>
        float MoveDelta
        {
            get
            {
                // Offset from the press point, with each axis clamped to half the size; e.g. a
                // size of 254 and a pointer 200 pixels to the right give 127.
                moveDelta = GetTouchPosition() - pointStartPos;
                moveDelta.x = Mathf.Clamp(moveDelta.x, - SizeDelta.x / 2f, SizeDelta.x / 2f);
                moveDelta.y = Mathf.Clamp(moveDelta.y, -SizeDelta.y / 2f, SizeDelta.y / 2f);
                if (isHorizonal)
                    return moveDelta.x;
                else
                    return moveDelta.y;
            }
        }
        public float Delta
        {
            get
            {
                // Divided by half the size to reach [-1,1]: 127 of 254 gives 1, and 63.5 gives
                // 0.5.
                if (PointID == -2)
                    return 0;

                if (isHorizonal)
                    return MoveDelta / SizeDelta.x * 2f;
                else
                    return MoveDelta / SizeDelta.y * 2f; ;
            }
        }
        public bool IsTouch
        {
            get
            {
                return PointID != -2;
            }
        }
        #endregion

        #region 
        bool isLimited;
        bool PCControlFlag;//电脑控制标志位
        /// <summary>
        /// 是否超限
        /// </summary>
        /// <param name="status"></param>
        public void SetLimitedStatus(bool status)
        {
            // Acts only on a change. Without PC control, sprites switch only while the slider is
            // held; while idle, Update restores normal sprites each frame it runs. With PC control
            // they switch at once. isLimited is stored either way, so the next press picks the
            // matching set.
            if (status != isLimited)
            {
                //超限
                if (status)
                {
                    if (!PCControlFlag)
                    {
                        if (PointID != -2)
                        {
                            BgImage1.sprite = LimitBgSprite;
                            BgImage2.sprite = LimitBgSprite;
                            HandleImage.sprite = LimitHandleSprite;
                        }
                    }
                    else
                    {
                        BgImage1.sprite = LimitBgSprite;
                        BgImage2.sprite = LimitBgSprite;
                        HandleImage.sprite = LimitHandleSprite;
                    }
                }
                else
                {
                    if (!PCControlFlag)
                    {
                        if (PointID != -2)
                        {
                            BgImage1.sprite = NormalBGSprite;
                            BgImage2.sprite = NormalBGSprite;
                            HandleImage.sprite = ActiveHandleSprite;
                        }
                    }
                    else
                    {
                        BgImage1.sprite = NormalBGSprite;
                        BgImage2.sprite = NormalBGSprite;
                        HandleImage.sprite = ActiveHandleSprite;
                    }
                }


                isLimited = status;
            }
        }
        public void SetPCControlFlag(bool flag)
        {
            // This flag decides whether SetLimitedStatus swaps sprites while no pointer is held.
            PCControlFlag = flag;
        }
        #endregion


        #region
        /// <summary>
        /// 设置滑动条位置
        /// </summary>
        /// <param name="status"></param>
        public void SetHandleTransformPostion(bool status)
        {
            // true puts the handle at the positive end, turned 180 degrees, with BgImage1 shown;
            // false puts it at the negative end with BgImage2 shown. This matches what Update
            // draws for Delta 1 and -1. Update's idle branch eases the handle back unless
            // isNeedUpdateHandlePosition is false.
            if (status == true)
            {
                if (this.isHorizonal)
                    HandleTransform.position = new Vector3(mDefaultHandlePosition.x + SizeDelta.x / 2f, HandleTransform.position.y, HandleTransform.position.z);
                else
                    HandleTransform.position = new Vector3(HandleTransform.position.x, mDefaultHandlePosition.y + SizeDelta.y / 2f, HandleTransform.position.z);

                if (!isLimited)
                {
                    HandleImage.sprite = ActiveHandleSprite;
                    BgImage1.sprite = NormalBGSprite;
                    BgImage2.sprite = NormalBGSprite;

                }
                else 
                {
                    HandleImage.sprite = LimitHandleSprite;
                    BgImage1.sprite = LimitBgSprite;
                    BgImage2.sprite = LimitBgSprite; 
                }

                HandleImage.transform.rotation = Quaternion.Euler(0, 0, 180);
                BgImage1.GetComponent<CanvasGroup>().alpha = 1;
                BgImage2.GetComponent<CanvasGroup>().alpha = 0;
            }
            else
            {
                if (this.isHorizonal)
                    HandleTransform.position = new Vector3(mDefaultHandlePosition.x - SizeDelta.x / 2f, HandleTransform.position.y, HandleTransform.position.z);
                else
                    HandleTransform.position = new Vector3(HandleTransform.position.x, mDefaultHandlePosition.y - SizeDelta.y / 2f, HandleTransform.position.z);

                if (!isLimited)
                {
                    HandleImage.sprite = ActiveHandleSprite;
                    BgImage1.sprite = NormalBGSprite;
                    BgImage2.sprite = NormalBGSprite;

                }
                else
                {
                    HandleImage.sprite = LimitHandleSprite;
                    BgImage1.sprite = LimitBgSprite;
                    BgImage2.sprite = LimitBgSprite;
                }

                HandleImage.transform.rotation = Quaternion.identity;
                BgImage1.GetComponent<CanvasGroup>().alpha = 0;
                BgImage2.GetComponent<CanvasGroup>().alpha = 1;
            }
        }
        #endregion
    }
}
