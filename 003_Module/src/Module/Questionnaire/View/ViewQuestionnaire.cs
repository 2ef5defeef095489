/*
 * Questionnaire panel with an intro step (Step1) and a question step (Step2) holding three toggle
 * questions. Closing posts a record marked closed with no answers and shuts the panel at once.
 * Submitting posts the three choices with derived age-match fields, then shows a toast based on
 * whether the reply parsed. Both paths use DoQuestionnairePost, and both callbacks clear the
 * global waiting flag. The panel also closes whenever a logic state is entered, and it moves
 * itself to the front if the menu opens later.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Base.AppService;
using Base.TOOL;
using BRIREREL.Base.Service;
using COMMON;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Module.Questionnaire.View
{
	public class ViewQuestionnaire : UI.UIView
	{
		private void Awake()
		{
			transform.Find("ContentPanel/Step2/Scroll View/Viewport/Content/OKButton").GetComponent<Button>().interactable = false;
			EventMachine.Register(CommonEventID.Event_UIView_Open, OnUIViewOpen);
			EventMachine.Register(CommonEventID.Event_Logic_StateEnter, OnLogicStateChange);
			transform.Find("ContentPanel/Step1").gameObject.SetActive(false);
			// Step2 is active during Awake so that Start's search, which only returns active
			// children, finds its layout groups; Start then switches to Step1.
			transform.Find("ContentPanel/Step2").gameObject.SetActive(true);
		}

		private void Start()
		{
			LayoutGroup[] componentsInChildren = GetComponentsInChildren<LayoutGroup>();
			foreach (LayoutGroup layoutGroup in componentsInChildren)
			{
				LayoutRebuilder.ForceRebuildLayoutImmediate(layoutGroup.GetComponent<RectTransform>());
			}
			transform.Find("ContentPanel/Step1").gameObject.SetActive(true);
			transform.Find("ContentPanel/Step2").gameObject.SetActive(false);
		}

		private void OnDestroy()
		{
			EventMachine.Unregister(CommonEventID.Event_UIView_Open, OnUIViewOpen);
			EventMachine.Unregister(CommonEventID.Event_Logic_StateEnter, OnLogicStateChange);
		}

		private void OnUIViewOpen(params object[] args)
		{
			ModuleType moduleType = (ModuleType)args[0];
			if (moduleType == ModuleType.MT_Menu)
			{
				Debug.LogWarning("ViewQuestionnaire:\u5728\u95ee\u5377\u9762\u677f\u521b\u5efa\u540e\uff0cmenu\u9762\u677f\u624d\u521b\u5efa");
				// As the last sibling it is drawn above a menu panel created after it.
				base.transform.SetAsLastSibling();
			}
		}

		private void OnLogicStateChange(params object[] args)
		{
			EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_Questionnaire);
		}

		public void OnStartButtonClick()
		{
			transform.Find("ContentPanel/Step1").gameObject.SetActive(false);
			transform.Find("ContentPanel/Step2").gameObject.SetActive(true);
		}

		/// <summary>
		/// Sends open=1, close=1, submission=0 and all answers zero. The panel closes without
		/// waiting for the reply, and the callback only logs.
		/// </summary>
		public void OnCloseButtonClick()
		{
			Module.Questionnaire.System.PostQuestionnaireModel pPostModel = new Module.Questionnaire.System.PostQuestionnaireModel();
			pPostModel.slug = Module.Questionnaire.System.Rm_Questionnaire_Const.slug;
			Module.Questionnaire.System.Rm_questionnaire rm_questionnaire = new Module.Questionnaire.System.Rm_questionnaire();
			rm_questionnaire.close = 1;
			rm_questionnaire.open = 1;
			rm_questionnaire.submission = 0;
			rm_questionnaire.answer_age = 0;
			rm_questionnaire.user_define = 0;
			rm_questionnaire.user_age = 0;
			rm_questionnaire.answer_equal_user_age = "0";
			rm_questionnaire.answer_not_equal_user_age = "0";
			pPostModel.rm_questionnaire = rm_questionnaire;
			Action<Module.Questionnaire.System.RM_Response> pCallback = delegate(Module.Questionnaire.System.RM_Response response)
			{
				if (response != null)
				{
					Debug.Log("OnCloseButtonClick:" + response.answered_status);
				}
				else
				{
					Debug.Log("OnCloseButtonClick: \u5931\u8d25");
				}
				Waitting.Value = false;
			};
			U3DSingleton<UI.UIViewRoot>.Instance.StartCoroutine(DoQuestionnairePost(pPostModel, pCallback));
			EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_Questionnaire);
		}

		public void OnSubmitButtonClick()
		{
			Module.Questionnaire.System.PostQuestionnaireModel pPostModel = new Module.Questionnaire.System.PostQuestionnaireModel();
			pPostModel.slug = Module.Questionnaire.System.Rm_Questionnaire_Const.slug;
			Module.Questionnaire.System.Rm_questionnaire rm_questionnaire = new Module.Questionnaire.System.Rm_questionnaire();
			rm_questionnaire.close = 0;
			rm_questionnaire.open = 1;
			rm_questionnaire.submission = 1;
			// Each choice is the 1-based position of the selected toggle in that question; the OK
			// button only becomes interactable when all three have one.
			rm_questionnaire.answer_age = getQuestionChoice(1);
			rm_questionnaire.user_define = getQuestionChoice(2);
			rm_questionnaire.user_age = getQuestionChoice(3);
			// user_define 1 copies user_age into the equal field, and any value other than 1 or 2
			// copies it into the not-equal field. For 2, both fields are filled only when the
			// match test below passes; otherwise they stay null.
			if (rm_questionnaire.user_define == 1)
			{
				rm_questionnaire.answer_equal_user_age = rm_questionnaire.user_age.ToString();
				rm_questionnaire.answer_not_equal_user_age = "0";
			}
			else if (rm_questionnaire.user_define == 2)
			{
				// Match examples: answer 3 with user 4 (3+1=4), answer 1 with user 1, or answer 6
				// or more with user 7 or more, such as 7 and 8.
				if (rm_questionnaire.answer_age + 1 == rm_questionnaire.user_age || (rm_questionnaire.answer_age == 1 && rm_questionnaire.user_age == 1) || (rm_questionnaire.answer_age >= 6 && rm_questionnaire.user_age >= 7))
				{
					rm_questionnaire.answer_equal_user_age = rm_questionnaire.user_age.ToString();
					rm_questionnaire.answer_not_equal_user_age = "0";
				}
			}
			else
			{
				rm_questionnaire.answer_equal_user_age = "0";
				rm_questionnaire.answer_not_equal_user_age = rm_questionnaire.user_age.ToString();
			}
			pPostModel.rm_questionnaire = rm_questionnaire;
			Action<Module.Questionnaire.System.RM_Response> pCallback = delegate(Module.Questionnaire.System.RM_Response response)
			{
				if (response != null)
				{
					Debug.Log("OnSubmitButtonClick:" + response.answered_status);
					Toast.MakeMessage(Languages.GetTextByKey("questionnaire_submit_sucess"), ToastSheme.Sucess);
					EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_Questionnaire);
				}
				else
				{
					Toast.MakeMessage(Languages.GetTextByKey("common_networkerror_toast"), ToastSheme.Error);
					Debug.Log("OnSubmitButtonClick: \u5931\u8d25");
				}
				Waitting.Value = false;
			};
			// Set before the request starts so the waiting state covers it; the callback clears it
			// on both success and failure. The panel closes only on success.
			Waitting.Value = true;
			U3DSingleton<UI.UIViewRoot>.Instance.StartCoroutine(DoQuestionnairePost(pPostModel, pCallback));
		}

		public void OnToggleValueChanged(bool value)
		{
			bool interactable = true;
			// The button stays disabled if any of questions 1 to 3 has no toggle on.
			for (int i = 1; i <= 3; i++)
			{
				int questionChoice = getQuestionChoice(i);
				if (questionChoice < 0)
				{
					interactable = false;
				}
			}
			transform.Find("ContentPanel/Step2/Scroll View/Viewport/Content/OKButton").GetComponent<Button>().interactable = interactable;
		}

		private IEnumerator DoQuestionnairePost(Module.Questionnaire.System.PostQuestionnaireModel model, Action<Module.Questionnaire.System.RM_Response> resCallBack)
		{
			string strGetUrl = BRIRERELServerURLManager.defaultManager().GetURLString(BRIRERELServerURL.Questionnaire, NetworkConst.isQuestionnaireDebug) + "/research";
			string str = Newtonsoft.Json.JsonConvert.SerializeObject(model);
			Debug.Log("ViewQuestionnaire: model:" + str);
			byte[] bytes = Encoding.UTF8.GetBytes(str);
			// Put attaches the bytes as the upload body, and switching the method to POST keeps
			// that body.
			UnityWebRequest request = UnityWebRequest.Put(strGetUrl, bytes);
			request.method = "POST";
			request.timeout = 10;
			request.SetRequestHeader("Content-Type", "application/json");
			request.SetRequestHeader("Accept", "application/json");
			request.SetRequestHeader("Token", BRIREREL.Foundations.Singleton<AccountManager>.Instance.GetCurrentToken());
			yield return request.SendWebRequest();
			string text = "";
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
			Module.Questionnaire.System.RM_Response res = new Module.Questionnaire.System.RM_Response();
			res = res.ParseServerData(text);
			if (resCallBack != null)
			{
				resCallBack(res);
			}
		}

		private int getQuestionChoice(int questionNum)
		{
			// The path is built from questionNum, for example QuestionPanel2/ChociesPanel. The
			// result is the first toggle that is on, 1-based, or -1 when the panel is missing or
			// no toggle is on.
			Transform transform = base.transform.Find("ContentPanel/Step2/Scroll View/Viewport/Content/QuestionPanel" + questionNum + "/ChociesPanel");
			if (transform != null)
			{
				for (int i = 0; i < transform.childCount; i++)
				{
					if (transform.GetChild(i).GetComponent<Toggle>().isOn)
					{
						return i + 1;
					}
				}
			}
			return -1;
		}
	}
}
