/*
 * Step indicator for the connection guide, with one entry in toggles per step and curIndex marking
 * the highlighted one. MoveForward and MoveBackward move the highlight by one step. Enabling or
 * disabling the object returns the highlight to step 0.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Module.RMConnection.View
{
    public class PageLeft : MonoBehaviour
    {
        public GameObject[] toggles;
        /// <summary>
        /// Stays between 0 and toggles.Length - 1, because both move methods stop at the ends.
        /// </summary>
        private int curIndex = 0;
        /// <summary>
        /// Colour components are given as 0-255 values divided by 255; normalColor tints the step
        /// numbers that are not current, highlightColor the current one.
        /// </summary>
        Color normalColor = new Color((float)61/255, (float)85 / 255, (float)102 / 255);
        Color highlightColor = new Color((float)47 / 255, (float)210 / 255, (float)235 / 255);
        /// <summary>
        /// Defaults to an empty lambda so MoveBackward can invoke it with no subscriber; it
        /// receives the index being left, before the decrement.
        /// </summary>
        public Action<int> MoveBackwardAction = (int i)=> { };

        
        // Start is called before the first frame update
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
        }

        public void SetToggleText(int iIndex, String strText, bool bActive)
        {
            Transform tran = toggles[iIndex].transform.Find("Text");
            tran.gameObject.SetActive(bActive);
            tran.GetComponent<Text>().text = strText;
        }

        public void SetToggleText1(int iIndex, bool bActive)
        {
            toggles[iIndex].transform.Find("Text1").gameObject.SetActive(bActive);
        }

        public void MoveForward()
        {
            // On the last step nothing moves; for example, with 3 toggles and curIndex 2 it only
            // logs.
            if (curIndex >= toggles.Length - 1)
            {
                Debug.Log("no forward");
                return;
            }
            HandleObj(toggles[curIndex], false);
            HandleObj(toggles[curIndex + 1], true);
            curIndex++;
        }
        /// <summary>
        /// Shows or hides a step's Text, Text1 and highlight image and recolours its Image/Text;
        /// each of these child paths must exist.
        /// </summary>
        void HandleObj(GameObject obj, bool enable)
        {
            obj.transform.Find("Text").gameObject.SetActive(enable);
            obj.transform.Find("Text1").gameObject.SetActive(enable);
            obj.transform.Find("Image/HighLightImage").gameObject.SetActive(enable);
            obj.transform.Find("Image/Text").GetComponent<Text>().color = enable? highlightColor:normalColor;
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
            HandleObj(toggles[curIndex - 1], true);
            curIndex--;
        }

        private void OnEnable()
        {
            // Highlights only the first toggle on both enable and disable. curIndex is reset
            // to 0 as well.
            ReSetToogles();
        }

        private void OnDisable()
        {
            ReSetToogles();
        }

        void ReSetToogles() {
            curIndex = 0;
            // An empty array returns here, before toggles[0] would be read.
            if (toggles.Length == 0) {
                return;
            }
            for (int i = 1; i < toggles.Length; i++)
            {
                HandleObj(toggles[i], false);
            }
            HandleObj(toggles[0], true);
        }
    }
}
