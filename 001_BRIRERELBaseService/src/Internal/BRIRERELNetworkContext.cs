/*
 * Tracks internet reachability and the Wi-Fi SSID. The constructor reads the current SSID from the
 * native layer, subscribes to its Wi-Fi change event and starts a coroutine that probes
 * reachability with one HTTP request. Each SSID change stops any running probe and starts a new
 * one through a main-thread dispatch. Reachability events fire only when the stored value actually
 * changes, and NetworkTesting stays true while a probe is pending.
 */
using BRIREREL.Foundations;
using BRIREREL.Native;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.Networking;

namespace BRIREREL.Base.Service.Internal
{
    public class BRIRERELNetworkContext
    {
        /// <summary>
        /// The coroutine host, plus the handle of the running probe. The handle is null when no
        /// probe runs, and StopAllCoroutine relies on that.
        /// </summary>
        private CoroutineTool mCoroutineTool;
        private Coroutine mCoroutine;

        public event Action<string> SSIDChanged;
        public event Action<bool> ReachabilityChanged;

        public bool InternetReachable { get; internal set; }
        public string SSID { get; internal set; }
        public string BSSID { get; internal set; }
        public bool NetworkTesting { get; internal set; }

        public BRIRERELNetworkContext()
        {
            NetworkTesting = true;
            mCoroutineTool = CoroutineTool.CreateCoroutineTool("BRIRERELNetworkContext");
            BRIRERELNative.Init();
            SSID = BRIRERELNative.Windows.WiFi.SSID;
            BRIRERELNative.Windows.WiFi.OnWiFiChanged += OnWiFiSSIDChanged;
            mCoroutine = mCoroutineTool.StartCoroutine(TestNetwork());
         }

        public List<string> GetIPv4()
        {
            List<string> ips = new List<string>();
            // Keeps IPv4 addresses of Wi-Fi and Ethernet interfaces whose OperationalStatus is Up;
            // that status alone decides eligibility. The list is empty when nothing matches.
            foreach (NetworkInterface item in NetworkInterface.GetAllNetworkInterfaces())
            {
                var type = item.NetworkInterfaceType;
                if (type == NetworkInterfaceType.Wireless80211 ||
                    type == NetworkInterfaceType.Ethernet)
                {
                    foreach (UnicastIPAddressInformation ip in item.GetIPProperties().UnicastAddresses)
                    {
                        var eligible = ip.IsDnsEligible;
                        eligible = item.OperationalStatus == OperationalStatus.Up;
                        if (ip.Address.AddressFamily == AddressFamily.InterNetwork && eligible)
                        {
                            ips.Add(ip.Address.ToString());
                        }
                    }
                }
            }
            return ips;
        }

        private IEnumerator TestNetwork()
        {
            Debug.Log("[RDK][Network] Start Network Testing ...");
            NetworkTesting = true;
            // Any successful response from the country-code address counts as internet access. A
            // network error, an HTTP error status or the 5-second timeout marks the internet
            // unreachable.
            var url = BRIRERELServerURLManager.defaultManager().GetURLString(BRIRERELServerURL.CountryCode, false);
            UnityWebRequest request = UnityWebRequest.Get(url);
            request.timeout = 5;
            yield return request.SendWebRequest();
            if (request.isNetworkError || request.isHttpError)
            {
                Debug.Log("[RDK][Network] Network Test failed ....");
                OnInternetReachabilityChanged(false);
            }
            else
            {
                Debug.Log("[RDK][Network] Network Test ok ....");
                OnInternetReachabilityChanged(true);
            }
            // Clearing the handle once the probe ends keeps StopAllCoroutine from trying to stop a
            // finished coroutine.
            NetworkTesting = false;
            mCoroutine = null;
            yield return true;
        }

        /// <summary>
        /// Polls once a second and decides only for carrier data or no connection. When the device
        /// is reachable via a local network, the state is left untouched.
        /// </summary>
        private IEnumerator TestCarrier()
        {
            Debug.Log("[RDK][Network] Start Carrier Testing ...");
            while (true)
            {
                if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
                {
                    OnInternetReachabilityChanged(true);
                    NetworkTesting = false;
                }
                else if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    OnInternetReachabilityChanged(false);
                    NetworkTesting = false;
                }
                yield return new WaitForSeconds(1);
            }
        }

        private void OnWiFiSSIDChanged(string newSSID)
        {
            // The whole handler runs through a main-thread dispatch, so the coroutine calls happen
            // there. The running probe is stopped first so its stale result cannot land after the
            // new one, and a new probe starts even when the SSID is unchanged.
            MonoSingleton<BRIRERELThreading>.Instance.DispatchOnMainThread(()=>
            {
                StopAllCoroutine();
                Debug.Log("[RDK][Network] OnWiFiSSIDChanged: New SSID = " + (newSSID ?? "[null]"));
                if (SSID != newSSID)
                {
                    SSID = newSSID;
                    MonoSingleton<BRIRERELThreading>.Instance.DispatchOnMainThread(() =>
                    {
                        SSIDChanged?.Invoke(newSSID);
                    });
                }
                mCoroutine = mCoroutineTool.StartCoroutine(TestNetwork());
            });
        }

        private void OnInternetReachabilityChanged(bool reachable)
        {
            // InternetReachable starts false, so a failed first probe raises nothing and only a
            // first success raises the event.
            if (InternetReachable != reachable)
            {
                Debug.Log("[RDK][Network] Internet Reachability Changed: Reachable = " + reachable.ToString());
                InternetReachable = reachable;
                ReachabilityChanged?.Invoke(reachable);
            }
        }

        private void StopAllCoroutine()
        {
            if (mCoroutine != null)
            {
                mCoroutineTool.StopCoroutine(mCoroutine);
                mCoroutine = null;
            }
        }

        /// <summary>
        /// Splits on ':' or '-' and returns null when there are fewer than six parts. Otherwise
        /// each part is parsed as hex and printed with at least two lowercase digits, so
        /// "A4-2B-B0-12-3-F" becomes "a4:2b:b0:12:03:0f". A non-hex part makes Convert.ToInt32
        /// throw.
        /// </summary>
        private string ToStandardBSSID(string value)
        {
            var parts = value.Split(':', '-');
            if (parts.Length < 6)
            {
                return null;
            }
            string bssid = "";
            for (int i = 0; i < parts.Length; i++)
            {
                var part = Convert.ToInt32(parts[i], 16);
                if (i != 0)
                {
                    bssid += ":";
                }
                bssid += String.Format("{0:x2}", part);
            }
            return bssid;
        }
    }
}
