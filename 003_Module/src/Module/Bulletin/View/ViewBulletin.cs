using System;
using UnityEngine;
using UnityEngine.UI;
using BRIREREL.Foundations;
using BRIREREL.Features;
using BRIREREL;
using System.Collections.Generic;
using COMMON;
using UI;

namespace Module.Bulletin.View
{
    public class ViewBulletin : UIView
    {
        public Text mContentView;
        public Text mLinkView;
        public GameObject mNoBulletinView;
        public GameObject mLeftBar;
        public GameObject mRightBar;

        private GameObject mSelectedCell = null;
        private string mLink = null;

        void Awake()
        {
            EventMachine.Register(CommonEventID.Event_Logic_StateEnter, OnLogicStateChange);
        }

        // Use this for initialization
        void Start()
        {
            List<BRIRERELBulletin> bulletins = BRIRERELBulletinManager.DefaultManager().GetBulletins(Languages.CurrentLanguageType);
            if (bulletins.Count > 0)
            {
                mNoBulletinView.SetActive(false);
                mLeftBar.SetActive(true);
                mRightBar.SetActive(true);
                LoadBulletinList(bulletins);
            }
            else
            {
                mNoBulletinView.SetActive(true);
                mLeftBar.SetActive(false);
                mRightBar.SetActive(false);
            }
        }

        void OnDestroy()
        {
            EventMachine.Unregister(CommonEventID.Event_Logic_StateEnter, OnLogicStateChange);
        }

        public void OnBackButtonClicked()
        {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_Bulletin);
        }

        public void OnLinkButtonClicked()
        {
            Debug.Log("[RDK][Bulletin]: Click Link....");
            if(!string.IsNullOrEmpty(mLink))
            {
                Application.OpenURL(mLink);
            }
        }

        void LoadBulletinList(List<BRIRERELBulletin> bulletins)
        {
            Transform cellTemplate = transform.Find("LeftBar/Viewport/Content/BulletinCell");
            foreach (BRIRERELBulletin bulletin in bulletins)
            {
                {
                    GameObject cell = Instantiate(cellTemplate.gameObject, cellTemplate.parent);
                    cell.SetActive(true);

                    Text titleView = cell.transform.Find("Panel/Title").GetComponent<Text>();
                    titleView.text = bulletin.Title;

                    Text timeView = cell.transform.Find("Panel/Time").GetComponent<Text>();
                    timeView.text = GetDisplayTime(bulletin);

                    Text contentView = cell.transform.Find("Panel/Content").GetComponent<Text>();
                    if (Languages.CurrentLanguageType == BRIRERELLanguageType.zh || Languages.CurrentLanguageType == BRIRERELLanguageType.ja)
                    {
                        contentView.text = bulletin.Content.Replace(" ", "\u00A0"); ;
                    }
                    else
                    {
                        contentView.text = bulletin.Content;
                    }
                    GameObject readMark = cell.transform.Find("ReadMark").gameObject;


                    cell.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        this.SetSelectedCell(cell);
                        this.LoadBulletinDetails(bulletin);
                        readMark.SetActive(false);
                        BRIRERELBulletinManager.DefaultManager().SetHasRead(bulletin);
                    });

                    if (bulletin.HasRead)
                    {
                        readMark.SetActive(false);
                    }
                    else
                    {
                        readMark.SetActive(true);
                    }
                }
            }
        }

        void SetSelectedCell(GameObject cell)
        {
            if (mSelectedCell != cell)
            {
                Image newSelectImage = cell.GetComponent<Image>();
                Color oriColor = newSelectImage.color;
                Color selectColor = new Color(96, 114, 28, 0.25f);
                newSelectImage.color = selectColor;
                if (mSelectedCell != null)
                {
                    mSelectedCell.GetComponent<Image>().color = oriColor;
                }
                mSelectedCell = cell;
            }
        }

        void LoadBulletinDetails(BRIRERELBulletin bulletin)
        {
            String content = String.Format("<color=\"white\"><b><size=48>\n{0}\n</size></b></color>" +
                    "<color=#607280><size=24>\n{1}\n</size><size=30>\n{2}\n</size></color>", bulletin.Title,
                    GetDisplayTime(bulletin), bulletin.Content);
            if (Languages.CurrentLanguageType == BRIRERELLanguageType.zh || Languages.CurrentLanguageType == BRIRERELLanguageType.ja)
            {
                mContentView.text = content.Replace(" ", "\u00A0");
            }
            else
            {
                mContentView.text = content;
            }

            mLink = bulletin.Link;
            if (!string.IsNullOrEmpty(mLink))
            {
                string text = Languages.GetTextByKey("bulletin_see_more_details");
                mLinkView.text = string.Format("<color=#607280>{0} </color><color=#2fd2eb>{1}\n</color>", text, bulletin.Link);
                mLinkView.gameObject.SetActive(true);
            }
            else
            {
                mLinkView.text = "";
                mLinkView.gameObject.SetActive(false);
            }
        }

        String GetDisplayTime(BRIRERELBulletin bulletin)
        {
            DateTime date = BRIRERELHelper.DateTimeFromUnixTime(bulletin.PublicDate);
            return string.Format("{0}.{1}.{2}", date.Year, date.Month, date.Day);
        }

        void OnLogicStateChange(params object[] args)
        {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_Bulletin);
        }
    }
}
