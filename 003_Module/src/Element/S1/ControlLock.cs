/*
 * Shows or hides this object according to a count of lock requests received through the
 * Event_RobotLockControl event. Each true argument adds a lock, each false releases one, and the
 * object stays active only while no locks remain.
 */
using Base.TOOL;
using UnityEngine;

namespace Element.S1
{
    public class ControlLock : MonoBehaviour
    {
        private int _Count;

        private void Awake()
        {
            COMMON.EventMachine.Register(COMMON.CommonEventID.Event_RobotLockControl, OnLockControl);
        }

        private void OnDestroy()
        {
            COMMON.EventMachine.Unregister(COMMON.CommonEventID.Event_RobotLockControl, OnLockControl);
        }

        private void OnEnable()
        {
            if (_Count == -1)
            {
                _Count = 0;
            }

            if (_Count != 0)
            {
                gameObject.SetActive(false);
            }
        }

        private void OnDisable()
        {
            // -1 marks that the object was disabled while unlocked, so lock events are ignored
            // until it is enabled again.
            if (_Count == 0)
            {
                _Count = -1;
            }
        }

        private void OnLockControl(params object[] args)
        {
            if (_Count == -1)
            {
                return;
            }

            // For example, two true events and then one false event leave a count of 1, so the
            // object stays hidden.
            _Count += (bool)args[0] ? 1 : -1;
            _Count = Mathf.Max(0, _Count);
            gameObject.SetActive(_Count == 0);
        }
    }
}
