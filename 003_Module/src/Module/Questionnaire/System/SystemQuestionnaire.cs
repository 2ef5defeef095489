/*
 * Decides whether to open the questionnaire panel. One event starts a GET of the user's answered
 * status; another waits up to about 3.5 seconds for that result and opens the panel only when the
 * server says it has not been answered. The two flags are shared by the request callback, the
 * countdown and the logout handler, which resets them. A try event that arrives before any check
 * has started simply times out, so the check event has to come first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Base.AppService;
using Base.TOOL;
using BRIREREL.Base.Service;
using COMMON;
using UnityEngine;
using UnityEngine.Networking;

namespace Module.Questionnaire.System
{
	public class SystemQuestionnaire : LOGIC.ISystem
	{
		/// <summary>
		/// Starts as true so nothing opens before a check succeeds; a failed check sets it back to
		/// true.
		/// </summary>
		private bool hasQuestionnaire = true;

		private bool hasCheckQuestionnaire;

		public void start()
		{
			EventMachine.Register(CommonEventID.Event_CheckHasQuestionnaire, OnCheckHasQuestionnaire);
			EventMachine.Register(CommonEventID.Event_TryShowQuestionnairePanel, OnTryShowQuestionnairePanel);
			EventMachine.Register(CommonEventID.Event_Logic_Logout, OnUserLogout);
			// The slug is chosen here, so start must run before any request builds its URL.
			if (NetworkConst.isQuestionnaireDebug)
			{
				Rm_Questionnaire_Const.slug = "test_rm_questionnaire_userinfo";
			}
			else
			{
				Rm_Questionnaire_Const.slug = "rm_questionnaire_userinfo";
			}
		}

		public void stop()
		{
			EventMachine.Unregister(CommonEventID.Event_CheckHasQuestionnaire, OnCheckHasQuestionnaire);
			EventMachine.Unregister(CommonEventID.Event_TryShowQuestionnairePanel, OnTryShowQuestionnairePanel);
			EventMachine.Unregister(CommonEventID.Event_Logic_Logout, OnUserLogout);
		}

		public void update()
		{
		}

		private void OnCheckHasQuestionnaire(params object[] args)
		{
			Action<RM_Response> resCallBack = delegate(RM_Response response)
			{
				if (response != null)
				{
					Debug.Log("OnCheckHasQuestionnaire:" + response.answered_status);
					hasQuestionnaire = response.answered_status;
				}
				else
				{
					// A failed request or unparseable reply counts as already answered, so the
					// panel stays closed.
					hasQuestionnaire = true;
				}
				hasCheckQuestionnaire = true;
			};
			U3DSingleton<UI.UIViewRoot>.Instance.StartCoroutine(DoQuestionnaireGet(resCallBack));
		}

		private void OnTryShowQuestionnairePanel(params object[] args)
		{
			U3DSingleton<UI.UIViewRoot>.Instance.StartCoroutine(ICountDown());
		}

		private IEnumerator ICountDown()
		{
			// i runs 3, 2.5, …, 0, which is seven waits of 0.5 s (3.5 s); the loop ends early as
			// soon as the check completes.
			for (float i = 3f; !hasCheckQuestionnaire && i >= 0f; i -= 0.5f)
			{
				yield return new WaitForSeconds(0.5f);
			}
			// If the check has not finished in time, nothing opens and this try is not repeated.
			if (hasCheckQuestionnaire)
			{
				if (!hasQuestionnaire)
				{
					EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_Questionnaire);
					// Set back to true after opening, so a second try in the same session does not
					// open the panel again.
					hasQuestionnaire = true;
				}
				else
				{
					Debug.Log("no need to questionnaire");
				}
			}
		}

		private void OnUserLogout(params object[] args)
		{
			hasCheckQuestionnaire = false;
			hasQuestionnaire = true;
		}

		private IEnumerator DoQuestionnaireGet(Action<RM_Response> resCallBack)
		{
			string strGetUrl = BRIRERELServerURLManager.defaultManager().GetURLString(BRIRERELServerURL.Questionnaire, NetworkConst.isQuestionnaireDebug) + "/research";
			strGetUrl = strGetUrl + "?slug=" + Rm_Questionnaire_Const.slug;
			Debug.Log("rm_questionnaire:" + strGetUrl);
			UnityWebRequest request = UnityWebRequest.Get(strGetUrl);
			request.method = "GET";
			request.timeout = 10;
			request.SetRequestHeader("Token", BRIREREL.Foundations.Singleton<AccountManager>.Instance.GetCurrentToken());
			request.SetRequestHeader("Content-Type", "application/json");
			request.SetRequestHeader("Accept", "application/json");
			yield return request.SendWebRequest();
			string text = "";
			// The body is read only when bytes arrived. HTTP and network errors are only logged;
			// the body is still parsed, so the callback gets null unless the reply contains the
			// expected keys.
			if (request.downloadedBytes > 0)
			{
				text = request.downloadHandler.text;
				Debug.Log("ViewQuestionnaire downloadHandler.text:" + text);
			}
			if (request.isHttpError)
			{
				Debug.Log(string.Concat("ViewQuestionnaire: isHttpError Result = ", request.error, ",code=", request.responseCode));
			}
			else if (request.isNetworkError)
			{
				Debug.Log("ViewQuestionnaire: isNetworkError Result = NetworkError");
			}
			Debug.Log("ViewQuestionnaire: Result = " + text);
			// This instance exists only to call ParseServerData, which returns a separate result
			// or null.
			Module.Questionnaire.System.RM_Response res = new Module.Questionnaire.System.RM_Response();
			res = res.ParseServerData(text);
			if (resCallBack != null)
			{
				resCallBack(res);
			}
		}
	}
}
