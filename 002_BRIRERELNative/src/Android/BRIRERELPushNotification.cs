/*
 * Turns a raw push payload string into title, content and URL fields. The constructor expects a
 * JSON object shaped like {title, content, custom_data: {url}}. Each absent key leaves its
 * property null, and a null message leaves all three null.
 */
using System;
using BRIREREL.Native.Android.Internal;
using Newtonsoft.Json.Linq;

namespace BRIREREL.Native.Android
{
    public class BRIRERELAndroidNotificationMessage
    {
        public string Title { get; set; }
        public string Content { get; set; }
        public string URL { get; set; }

        public BRIRERELAndroidNotificationMessage(string message)
        {
            if (message != null)
            {
                try 
                {
                    var json = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(message);
                    // A key that holds JSON null is not C# null here, so a null title gives an
                    // empty Title string rather than null.
                    if (json["title"] != null)
                        this.Title = json["title"].ToString();
                    if (json["content"] != null)
                        this.Content = json["content"].ToString();
                    JToken custom_data = json["custom_data"];
                    // If custom_data is not an object, indexing it with "url" throws and the catch
                    // below logs it; Title and Content already read are kept and URL stays null.
                    if (custom_data != null)
                    {
                        JToken url = custom_data["url"];
                        if (url != null)
                            this.URL = url.ToString();
                    }
                }
                catch (Exception e)
                {
                    // Invalid JSON or a root that is not an object also lands here; the error is
                    // only logged, so the caller still gets an object, possibly with null fields.
                    UnityEngine.Debug.Log($"[DPush] Parse Message: {message} Error: {e.Message}");
                }
            }
        }
    }
    
    public class BRIRERELAndroidPushNotification : IDisposable
    {
        public void Initialize(string pushServer, string pushSecret, bool isDebug)
        {
        }

        public void SetNotificationCallback(Action<BRIRERELAndroidNotificationMessage> callback)
        {
        }

        public void SetPushParams(string language, string country, string token)
        {
        }

        public void SetUserLoginWithToken(string token)
        {
        }

        public void SetUserLogoutWithToken(string token)
        {
        }

        public void Dispose()
        {
        }
    }
}
