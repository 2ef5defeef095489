/*
 * Pause panel button handlers that play an Animator state and then deactivate the panel on a
 * ClockMachine timer. Starting a recording also shows the sibling stop button, sends the
 * record-video event with true and sets its timer text to 00:00.
 */
using Base.TOOL;
using COMMON;
using UnityEngine;

namespace Module.Battle.View
{
    public class UIPausePanel : MonoBehaviour
    {
        public void OnTakePhoto() {
            GetComponent<Animator>().Play("TakePhoto");
            // The 0.34 s delay lets TakePhoto play before the panel hides.
            Singleton<ClockMachine>.It.CreateClock(.34f, () => { 
                gameObject.SetActive(false);
            });
            Debug.Log("----photo button click");
        }
        public void OnStartRecordVideo() {
            OnExit();
            transform.parent.Find("StopRecordButton").gameObject.SetActive(true);
            EventMachine.SendEvent(CommonEventID.Event_RobotRecordVideo, true);
            transform.parent.Find("StopRecordButton/RecordTimeText").GetComponent<UnityEngine.UI.Text>().text = string.Format("{0:D2}:{1:D2}",0,0);
        }
        public void OnExit() {
            GetComponent<Animator>().Play("Exit");
            Singleton<ClockMachine>.It.CreateClock(.3f, () => {
                gameObject.SetActive(false);
            });
        }
    }
}
