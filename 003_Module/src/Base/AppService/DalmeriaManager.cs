/*
 * Unity singleton component that sends the account HTTP requests as coroutines. Awake initialises
 * UserCenterManager. doAccountRequest starts a coroutine that sends a form POST, a query-string
 * GET or a form-body PUT depending on the method text, waits up to ten seconds, and passes any
 * reply that is not a network error to sucess as a BRIRERELResponse. Network errors reach failure
 * as a DalmeriaError with localised text. GetImage loads a picture into a Sprite, and
 * ErrorCodeToMessage turns reply codes into localised text for BRIRERELResponse.ErrorMsg.
 */
using COMMON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Base.TOOL;
using UnityEngine;
using BRIREREL.Foundations;
using Newtonsoft.Json.Linq;
using UnityEngine.Networking;

namespace Base.AppService
{
	public class DalmeriaManager : U3DSingleton<DalmeriaManager>
	{
		
		/// <summary>
		/// UserCenterManager.Init runs when this component wakes, before it serves any request.
		/// </summary>
		private void Awake()
		{
            UserCenterManager.Init();
        }

        /// <summary>
        /// The method text is matched case-insensitively, so "post" and "POST" take the same path.
        /// </summary>
        public void doAccountRequest(BRIRERELDalmeriaRequestObject requestObject, Action start, Action<BRIRERELResponse> sucess, Action<DalmeriaError> failure){
            StartCoroutine(IDoAccountRequest(requestObject,start,sucess,failure));
        }
        
        private IEnumerator IDoAccountRequest(BRIRERELDalmeriaRequestObject requestObject, Action start, Action<BRIRERELResponse> sucess, Action<DalmeriaError> failure)
        {
            if (requestObject.request.method.Equals("POST",StringComparison.OrdinalIgnoreCase)) {
                UnityWebRequest webRequest = UnityWebRequest.Post(requestObject.request.URLString, requestObject.request.parameters);
                // A request without a headers dictionary is sent with no extra headers.
                if (requestObject.request.headers != null) foreach (var h in requestObject.request.headers) {
                    webRequest.SetRequestHeader(h.Key, h.Value);
                }
                // Set after the custom headers, so it replaces any Content-Type given in headers.
                webRequest.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
                // Timeout is in seconds; a request that takes longer ends as an error.
                webRequest.timeout = 10;
                yield return webRequest.SendWebRequest();
                // Only network errors are checked, so HTTP error statuses such as 404 or 500 with
                // a body still reach sucess, parsed from that body.
                if (!webRequest.isNetworkError) {
                    Debug.Log(requestObject.request.url + ":" + webRequest.downloadHandler.text);
                    BRIRERELResponse response = new BRIRERELResponse(webRequest.downloadHandler.text);
                    if (sucess != null) {
                        sucess(response);
                    }
                } else {
                    Debug.Log("请求失败：code:" + webRequest.responseCode + " error:" + webRequest.error);
                    DalmeriaError error = new DalmeriaError();
                    error.serverStatus = webRequest.responseCode;
                    error.message = Languages.GetTextByKey("common_networkerror_toast");
                    if (failure != null) {
                        failure(error);
                    }
                }

            } else if (requestObject.request.method.Equals("GET",StringComparison.OrdinalIgnoreCase)) {
                StringBuilder sb = new StringBuilder();
                // GET and PUT need a non-null parameters dictionary, since it is enumerated
                // without a check.
                foreach (var p in requestObject.request.parameters) {
                    // Keys and values are URL-encoded. For a=1 and b=2 this builds "a=1&b=2&"
                    // before the trailing '&' is cut.
                    sb.Append(Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? "") + "&");
                }

                // With no parameters the URL still ends in "?", because only the trailing '&' is
                // removed.
                string url = requestObject.request.URLString + "?" + (sb.Length > 0 ? sb.ToString().Substring(0, sb.Length - 1) : string.Empty);
                
                UnityWebRequest webRequest = UnityWebRequest.Get(url);
                if (requestObject.request.headers != null) foreach (var h in requestObject.request.headers) {
                    webRequest.SetRequestHeader(h.Key, h.Value);
                }

                webRequest.timeout = 10;
                yield return webRequest.SendWebRequest();
                
                if (!webRequest.isNetworkError) {
                    Debug.Log(requestObject.request.url + ":" + webRequest.downloadHandler.text);
                    BRIRERELResponse response = new BRIRERELResponse(webRequest.downloadHandler.text);
                    if (sucess != null) {
                        sucess(response);
                    }
                } else {
                    Debug.Log("请求失败：code:" + webRequest.responseCode + " error:" + webRequest.error);
                    DalmeriaError error = new DalmeriaError();
                    error.serverStatus = webRequest.responseCode;
                    error.message = Languages.GetTextByKey("common_networkerror_toast");
                    if (failure != null) {
                        failure(error);
                    }
                }

            } else if (requestObject.request.method.Equals("PUT",StringComparison.OrdinalIgnoreCase)){
                StringBuilder sb = new StringBuilder();
                foreach (var p in requestObject.request.parameters) {
                    sb.Append(Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? "") + "&");
                }

