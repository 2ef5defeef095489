/*
 * Keeps the live custom-UI widgets in a dictionary keyed by BRIRERELWidgetBase.CalcWidgetID and
 * routes each incoming attribute message to its widget. A creation message (invokeFunction 0) gets
 * a new instance from CreateWidget; messages for an ID with no registered widget are queued and
 * replayed right after that ID's creation message. Widgets register themselves from their own
 * Create, after which GenerateWidgetGameObject instantiates a cached Resources prefab and writes
 * it into the registered instance. DestroyAllWidgets clears the registry and the pending queues
 * together.
 */
using System.Collections;
using System.Collections.Generic;
using Base.TOOL;
using BRIREREL;
using COMMON;
using System;
using UnityEngine.UI;

namespace Module.LAB
{
    /// <summary>
    /// 自定义UI管理单例类
    /// </summary>
    public class LABCustomUIDataBase : U3DSingleton<LABCustomUIDataBase>
    {
        /// <summary>
        /// Set from outside through SetCurrentStage; DestroyAllWidgets asks it to tear down its
        /// widgets before the registry is dropped.
        /// </summary>
        private BRIRERELWidgetStage CurrentStage;
        private Dictionary<int, BRIRERELWidgetBase> Widgets = new Dictionary<int, BRIRERELWidgetBase>();
        /// <summary>
        /// One loaded prefab per widget type, so Resources.Load runs at most once for each type;
        /// DestroyAllWidgets leaves this cache in place.
        /// </summary>
        public Dictionary<BRIRERELWidgetType, UnityEngine.GameObject> WidgetPerfabDict = new Dictionary<BRIRERELWidgetType, UnityEngine.GameObject>();
        /// <summary>
        /// Messages that arrived for a widget ID before any widget with that ID was registered, one
        /// queue per ID, in arrival order.
        /// </summary>
        public Dictionary<int, Queue<BRIRERELCustomUIAttributeInfoParamValue>> AttributeInfoParamCache = new Dictionary<int, Queue<BRIRERELCustomUIAttributeInfoParamValue>>();

        /// <summary>
        /// 设置当前的Stage
        /// </summary>
        /// <param name="stage"></param>
        public void SetCurrentStage(BRIRERELWidgetStage stage)
        {
            CurrentStage = stage;
        }

        public BRIRERELWidgetStage GetCurrentStage()
        {
            return CurrentStage;
        }
        /// <summary>
        /// 销毁所有的控件
        /// </summary>
        public void DestroyAllWidgets()
        {
            if (CurrentStage != null)
            {
                // The stage is told first, while the widgets are still registered; the new empty
                // dictionaries then also drop queued messages for widgets that were never created.
                CurrentStage.DestroyAllWidgets();
            }
            Widgets = new Dictionary<int, BRIRERELWidgetBase>();
            AttributeInfoParamCache = new Dictionary<int, Queue<BRIRERELCustomUIAttributeInfoParamValue>>();
        }
        public BRIRERELWidgetBase GetWidget(BRIRERELWidgetType type, int index)
        {
            int widgetID = BRIRERELWidgetBase.CalcWidgetID((int)type, index);
            // Returns null when nothing is registered under the ID.
            if (Widgets.ContainsKey(widgetID))
            {
                return Widgets[widgetID];
            }
            return null;
        }

        public BRIRERELWidgetBase GetWidget(BRIRERELCustomUIAttributeInfoParamValue attributeInfoParamValue)
        {
            int widgetID = BRIRERELWidgetBase.CalcWidgetID(attributeInfoParamValue);
            if (Widgets.ContainsKey(widgetID))
            {
                return Widgets[widgetID];
            }
            return null;
        }


