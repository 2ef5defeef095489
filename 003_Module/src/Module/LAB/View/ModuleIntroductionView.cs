/*
 * Hides this object when a GoHome event arrives, whether its own back button sent it or other code
 * did. The handler stays registered from Awake until destruction, so it still listens while the
 * object is inactive.
 */
using UnityEngine;
using Base;
using Virtual;
using COMMON;

namespace Module.LAB.View
{
    public class ModuleIntroductionView : MonoBehaviour
    {
        private void Awake()
        {
            EventMachine.Register(VirtualControlEvent.GoHome, OnWebPageGoHome);
        }

        private void OnDestroy()
        {
            EventMachine.Unregister(VirtualControlEvent.GoHome, OnWebPageGoHome);
        }

        public void OnBackButtonCLick()
        {
            EventMachine.SendEvent(VirtualControlEvent.GoHome);
        }

        void OnWebPageGoHome(params object[] args)
        {
            gameObject.SetActive(false);
        }
    }
}
