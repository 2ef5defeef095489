/*
 * Builds a notification's title, body and URL from a JSON payload string, read as a map from
 * top-level keys to JSON objects. aps.alert.title and aps.alert.body fill Title and Content, and
 * customize.custom_data.url fills URL, each only when present. A null message leaves all three
 * null. Any parse error is logged and ends parsing, keeping whatever was already set.
 */
using System;
using System.Collections.Generic;
using BRIREREL.Native.iOS.Internal;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace BRIREREL.Native.iOS
{
    public class DJIiOSNotificationMessage
    {
        public string Title { get; set; }
        public string Content { get; set; }
        public string URL { get; set; }
        
        public DJIiOSNotificationMessage(string message)
        {
            if (message == null) return;
            try
            {
                Dictionary<string, JObject> obj = JsonConvert.DeserializeObject<Dictionary<string, JObject>>(message);
                // The dictionary indexer throws when "aps" is absent, so the catch runs and URL is
                // never read; a missing "customize" likewise throws.
                JObject aps = obj["aps"];
                if (aps != null)
                {
                    JToken alert = aps["alert"];
                    if (alert != null)
                    {
                        if (alert["title"] != null)
                        {
                            Title = alert["title"].ToString();
                        }
                        if (alert["body"] != null)
                        {
                            Content = alert["body"].ToString();
                        }
                    }
                }
                JObject customize = obj["customize"];
                if (customize != null)
                {
                    JToken custom = customize["custom_data"];
                    if (custom != null && custom["url"] != null)
                    {
                        URL = custom["url"].ToString();
                    }
                }
            }
            catch (Exception e)
            {
                Debug.Log("[DPush] Parse Message: " + message + " Error: " + e.Message);
            }
            
        }
    }
}
