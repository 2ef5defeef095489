/*
 * Base class for one remotely driven UI control: it keeps the control's type, index and Unity
 * GameObject, and turns incoming attribute messages into calls on that GameObject's RectTransform.
 * HandleCommonFunction decodes the generic commands below 128, checks the parameter count for
 * each, and reads typed parameters through the ParseWidgetParam helpers, which log and fall back
 * to a default instead of throwing. Create must run before any setter has effect, because it
 * registers the instance with LABCustomUIDataBase, which then builds the GameObject and writes it
 * back through the registry lookup. Subclasses supply HandleAttribute for their own messages and
 * BindListener, which runs once the GameObject exists.
 */
using System.Collections.Generic;
using Base.TOOL;
using UnityEngine;
using BRIREREL;
using UnityEngine.UI;


namespace Module.LAB
{
    /// <summary>
    /// 自定义UI对象基类
    /// </summary>
    public abstract class BRIRERELWidgetBase
    {
        /// <summary>
        /// Together with widgetIndex this forms the registry key returned by GetWidgetID;
        /// LABCustomUIDataBase.CreateWidget sets both before the widget handles any message.
        /// </summary>
        public BRIRERELWidgetType widgetType;
        public int widgetIndex;
        /// <summary>
        /// 界面上对象
        /// </summary>
        public GameObject WidgetGameObject;
        /// <summary>
        /// Starts true. The flag is stored even while WidgetGameObject is null, so a visibility set
        /// before the GameObject exists is kept and can be reapplied later, as the view does when a
        /// widget is added to the stage.
        /// </summary>
        private bool _isActive = true;
        public bool IsActive
        {
            get
            {
                return _isActive;
            }
            set
            {
                _isActive = value;
                if (WidgetGameObject != null)
                {
                    WidgetGameObject.SetActive(value);
                }
            }
        }
        public int GetWidgetID()
        {
            return CalcWidgetID((int)widgetType, widgetIndex);
        }
        /// <summary>
        /// 计算id
        /// </summary>
        /// <param name="attributeInfoParamValue"></param>
        /// <returns></returns>
        public static int CalcWidgetID(BRIRERELCustomUIAttributeInfoParamValue attributeInfoParamValue)
        {
            // Reads the same two fields a widget stores, so a message and the widget it targets
            // produce equal IDs.
            int type = attributeInfoParamValue.widgetType;
            int index = attributeInfoParamValue.widgetIndex;
            return CalcWidgetID(type, index);
        }
        /// <summary>
        /// Packs type and index into one int as type * 10000 + index; for example type 3 with index
        /// 12 gives 30012. Distinct pairs map to distinct IDs while index stays within 0 to 9999.
        /// </summary>
        public static int CalcWidgetID(int type, int index)
        {
            return type * 10000 + index;
        }

        /// <summary>
        /// Builds an outgoing payload for this widget with an empty attributeParams list for the
        /// caller to fill; LABCustomUIManger forwards FunctionEvent payloads of this type through
        /// the controller.
        /// </summary>
        protected BRIRERELCustomUIFunctionEventInfoParamValue getBRIRERELCustomUIFunctionEventInfoParamValue()
        {
            return new BRIRERELCustomUIFunctionEventInfoParamValue()
            {
                widgetType = (int)this.widgetType,
                widgetIndex = this.widgetIndex,
                attributeParams = new List<BRIRERELCustomUIParamStruct>()
            };
        }
        /// <summary>
        /// 处理控件属性
        /// </summary>
        /// <param name="attributeInfoParamValue"></param>
        public abstract void HandleAttribute(BRIRERELCustomUIAttributeInfoParamValue attributeInfoParamValue);
        /// <summary>
        /// 绑定监听器
        /// </summary>
        public abstract void BindListener();
        #region AttributeFunction


        /// <summary>
        /// 创建
        /// </summary>
        public virtual void Create()
        {
            // Registration has to come first: GenerateWidgetGameObject finds this instance through
            // the registry by type and index and writes the new GameObject into it, so an
            // unregistered widget would not receive one.
            LABCustomUIDataBase.Instance.AddWidget(this);
            BRIRERELWidgetBase widgetBase = LABCustomUIDataBase.Instance.GenerateWidgetGameObject(widgetType, widgetIndex);
            // The view reacts by parenting the GameObject under its created-widgets root and
            // deactivating it, so the control stays hidden until it is added to the stage.
            COMMON.EventMachine.SendEvent(LABCustomUIEvent.CreateWidgetUI, widgetBase);
            // Named last because SetName does nothing until WidgetGameObject is assigned; a Button
            // with index 2 becomes Button_2.
            SetName(widgetType.ToString() + "_" + widgetIndex);
        }

        /// <summary>
        /// 销毁
        /// </summary>
        public virtual void Destory()
        {
            // The registry entry goes first; an instance that never got a GameObject is only
            // removed from the registry. GameObject.Destroy takes effect at the end of the current
            // frame.
            LABCustomUIDataBase.Instance.RemoveWidget(this);
            if (WidgetGameObject != null)
            {
                GameObject.Destroy(WidgetGameObject);
            }
        }

