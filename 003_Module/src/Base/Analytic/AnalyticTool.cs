/*
 * A static front end to one shared analytics client that logs every call to the Unity console and
 * forwards it only after Start has created the client. Start builds the client once from an app ID
 * and a key fetched by keychain index, starts it, and reloads the robot-connected flag from player
 * prefs. Most forwarding methods tag the event with __RobotConnectedFlag__ set to "1" or "0".
 * Calls made before Start are only logged, and End stops the client but keeps it, so later calls
 * still reach the stopped instance.
 */
using System.Collections.Generic;
using BRIREREL;
using BRIREREL.Base.Service;
using BRIREREL.Foundations;
using UnityEngine;
using BRIREREL.Robot.Service;

namespace Base.Analytic
{
    public static class AnalyticTool
    {
        private const string kRoboMasterAnalyticsID = "YOUR_ANALYTICS_APP_ID";

        /// <summary>
        /// Stays null until the first Start, and every forwarding method checks it, so calls made
        /// before then are only logged.
        /// </summary>
        static BRIRERELAnalytics sAnalytics = null;

        /// <summary>
        /// Player-prefs key under which the connected flag is persisted as the int 1.
        /// </summary>
        static string RobotConnectedFlagKey = "RobotConnectedFlagKey";
        /// <summary>
        /// Cached copy of the persisted flag, read when each event is sent, so a change shows up in
        /// the next event.
        /// </summary>
        public static bool RobotConnectedFlag = false;

        public static void Start()
        {
            if (sAnalytics == null)
            {
                string securityKey = BRIRERELRoboSecurity.GetSecurityKeyByKeyChainIndex(BRIRERELKeyChainIndex.BRIRERELAnalyticsEncodeKey);
                sAnalytics = new BRIRERELAnalytics(kRoboMasterAnalyticsID, securityKey);
            }

             // Runs on every Start call, not only the first, so calling Start after End restarts
             // the existing client rather than building a new one.
             sAnalytics.Start();
            // Refreshes the cached flag, so events sent after Start reflect a connection recorded
            // in an earlier session.
            GetRobotConnectedFlag();
            Debug.Log("Analytic Started!");
        }

        public static void End()
        {
            if (sAnalytics != null)
            {
                sAnalytics.Stop();
            }
            Debug.Log("Analytic End!");
        }

        public static void Event(string eventId)
        {
            Debug.Log("Analytic Event : [" + eventId + "]");
            if (sAnalytics != null)
            {
                Dictionary<string, string> attributes = new Dictionary<string, string>();
                attributes["__RobotConnectedFlag__"] = (RobotConnectedFlag ? 1 : 0).ToString();
                sAnalytics.Event(eventId, attributes);
            }
        }

        public static void Event(string eventId, string label)
        {
            Debug.Log("Analytic Event : [" + eventId + "]\t[" + label + "]");
            if (sAnalytics != null)
            {
                Dictionary<string, string> attributes = new Dictionary<string, string>();
                attributes.Add("label", label);
                attributes["__RobotConnectedFlag__"] = (RobotConnectedFlag ? 1 : 0).ToString();
                sAnalytics.Event(eventId, attributes);
            }
        }

        public static void Event(string eventId, Dictionary<string, string> attributes)
        {
            string log = "Analytic Event : [" + eventId + "]\t";
            foreach (var kvp in attributes)
            {
                log = log + "\t" +kvp.Key + "[" + kvp.Value + "]";
            }

            Debug.Log(log);
            if (sAnalytics != null)
            {
                // Writes the flag key into the caller's own dictionary, so afterwards the caller's
                // map also holds __RobotConnectedFlag__; the map must not be null, because the
                // foreach above already reads it.
                attributes["__RobotConnectedFlag__"] = (RobotConnectedFlag ? 1 : 0).ToString();
                sAnalytics.Event(eventId, attributes);
            }
        }

        /// <summary>
        /// Opens a timed event under eventId; the EventEnd call with the same id is the one that
        /// sends the flag attribute.
        /// </summary>
        public static void EventBegin(string eventId)
        {
            Debug.Log("Analytic EventBegin : [" + eventId + "]");
            if (sAnalytics != null)
            {
                sAnalytics.EventBegin(eventId);
            }
        }

