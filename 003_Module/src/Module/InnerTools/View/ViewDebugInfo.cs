/*
 * Keeps one on-screen info line, rebuilt every frame from the current frame rate plus the strings
 * returned by registered callbacks, joined with tabs. Other code adds and removes callbacks
 * through AddInfo and RemoveInfo. Whenever a view-open event fires, the overlay moves itself to
 * sibling index 101, and uGUI draws later siblings over earlier ones.
 */
using UnityEngine;
using BRIREREL;
using UnityEngine.UI;
using System.Collections.Generic;
using Base.TOOL;
using COMMON;
namespace Module.InnerTools.View
{
    public class ViewDebugInfo : U3DSingleton<ViewDebugInfo>
    {
        public delegate string InfoDelegate();
        private string mInfoStr;
        private List<InfoDelegate> mInfoDelegates = new List<InfoDelegate>();
        private Text mText;

        private void Awake()
        {
            mText = transform.Find("Text").GetComponent<Text>();
            EventMachine.Register(CommonEventID.Event_UIView_Open, OnOpenNewView);
        }

        private void OnDestroy()
        {
            EventMachine.Unregister(CommonEventID.Event_UIView_Open, OnOpenNewView);
        }

        private void Update()
        {
            mInfoStr = "---------------------------INFO-----------------------\t";
            // Rate from the last frame only: a deltaTime of 0.02 s shows about 50.
            mInfoStr += "<color=#FF0000>FPS : " + (1 / Time.deltaTime).ToString("F") + "</color>";

            // Callbacks run every frame in the order added; a duplicate entry runs once per copy.
            for (int i = 0; i < mInfoDelegates.Count; i++)
            {
                mInfoStr += "\t" + mInfoDelegates[i]();
            }

            mText.text = mInfoStr;
        }

        public void AddInfo(InfoDelegate info)
        {
            mInfoDelegates.Add(info);
        }

        /// <summary>
        /// Removes only the first entry equal to the given delegate, so keep and pass the delegate
        /// instance that was added.
        /// </summary>
        public void RemoveInfo(InfoDelegate info)
        {
            mInfoDelegates.Remove(info);
        }

        private void OnOpenNewView(params object[] args)
        {
            transform.SetSiblingIndex(101);
        }
    }
}
