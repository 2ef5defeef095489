/*
 * Gives the right-hand connection pages a back history: subclasses push the page objects they show
 * onto backStack, and each back click pops the top one, reactivates the one beneath it and steps
 * pageLeft back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using COMMON;

namespace Module.RMConnection.View
{
	public abstract class BasePageRightPC : MonoBehaviour
    {
		public ViewRMConnectionPC _viewRmConnectionPC;
		public Button backBtn;
        public GameObject toggles;
		public PageLeftPC pageLeft;

		protected Stack<GameObject> backStack = new Stack<GameObject>();

		protected void Awake()
        {
		}

		protected void ResetBackBtn()
		{
			backBtn.onClick.RemoveAllListeners();
			backBtn.onClick.AddListener(OnBackBtnClick);
		}

		private void OnDisable()
		{
			backStack.Clear();
		}

		protected void OnBackBtnClick()
		{
			if (backStack.Count <= 0)
			{
				return;
			}
			pageLeft.MoveBackward();
			var cur = backStack.Pop();
			backStack.Peek().SetActive(true);
			cur.SetActive(false);
			// With one entry left the guide is back at its start, so the button is rebound to
			// closing the UI and the history emptied; e.g. [toggles, page1] goes back to
			// [toggles].
			if (backStack.Count <= 1) 
			{
				backBtn.onClick.RemoveAllListeners();
				backBtn.onClick.AddListener(OnCloseRMConnectionUI);
				transform.parent.gameObject.SetActive(false);

				backStack.Clear();
				COMMON.EventMachine.SendEvent(RMConnectionEvent.ChangeTopBarTittle, new object[]
				{
								Languages.GetTextByKey("setting_connect_toconnect_desc"),
				});
			}
		}

		public void OnCloseRMConnectionUI()
		{
			COMMON.EventMachine.SendEvent(RMConnectionEvent.CloseRMConnectionUI);
		}
	}
}
