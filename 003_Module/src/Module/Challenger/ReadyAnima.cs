/*
 * Animation-event handlers that chain the Init clip into Start and raise ReadyAnimaEnd when Start
 * finishes.
 */
using UnityEngine;

using COMMON;

namespace Module.Challenger
{
    public class ReadyAnima : MonoBehaviour
    {
        public void OnInitAnimaEnd()
        {
            GetComponent<Animator>().Play("Start");
        }

        public void OnStartAnimaEnd()
        {
            EventMachine.SendEvent(ChallengerEventID.ReadyAnimaEnd);
        }
    }
}
