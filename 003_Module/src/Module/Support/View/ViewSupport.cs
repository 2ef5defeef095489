/*
 * Presents the support page: each cell click either opens a web page or sends a view event through
 * EventMachine. For web links it picks a server URL key, swapping to the _EDU variant when the
 * identified product type is EDU. It then asks BRIRERELServerURLManager for that key's URL in the
 * current language, falling back to English when the result is null or empty. While the page
 * exists it listens for logic state entries and keeps the resident toast hidden, restoring both in
 * OnDestroy.
 */
using COMMON;
using BRIREREL;
using BRIREREL.Base.Service;
using UnityEngine;
using UnityEngine.UI;

namespace Module.Support.View
{
    public class ViewSupport : UI.UIView
    {
        private void Awake()
        {
            // Paired with the Unregister in OnDestroy, so the handler is removed when this view is
            // destroyed.
            EventMachine.Register(COMMON.CommonEventID.Event_Logic_StateEnter, OnLogicStateChange);

            // Passing true hides the resident toast while this page is alive; OnDestroy passes
            // false to show it again.
            COMMON.Toast.HideResidentMessage(true);
        }

        private void Start()
        {
        }

        private void OnDestroy()
        {
            // Must mirror the Register in Awake with the same event id and handler.
            EventMachine.Unregister(COMMON.CommonEventID.Event_Logic_StateEnter, OnLogicStateChange);
            COMMON.Toast.HideResidentMessage(false);
        }

        #region UI事件监听
        /// <summary>
        /// 点击返回按钮
        /// </summary>
        public void OnBackButtonClick()
        {
            // Asks the view system to close this module rather than destroying the object
            // directly.
            EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_Support);
        }

        /// <summary>
        /// 点击视频教程
        /// </summary>
        public void OnCellItem1Click()
        {
            // Start from the general key and replace it with the EDU key only for EDU products.
            // Example: an EDU product resolves AfterSaleProductSupport_EDU, any other type keeps
            // AfterSaleProductSupport. The other link handlers below follow the same steps with
            // their own key pair.
            BRIRERELServerURL url = BRIRERELServerURL.AfterSaleProductSupport;
            if (this.GetCurrentProductType() == BRIRERELProductType.EDU)
            {
                url = BRIRERELServerURL.AfterSaleProductSupport_EDU;
            }
            // The cast maps the app's current language value straight onto BRIRERELServerLanguage,
            // so both enums must use the same numbers for the same language.
            var urlString = BRIRERELServerURLManager.defaultManager().GetURLStringWithLanguage(url, (BRIRERELServerLanguage)COMMON.Languages.CurrentLanguageType);
            // No URL for the current language, whether null or empty, retries the same key in
            // English.
            if (string.IsNullOrEmpty(urlString))
            {
                urlString = BRIRERELServerURLManager.defaultManager().GetURLStringWithLanguage(url, BRIRERELServerLanguage.English);
            }

            // Hands the resolved address to the platform to open outside the app.
            Application.OpenURL(urlString);
        }

        /// <summary>
        /// 点击固件升级
        /// </summary>
        public void OnCellItem2Click()
        {
            // Same key selection, language lookup and English fallback as OnCellItem1Click, using
            // the fix-support key pair.
            BRIRERELServerURL url = BRIRERELServerURL.AfterSaleFixSupport;
            if (this.GetCurrentProductType() == BRIRERELProductType.EDU)
            {
                url = BRIRERELServerURL.AfterSaleFixSupport_EDU;
            }
            var urlString = BRIRERELServerURLManager.defaultManager().GetURLStringWithLanguage(url, (BRIRERELServerLanguage)COMMON.Languages.CurrentLanguageType);
            if (string.IsNullOrEmpty(urlString))
            {
                urlString = BRIRERELServerURLManager.defaultManager().GetURLStringWithLanguage(url, BRIRERELServerLanguage.English);
            }

            Application.OpenURL(urlString);
        }

        /// <summary>
        /// 点击软件使用中心（使用说明）
        /// </summary>
        public void OnCellItem3Click()
        {
            // Same steps as OnCellItem1Click, with the instruction key pair.
            BRIRERELServerURL url = BRIRERELServerURL.AfterSaleInstruction;
            if (this.GetCurrentProductType() == BRIRERELProductType.EDU)
            {
                url = BRIRERELServerURL.AfterSaleInstruction_EDU;
            }
            var urlString = BRIRERELServerURLManager.defaultManager().GetURLStringWithLanguage(url, (BRIRERELServerLanguage)COMMON.Languages.CurrentLanguageType);
            if (string.IsNullOrEmpty(urlString))
            {
                urlString = BRIRERELServerURLManager.defaultManager().GetURLStringWithLanguage(url, BRIRERELServerLanguage.English);
            }

            Application.OpenURL(urlString);
        }

