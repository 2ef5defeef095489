/*
 * Records analytics events by handing them to a context object, which Start, Stop and the upload
 * methods drive. Plain events go straight through. For timed events, EventBegin keeps a start time
 * per event id, and EventEnd turns the elapsed time into a duration attribute before passing the
 * event on.
 */
using System.Collections.Generic;
using BRIREREL.Base.Service.Internal;

namespace BRIREREL.Base.Service
{
    public class BRIRERELAnalytics
    {
        private static class BRIRERELAnalyticsAttributeKey
        {
            /// <summary>
            /// Attribute key under which EventEnd stores the elapsed time as text.
            /// </summary>
            public static string kDuration = "__duration__";
        }

        private BRIRERELAnalyticsContext mAnalyticsContext;
        /// <summary>
        /// Maps each event id to the Time.fixedTime of its latest EventBegin; EventEnd removes the
        /// entry.
        /// </summary>
        private Dictionary<string, float> mEventDict;

        public BRIRERELAnalytics(string appId, string secretKey)
        {
            mAnalyticsContext = new BRIRERELAnalyticsContext(appId, secretKey);
            mEventDict = new Dictionary<string, float>();
        }

        public void Start()
        {
            mAnalyticsContext.Initialize();
        }

        public void Stop()
        {
            mAnalyticsContext.Uninitialize();
        }

        public void StartUpload()
        {
            mAnalyticsContext.StartUpload();
        }

        public void StopUpload()
        {
            mAnalyticsContext.StopUpload();
        }

        public void SetLanguage(string language)
        {
            mAnalyticsContext.SetLanguage(language);
        }

        public void SetCountryCode(string countryCode)
        {
            mAnalyticsContext.SetCountryCode(countryCode);
        }

        public void Event(string eventId, Dictionary<string, string> attributes = null)
        {
            if (string.IsNullOrEmpty(eventId)) {
                return;
            }
            mAnalyticsContext.AddAnalytics(eventId, attributes, BRIRERELAnalyticsType.Statistics);
        }

        public void EventBegin(string eventId)
        {
            if (string.IsNullOrEmpty(eventId)) {
                return;
            }
            // Calling EventBegin twice for the same id overwrites the start, so the duration
            // counts from the later call.
            mEventDict[eventId] = UnityEngine.Time.fixedTime;
        }

        public void EventEnd(string eventId, Dictionary<string, string> attributes = null)
        {
            if (string.IsNullOrEmpty(eventId)) {
                return;
            }
            // An EventEnd with no pending EventBegin records nothing.
            if (mEventDict.ContainsKey(eventId)) {
                // Example: a begin at fixedTime 2.0 and an end at 5.5 give a duration of 3.5,
                // stored as "3.5".
                float duration = UnityEngine.Time.fixedTime - mEventDict[eventId];
                mEventDict.Remove(eventId);
                // A caller's dictionary is changed in place, and any caller value under the
                // duration key is overwritten.
                if (attributes == null) {
                    attributes = new Dictionary<string, string>();
                }
                attributes[BRIRERELAnalyticsAttributeKey.kDuration] = duration.ToString();
                mAnalyticsContext.AddAnalytics(eventId, attributes, BRIRERELAnalyticsType.Statistics);
            }
        }
    }
}
