/*
 * Starts Firebase Crashlytics only when the System/ProductImprove setting is on, whether it is
 * already on at start or switched on later. Start reads the setting, subscribes OnEnableAnalytic
 * to its changes, and calls InitCrashlytic if it is already true. Both paths share the bInit flag,
 * so the Firebase dependency check is requested at most once per component.
 */
using UnityEngine;
using System;
using Firebase.Crashlytics;
using Firebase;
using Base.TOOL;

namespace COMMON
{
	public class CrashlyticsInit : MonoBehaviour
	{
		private bool bInit = false;
		private int updatesBeforeException = 0;
		void Start()
		{
			
			IDataNode node = SettingManager.GetSettingData(new string[] { "System", "ProductImprove" });
			// The listener is registered before the current value is read, so turning the setting
			// on at any later time also reaches InitCrashlytic.
			node.StartListener(OnEnableAnalytic);
			bool bStatistics = node.GetValue<bool>();
			if (bStatistics)
			{
				InitCrashlytic();
			}
		}

		private void OnEnableAnalytic(object value)
		{
			bool bStatistics = (bool)value;
			if (bStatistics)
			{
				InitCrashlytic();
			}
		}

		void InitCrashlytic()
		{
			if (bInit)
			{
				return;
			}
			FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task =>
			{
				var dependencyStatus = task.Result;
				if (dependencyStatus == Firebase.DependencyStatus.Available)
				{
					// Create and hold a reference to your FirebaseApp,
					// where app is a Firebase.FirebaseApp property of your application class.
					var defaultInstance = FirebaseApp.DefaultInstance;
					FirebaseApp.LogLevel = Firebase.LogLevel.Error;
					Debug.Log("Firebase Default App Start");
					if (Crashlytics.IsCrashlyticsCollectionEnabled)
					{
						Debug.Log("FireBase Crashlytic Start");
					}
				}
				else
				{
					Debug.LogError(String.Format(
						"Could not resolve all Firebase dependencies: {0}", dependencyStatus));
				}
			});
			// Set as soon as the check is scheduled, not when it completes, so a toggle that
			// arrives while the check is pending does not schedule a second one.
			bInit = true;
		}

		void CrashlyticTes_TthrowExceptionEvery60Updates()
		{
			// Counts down once per call and throws on every 61st call, counting the first call,
			// because the counter is reset to 60 just before throwing.
			if (updatesBeforeException > 0)
			{
				--updatesBeforeException;
				return;
			}

			updatesBeforeException = 60;
			throw new Exception("test exception please ignore_2");
		}

	}
}