        /// <summary>
        /// 对应控件是否已经存在
        /// </summary>
        /// <param name="widgetBase"></param>
        /// <returns></returns>
        public bool isWidgetExist(BRIRERELWidgetBase widgetBase)
        {
            return Widgets.ContainsKey(widgetBase.GetWidgetID());
        }
        /// <summary>
        /// 添加控件到集合之中
        /// </summary>
        /// <param name="widgetBase"></param>
        public void AddWidget(BRIRERELWidgetBase widgetBase)
        {
            // The first instance registered under an ID is kept; a later one with the same type
            // and index is ignored.
            if (Widgets.ContainsKey(widgetBase.GetWidgetID()))
            {
                return;
            }
            Widgets[widgetBase.GetWidgetID()] = widgetBase;

        }
        /// <summary>
        /// 移除控件从集合之中
        /// </summary>
        /// <param name="widgetBase"></param>
        public void RemoveWidget(BRIRERELWidgetBase widgetBase)
        {
            if (!Widgets.ContainsKey(widgetBase.GetWidgetID()))
            {
                return;
            }
            Widgets.Remove(widgetBase.GetWidgetID());
        }

        /// <summary>
        /// 分发UI属性信息到Widget之中
        /// </summary>
        /// <param name="attributeInfoParamValue"></param>
        public void DispatchAttributeInfo(BRIRERELCustomUIAttributeInfoParamValue attributeInfoParamValue)
        {
            if (attributeInfoParamValue == null)
            {
                return;
            }
            BRIRERELWidgetBase widgetBase = GetWidget((BRIRERELWidgetType)attributeInfoParamValue.widgetType, attributeInfoParamValue.widgetIndex);

            // For a creation message the looked-up instance is replaced by a freshly built one
            // that is not yet registered; it joins the registry when HandleAttribute runs its
            // Create.
            if (attributeInfoParamValue.invokeFunction == 0)
            {
                widgetBase = CreateWidget(attributeInfoParamValue);
                if (widgetBase != null && AttributeInfoParamCache.ContainsKey(widgetBase.GetWidgetID()))
                {
                    // The creating message is handled first so that its Create path registers the
                    // widget and builds its GameObject before the queued ones are replayed.
                    widgetBase.HandleAttribute(attributeInfoParamValue);
                    // The count is read once, so the loop replays exactly the messages queued
                    // before the creation message arrived.
                    var queueCount = AttributeInfoParamCache[widgetBase.GetWidgetID()].Count;
                    for (int i = 0; i < queueCount; i++)
                    {
                        var param = AttributeInfoParamCache[widgetBase.GetWidgetID()].Dequeue();
                        // Queued messages are applied after the creating one, in their original
                        // arrival order.
                        widgetBase.HandleAttribute(param);
                    }
                    AttributeInfoParamCache.Remove(widgetBase.GetWidgetID());
                    return;
                }
            }

            if (widgetBase != null)
            {
                // A creating message with nothing queued for it is handled here. Its Create
                // path is what registers the widget and builds its GameObject.
                widgetBase.HandleAttribute(attributeInfoParamValue);
            }
            else
            {
                // Reached when no widget is registered and none was built here: messages sent
                // ahead of their creation message, and creation messages for a type CreateWidget
                // cannot build. For example, a SetPosition for Button index 3 sent before that
                // button's creation message waits here and is applied right after it.
                int widgetID = BRIRERELWidgetBase.CalcWidgetID(attributeInfoParamValue);
                if (!AttributeInfoParamCache.ContainsKey(widgetID))
                {
                    AttributeInfoParamCache.Add(widgetID, new Queue<BRIRERELCustomUIAttributeInfoParamValue>());
                }
                AttributeInfoParamCache[widgetID].Enqueue(attributeInfoParamValue);
            }
        }

        private BRIRERELWidgetBase CreateWidget(BRIRERELCustomUIAttributeInfoParamValue attributeInfoParamValue)
        {
            BRIRERELWidgetType widgetType = (BRIRERELWidgetType)attributeInfoParamValue.widgetType;
            BRIRERELWidgetBase widgetBase = null;
            switch (widgetType)
            {
                case BRIRERELWidgetType.Stage:
                    widgetBase = new BRIRERELWidgetStage();
                    break;
                case BRIRERELWidgetType.Button:
                    widgetBase = new BRIRERELWidgetButton();
                    break;
                case BRIRERELWidgetType.Toggle:
                    widgetBase = new BRIRERELWidgetToggle();
                    break;
                case BRIRERELWidgetType.Slider:
                    widgetBase = new BRIRERELWidgetSlider();
                    break;
                case BRIRERELWidgetType.DropDown:
                    widgetBase = new BRIRERELWidgetDropdown();
                    break;
                case BRIRERELWidgetType.Text:
                    widgetBase = new BRIRERELWidgetText();
                    break;
                case BRIRERELWidgetType.InputField:
                    widgetBase = new BRIRERELWidgetInputField();
                    break;
                // JoyStick and unlisted types give no instance, so DispatchAttributeInfo queues
                // their creation message instead.
                case BRIRERELWidgetType.JoyStick:
                    break;
                default:
                    break;
            }
            if (widgetBase == null)
            {
                return null;
            }
            // Type and index are copied so GetWidgetID of the new instance matches the message's
            // ID; the instance is not registered here.
            widgetBase.widgetType = (BRIRERELWidgetType)attributeInfoParamValue.widgetType;
            widgetBase.widgetIndex = attributeInfoParamValue.widgetIndex;
            return widgetBase;
        }