        public static void EventEnd(string eventId)
        {
            Debug.Log("Analytic EventEnd : [" + eventId + "]");
            if (sAnalytics != null)
            {
                Dictionary<string, string> attributes = new Dictionary<string, string>();
                attributes["__RobotConnectedFlag__"] = (RobotConnectedFlag ? 1 : 0).ToString();
                sAnalytics.EventEnd(eventId, attributes);
            }
        }

        public static void EventBegin(string eventId, string label)
        {
            Debug.Log("Analytic EventBegin : [" + eventId + "]\t[" + label + "]");
            if (sAnalytics != null)
            {
                Dictionary<string, string> attributes = new Dictionary<string, string>();
                attributes.Add("label", label);
                sAnalytics.EventBegin(eventId);
            }
        }

        public static void EventEnd(string eventId, string label)
        {
            Debug.Log("Analytic EventEnd : [" + eventId + "]\t[" + label + "]");
            if (sAnalytics != null)
            {
                Dictionary<string, string> attributes = new Dictionary<string, string>();
                attributes.Add("label", label);
                attributes["__RobotConnectedFlag__"] = (RobotConnectedFlag ? 1 : 0).ToString();
                sAnalytics.EventEnd(eventId, attributes);
            }
        }

        public static void EventBegin(string eventId, Dictionary<string, string> attributes)
        {
            string log = "Analytic EventBegin : [" + eventId + "]\t";
            foreach (var kvp in attributes)
            {
                log = log + "[" + kvp.Key + ":" + kvp.Value + "]";
            }
            Debug.Log(log);
            if (sAnalytics != null)
            {
                sAnalytics.EventBegin(eventId);
            }
        }

        public static void EventEnd(string eventId, Dictionary<string, string> attributes)
        {
            string log = "Analytic EventEnd : [" + eventId + "]\t";
            foreach (var kvp in attributes)
            {
                log = log + "[" + kvp.Key + ":" + kvp.Value + "]";
            }
            Debug.Log(log);
            if (sAnalytics != null)
            {
                attributes["__RobotConnectedFlag__"] = (RobotConnectedFlag ? 1 : 0).ToString();
                sAnalytics.EventEnd(eventId, attributes);
            }
        }

        /// <summary>
        /// Pages are tracked as timed events named by the page string, so a page name equal to an
        /// event id pairs with that event's begin or end.
        /// </summary>
        public static void PageBegin(string page)
        {
            Debug.Log("Analytic PageBegin : [" + page + "]");
            if (sAnalytics != null)
            {
                sAnalytics.EventBegin(page);
            }
        }

        public static void PageEnd(string page)
        {
            Debug.Log("Analytic PageEnd : [" + page + "]");
            if (sAnalytics != null)
            {
                Dictionary<string, string> attributes = new Dictionary<string, string>();
                attributes["__RobotConnectedFlag__"] = (RobotConnectedFlag ? 1 : 0).ToString();
                sAnalytics.EventEnd(page, attributes);
            }
        }

        /// <summary>
        /// Stores 1 under the key and sets the cache; nothing in this class ever writes 0, so once
        /// set the flag stays true across restarts.
        /// </summary>
        public static void SetRobotConnectedFlag()
        {
            BRIRERELPlayerPrefs.SetInt(RobotConnectedFlagKey, 1);
            RobotConnectedFlag = true;
        }

        public static bool GetRobotConnectedFlag()
        {
            // Any stored value other than 1 reads as false.
            RobotConnectedFlag = BRIRERELPlayerPrefs.GetInt(RobotConnectedFlagKey) == 1;
            return RobotConnectedFlag;
        }

        /// <summary>
        /// Reads the current product type from the identify manager's default instance and returns
        /// its enum name.
        /// </summary>
        public static string GetRobotProductType()
        {
            return ProductIdentifyManager.defaultManager().ProductType.ToString();
        }
    }
}
