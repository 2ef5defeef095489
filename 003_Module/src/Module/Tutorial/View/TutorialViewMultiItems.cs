/*
 * Pages through tutorial items one at a time. Start shows only the first item and connects every
 * item's button to one click handler. Each click hides the current item and shows the next. After
 * the last item the panel rewinds to the first, hides itself and sends CloseButtonClick.
 */
using COMMON;
using UnityEngine;
using UnityEngine.UI;
namespace Module.Tutorial.View
{
    public class TutorialViewMultiItems : MonoBehaviour
    {
        public Transform[] items;
        /// <summary>
        /// Index of the visible item; it starts at 0, matching the item Start shows.
        /// </summary>
        private int currentIndex;

        // Start is called before the first frame update
        void Start()
        {
            for (int i = 0; i < items.Length; i++)
            {
                items[i].GetComponent<Button>().onClick.AddListener(OnItemButtonClick);
                if (i == 0)
                {
                    items[i].gameObject.SetActive(true);
                }
                else
                {
                    items[i].gameObject.SetActive(false);
                }
            }
        }

        // Update is called once per frame
        void Update()
        {
        }

        void OnItemButtonClick()
        {
            items[currentIndex].gameObject.SetActive(false);
            if (currentIndex < items.Length - 1)
            {
                items[currentIndex + 1].gameObject.SetActive(true);
                currentIndex++;
            }
            else
            {
                // Example with three items: clicks move from 0 to 1 to 2, and the third click
                // resets to 0 and closes, so the panel shows the first item when it is active
                // again.
                currentIndex = 0;
                items[0].gameObject.SetActive(true);
                OnCloseButtonClick();
            }
        }

        /// <summary>
        /// 点击关闭按钮
        /// </summary>
        private void OnCloseButtonClick()
        {
            this.gameObject.SetActive(false);
            EventMachine.SendEvent(TutorialEventID.CloseButtonClick);
        }
    }
}
