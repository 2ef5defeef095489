/*
 * Receives push notification messages from the iOS and Android native layers and hands each one to
 * the main thread through BRIRERELThreading. There it logs the title, content and URL, and
 * replaces an empty title or content with localized default text.
 */
using BRIREREL;
using BRIREREL.Foundations;
using BRIREREL.Native;
using BRIREREL.Native.Android;
using BRIREREL.Native.iOS;
using UnityEngine;

namespace Module.Menu.View
{
    public class ViewPushNotification : MonoBehaviour
    {
        private void Start()
        {
        }

        private void OnDestroy()
        {
            
        }

        private void OnPushNotificationiOS(DJIiOSNotificationMessage notificationMessage)
        {
            // Null messages are dropped; the rest are queued with DispatchOnMainThread so the
            // handler runs on Unity's main thread.
            if (notificationMessage != null)
                MonoSingleton<BRIRERELThreading>.Instance.DispatchOnMainThread(() =>
                {
                    OnPushNotification(notificationMessage.Title, notificationMessage.Content, notificationMessage.URL);
                });
        }

        private void OnPushNotificationAndroid(BRIRERELAndroidNotificationMessage notificationMessage)
        {
            if (notificationMessage != null)
                MonoSingleton<BRIRERELThreading>.Instance.DispatchOnMainThread(() =>
                {
                    OnPushNotification(notificationMessage.Title, notificationMessage.Content, notificationMessage.URL);
                });
        }

        private void OnPushNotification(string title, string content, string url)
        {
            Debug.Log("[ViewPushNotification] Recv Notification:  Title:" + title + " Content:" + content +
                      " URL:" + url);
            // Null and empty strings both take the localized defaults; the URL has no fallback.
            if (string.IsNullOrEmpty(title))
            {
                title = COMMON.Languages.GetTextByKey("common_popup_normal");
            }

            if (string.IsNullOrEmpty(content))
            {
                content = COMMON.Languages.GetTextByKey("bulletin_no_bulletins");
            }
        }
    }
}
