/*
 * Caches the connected robot's product category, product type and component list from the command
 * service, and raises events when they change. One shared instance is reached through
 * defaultManager. Start must be called to register the two key listeners. Until an update arrives,
 * Category and Type read Unknown and Components is empty.
 */
using BRIREREL.Foundations;
using System.Collections.Generic;
using UnityEngine;
using System;

namespace BRIREREL
{
    /// <summary>
    /// 用于查询产品信息等。
    /// </summary>
    public class BRIRERELProductManager
    {
        public event Action<BRIRERELProductCategory, BRIRERELProductType> OnProductChanged;
        public event Action<List<BRIRERELRobotDeviceType>> OnComponentsChanged;

        public BRIRERELProductCategory Category
        {
            get
            {
                return mProductParamValue.productCategory;
            }
        }

        public BRIRERELProductType Type
        {
            get
            {
                return mProductParamValue.productType;
            }
        }

        /// <summary>
        /// Returns the cached list itself; each update swaps in a new list, so a reference held by
        /// a caller keeps the old contents.
        /// </summary>
        public List<BRIRERELRobotDeviceType> Components
        {
            get
            {
                return mComponentList;
            }
        }

        BRIRERELProductParamValue mProductParamValue = new BRIRERELProductParamValue(BRIRERELProductCategory.Unknown, BRIRERELProductType.Unknown);
        List<BRIRERELRobotDeviceType> mComponentList = new List<BRIRERELRobotDeviceType>();

        static BRIRERELProductManager s_defaultManager = new BRIRERELProductManager();

        public static BRIRERELProductManager defaultManager()
        {
            return s_defaultManager;
        }

        /// <summary>
        /// Nothing is cached and no event is raised until this runs.
        /// </summary>
        public void Start()
        {
            StartListen();
        }

        /// <summary>
        /// Searches the cached list linearly; it returns false for every type before the first
        /// component update.
        /// </summary>
        public bool HasComponent(BRIRERELRobotDeviceType type)
        {
            if (mComponentList.Contains(type))
            {
                return true;
            }
            return false;
        }

        void StartListen()
        {
            BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.Product, this, (result =>
            {
                if (result.Succeeded)
                {
                    // If the value is not a BRIRERELProductParamValue this yields null, and the
                    // property getters would then throw.
                    mProductParamValue = result.Value as BRIRERELProductParamValue;
                    // The event is raised after the cache is replaced, so handlers that read
                    // Category or Type see the new values.
                    if (OnProductChanged != null)
                    {
                        OnProductChanged(mProductParamValue.productCategory, mProductParamValue.productType);
                    }
                }
            }), true);

            BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.RobotComponentList, this, (result =>
            {
                if (result.Succeeded)
                {
                    // A fresh list is filled and then swapped in, so Components never exposes a
                    // half-built list; each raw value is cast to the enum, so 3 becomes
                    // BRIRERELRobotDeviceType value 3.
                    List<BRIRERELRobotDeviceType> tList = new List<BRIRERELRobotDeviceType>();
                    var listParam = result.Value as BRIRERELListParamValue;
                    for (int i = 0; i < listParam.list.Count; i++)
                    {
                        tList.Add((BRIRERELRobotDeviceType)listParam.list[i]);
                    }
                    mComponentList = tList;
                    if (OnComponentsChanged != null)
                    {
                        OnComponentsChanged(mComponentList);
                    }
                }
            }), true);
        }
    }
}
