using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using COMMON;
using BRIREREL.Features;

namespace Module.Bulletin.View
{
    public class ViewBulletinButton : MonoBehaviour
    {
        private GameObject mBadageNumberSingle;
        private GameObject mBadageNumberDouble;
        private GameObject mBadageNumberMultiple;
        // Use this for initialization
        void Awake()
        {
            mBadageNumberSingle = transform.Find("badageNumberSingle").gameObject;
            mBadageNumberDouble = transform.Find("badageNumberDouble").gameObject;
            mBadageNumberMultiple = transform.Find("badageNumberMultiple").gameObject;
            Languages.mListener += OnLanguageChanged;
            BRIRERELBulletinManager.DefaultManager().OnBulltinUpdated += OnBulletinUpdated;
            List<BRIRERELBulletin> bulletins = BRIRERELBulletinManager.DefaultManager().GetBulletins(Languages.CurrentLanguageType);
            OnBulletinUpdated(Languages.CurrentLanguageType, bulletins);
        }

        void Start()
        {

        }

        void OnDestroy()
        {
            Languages.mListener -= OnLanguageChanged;
            BRIRERELBulletinManager.DefaultManager().OnBulltinUpdated -= OnBulletinUpdated;
        }

        public void OnClickBulletinButton()
        {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_Bulletin);
        }

        void OnBulletinUpdated(BRIRERELLanguageType language, List<BRIRERELBulletin> bulletins)
        {
            if (language == Languages.CurrentLanguageType)
            {
                int badageNumber = 0;
                foreach (BRIRERELBulletin bulleitn in bulletins)
                {
                    if (!bulleitn.HasRead)
                    {
                        badageNumber++;
                    }
                }
                OnUpdateBulletinBadageNumber(badageNumber);
            }
        }

        void OnLanguageChanged()
        {
            List<BRIRERELBulletin> bulletins = BRIRERELBulletinManager.DefaultManager().GetBulletins(Languages.CurrentLanguageType);
            OnBulletinUpdated(Languages.CurrentLanguageType, bulletins);
        }

        public void OnUpdateBulletinBadageNumber(int number)
        {

            if (number == 0)
            {
                mBadageNumberSingle.SetActive(false);
                mBadageNumberDouble.SetActive(false);
                mBadageNumberMultiple.SetActive(false);
            }
            else if (number <= 9)
            {
                mBadageNumberSingle.SetActive(true);
                mBadageNumberDouble.SetActive(false);
                mBadageNumberMultiple.SetActive(false);
                mBadageNumberSingle.transform.Find("Text").GetComponent<Text>().text = number.ToString();
            }
            else if (number <= 99)
            {
                mBadageNumberSingle.SetActive(false);
                mBadageNumberDouble.SetActive(true);
                mBadageNumberMultiple.SetActive(false);
                mBadageNumberDouble.transform.Find("Text").GetComponent<Text>().text = number.ToString();
            }
            else
            {
                mBadageNumberSingle.SetActive(false);
                mBadageNumberDouble.SetActive(false);
                mBadageNumberMultiple.SetActive(true);

            }
        }
    }
}
