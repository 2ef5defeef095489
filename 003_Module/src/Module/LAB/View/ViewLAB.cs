/*
 * Runs the lab's entry screen. Awake caches the three module views, listens for the go-home event
 * and switches the UI camera's background to the lab color, saving the old color for OnDestroy to
 * restore. Choosing a module shows its view and hides the entrance panel, and the go-home event
 * shows the panel again. The remaining buttons send the close-lab event or open web pages,
 * choosing a page's EDU variant when the current product type is EDU.
 */
using UnityEngine;
using System;
using COMMON;
using UI;
using BRIREREL;
using Base.TOOL;
using Virtual;
using Module.Account;
using BRIREREL.Base.Service;

namespace Module.LAB.View
{
    public class ViewLAB : UIView
    {
        Transform Module1TranCourse, Module2TranCode, Module3TranIntroduction;
        Color camColLAB = new Color(0x08 / 255f, 0x11 / 255f, 0x1A / 255f);
        /// <summary>
        /// Set from the camera in Awake, and stays black only if no camera is found.
        /// </summary>
        Color camColOrigin = Color.black; // Background color of current camera that enters LAB, used to resume original color when returns to EDU laucher

        //----------------------------------------------------------------------------------------------------
        //----------------------------------------------------------------------------------------------------

        private void Awake()
        {
            Module1TranCourse = transform.Find("ModulesRoot/ModuleCourseView");
            Module2TranCode = transform.Find("ModulesRoot/ModuleCodeView");
            Module3TranIntroduction = transform.Find("ModulesRoot/ModuleIntroductionView");

            EventMachine.Register(VirtualControlEvent.GoHome, OnWebPageGoHome);

            // Set camera background color for LAB
            Camera cam = UIViewRoot.Instance.gameObject.GetComponent<Camera>();
            // Without a camera component nothing is saved or changed, and OnDestroy then leaves
            // the color alone too.
            if (cam != null)
            {
                camColOrigin = cam.backgroundColor;
                cam.backgroundColor = camColLAB;
            }
        }

        void Start()
        {
            StatisticManager.Count(StatisticType.EnterLab);
        }

        void OnDestroy()
        {
            // Removes the handler registered in Awake so the destroyed view is no longer called.
            EventMachine.Unregister(VirtualControlEvent.GoHome, OnWebPageGoHome);

            // Resume camera background color
            Camera cam = UIViewRoot.Instance.gameObject.GetComponent<Camera>();
            if (cam != null)
                cam.backgroundColor = camColOrigin;
        }

        //----------------------------------------------------------------------------------------------------
        //----------------------------------------------------------------------------------------------------

        private void OnWebPageGoHome(params object[] args)
        {   
            transform.Find("EntrancePanel").gameObject.SetActive(true);
        }

        public void OnOpenModulePanel(int moduleID)
        {
            Debug.Log("lab----->Enter Module:" + moduleID);
            // IDs 0, 1 and 2 open the course, code and introduction views, and 0 and 1 also send
            // an analytics event and start the stay-duration timer. An unknown ID logs an error,
            // but the entrance panel is still hidden below.
            switch (moduleID)
            {
                case 0:
					EventMachine.SendEvent(CommonEventID.Event_Analytic, "rm_app_function_stay_duration", "lab_road_to_mastery", true);
					BRIRERELUserGrowthManger.defaultManager().AnalyticToolEventBegin("rm_app_function_stay_duration");
					Module1TranCourse.gameObject.SetActive(true);
                    break;
                case 1:
					EventMachine.SendEvent(CommonEventID.Event_Analytic, "rm_app_function_stay_duration", "lab_myprograme", true);
					BRIRERELUserGrowthManger.defaultManager().AnalyticToolEventBegin("rm_app_function_stay_duration");
					Module2TranCode.gameObject.SetActive(true);
                    break;
                case 2:
                    Module3TranIntroduction.gameObject.SetActive(true);
                    break;
                default:
                    Debug.LogError("lab------->Wrong ModuleID");
                    break;
            }
            transform.Find("EntrancePanel").gameObject.SetActive(false);
        }
        public void OnBackButtonCLick()
        {
            EventMachine.SendEvent(LABEventID.Event_UICloseLab);
        }

		public void OnVideoCourseButtonClick()
		{
			EventMachine.SendEvent(COMMON.CommonEventID.Event_Analytic, "rm_app_page", "academy_videocourses");
			var urlType = BRIRERELServerURL.RoboAcademyVideoCourses;

			// The EDU product type picks the EDU course page; any other type uses the general
			// page.
			if (GetCurrentProductType() == BRIRERELProductType.RoboMaster_S1_EDU)
			{
				urlType = BRIRERELServerURL.RoboAcademyVideoCourses_EDU;
			}
			var URLString = BRIRERELServerURLManager.defaultManager().GetURLString(urlType, false);
			OpenURL(URLString);
		}

		public void OnBlockGuideButtonClick()
		{
			EventMachine.SendEvent(COMMON.CommonEventID.Event_Analytic, "rm_app_page", "academy_programeguide");
			var urlType = BRIRERELServerURL.RoboAcademyBlockGuide;

			// Same EDU check as the video courses button, here choosing between the two guide
			// pages.
			if (GetCurrentProductType() == BRIRERELProductType.RoboMaster_S1_EDU)
			{
				urlType = BRIRERELServerURL.RoboAcademyBlockGuide_EDU;
			}
			var URLString = BRIRERELServerURLManager.defaultManager().GetURLString(urlType, false);
			OpenURL(URLString);
		}

        public void OnPythonAPIDocButtonClick()
        {
            // The Python doc link has no EDU variant and sends no analytics event.
            var URLString = BRIRERELServerURLManager.defaultManager().GetURLString(BRIRERELServerURL.RoboAcademyPythonAPIDoc, false);
            OpenURL(URLString);
        }

        private void OpenURL(string url)
        {
            // Hands the URL to Unity's Application.OpenURL, which opens it with the platform's
            // default handler.
            Application.OpenURL(url);
        }

		private BRIRERELProductType GetCurrentProductType()
		{
			return ProductIdentifyManager.defaultManager().ProductType;
		}
	}
}
