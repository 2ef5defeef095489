/*
 * Gives one shared, lazily created manager over a country-code context, which starts its own
 * lookups when it is built. The manager re-raises the context's change event. It also lets callers
 * push a code from coordinates or from a string, and both paths go through the context's
 * source-priority rules.
 */
using System;

using UnityEngine;
using UnityEngine.Networking;
using BRIREREL.Foundations;
using BRIREREL.Base.Service.Internal;

namespace BRIREREL.Base.Service
{
    public class BRIRERELCountryCodeManager
    {
        //Capabilities
        private BRIRERELContryCodeContext mContext = new BRIRERELContryCodeContext();

        public event Action<string> OnCountryCodeChanged;

        public string CountryCode { get { return mContext.CountryCode; } }

        private static BRIRERELCountryCodeManager s_DefaultManager;

        private BRIRERELCountryCodeManager()
        {
            // Any change the context raises while it is being built comes before this subscription
            // and is not relayed.
            mContext.OnCountryCodeChanged += (string countryCode) =>
            {
                OnCountryCodeChanged?.Invoke(countryCode);
            };
        }

        public static BRIRERELCountryCodeManager defaultManager()
        {
            if (s_DefaultManager == null)
            {
                s_DefaultManager = new BRIRERELCountryCodeManager();
            }
            return s_DefaultManager;
        }

        public void ForceUpdateWithLocation(float latitude, float longitude)
        {
            mContext.UpdateCountryCodeWithLocation(latitude, longitude);
        }

        public void ForceUpdateWithString(string countryCode)
        {
            mContext.UpdateCountryCodeWithString(countryCode);
        }
    }
}
