/*
 * Drives the robotic arm calibration screen. It closes itself when the robot or the arm reports
 * offline, and it enables the OK button four seconds after creation. It sends the calibrate
 * command on request and shows a waiting state until the callback reports success or failure. Each
 * exit goes through Quit, which asks the UI system to close MT_RoboticArmCalibrate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Base.CONTROL;
using COMMON;
using BRIREREL;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Module.RoboticArmCalibrate
{ 
		public class ViewRoboticArmCalibrate : MonoBehaviour
		{
		private IControl mControl;
		
		private int mCurStep = 0;
		void Awake()
        {
			mControl = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.NativeSDK : ConnectMode.Telnet);
			mControl.AddListener(BRIRERELKeys.ConnectionState, OnRobotConnect, this);
			mControl.AddListener(BRIRERELKeys.RmRoboticArmStatus, OnRoboticArmConnect, this);
			// The button fades in and becomes interactable only when this coroutine finishes. The
			// coroutine runs on this MonoBehaviour, so it stops if the object is destroyed first.
			CreateClock(4f,()=>{
				transform.Find("Panel/OkButton").GetComponent<CanvasGroup>().DOFade(1,0.3f);
				transform.Find("Panel/OkButton").GetComponent<Button>().interactable = true;
			});
		}

		private bool isConnect = false;

		void OnDestroy()
		{
			// Removes the two listeners from Awake with the same handler and owner.
			mControl.RemoveListener(BRIRERELKeys.ConnectionState, OnRobotConnect, this);
			mControl.RemoveListener(BRIRERELKeys.RmRoboticArmStatus, OnRoboticArmConnect, this);
		}
		
		private void OnRobotConnect(params object[] args)
		{
			bool res = (bool) args[0];
			if (!res)
			{
				Quit();
				InfoShow.ShowPrompt(Languages.GetTextByKey("motor_address_disconnect_info"));
			}
		}
		
		private void OnRoboticArmConnect(params object[] args)
		{
			bool res = (bool) args[0];
			if (!res)
			{
				Quit();
				InfoShow.ShowPrompt(Languages.GetTextByKey("setting_system_robotic_arm_calibrate_arm_offline"));
			}
		}

		public void OnBackButtonClick() {
			
		  	InfoShow.ShowSelectPrompt(Languages.GetTextByKey("setting_system_robotic_arm_calibrate_quit_desc"), () => {
            	Quit();
        	});
		}

		public void OnArmCalibrateButtonClick()
		{
			// Waitting is cleared inside the callback, so it stays set until the controller
			// answers. On success, Quit runs from the prompt's callback rather than right away.
			Waitting.Value = true;
			SendRoboticArmCalibrate((bool res)=>{
				Waitting.Value = false;
				 if (res)
				 {
					 InfoShow.ShowPrompt(Languages.GetTextByKey("setting_system_robotic_arm_calibrate_arm_sucess"), () => { 
						 Quit();
					 });
				 }else{
					 InfoShow.ShowPrompt(Languages.GetTextByKey("setting_system_robotic_arm_calibrate_arm_fail"));
				 }
			});
		}

     private void Quit(){
			 EventMachine.SendEvent(CommonEventID.Event_UIView_Close,ModuleType.MT_RoboticArmCalibrate);
		}

		private void SendRoboticArmCalibrate(Action<bool> callback){
		if(mControl != null)
			{
			 mControl.SendRoboticArmCalibrate(callback);

			}
		}

		private void CreateClock(float duration, System.Action action)
		{

			StartCoroutine(ICreateClock(duration,action));
		}

		IEnumerator ICreateClock(float duration, System.Action action)
		{
			// WaitForSeconds counts scaled time; action runs afterwards only if it is not null.
			yield return new WaitForSeconds(duration);
			if (action != null)
			{
				action();
			}
		}
		}
}
