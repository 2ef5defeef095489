/*
 * Start builds one UnityWebRequest from the properties, so Tag, SendParams, ContentType, Method
 * and Signature must be set before it is called. The request is kept in mRequest, and its
 * completion is reported only while it is still that current request. Destroy clears mRequest
 * before it aborts and disposes the request, so a completion that comes after Destroy reports
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.Networking;
using ValnoRex;

namespace BRIREREL.Foundations
{
    /// <summary>
    /// One HTTP request: Start sends SendParams (a urlencoded form for that content type, JSON
    /// otherwise) with Method to the URL; OnHttpCompleted then reports the service, the error kind
    /// and the reply text (the error text on failure). Destroy cancels a request still running.
    /// </summary>
    public class BRIRERELHttpService
    {
        private readonly string mUrl;
        private UnityWebRequest mRequest;

        public BRIRERELHttpService(string url)
        {
            mUrl = url;
        }

        /// <summary>The caller's own mark for the request.</summary>
        public string Tag { get; set; }

        public Dictionary<string, string> SendParams { get; set; }

        public string ContentType { get; set; }

        public string Method { get; set; } = UnityWebRequest.kHttpVerbPOST;

        /// <summary>Sent as the Signature header when set.</summary>
        public string Signature { get; set; }

        public event Action<BRIRERELHttpService, BRIRERELHttpError, string> OnHttpCompleted;

        public void Start()
        {
            // The buffer download handler lets the reply be read as text. With no SendParams there
            // is no upload handler, so no body is sent.
            mRequest = new UnityWebRequest(mUrl, Method, new DownloadHandlerBuffer(), null);
            if (SendParams != null)
            {
                // The body's format is chosen by Body. ContentType may be null here.
                mRequest.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(Body())) { contentType = ContentType };
            }
            if (!string.IsNullOrEmpty(Signature))
            {
                mRequest.SetRequestHeader("Signature", Signature);
            }
            var request = mRequest;
            // The local copy pins the request this callback belongs to. If Start runs again, the
            // older request's completion fails the check in OnCompleted and is dropped.
            request.SendWebRequest().completed += operation => OnCompleted(request);
        }

        public void Destroy()
        {
            if (mRequest != null)
            {
                var request = mRequest;
                // Cleared first, so any completion that arrives afterward finds request !=
                // mRequest and reports nothing.
                mRequest = null;
                if (!request.isDone)
                {
                    request.Abort();
                }
                request.Dispose();
            }
        }

        private string Body()
        {
            // A prefix match, so a type with parameters such as
            // "application/x-www-form-urlencoded; charset=utf-8" is still sent as a form.
            if (ContentType != null && ContentType.StartsWith("application/x-www-form-urlencoded"))
            {
                var pairs = new List<string>();
                foreach (var pair in SendParams)
                {
                    // Keys and values are percent-escaped and a null value becomes empty: {"a
                    // b":"1&2"} gives "a%20b=1%262".
                    pairs.Add(Uri.EscapeDataString(pair.Key) + "=" + Uri.EscapeDataString(pair.Value ?? ""));
                }
                return string.Join("&", pairs);
            }
            // Any other content type gets the pairs as one JSON object, e.g. {"a":"1"}.
            return Newtonsoft.Json.JsonConvert.SerializeObject(SendParams);
        }

        private void OnCompleted(UnityWebRequest request)
        {
            if (request != mRequest)
            {
                return;
            }
            BRIRERELHttpError error;
            string message;
            switch (request.result)
            {
                case UnityWebRequest.Result.Success:
                    error = BRIRERELHttpError.None;
                    // The reply body is passed on only on success. Every other branch passes the
                    // error text.
                    message = request.downloadHandler.text;
                    break;
                case UnityWebRequest.Result.ConnectionError:
                    error = BRIRERELHttpError.NetworkError;
                    message = request.error;
                    break;
                case UnityWebRequest.Result.ProtocolError:
                    // A 503 reply gives ServerError, while a 404 gives HttpError.
                    error = request.responseCode >= 500 ? BRIRERELHttpError.ServerError : BRIRERELHttpError.HttpError;
                    message = request.error;
                    break;
                default:
                    error = BRIRERELHttpError.Unknown;
                    message = request.error;
                    break;
            }
            OnHttpCompleted?.Invoke(this, error, message);
        }
    }
}
