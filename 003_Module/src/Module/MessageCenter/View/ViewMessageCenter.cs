/*
 * Slides the message center content in from the left whenever the view is enabled, showing the
 * background and a foreground layer only while the slide runs.
 */
using COMMON;
using BRIREREL;
using DG.Tweening;
using UnityEngine;
using UI;

namespace Module.MessageCenter.View
{
    public class ViewMessageCenter : UIView
    {
        [SerializeField] private GameObject BG;
        [SerializeField] private GameObject FG;
        [SerializeField] private GameObject Content;
        private Transform cellsRoot;
        private GameObject messageCellSample;

        private void OnEnable()
        {
            Content.transform.position = new Vector3(-700, Content.transform.position.y);
            BG.SetActive(true);
            FG.SetActive(true);
            // Starting from x -700, the 700 shift ends at x 0 after 0.5; FG is hidden only when
            // the tween completes.
            Content.transform.DOMove(Content.transform.position + new Vector3(700, 0, Content.transform.position.z) , 0.5f).OnComplete(()=>
            {
                FG.SetActive(false);
            });
        }
    }
}
