/*
 * Keeps the current country code together with the source it came from, updating it from a local
 * cache, a network request, GPS lookups and caller input. An update is accepted only when its
 * source's enum value is not greater than the current source's, so lower values win and equal ones
 * replace. The constructor loads the cached code, using "US" when none is stored. It then hooks
 * network reachability and starts the location and network lookups. GPS lookups run on worker
 * threads and hand their result back to the main thread. Each change of code is written to the
 * cache and raised through OnCountryCodeChanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

using UnityEngine;
using UnityEngine.Networking;
using BRIREREL.Foundations;

namespace BRIREREL.Base.Service.Internal
{
    public class BRIRERELContryCodeContext
    {
        private BRIREREL.Foundations.CoroutineTool mCoroutineTool;
        private BRIRERELAreaCodeGetter mAreaCodeGetter;

        public event Action<string> OnCountryCodeChanged;
        public string CountryCode { get; set; }
        public BRIRERELCountryCodeSource Source { get; set; }

        const string kCountryCodeCacheKey = "kCountryCodeCacheKey";

        public BRIRERELContryCodeContext()
        {
            // Set before the cached code is applied, so UpdateCountryCode compares the cache
            // source against Unknown.
            Source = BRIRERELCountryCodeSource.Unknown;

            string countryCode = BRIRERELPlayerPrefs.GetString(kCountryCodeCacheKey, "US");
            UpdateCountryCode(countryCode, BRIRERELCountryCodeSource.LocalCache);
            // Created before the reachability call below, which may start a coroutine on it.
            mCoroutineTool = CoroutineTool.CreateCoroutineTool("BRIRERELContryCodeContext");
            mAreaCodeGetter = new BRIRERELAreaCodeGetter();

            BRIRERELNetworkManager.DefaultManager().OnReachabilityChanged += OnReachabilityChanged;
            // Checks the current reachability once now, in addition to subscribing to later
            // changes.
            OnReachabilityChanged(BRIRERELNetworkManager.DefaultManager().InternetReachable);

            // Start to get CountryCode By GPS
            mCoroutineTool.StartCoroutine(StartLocationService());

            // Get CountryCode By SIM
            GetCountryCodeBySIMCard();
            mCoroutineTool.StartCoroutine(GetCountryCodeByNetwork());
        }

        public void UpdateCountryCodeWithLocation(float latitude, float longitude)
        {
            DJIGPSLocation location = new DJIGPSLocation(latitude, longitude);
            if (!location.IsValid())
            {
                return;
            }
            // The area-code lookup reads files and may build the city tree, so it runs on a new
            // thread.
            new Thread(GetCountryCodeByGPS).Start(location);
        }

        public void UpdateCountryCodeWithString(string countryCode)
        {
            UpdateCountryCode(countryCode, BRIRERELCountryCodeSource.Custom);
        }

        private void OnReachabilityChanged(bool reachable)
        {
            if (reachable)
            {
                // Network lookups are retried on reconnection only while the code comes from the
                // cache or from no source.
                if (Source == BRIRERELCountryCodeSource.LocalCache || Source == BRIRERELCountryCodeSource.Unknown)
                {
                    // Start to get CountryCode By Network
                    mCoroutineTool.StartCoroutine(GetCountryCodeByNetwork());
                }
            }
        }

        IEnumerator GetCountryCodeByNetwork()
        {
            Debug.Log("[RDK] Get Country Code By Network...");

            string url = BRIRERELServerURLManager.defaultManager().GetURLString(BRIRERELServerURL.CountryCode);
            UnityWebRequest request = UnityWebRequest.Get(url);
            // Timeout is in seconds; network and HTTP errors end the coroutine without changing
            // the code.
            request.timeout = 5;
            yield return request.SendWebRequest();
            if (request.isNetworkError || request.isHttpError)
            {
    			yield break;
            }
            else
            {
                try
                {
                    // Malformed JSON or a missing result object throws, and the exception is
                    // caught and logged; an empty country_code is ignored by UpdateCountryCode.
                    CountryCodeMessage result = JsonUtility.FromJson<CountryCodeMessage>(request.downloadHandler.text);
                    if (result != null)
                    {
                        string countryCode = result.result.country_code;
                        UpdateCountryCode(countryCode, BRIRERELCountryCodeSource.Network);
                    }
                }
                catch (Exception e)
                {
                    Debug.Log("[RDK] Get Country Code By Network Error: " + e.Message);
                }
            }
            yield return true;
        }

        void GetCountryCodeBySIMCard()
        {
            Debug.Log("[RDK] Get Country Code By SIM Card...");
            string countryCode = null;
            if (string.IsNullOrEmpty(countryCode))
            {
                return;
            }
            UpdateCountryCode(countryCode, BRIRERELCountryCodeSource.SIMCard);
        }

        void GetCountryCodeByGPS(object info)
        {
            Debug.Log("[RDK] Get Country Code By GPS...");
            DJIGPSLocation location = (DJIGPSLocation)info;
            if (!location.IsValid())
            {
                return;
            }
            Debug.Log("[RDK] Get Location: {" + location.Latitude + ", " + location.Longitude + "}");
            // Serializes lookups that share the getter's cached city tree and border model.
            lock (this)
            {
                var result = mAreaCodeGetter.getAreaCodeByGPS(location.Latitude, location.Longitude);
                if (result != null && !string.IsNullOrEmpty(result.ac))
                {
                    // The update, its cache write and the change event run on the main thread
                    // rather than on this worker.
                    BRIREREL.Foundations.BRIRERELThreading.Instance.DispatchOnMainThread(() => {
                        UpdateCountryCode(result.ac, BRIRERELCountryCodeSource.GPS);
                    });
                }
            }
        }

        private IEnumerator StartLocationService()
        {
            yield return new WaitForEndOfFrame();
            if (!Input.location.isEnabledByUser)
            {
                yield break;
            }
            Input.location.Start();
            // Polls every half second for up to 20 seconds, 40 checks in all, while the service is
            // initializing.
            float TimeOut = 20f;
            while (Input.location.status == LocationServiceStatus.Initializing)
            {
                yield return new WaitForSeconds(0.5f);
                TimeOut -= 0.5f;
                if (TimeOut <= 0) {
                    yield break;
                }
            }
            if (Input.location.status == LocationServiceStatus.Running)
            {
                // Takes one reading and then stops the service; later movement is not tracked.
                DJIGPSLocation location = new DJIGPSLocation(Input.location.lastData.latitude, Input.location.lastData.longitude);
                new Thread(GetCountryCodeByGPS).Start(location);
            }
            Input.location.Stop();
        }

        private void UpdateCountryCode(string countryCode, BRIRERELCountryCodeSource source)
        {
            if (string.IsNullOrEmpty(countryCode))
            {
                return;
            }

            // Example: a Network update when Source is already Network passes and replaces the
            // code; a source with a greater enum value than the current one is dropped.
            if (Source >= source)
            {
                Debug.Log("[RDK] Country Code Updated By "+ source + ": CountryCode = " + countryCode);
                // Source is taken even when the code is unchanged, so an equal code from a
                // stronger source still raises the bar for later updates.
                Source = source;
                if (CountryCode != countryCode)
                {
                    CountryCode = countryCode;
                    BRIRERELPlayerPrefs.SetString(kCountryCodeCacheKey, countryCode);
                    if (OnCountryCodeChanged != null)
                    {
                        OnCountryCodeChanged(countryCode);
                    }
                }
            }
        }

        private class DJIGPSLocation
        {
            public float Latitude { get; set; }
            public float Longitude { get; set; }

            public DJIGPSLocation(float lat, float lng)
            {
                this.Latitude = lat;
                this.Longitude = lng;
            }

            public bool IsValid()
            {
                // Only a position within 0.000001 of (0, 0) on both axes is invalid; (0, 0.01) is
                // valid.
                if (Math.Abs(Latitude) < 0.000001 && Math.Abs(Longitude) < 0.000001)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Field names match the JSON keys JsonUtility reads; Serializable is required for it to
        /// fill the nested objects.
        /// </summary>
        [Serializable]
        internal class CountryCodeMessage
        {
            public string[] extra_msg;
            public string msg;
            public CountryCodeResult result;
            public int status;
        }

        [Serializable]
        internal class CountryCodeResult
        {
            public string country_code;
            public string country_name;
        }
    }
}