        /// <summary>
        /// 设置显示状态
        /// </summary>
        /// <param name="active"></param>
        public virtual void SetActive(bool active)
        {
            this.IsActive = active;
        }

        /// <summary>
        /// 设置名称
        /// </summary>
        /// <param name="name"></param>
        public virtual void SetName(string name)
        {
            // Like the other setters below, this is silently ignored until Create has given the
            // widget a GameObject.
            if (WidgetGameObject != null)
            {
                this.WidgetGameObject.name = name;
            }
        }

        /// <summary>
        /// 设置坐标
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public virtual void SetPosition(float x, float y)
        {
            if (WidgetGameObject != null)
            {
                // anchoredPosition places the pivot relative to the anchor reference point; the
                // Vector3 is narrowed to a Vector2, so the z of 0 is dropped.
                this.WidgetGameObject.GetComponent<RectTransform>().anchoredPosition = new Vector3(x, y, 0);
            }
        }

        /// <summary>
        /// 设置大小
        /// </summary>
        /// <param name="w"></param>
        /// <param name="h"></param>
        public virtual void SetSize(float w, float h)
        {
            if (WidgetGameObject != null)
            {
                // sizeDelta equals the size only when the anchors meet; with stretched anchors it
                // is how much larger or smaller the rect is than the anchor area.
                this.WidgetGameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(w, h);
            }
        }

        /// <summary>
        /// 设置旋转
        /// </summary>
        /// <param name="rotation"></param>
        public virtual void SetRotation(float rotation)
        {
            if (WidgetGameObject != null)
            {
                // Only the z angle is replaced, so any tilt about x and y is kept; SetRotation(90)
                // turns the control to 90 degrees in the UI plane whatever its current z.
                Vector3 angles = this.WidgetGameObject.GetComponent<RectTransform>().localRotation.eulerAngles;
                angles.z = rotation;
                Quaternion quaternion = new Quaternion();
                quaternion.eulerAngles = angles;
                this.WidgetGameObject.GetComponent<RectTransform>().localRotation = quaternion;
            }
        }

        /// <summary>
        /// 设置中心点
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public virtual void SetPivot(float x, float y)
        {
            if (WidgetGameObject != null)
            {
                // Pivot uses normalized rect coordinates, so (0.5, 0.5) is the center and (0, 0)
                // the bottom-left; position, rotation and size all act around it.
                this.WidgetGameObject.GetComponent<RectTransform>().pivot = new Vector2(x, y);
            }
        }