                // The same encoding as GET, for example "a=1&b=2", but sent as the request body.
                string paramContent = sb.Length > 0 ? sb.ToString().Substring(0, sb.Length - 1) : string.Empty;
                
                UnityWebRequest webRequest = UnityWebRequest.Put(requestObject.request.URLString, paramContent);
                if (requestObject.request.headers != null) foreach (var h in requestObject.request.headers) {
                    webRequest.SetRequestHeader(h.Key, h.Value);
                }
                webRequest.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
                webRequest.timeout = 10;
                yield return webRequest.SendWebRequest();
                
                if (!webRequest.isNetworkError) {
                    Debug.Log(requestObject.request.url + ":" + webRequest.downloadHandler.text);
                    BRIRERELResponse response = new BRIRERELResponse(webRequest.downloadHandler.text);
                    if (sucess != null) {
                        sucess(response);
                    }
                } else {
                    Debug.Log("请求失败：code:" + webRequest.responseCode + " error:" + webRequest.error);
                    DalmeriaError error = new DalmeriaError();
                    error.serverStatus = webRequest.responseCode;
                    error.message = Languages.GetTextByKey("common_networkerror_toast");
                    if (failure != null) {
                        failure(error);
                    }
                }

            } else {
                // For any other method neither callback runs; only the error is logged.
                Debug.LogError("not supported request method:" + requestObject.request.method);
                yield return true;
            }
            
            yield return true;
        }

        public void GetImage(string url, Action<Sprite> completion, Action<DalmeriaError> failure) {
            StartCoroutine(IGetImage(url, completion, failure));
        }

        private IEnumerator IGetImage(string url, Action<Sprite> completion, Action<DalmeriaError> failure) {
            var www = new WWW(url);
            yield return www;
            if (string.IsNullOrEmpty(www.error)) {
                Texture2D t2d = www.texture;
                // The sprite covers the whole texture with its pivot at the bottom-left corner.
                var sprite = Sprite.Create(t2d, new Rect(0,0,t2d.width,t2d.height), new Vector2(0, 0));
                if (completion != null) {
                    completion(sprite);
                }
            } else {
                DalmeriaError error = new DalmeriaError();
                error.message = Languages.GetTextByKey("common_networkerror_toast");
                if (failure != null) {
                    failure(error);
                }
            }
        }

        /// <summary>
        /// Code 0 gives the literal "sucess"; otherwise the text for "account_err_code_" plus the
        /// code is looked up. For example, 504 looks up "account_err_code_504", and when the result
        /// starts with "key:" the error is logged and the generic network-error text is returned.
        /// </summary>
        public static string ErrorCodeToMessage(int code) {
            if (code == 0) {
                return "sucess";
            }
            string result = Languages.GetTextByKey("account_err_code_" + code);
            if (!result.StartsWith("key:")){
                return result;
            }

            Debug.LogError("UnSuported ErrorCode:" + code);
            return Languages.GetTextByKey("common_networkerror_toast");
        }
    }

}
