/*
 * Drives a three-tab connection guide. Awake looks up the toggles and page roots under Content,
 * shows only the AP and Station toggles, and hides every page. Changing a toggle shows its page,
 * hides the whole toggle row and broadcasts a new title through EventMachine. That title event
 * comes back to this same view, which writes it into the top bar. The back button raises
 * CloseRMConnectionUI, and this view's own handler turns it into the generic UI-close event for
 * the RMConnection module. The two EventMachine handlers are registered in Start and removed in
 * OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using COMMON;
using Base.TOOL;
using UI;
using Base.CONTROL;
using ZXing;
using BRIREREL.Base.Service;
using BRIREREL.Robot.Service;
using BRIREREL;
using ZXing.Common;
using BRIREREL.Foundations;

namespace Module.RMConnection.View
{
    public class ViewRMConnectionPC : UIView
    {
        private Toggle APToggle;
        private Toggle StationToggle;
        private Toggle RCToggle;

        private GameObject APPages;
        private GameObject StationPages;
        private GameObject RCPages;

        void Awake()
        {
            // Every lookup here uses a fixed child path; if the hierarchy is renamed, Find returns
            // null and the following GetComponent or gameObject access throws.
            transform.Find("Content/Toggles").gameObject.SetActive(true);
            APToggle = transform.Find("Content/Toggles/APToggle").GetComponent<Toggle>();
            StationToggle = transform.Find("Content/Toggles/StationToggle").GetComponent<Toggle>();
            RCToggle = transform.Find("Content/Toggles/RCToggle").GetComponent<Toggle>();
            APPages = transform.Find("Content/Pages/APPages").gameObject;
            StationPages = transform.Find("Content/Pages/StationPages").gameObject;
            RCPages = transform.Find("Content/Pages/RCPages").gameObject;

            APToggle.gameObject.SetActive(true);
            StationToggle.gameObject.SetActive(true);
            // Nothing in this view reactivates the RC toggle, so its page cannot be reached from
            // this setup alone.
            RCToggle.gameObject.SetActive(false);
            APPages.SetActive(false);
            StationPages.SetActive(false);
            RCPages.SetActive(false);

            APToggle.onValueChanged.AddListener(OnAPToogleValueChange);
            StationToggle.onValueChanged.AddListener(OnStationToogleValueChange);
            RCToggle.onValueChanged.AddListener(OnRCToogleValueChange);

            transform.Find("TopBar/BackButton").GetComponent<Button>().onClick.AddListener(OnBackBtnClick);
        }

        // Use this for initialization
        void Start()
        {
            EventMachine.Register(RMConnectionEvent.CloseRMConnectionUI, OnCloseRMConnectionUI);
            EventMachine.Register(RMConnectionEvent.ChangeTopBarTittle, OnChangeTopBarTittle);
        }

        private void OnDestroy()
        {
            EventMachine.Unregister(RMConnectionEvent.ChangeTopBarTittle, OnChangeTopBarTittle);
            EventMachine.Unregister(RMConnectionEvent.CloseRMConnectionUI, OnCloseRMConnectionUI);
        }

        private void OnAPToogleValueChange(bool enable)
        {
            APPages.SetActive(enable);
            // The handler does not check enable, so a change to false also hides the toggle row
            // and resends the title. Once the shared parent row is hidden, no other tab can be
            // picked here.
            APToggle.transform.parent.gameObject.SetActive(false);
            EventMachine.SendEvent(RMConnectionEvent.ChangeTopBarTittle, Languages.GetTextByKey("setting_connectguide_pc_btn"));
        }

        private void OnStationToogleValueChange(bool enable)
        {
            StationPages.SetActive(enable);
            StationToggle.transform.parent.gameObject.SetActive(false);
            EventMachine.SendEvent(RMConnectionEvent.ChangeTopBarTittle, Languages.GetTextByKey("setting_connectguide_router_pc_btn"));
        }

        private void OnRCToogleValueChange(bool enable)
        {
            RCPages.SetActive(enable);
            RCToggle.transform.parent.gameObject.SetActive(false);
            EventMachine.SendEvent(RMConnectionEvent.ChangeTopBarTittle, Languages.GetTextByKey("setting_connectguide_rc_btn"));
        }

        private void OnChangeTopBarTittle(params object[] args)
        {
            // args[0] must be a string; the cast throws on another type, and indexing throws if
            // the event carries no arguments.
            string tittle = (string)args[0];
            Debug.Log("修改topbar的标题:" + tittle);
            transform.Find("TopBar/TittleText").GetComponent<Text>().text = tittle;
        }

        private void OnBackBtnClick()
        {
            // Raises CloseRMConnectionUI rather than the close event itself; OnCloseRMConnectionUI
            // below converts it, and any other listener of that event sees it too.
            EventMachine.SendEvent(RMConnectionEvent.CloseRMConnectionUI);
        }

        private void OnCloseRMConnectionUI(params object[] args)
        {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_RMConnection);
        }
        /// <summary>
        /// Public entry that sends the module close event directly, bypassing CloseRMConnectionUI.
        /// </summary>
        public void OnCloseBtnClick()
        {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_RMConnection);
        }
    }
}