        /// <summary>
        /// 生成控件GameObject，将其写入到Widget之中
        /// </summary>
        /// <param name="attributeInfoParamValue"></param>
        public BRIRERELWidgetBase GenerateWidgetGameObject(BRIRERELCustomUIAttributeInfoParamValue attributeInfoParamValue)
        {
            return GenerateWidgetGameObject((BRIRERELWidgetType)attributeInfoParamValue.widgetType, attributeInfoParamValue.widgetIndex);
        }

        /// <summary>
        /// 生成控件GameObject，将其写入到Widget之中
        /// </summary>
        /// <param name="widgetType"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public BRIRERELWidgetBase GenerateWidgetGameObject(BRIRERELWidgetType widgetType, int index)
        {
            BRIRERELWidgetBase widgetBase = null;
            // The stage is stretched over its parent: anchors span 0 to 1, and sizeDelta is copied
            // from the RectTransform of the object named UIViewRoot, which must exist in the
            // scene.
            if (widgetType == BRIRERELWidgetType.Stage)
            {
                if (!WidgetPerfabDict.ContainsKey(BRIRERELWidgetType.Stage))
                {
                    var stagePrefab = UnityEngine.Resources.Load<UnityEngine.GameObject>("CustomUIWidget/WidgetStage");
                    WidgetPerfabDict.Add(BRIRERELWidgetType.Stage, stagePrefab);
                }

                var widget = UnityEngine.Object.Instantiate(WidgetPerfabDict[BRIRERELWidgetType.Stage]);
                UnityEngine.RectTransform rt = widget.GetComponent<UnityEngine.RectTransform>();
                // The two inset calls zero the left and top offsets before the anchors are
                // switched to stretch.
                rt.SetInsetAndSizeFromParentEdge(UnityEngine.RectTransform.Edge.Left, 0, 0);
                rt.SetInsetAndSizeFromParentEdge(UnityEngine.RectTransform.Edge.Top, 0, 0);
                rt.anchorMin = UnityEngine.Vector2.zero;
                rt.anchorMax = UnityEngine.Vector2.one;
                rt.localScale = UnityEngine.Vector3.one;
                rt.sizeDelta = UnityEngine.GameObject.Find("UIViewRoot").GetComponent<UnityEngine.RectTransform>().sizeDelta;

                // The widget must already be registered, as Create ensures, because the GameObject
                // is written into whatever instance the registry holds for this type and index.
                widgetBase = GetWidget(widgetType, index);
                widgetBase.WidgetGameObject = widget;
            }
            else
            {
                if (!WidgetPerfabDict.ContainsKey(widgetType))
                {
                    // Paths follow CustomUIWidget/Widget plus the type name, so Button loads
                    // CustomUIWidget/WidgetButton, matching the Stage path above.
                    var widgetPrefab = UnityEngine.Resources.Load<UnityEngine.GameObject>("CustomUIWidget/Widget" + widgetType.ToString());
                    WidgetPerfabDict.Add(widgetType, widgetPrefab);
                }

                var widget = UnityEngine.Object.Instantiate(WidgetPerfabDict[widgetType]);
                widgetBase = GetWidget(widgetType, index);
                widgetBase.WidgetGameObject = widget;
            }
            // BindListener runs only after WidgetGameObject is set, once per generated GameObject.
            widgetBase.BindListener();
            return widgetBase;
        }
    }


}
