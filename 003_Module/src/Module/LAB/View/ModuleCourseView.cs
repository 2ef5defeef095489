/*
 * Shows the course page. On enable it turns on the LabWorkPanel and loads the CoursePage web page
 * into the same webpage rect the code view uses. While enabled, a GoGuideMenu event runs the base
 * view's back action.
 */
using Base;
using COMMON;
using Module.LAB.Virtual;
using UnityEngine;
using Virtual;

namespace Module.LAB.View
{
    /// <summary>
    /// 课程模块界面
    /// </summary>
    public class ModuleCourseView : ModuleBaseView
    {
        protected override void OnEnable()
        {
            base.OnEnable();
            EventMachine.Register(VirtualControlEvent.GoGuideMenu, OnWebPageGoGuideMenu);
            transform.Find("LabWorkPanel").gameObject.SetActive(true);
            VirtualControlManager.Instance.LoadWebPageWithType(
                WebPageType.CoursePage, 0, 0, 0, 0, 
                transform.Find("LabWorkPanel/CodePage/Left/webpage").GetComponent<RectTransform>());
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Removed on disable so that only an enabled view answers GoGuideMenu.
            EventMachine.Unregister(VirtualControlEvent.GoGuideMenu, OnWebPageGoGuideMenu);
        }

        void OnWebPageGoGuideMenu(params object[] args)
        {
            Debug.Log("lab----->网页上返回按钮被点击,返回的还是网页");
            OnWebPageBackButtonClick();
        }

    }
}
