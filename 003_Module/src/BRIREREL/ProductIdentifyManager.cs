/*
 * Keeps the app's current product category and type, restoring them from player prefs at start and
 * saving them on each change. In Awake the scene object makes itself the static instance and
 * subscribes to product changes from BRIRERELProductManager and to the controller's connect state.
 * It then applies the cached values, which raises OnProductChangedAction. Product changes reported
 * after the launch page also prompt the user and, on confirm, send the enter-menu event.
 */
using COMMON;
using BRIREREL.Foundations;
using BRIREREL.Robot.Service;
using System;
using UnityEngine;
using static Base.CONTROL.IControl;

namespace BRIREREL
{
    public class ProductIdentifyManager : MonoBehaviour
    {
        private static ProductIdentifyManager s_Manager;

        /// <summary>
        /// Returns null until an instance's Awake has run; a later Awake replaces the stored
        /// instance.
        /// </summary>
        public static ProductIdentifyManager defaultManager()
        {
            return s_Manager;
        }

        public event Action<BRIRERELProductCategory, BRIRERELProductType> OnProductChangedAction;
        public BRIRERELProductCategory Category { get { return mProductParamValue.productCategory; } }
        public BRIRERELProductType ProductType { get { return mProductParamValue.productType; } }

        private global::Base.CONTROL.IControl mController;

        private BRIRERELProductParamValue mProductParamValue = new BRIRERELProductParamValue(BRIRERELProductCategory.Unknown, BRIRERELProductType.Unknown);

        private readonly string LatestProductTypeKey = "LatestProductTypeKey";
        private readonly string LatestProductCategoryKey = "LatestProductCategoryKey";

        private bool IsConnect;

        private void Awake()
        {
            s_Manager = this;
            // The controller is chosen by the simulator flag, and connect-state updates come from
            // it.
            this.mController = global::Base.CONTROL.ControllerFactory.GetControl(GlobeValue.IsSimulator ? global::Base.CONTROL.ConnectMode.Simulator : global::Base.CONTROL.ConnectMode.Regular);

            BRIRERELProductManager.defaultManager().OnProductChanged += OnProductChanged;
            mController.AddListener(BRIRERELKeys.ConnectState, OnRobotConnect, this);
            // Reads the current state once so IsConnect is set before any update arrives.
            OnRobotConnect(mController.IsConnect());

            // 载入缓存的产品信息
            SetProductType(LoadLatestCategoryFromCache(), LoadLatestProductTypeFromCache());
        }

        private void OnDestroy()
        {
            BRIRERELProductManager.defaultManager().OnProductChanged -= OnProductChanged;
            mController.RemoveListener(BRIRERELKeys.ConnectState, OnRobotConnect, this);
        }

        public void ChangeCurrentProductType(BRIRERELProductCategory category, BRIRERELProductType productType)
        {
            SetProductType(category, productType);
        }

        private void OnProductChanged(BRIRERELProductCategory category, BRIRERELProductType productType)
        {
            // 产品类型不变时不弹出确认框
            if (productType != mProductParamValue.productType && productType != BRIRERELProductType.Unknown && mController.GetCurrState() != BRIRERELAppPage.Launch)
            {
                // The prompt appears only when the type really changes to a known value and the
                // current page is not Launch; the product is stored either way.
                InfoShow.ShowPrompt(Languages.GetTextByKey("product_identify_product_type_change"), () =>
                {
                    EventMachine.SendEvent(CommonEventID.Event_Logic_EnterMenu);
                }, null);
            }
            SetProductType(category, productType);
        }

        /// <summary>
        /// Category is always replaced, but an Unknown type keeps the previous one, e.g. (Unknown,
        /// Unknown) after S1 leaves the type at S1; values are saved and listeners notified on
        /// every call, even when nothing changed.
        /// </summary>
        private void SetProductType(BRIRERELProductCategory category, BRIRERELProductType productType)
        {
            mProductParamValue.productCategory = category;
            if (productType != BRIRERELProductType.Unknown)
            {
                mProductParamValue.productType = productType;
            }

            SaveLatestDataToCache(mProductParamValue.productCategory, mProductParamValue.productType);

            if (OnProductChangedAction != null)
            {
                OnProductChangedAction(mProductParamValue.productCategory, mProductParamValue.productType);
            }
        }

        private void OnRobotConnect(params object[] args)
        {
            // The first argument must be the bool connect flag.
            bool connect = (bool)args[0];
            IsConnect = connect;
        }

        private void SaveLatestDataToCache(BRIRERELProductCategory category, BRIRERELProductType productType)
        {
            BRIRERELPlayerPrefs.SetInt(LatestProductCategoryKey, (int)category);
            BRIRERELPlayerPrefs.SetInt(LatestProductTypeKey, (int)productType);
        }

        private BRIRERELProductCategory LoadLatestCategoryFromCache()
        {
            return (BRIRERELProductCategory)BRIRERELPlayerPrefs.GetInt(LatestProductCategoryKey);
        }

        private BRIRERELProductType LoadLatestProductTypeFromCache()
        {
            int productType = BRIRERELPlayerPrefs.GetInt(LatestProductTypeKey);
            // A stored 0 for the type is read as RoboMaster_S1, so reading with no cached type
            // gives S1; the category is cast without such a fallback.
            if (productType == 0)
                productType = (int)BRIRERELProductType.RoboMaster_S1;
            return (BRIRERELProductType)productType;
        }

        private void DeleteCacheData()
        {
            BRIRERELPlayerPrefs.DeleteKey(LatestProductCategoryKey);
            BRIRERELPlayerPrefs.DeleteKey(LatestProductTypeKey);
        }
    }
}