        /// <summary>
        /// 点击 AR 标识
        /// </summary>
        public void OnCellItem4Click()
        {
            // Same steps as OnCellItem1Click, with the marker-download key pair.
            BRIRERELServerURL url = BRIRERELServerURL.AfterSaleMarkerDownload;
            if (this.GetCurrentProductType() == BRIRERELProductType.EDU)
            {
                url = BRIRERELServerURL.AfterSaleMarkerDownload_EDU;
            }
            var urlString = BRIRERELServerURLManager.defaultManager().GetURLStringWithLanguage(url, (BRIRERELServerLanguage)COMMON.Languages.CurrentLanguageType);
            if (string.IsNullOrEmpty(urlString))
            {
                urlString = BRIRERELServerURLManager.defaultManager().GetURLStringWithLanguage(url, BRIRERELServerLanguage.English);
            }

            Application.OpenURL(urlString);
        }

        /// <summary>
        /// 点击在线服务
        /// </summary>
        public void OnCellItem5Click()
        {
            // Same steps as OnCellItem1Click, with the online-service key pair.
            BRIRERELServerURL url = BRIRERELServerURL.AfterSaleOnlineService;
            if (this.GetCurrentProductType() == BRIRERELProductType.EDU)
            {
                url = BRIRERELServerURL.AfterSaleOnlineService_EDU;
            }
            var urlString = BRIRERELServerURLManager.defaultManager().GetURLStringWithLanguage(url, (BRIRERELServerLanguage)COMMON.Languages.CurrentLanguageType);
            if (string.IsNullOrEmpty(urlString))
            {
                urlString = BRIRERELServerURLManager.defaultManager().GetURLStringWithLanguage(url, BRIRERELServerLanguage.English);
            }

            Application.OpenURL(urlString);
        }

        /// <summary>
        /// 点击 联系我们 打开意见反馈界面
        /// </summary>
        public void OnCellItem6Click()
        {
            // Contact opens the feedback module through an event instead of a URL.
            EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_FeedBack);
        }

        /// <summary>
        /// 点击教育资源中心
        /// </summary>
        public void OnCellItem7Click()
        {
            // Same steps as OnCellItem1Click, with the teaching-videos key pair.
            BRIRERELServerURL url = BRIRERELServerURL.AfterSaleTeachingVideos;
            if (this.GetCurrentProductType() == BRIRERELProductType.EDU)
            {
                url = BRIRERELServerURL.AfterSaleTeachingVideos_EDU;
            }
            var urlString = BRIRERELServerURLManager.defaultManager().GetURLStringWithLanguage(url, (BRIRERELServerLanguage)COMMON.Languages.CurrentLanguageType);
            if (string.IsNullOrEmpty(urlString))
            {
                urlString = BRIRERELServerURLManager.defaultManager().GetURLStringWithLanguage(url, BRIRERELServerLanguage.English);
            }

            Application.OpenURL(urlString);
        }

        /// <summary>
        /// 点击教育论坛
        /// </summary>
        public void OnCellItem8Click()
        {
            // Same steps as OnCellItem1Click, with the forum key pair.
            BRIRERELServerURL url = BRIRERELServerURL.AfterSaleForum;
            if (this.GetCurrentProductType() == BRIRERELProductType.EDU)
            {
                url = BRIRERELServerURL.AfterSaleForum_EDU;
            }
            var urlString = BRIRERELServerURLManager.defaultManager().GetURLStringWithLanguage(url, (BRIRERELServerLanguage)COMMON.Languages.CurrentLanguageType);
            if (string.IsNullOrEmpty(urlString))
            {
                urlString = BRIRERELServerURLManager.defaultManager().GetURLStringWithLanguage(url, BRIRERELServerLanguage.English);
            }

            Application.OpenURL(urlString);
        }


        #endregion

        #region 逻辑事件

        /// <summary>
        /// Runs on every Event_Logic_StateEnter while this view exists and sends a close request
        /// for the feedback module.
        /// </summary>
        private void OnLogicStateChange(params object[] args)
        {
            //切换View
            EventMachine.SendEvent(COMMON.CommonEventID.Event_UIView_Close, COMMON.ModuleType.MT_FeedBack);
        }

        #endregion

        private void OpenURL(string url)
        {
            Application.OpenURL(url);
        }

        /// <summary>
        /// Read on each click, so a product type that changed since the view opened is picked up.
        /// </summary>
        private BRIRERELProductType GetCurrentProductType()
        {
            return BRIREREL.ProductIdentifyManager.defaultManager().ProductType;
        }
    }
}
