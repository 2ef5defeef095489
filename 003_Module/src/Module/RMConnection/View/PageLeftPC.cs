/*
 * Drives a step list on the left of the connection guide: toggles holds one object per step,
 * curIndex marks the highlighted one, and MoveForward and MoveBackward shift the highlight by one
 * within the array bounds. Enabling or disabling the object resets the list to its first step.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Module.RMConnection.View
{
	public class PageLeftPC : MonoBehaviour
    {
        public GameObject[] toggles;
        private Color normalColor = new Color(0.23921569f, 0.33333334f, 0.4f, 1);
        private Color highlightColor = new Color(0.18431373f, 0.8235294f, 0.92156863f, 1);
        private int curIndex;

		/// <summary>
		/// Called with the index being left, before it is decremented; the default does nothing.
		/// </summary>
		public Action<int> MoveBackwardAction = i => { };

		void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }

		public void SetToggleText(int iIndex, string strText, bool bActive)
        {
			var nText = toggles[iIndex].transform.Find("TextComb/Text");
			nText.gameObject.SetActive(bActive);
			nText.GetComponent<Text>().text = strText;
		}

		public void SetToggleText1(int iIndex, bool bActive)
		{
			var nText = toggles[iIndex].transform.Find("TextComb/Text1");
			nText.gameObject.SetActive(bActive);
		}

		public void MoveForward() 
        {
            if (curIndex >= toggles.Length - 1)
            {
                Debug.Log("no forward");
                return;
            }
            HandleObj(toggles[curIndex], false);
            HandleObj(toggles[curIndex+1], true);
            ++curIndex;
        }

        /// <summary>
        /// Shows or hides the step's extra text and highlight image and switches its label colour
        /// between the two colour fields.
        /// </summary>
        private void HandleObj(GameObject obj, bool enable)
        {
            obj.transform.Find("TextComb").gameObject.SetActive(enable);
            obj.transform.Find("Image/HighLightImage").gameObject.SetActive(enable);
            obj.transform.Find("Image/Text").GetComponent<Text>().color = enable ? highlightColor : normalColor;
        }

        public void MoveBackward()
        {
            if (curIndex <= 0)
            {
                Debug.Log("no backward");
                return;
            }
			MoveBackwardAction(curIndex);
            HandleObj(toggles[curIndex], false);
            HandleObj(toggles[curIndex-1], true);
            --curIndex;
        }

		void OnEnable()
        {
			ReSetToogles();
        }

		private void OnDisable()
		{
			ReSetToogles();
		}

		/// <summary>
		/// An empty array returns before curIndex is touched; otherwise every step but the first is
		/// dimmed and the first highlighted.
		/// </summary>
		void ReSetToogles()
        {
			if (toggles.Length == 0)
			{
				return;
			}
			for (int i = 1; i < toggles.Length; i++)
				HandleObj(toggles[i], false);
            curIndex = 0;
			HandleObj(toggles[0], true);
		}
	}
}
