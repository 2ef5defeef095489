/*
 * Shows one list variable as a collapsible row. UpdateListValues stores the values and writes the
 * name and length labels. It then builds or reuses one child cell per value under ListPanel, hides
 * leftover cells, and calls UpdateListPanel to snap the row height if the row is open. Clicking
 * the arrow toggles isExpand and runs a short tween that fades and scales ListPanel, resizes the
 * row, then has the parent ContentSizeFitter lay out again. Awake must run before
 * UpdateListValues, because it finds and hides the value-cell sample that new cells are cloned
 * from.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using DG.Tweening;
using DG;
using System.Linq;
using COMMON;

namespace Module.LAB.View {
    public class StatusListCell : MonoBehaviour
    {
        public string ListName;
        /// <summary>
        /// Holds the caller's list by reference. It is read again on each expand or collapse to
        /// work out the row count.
        /// </summary>
        public List<float> ListValues;
        /// <summary>
        /// True while the value rows are shown. A new cell starts collapsed.
        /// </summary>
        private bool isExpand = false;
        GameObject VarListCellSample;
        Sprite UpArrowSprite;
        Sprite DownArrowSprite;
        // Use this for initialization
        void Awake()
        {
            VarListCellSample = transform.Find("ListPanel/VarListCellSample").gameObject;
            // The sample stays hidden so only its clones appear, and the clones are added to the
            // sample's parent.
            VarListCellSample.SetActive(false);
            UpArrowSprite = Resources.Load<Sprite>("UIs/ic-lab-arrow-up");
            DownArrowSprite = Resources.Load<Sprite>("UIs/ic-lab-arrow-down");
        }
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }
        /// <summary>
        /// 展开箭头点击响应函数
        /// </summary>
        public void OnArrowImageButtonClick()
        {
            // Flips the open state. PlayListPanelAnim works from its argument and ListValues, not
            // from isExpand.
            if (isExpand)
            {
                PlayListPanelAnim(false);
                isExpand = false;
            }
            else
            {
                PlayListPanelAnim(true);
                isExpand = true;
            }
        }
        /// <summary>
        /// 展开动画
        /// </summary>
        private void PlayListPanelAnim(bool expand)
        {

            // Values are laid out two per row. For example, 5 values give ceil(2.5) = 3 rows, so
            // an open row is 72 + 3 × 48 = 216 units high and a closed one is 60. With no values
            // col is 0, nothing is animated and only the arrow sprite changes.
            int col = (int)Math.Ceiling(ListValues.Count / 2f);
            if (expand)
            {
                if (col > 0)
                {
                    transform.Find("ListPanel").GetComponent<CanvasGroup>().DOFade(1f, 0.2f).SetEase(Ease.OutSine);
                    // Scale is set to zero height first so the panel grows from nothing, whatever
                    // scale it had before.
                    transform.Find("ListPanel").GetComponent<RectTransform>().localScale = new Vector3(1, 0, 1);
                    transform.Find("ListPanel").GetComponent<RectTransform>().DOScaleY(1, 0.2f).SetEase(Ease.OutSine);
                    GetComponent<RectTransform>().DOSizeDelta(new Vector2(700, 72 + col * 48), 0.2f).SetEase(Ease.OutSine).OnComplete(() =>
                    {
                        // Runs after the resize tween ends, so the parent list re-measures using
                        // the row's final height.
                        transform.parent.GetComponent<ContentSizeFitter>().SetLayoutVertical();
                    });
                }
                transform.Find("ArrowImage").GetComponent<Image>().sprite = UpArrowSprite;

            }
            else
            {
                if (col > 0)
                {
                    transform.Find("ListPanel").GetComponent<CanvasGroup>().DOFade(0f, 0.2f).SetEase(Ease.OutSine);
                    transform.Find("ListPanel").GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                    transform.Find("ListPanel").GetComponent<RectTransform>().DOScaleY(0, 0.2f).SetEase(Ease.OutSine);
                    GetComponent<RectTransform>().DOSizeDelta(new Vector2(700, 60), 0.2f).SetEase(Ease.OutSine).OnComplete(() =>
                    {
                        transform.parent.GetComponent<ContentSizeFitter>().SetLayoutVertical();
                    });
                }
                transform.Find("ArrowImage").GetComponent<Image>().sprite = DownArrowSprite;

            }
        }

        /// <summary>
        /// 面板重新刷新
        /// </summary>
        void UpdateListPanel()
        {
            // Only an open row is resized here, and without a tween. A closed row keeps its
            // current size.
            if(isExpand)
            {
                int col = (int)Math.Ceiling(ListValues.Count / 2f);
                if (col > 0)
                {
                    GetComponent<RectTransform>().sizeDelta = new Vector2(700, 72 + col * 48);
                    transform.Find("ListPanel").GetComponent<CanvasGroup>().alpha = 1;
                }
                else
                {
                    GetComponent<RectTransform>().sizeDelta = new Vector2(700, 60);
                    transform.Find("ListPanel").GetComponent<CanvasGroup>().alpha = 0;
                }
                transform.parent.GetComponent<ContentSizeFitter>().SetLayoutVertical();
            }
        }

        public void UpdateListValues(string listName,List<float> listValues)
        {
            this.ListName = listName;
            this.ListValues = listValues;
            // Drops the first five characters of the name for display. A name shorter than five
            // characters makes Substring throw.
            transform.Find("Key").GetComponent<Text>().text = listName.Substring(5);
            transform.Find("LengthText").GetComponent<Text>().text = Languages.GetTextByKey("lab_varlist_length") + ":" + listValues.Count;
            for(int i = 0;i< listValues.Count;i++)
            {
                // Value cells are named by their zero-based index, so a cell made on an earlier
                // call is found and reused instead of cloned again.
                if(VarListCellSample.transform.parent.Find(i.ToString())==null)
                {
                    GameObject newCell = GameObject.Instantiate(VarListCellSample, VarListCellSample.transform.parent);
                    newCell.name = i.ToString();
                    newCell.transform.SetParent(VarListCellSample.transform.parent);
                    newCell.SetActive(true);
                }
                GameObject cell = VarListCellSample.transform.parent.Find(i.ToString()).gameObject;
                cell.SetActive(true); 
                // The visible index is one-based.
                cell.transform.Find("IndexText").GetComponent<Text>().text = (i + 1).ToString();

                float value = listValues[i];

                // Rounding to six decimals and parsing back trims trailing zeros: 1.5 becomes
                // "1.500000" and then shows as "1.5".
                string tempValue = value.ToString("F6");
                cell.transform.Find("ValueText").GetComponent<Text>().text = float.Parse(tempValue).ToString();
            }
            // The sample counts as one child, so childCount - 1 is the number of value cells.
            // Hiding starts at child Count + 1, which expects the sample to be child 0. For
            // example, with 5 cells and 3 values, children 4 and 5 (cells "3" and "4") are hidden.
            if(VarListCellSample.transform.parent.childCount-1 >listValues.Count)
            {
                for (int i = listValues.Count+1; i < VarListCellSample.transform.parent.childCount; i++)
                {
                    VarListCellSample.transform.parent.GetChild(i).gameObject.SetActive(false);
                }
            }
            // Keeps an open row's height in step with the new value count.
            UpdateListPanel();
        }
    }
}