        /// <summary>
        /// 设置顺序
        /// </summary>
        /// <param name="order"></param>
        public virtual void SetOrder(int order)
        {
            if (WidgetGameObject != null)
            {
                // Sibling index sets draw order among the parent's children, with later siblings
                // drawn on top.
                this.WidgetGameObject.GetComponent<Transform>().SetSiblingIndex(order);
            }
        }
        #endregion
        protected virtual void HandleCommonFunction(BRIRERELCustomUIAttributeInfoParamValue attributeInfoParamValue)
        {
            // Values from 128 up are not handled here. Each command below acts only when the
            // parameter count matches exactly; a wrong count, or an unknown value below 128, does
            // nothing and logs nothing.
            if (attributeInfoParamValue.invokeFunction < 128)// 指令
            {
                switch ((BRIRERELWidgetCommonFunction)attributeInfoParamValue.invokeFunction)
                {
                    case BRIRERELWidgetCommonFunction.Create:
                        Create();
                        break;
                    case BRIRERELWidgetCommonFunction.Destory:
                        Destory();
                        break;
                    // The parameter must carry type code 0; any other code is read as false, so
                    // the control is hidden.
                    case BRIRERELWidgetCommonFunction.SetActive:
                        if (attributeInfoParamValue.attributeParams.Count == 1)
                        {
                            bool isActive = ParseWidgetParamTypeBool(attributeInfoParamValue.attributeParams[0]);
                            SetActive(isActive);
                        }
                        break;
                    case BRIRERELWidgetCommonFunction.SetName:
                        if (attributeInfoParamValue.attributeParams.Count == 1)
                        {
                            string name = ParseWidgetParamTypeString(attributeInfoParamValue.attributeParams[0]);
                            SetName(name);
                        }
                        break;
                    case BRIRERELWidgetCommonFunction.SetPosition:
                        if (attributeInfoParamValue.attributeParams.Count == 2)
                        {
                            float x = ParseWidgetParamTypeFloat(attributeInfoParamValue.attributeParams[0]);
                            float y = ParseWidgetParamTypeFloat(attributeInfoParamValue.attributeParams[1]);
                            SetPosition(x, y);
                        }
                        break;
                    // Width and height are read as ints, so both parameters must carry type code
                    // 1; a float-coded value such as 120.5 is logged and becomes 0.
                    case BRIRERELWidgetCommonFunction.SetSize:
                        if (attributeInfoParamValue.attributeParams.Count == 2)
                        {
                            int w = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[0]);
                            int h = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[1]);
                            SetSize(w, h);
                        }
                        break;
                    case BRIRERELWidgetCommonFunction.SetRotation:
                        if (attributeInfoParamValue.attributeParams.Count == 1)
                        {
                            float rotation = ParseWidgetParamTypeFloat(attributeInfoParamValue.attributeParams[0]);
                            SetRotation(rotation);
                        }
                        break;
                    case BRIRERELWidgetCommonFunction.SetPivot:
                        if (attributeInfoParamValue.attributeParams.Count == 2)
                        {
                            float x = ParseWidgetParamTypeFloat(attributeInfoParamValue.attributeParams[0]);
                            float y = ParseWidgetParamTypeFloat(attributeInfoParamValue.attributeParams[1]);
                            SetPivot(x, y);
                        }
                        break;
                    // A failed parse gives 0, which moves the control to the back of its siblings.
                    case BRIRERELWidgetCommonFunction.SetOrder:
                        if (attributeInfoParamValue.attributeParams.Count == 1)
                        {
                            int order = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[0]);
                            SetOrder(order);
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        #region ParseParam
        /// <summary>
        /// Each ParseWidgetParamType helper checks the type code first and parses second; a wrong
        /// code or a failed parse is logged and yields the type's default, so a bad parameter never
        /// throws out of a command. bool.Parse accepts true or false in any letter case.
        /// </summary>
        protected bool ParseWidgetParamTypeBool(BRIRERELCustomUIParamStruct param)
        {
            bool r = false;
            try
            {
                if (param.type == 0)//0:bool 1:int 2:float 3:string
                {
                    r = bool.Parse(param.value);
                }
                else
                {
                    Debug.LogError($"ParseWidgetParamTypeBool: expect bool type,but receive {param.type} type");
                }
            }
            catch
            {
                Debug.LogError($"ParseWidgetParamTypeBool: expect bool,but receive   {param}");
            }
            return r;
        }


        /// <summary>
        /// A value outside the int range, such as 3000000000, makes int.Parse throw, and the result
        /// is 0.
        /// </summary>
        protected int ParseWidgetParamTypeInt(BRIRERELCustomUIParamStruct param)
        {
            int r = 0;
            try
            {
                if (param.type == 1)//0:bool 1:int 2:float 3:string
                {
                    r = int.Parse(param.value);
                }
                else
                {
                    Debug.LogError($"ParseWidgetParamTypeInt: expect int type,but receive {param.type} type");
                }
            }
            catch
            {
                Debug.LogError($"ParseWidgetParamTypeInt: expect int,but receive   {param}");
            }
            return r;
        }

        protected float ParseWidgetParamTypeFloat(BRIRERELCustomUIParamStruct param)
        {
            float r = 0;
            try
            {
                if (param.type == 2)//0:bool 1:int 2:float 3:string
                {
                    // The sender writes a dot as the decimal separator, whatever this device's culture.
                    r = float.Parse(param.value, global::System.Globalization.CultureInfo.InvariantCulture);
                }
                else
                {
                    Debug.LogError($"ParseWidgetParamTypeFloat: expect float type,but receive {param.type} type");
                }
            }
            catch
            {
                Debug.LogError($"ParseWidgetParamTypeFloat: expect float,but receive   {param}");
            }
            return r;
        }

        /// <summary>
        /// The value is returned as is with no parsing; a wrong type code gives an empty string.
        /// </summary>
        protected string ParseWidgetParamTypeString(BRIRERELCustomUIParamStruct param)
        {
            string r = "";
            try
            {
                if (param.type == 3)//0:bool 1:int 2:float 3:string
                {
                    r = param.value;
                }
                else
                {
                    Debug.LogError($"ParseWidgetParamTypeString: expect string type,but receive {param.type} type");
                }
            }
            catch
            {
                Debug.LogError($"ParseWidgetParamTypeString: expect string,but receive   {param}");
            }
            return r;
        }

        /// <summary>
        /// Expects four int-coded channels in 0 to 255, each divided by 255: 255, 128, 0, 255 gives
        /// about (1, 0.502, 0, 1). A count other than four logs and returns white; a channel that
        /// fails to parse becomes 0.
        /// </summary>
        protected Color ParseWidgetParamColor(BRIRERELCustomUIAttributeInfoParamValue attributeInfoParamValue)
        {
            Color color = Color.white;
            if (attributeInfoParamValue.attributeParams.Count == 4)
            {
                int r = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[0]);
                int g = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[1]);
                int v = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[2]);
                int a = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[3]);
                color = new Color(r / 255f, g / 255f, v / 255f, a / 255f);
            }
            else
            {
                Debug.LogError($"ParseWidgetParamColor: expect 4 params,but receive   {attributeInfoParamValue.attributeParams.Count}");
            }
            return color;
        }
        #endregion
    }
}
