using COMMON;
using UnityEngine;
using UnityEngine.UI;

namespace Module.Tutorial.View
{
    public class TutorialViewItem : MonoBehaviour
    {
        // Start is called before the first frame update
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// 点击关闭按钮
        /// </summary>
        public void OnCloseButtonClick()
        {
            // Hides the pop-up itself, then tells the tutorial view so it can close once no
            // pop-ups remain.
            this.gameObject.SetActive(false);
            EventMachine.SendEvent(TutorialEventID.CloseButtonClick);
        }

    }
}
