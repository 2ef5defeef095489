/*
 * Shows the lab's code page. On enable it turns on the LabWorkPanel, loads the CodePage web page
 * into the webpage rect under LabWorkPanel/CodePage/Left, and raises EnterProgramList. While
 * enabled, a GoProgramListMenu event runs the base view's back action.
 */
using Base;
using COMMON;
using Module.LAB.Virtual;
using UnityEngine;
using Virtual;

namespace Module.LAB.View
{
    /// <summary>
    /// 代码模块界面
    /// </summary>
    public class ModuleCodeView : ModuleBaseView
    {
        protected override void OnEnable()
        {
            base.OnEnable();
            EventMachine.Register(VirtualControlEvent.GoProgramListMenu, OnWebPageGoBackMainMenu);
            transform.Find("LabWorkPanel").gameObject.SetActive(true);
            VirtualControlManager.Instance.LoadWebPageWithType(
                WebPageType.CodePage, 0, 0, 0, 0, 
                transform.Find("LabWorkPanel/CodePage/Left/webpage").GetComponent<RectTransform>());
            EventMachine.SendEvent(LABEventID.EnterProgramList);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Paired with the registration in OnEnable so that repeated enables do not stack
            // handlers.
            EventMachine.Unregister(VirtualControlEvent.GoProgramListMenu, OnWebPageGoBackMainMenu);
        }
        
        void OnOpenBlock(params object[] args)
        {
            Debug.Log("lab----->打开block页面");
        }
        void OnWebPageGoBackMainMenu(params object[] args)
        {
            Debug.Log("lab----->网页上返回按钮被点击,返回的还是网页");
            OnWebPageBackButtonClick();
        }
    }
}
