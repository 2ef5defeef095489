/*
 * Wraps a network context in one eagerly created instance, re-raising its SSID and reachability
 * events and reading its state live on each property access.
 */
using System;
using System.Collections.Generic;
using BRIREREL.Base.Service.Internal;

namespace BRIREREL.Base.Service
{
    public class BRIRERELNetworkManager : INetwork
    {
        private BRIRERELNetworkContext mContext = new BRIRERELNetworkContext();

        //Private
        private BRIRERELNetworkManager()
        {
            // The relays look up the manager's events when the context fires, so subscribers added
            // after construction still receive changes; with no subscribers, the change is
            // dropped.
            mContext.SSIDChanged += obj =>
            {
                if (OnSSIDChanged != null)
                {
                    OnSSIDChanged(obj);
                }
            };
            mContext.ReachabilityChanged += obj =>
            {
                if (OnReachabilityChanged != null)
                {
                    OnReachabilityChanged(obj);
                }
            };
        }

        public event Action<string> OnSSIDChanged;
        public event Action<bool> OnReachabilityChanged;

        //Variable
        public bool InternetReachable { get { return mContext.InternetReachable; } }
        public bool NetworkTesting { get { return mContext.NetworkTesting; } }
        public string SSID { get { return mContext.SSID; } }
        public string BSSID { get { return mContext.BSSID; } }
        /// <summary>
        /// Each read calls GetIPv4 again rather than returning a stored list.
        /// </summary>
        public List<string> IPv4 { get { return mContext.GetIPv4(); } }

        //Interface
        private static BRIRERELNetworkManager s_NetworkManager = new BRIRERELNetworkManager();
        /// <summary>
        /// Returns the instance created by the static field initializer, so every caller shares it.
        /// </summary>
        public static BRIRERELNetworkManager DefaultManager()
        {
            return s_NetworkManager;
        }
    }
}
