/*
 * Holds device and app descriptors for analytics, with a check that all twelve are filled in.
 */
using UnityEngine;
using UnityEngine.Networking;
using ProtoBuf;

namespace BRIREREL.Base.Service.Internal
{
    public class BRIRERELAnalyticsCommonInfo
    {
        public string UUID { get; set; }
        public string Brand { get; set; }
        public string Model { get; set; }
        public string Size { get; set; }
        public string OSType { get; set; }
        public string OSVersion { get; set; }
        public string Token { get; set; }
        public string Language { get; set; }
        public string Version { get; set; }
        public string Country { get; set; }
        public string CountryCode { get; set; }
        public string Channel { get; set; }

        /// <summary>
        /// Returns true only when every property is non-null and non-empty; a single empty value,
        /// such as Channel = "", makes the whole object invalid.
        /// </summary>
        public bool Valid()
        {
            // Starts false and is the first term of the OR, so only the property checks decide the
            // result.
            bool valid = false;
            return !(valid
                || string.IsNullOrEmpty(UUID)
                || string.IsNullOrEmpty(Brand)
                || string.IsNullOrEmpty(Model)
                || string.IsNullOrEmpty(Size)
                || string.IsNullOrEmpty(OSType)
                || string.IsNullOrEmpty(OSVersion)
                || string.IsNullOrEmpty(Token)
                || string.IsNullOrEmpty(Language)
                || string.IsNullOrEmpty(Version)
                || string.IsNullOrEmpty(Country)
                || string.IsNullOrEmpty(CountryCode)
                || string.IsNullOrEmpty(Channel));
        }
    }
}
