/*
 * Splits a multi-line string into one cloned text row per line and reuses rows hidden by the
 * previous call. SetContext first recycles the current rows into a hidden pool. For each line it
 * then takes a row from the pool or clones the template, and registers a callback on the row's
 * TextLanguages that writes the line into its Text and records the row in mGoList.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FirmwareUpgradeTipsTextStyle : MonoBehaviour
{
    public GameObject mChildContext;
    List<GameObject> mGoList = new List<GameObject>();
    List<GameObject> mHideGoList = new List<GameObject>();
    string mContxtString = "";
    public void SetContext(string pcontext)
    {
        // Null or empty input returns before any reset, so the previous rows stay as they are.
        if (string.IsNullOrEmpty(pcontext))
        {
            return;
        }
        ResetChild();
        string[] splictcontext = pcontext.Split('\n');
        for (int i = 0; i < splictcontext.Length; i++)
        {
            // Copied per iteration so each closure captures its own line number instead of the
            // shared loop variable.
            int index = i;
            GameObject go = getClild();
            COMMON.TextLanguages textLanguages = go.GetComponent<COMMON.TextLanguages>();
            // Rows without TextLanguages get no text and never enter mGoList, so ResetChild will
            // not recycle them.
            if (textLanguages)
            {
                textLanguages.SetChangeCallback(()=>
                {
                    Text mComponent = go.GetComponent<Text>();
                    if (mComponent != null)
                    {
                        mComponent.text = splictcontext[index];
                        mGoList.Add(go);
                    }
                });
            }

        }
    }

    private GameObject getClild()
    {
        GameObject item;
        // Pops from the end of the pool and reactivates the row.
        if (mHideGoList.Count > 0)
        {
            mHideGoList[mHideGoList.Count - 1].SetActive(true);
            item = mHideGoList[mHideGoList.Count - 1];
            mHideGoList.RemoveAt(mHideGoList.Count - 1);
            return item;
        }
        // Clones are placed beside the template under its parent, with scale reset to one.
        item = Instantiate(mChildContext);
        item.transform.SetParent(mChildContext.transform.parent);
        item.transform.localScale = Vector3.one;
        item.SetActive(true);
        return item;
    }


    private void ResetChild()
    {
        // Walks backwards so that RemoveAt does not shift entries not yet visited.
        for (int i = mGoList.Count - 1; i >= 0; i--)
        {
            mGoList[i].SetActive(false);
            mHideGoList.Add(mGoList[i]);
            mGoList.RemoveAt(i);
        }
    }

    private void OnDestroy()
    {
        // Only the lists are cleared; the row objects are not destroyed here.
        mGoList.Clear();
        mHideGoList.Clear();
    }
}
