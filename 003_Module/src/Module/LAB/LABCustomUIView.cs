/*
 * Hosts the custom UI on screen: it stays invisible and ignores input until the robot enters FPV,
 * parents each newly created widget GameObject under WidgetsCreatedRoot in a hidden state, and
 * moves a widget under its parent widget or under this view when AddWidgetToStage is raised. When
 * the block program stops or the robot disconnects it destroys the widget GameObjects, alongside
 * the registry clearing done by LABCustomUIDataBase on the same events.
 */
using Base.CONTROL;
using Base.TOOL;
using BRIREREL;
using COMMON;
using UnityEngine;

namespace Module.LAB
{
    /// <summary>
    /// 自定义UI视图
    /// </summary>
    public class LABCustomUIView : MonoBehaviour
    {
        private Transform widgetsCreatedRoot;

        private void Awake()
        {
            // Looked up by name among the direct children; if absent the field stays null and
            // DestroyAllWidgets skips that root.
            widgetsCreatedRoot = transform.Find("WidgetsCreatedRoot");


            EventMachine.Register(LABCustomUIEvent.CreateWidgetUI, OnCreateWidgetUI);
            EventMachine.Register(LABCustomUIEvent.AddWidgetToStage, OnAddWidgetToStage);
            EventMachine.Register(CommonEventID.Event_RobotEnterFPV, OnRobotEnterFPV);
            EventMachine.Register(LABCustomUIEvent.BlockStopRunning, OnBlockStopRunning);
            EventMachine.Register(LABCustomUIEvent.RobotIsConnect, OnRobotIsConnect);

            // The view starts hidden and lets clicks pass through until OnRobotEnterFPV shows it.
            GetComponent<CanvasGroup>().alpha = 0;
            GetComponent<CanvasGroup>().interactable = false;
            GetComponent<CanvasGroup>().blocksRaycasts = false;
        }

        private void OnDestroy()
        {
            EventMachine.Unregister(LABCustomUIEvent.CreateWidgetUI, OnCreateWidgetUI);
            EventMachine.Unregister(LABCustomUIEvent.AddWidgetToStage, OnAddWidgetToStage);
            EventMachine.Unregister(CommonEventID.Event_RobotEnterFPV, OnRobotEnterFPV);
            EventMachine.Unregister(LABCustomUIEvent.BlockStopRunning, OnBlockStopRunning);
            EventMachine.Unregister(LABCustomUIEvent.RobotIsConnect, OnRobotIsConnect);
        }

        private void OnRobotEnterFPV(params object[] args)
        {
            bool isEnter = (bool)args[0];
            // Alpha, interactable and blocksRaycasts change together, so a hidden view also
            // receives no clicks.
            GetComponent<CanvasGroup>().alpha = isEnter ? 1 : 0;
            GetComponent<CanvasGroup>().interactable = isEnter;
            GetComponent<CanvasGroup>().blocksRaycasts = isEnter;
        }
        private void OnCreateWidgetUI(params object[] args)
        {
            BRIRERELWidgetBase widgetBase = (BRIRERELWidgetBase)args[0];
            // SetParent keeps the world position by default, so local position and scale are reset
            // afterwards.
            widgetBase.WidgetGameObject.transform.SetParent(widgetsCreatedRoot);
            widgetBase.WidgetGameObject.transform.localPosition = Vector3.zero;
            widgetBase.WidgetGameObject.transform.localScale = Vector3.one;
            // Only the GameObject is deactivated; the widget's IsActive flag is untouched, and
            // OnAddWidgetToStage reapplies it.
            widgetBase.WidgetGameObject.SetActive(false);
        }

        /// <summary>
        /// 添加widget到Stage之中
        /// </summary>
        /// <param name="args"></param>
        private void OnAddWidgetToStage(params object[] args)
        {
            BRIRERELWidgetBase widgetBase = (BRIRERELWidgetBase)args[0];
            BRIRERELWidgetBase parentWidgetBase = (BRIRERELWidgetBase)args[1];
            // A null parent widget places the control directly under this view.
            if (parentWidgetBase != null)
            {
                widgetBase.WidgetGameObject.transform.SetParent(parentWidgetBase.WidgetGameObject.transform);
            }
            else
            {
                widgetBase.WidgetGameObject.transform.SetParent(gameObject.transform);
            }
            // Reapplying the stored flag undoes the deactivation done at creation.
            widgetBase.SetActive(widgetBase.IsActive);
        }

        private void OnRemoveWidgetFromStage(params object[] args)
        {
            BRIRERELWidgetBase widgetBase = (BRIRERELWidgetBase)args[0];
            BRIRERELWidgetBase parentWidgetBase = (BRIRERELWidgetBase)args[1];
            if (parentWidgetBase != null)
            {
                widgetBase.WidgetGameObject.transform.SetParent(parentWidgetBase.WidgetGameObject.transform);
            }
            else
            {
                widgetBase.WidgetGameObject.transform.SetParent(gameObject.transform);
            }
            widgetBase.SetActive(widgetBase.IsActive);
        }

        private void OnBlockStopRunning(params object[] args)
        {
            DestroyAllWidgets();
        }

        private void OnRobotIsConnect(params object[] args)
        {
            bool isConnect = (bool)args[0];
            if (!isConnect)
            {
                DestroyAllWidgets();
            }
        }

        private void DestroyAllWidgets()
        {
            if (widgetsCreatedRoot != null)
            {
                // Object.Destroy is deferred to the end of the frame, so childCount and the child
                // indices stay the same while both loops run.
                for (int i = 0; i < widgetsCreatedRoot.transform.childCount; i++)
                {
                    Destroy(widgetsCreatedRoot.transform.GetChild(i).gameObject);
                }
            }
            // Starts at 1, so the first child of this view is kept while all later ones are
            // destroyed.
            for (int i = 1; i < transform.childCount; i++)
            {
                Destroy(transform.GetChild(i).gameObject);
            }
        }
    }
}
