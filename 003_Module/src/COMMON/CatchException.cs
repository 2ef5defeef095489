/*
 * Watches Unity's threaded log callback, hooked in Start and unhooked in OnDestroy. On the first
 * message of type Exception, it schedules a resident toast through a counter created with 1. Later
 * exceptions are ignored because _IsShowException is never reset.
 */
namespace COMMON
{
    using UnityEngine;
    using Base.TOOL;

    public class CatchException : MonoBehaviour
    {
        private bool _IsShowException;

        void Start()
        {
            Application.logMessageReceivedThreaded += LogCallback;
        }

        void OnDestroy()
        {
            Application.logMessageReceivedThreaded -= LogCallback;
        }

        private void LogCallback(string condition, string stackTrace, LogType type)
        {
            if(LogType.Exception == type)
            {
                if(!_IsShowException)
                {
                    Singleton<CounterMachine>.It.CreateCounter(1, () =>
                    {
                        Toast.MakeResidentMessage("APP_Exception_Info");
                    });

                    _IsShowException = true;
                }
            }
        }
    }
}
