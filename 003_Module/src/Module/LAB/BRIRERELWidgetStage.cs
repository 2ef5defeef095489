/*
 * Acts as a container widget that tracks other widgets by their widget ID and can destroy them
 * together. When created, it registers itself with the LABCustomUIDataBase singleton as the
 * current stage. Attribute messages ask it to add or remove widgets, but it does not change its
 * own table for these. Instead it looks each widget up in the database and raises AddWidgetToStage
 * or RemoveWidgetFromStage through EventMachine.
 */
using BRIREREL;
using COMMON;
using System.Collections.Generic;
using UnityEngine;
using Base.TOOL;

namespace Module.LAB
{
    public class BRIRERELWidgetStage : BRIRERELWidgetBase
    {
        /// <summary>
        /// Keyed by GetWidgetID; a widget belongs to the stage only while it is stored as a value
        /// here.
        /// </summary>
        private Dictionary<int, BRIRERELWidgetBase> Widgets = new Dictionary<int, BRIRERELWidgetBase>();

        public void Add(BRIRERELWidgetBase widgetBase)
        {
            // The duplicate check is by instance, not by ID, so a different widget whose ID is
            // already present replaces the older entry.
            if (Widgets.ContainsValue(widgetBase))
            { // 如果存在控件栈中
                return;
            }

            Widgets[widgetBase.GetWidgetID()] = widgetBase;
        }

        public void Remove(BRIRERELWidgetBase widgetBase)
        {
            if (!Widgets.ContainsValue(widgetBase))
            {
                return;
            }

            // Removes by the widget's current ID, and only when this exact instance is stored.
            Widgets.Remove(widgetBase.GetWidgetID());
        }

        public void DestroyAllWidgets()
        {
            foreach (var pair in Widgets)
            {
                if (pair.Value != null)
                {
                    // Null entries are skipped; every other stored widget gets Destory called on
                    // it.
                    pair.Value.Destory();
                }
            }
        }

        public override void Create()
        {
            widgetType = Module.LAB.BRIRERELWidgetType.Stage;
            base.Create();

            // After base creation, looks up a widget with this stage's own type and index. If one
            // exists, it is sent with a null stage argument, whereas AddWidget passes this.
            BRIRERELWidgetBase widget = U3DSingleton<LABCustomUIDataBase>.Instance.GetWidget(widgetType, widgetIndex);
            if(widget != null)
            {
                EventMachine.SendEvent(LABCustomUIEvent.AddWidgetToStage, widget, null);
            }

            // Registered as the current stage only after the add event has been sent.
            U3DSingleton<LABCustomUIDataBase>.Instance.SetCurrentStage(this);
        }

        private void AddWidget(BRIRERELWidgetType type, int index)
        {
            BRIRERELWidgetBase widget = U3DSingleton<LABCustomUIDataBase>.Instance.GetWidget(type, index);
            if (widget != null)
            {
                EventMachine.SendEvent(LABCustomUIEvent.AddWidgetToStage, widget, this);
            }
        }

        private void RemoveWidget(BRIRERELWidgetType type, int index)
        {
            BRIRERELWidgetBase widget = U3DSingleton<LABCustomUIDataBase>.Instance.GetWidget(type, index);
            if (widget != null)
            {
                EventMachine.SendEvent(LABCustomUIEvent.RemoveWidgetFromStage, widget);
            }
        }

        public override void HandleAttribute(BRIRERELCustomUIAttributeInfoParamValue attributeInfoParamValue)
        {
            if(attributeInfoParamValue.invokeFunction < 0x80)
            {
                HandleCommonFunction(attributeInfoParamValue);
                return;
            }

            BRIRERELWidgetStageEventType type = (BRIRERELWidgetStageEventType)attributeInfoParamValue.invokeFunction;
            switch (type)
            {
                case BRIRERELWidgetStageEventType.AddWidget:
                    if (attributeInfoParamValue.attributeParams.Count == 2)
                    {
                        // Exactly two parameters are needed: parameter 0 is the widget type as an
                        // integer and parameter 1 its index.
                        BRIRERELWidgetType widgetType = (BRIRERELWidgetType)ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[0]);
                        int widgetIndex = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[1]);

                        AddWidget(widgetType, widgetIndex);
                    }
                    break;
                case BRIRERELWidgetStageEventType.RemoveWidget:
                    if (attributeInfoParamValue.attributeParams.Count == 2)
                    {
                        BRIRERELWidgetType widgetType = (BRIRERELWidgetType)ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[0]);
                        int widgetIndex = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[1]);

                        RemoveWidget(widgetType, widgetIndex);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The stage has no UI callbacks, so there is nothing to bind.
        /// </summary>
        public override void BindListener()
        {
            
        }
    }
}
