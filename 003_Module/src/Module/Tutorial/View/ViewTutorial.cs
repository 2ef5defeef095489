/*
 * Hosts the tutorial pages under this view. Each TutorialViewOpen pushes its counter type and
 * loads a prefab named after it. It then reactivates a child with that name or instantiates one at
 * the end of the frame. Each CloseButtonClick pops one entry, and the view closes once none
 * remain. Entering any logic state closes the view at once.
 */
using COMMON;
using System.Collections;
using System.Collections.Generic;
using Base.TOOL;
using UI;
using UnityEngine;

namespace Module.Tutorial.View
{
    public class ViewTutorial : UIView
    {

        /// <summary>
        /// Only its count is used: it holds one entry per page shown and not yet closed.
        /// </summary>
        Stack<StatisticType> viewStack = new Stack<StatisticType>(); 

        void Awake()
        {
            EventMachine.Register(CommonEventID.Event_Logic_StateEnter, OnLogicStateChange);
            EventMachine.Register(TutorialEventID.TutorialViewOpen, OnTutorialViewType);
            EventMachine.Register(TutorialEventID.CloseButtonClick, OnCloseButtonClick);
        }

        void OnDestroy()
        {
            EventMachine.Unregister(CommonEventID.Event_Logic_StateEnter, OnLogicStateChange);
            EventMachine.Unregister(TutorialEventID.TutorialViewOpen, OnTutorialViewType);
            EventMachine.Unregister(TutorialEventID.CloseButtonClick, OnCloseButtonClick);
        }

        void OnLogicStateChange(params object[] args)
        {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_Tutorial);
        }

        void OnTutorialViewType(params object[] args)
        {
            StatisticType mStatisticType = (StatisticType)args[0];

            Debug.Log("OnTutorialViewType" + mStatisticType);
            viewStack.Push(mStatisticType);
            // Example: SingleTracking loads "TutorialViewSingleTracking", and SingleMoveAndControl
            // loads "TutorialViewSingleMoveAndControlPC".
            string prefabName = "TutorialView" + mStatisticType.ToString();
            if (mStatisticType == StatisticType.SingleMoveAndControl)
            {
                prefabName += "PC";
            }
            GameObject prefab = Resources.Load<GameObject>(prefabName);
            Transform TutorialViewTransform = this.transform;
            // Finding the child by prefab name works because ISpawnGameObject renames each
            // instance to the prefab name.
            if (TutorialViewTransform.Find(prefab.name) != null)
            {
                TutorialViewTransform.Find(prefab.name).gameObject.SetActive(true);
            }
            else
            {
                // The coroutine runs on the UIViewRoot singleton rather than on this view.
                U3DSingleton<UIViewRoot>.Instance.StartCoroutine(ISpawnGameObject(prefab, TutorialViewTransform));
            }
        }

        IEnumerator ISpawnGameObject(GameObject perfab, Transform objParent)
        {
            yield return new WaitForEndOfFrame();
            GameObject go = GameObject.Instantiate(perfab, objParent);
            // Last sibling draws the new page above the pages that are already there.
            go.transform.SetAsLastSibling();
            go.transform.localScale = Vector3.one;
            go.name = perfab.name;
        }

        private void OnCloseButtonClick(params object[] args)
        {
            if (viewStack.Count > 0)
            {
                viewStack.Pop();
            }
            // A close that arrives with the stack already empty still closes the view.
            if (viewStack.Count <= 0)
            {
                EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_Tutorial);
            }
        }
    }
}
