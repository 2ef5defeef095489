// Stand-in for the Unity engine (not Unity's code): web requests done for real with HttpClient.
// When the environment variable BRIREREL_WEB_STANDIN names a server (e.g. http://127.0.0.1:5080),
// every request for an outside host goes to that server instead, with the host kept as the first
// part of the path: https://flight.example/api/x -> http://127.0.0.1:5080/flight.example/api/x.
// Without it, a request for an outside host fails as a connection error: none is ever called.
// Requests finish on the main thread, at the end of a frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal byte[] mData = new byte[0];
        public byte[] data { get { return mData; } }
        public string text { get { return Encoding.UTF8.GetString(mData); } }
        public bool isDone { get; internal set; }
        public void Dispose() { }
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class DownloadHandlerFile : DownloadHandler
    {
        internal readonly string Path;
        public DownloadHandlerFile(string path) { Path = path; }
        /// <summary>
        /// This is never read here, whereas Unity deletes the partly written file on abort when it
        /// is true.
        /// </summary>
        public bool removeFileOnAbort { get; set; }
    }

    public class UploadHandler : IDisposable
    {
        internal byte[] mData;
        public byte[] data { get { return mData; } }
        public string contentType { get; set; }
        public void Dispose() { }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { mData = data; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT", kHttpVerbDELETE = "DELETE", kHttpVerbHEAD = "HEAD";
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        private static readonly HttpClient sClient = new HttpClient(new HttpClientHandler { UseProxy = false, AllowAutoRedirect = true })
        {
            Timeout = System.Threading.Timeout.InfiniteTimeSpan
        };
        private static readonly List<UnityWebRequest> sRunning = new List<UnityWebRequest>();
        private readonly Dictionary<string, string> mHeaders = new Dictionary<string, string>();
        private Dictionary<string, string> mResponseHeaders = new Dictionary<string, string>();
        private CancellationTokenSource mCancel;
        private Task mTask;
        private UnityWebRequestAsyncOperation mOperation;
        private long mPendingCode;
        private string mPendingError;
        private Result mPendingResult;

        static UnityWebRequest() { Engine.FrameEnd += FinishRequests; }

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public Uri uri { get { return new Uri(url); } set { url = value.ToString(); } }
        public string method { get; set; } = kHttpVerbGET;
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public bool chunkedTransfer { get; set; }
        public bool useHttpContinue { get; set; }
        /// <summary>
        /// This is never read: redirects follow HttpClient's own rules, whereas Unity stops after
        /// this many.
        /// </summary>
        public int redirectLimit { get; set; } = 32;
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool disposeUploadHandlerOnDispose { get; set; } = true;
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public Result result { get; private set; } = Result.InProgress;
        public bool isNetworkError { get { return result == Result.ConnectionError; } }
        public bool isHttpError { get { return result == Result.ProtocolError; } }
        public bool isDone { get; private set; }
        public bool isModifiable { get { return mTask == null; } }
        public float downloadProgress { get { return isDone ? 1f : 0f; } }
        /// <summary>
        /// There is no partial progress: both read 0 until the request completes and then 1,
        /// whereas Unity reports the fraction done.
        /// </summary>
        public float uploadProgress { get { return isDone ? 1f : 0f; } }
        public ulong downloadedBytes { get { return (ulong)(downloadHandler?.data?.Length ?? 0); } }
        /// <summary>
        /// The whole upload body counts at once, even before sending, whereas Unity counts the
        /// bytes sent so far.
        /// </summary>
        public ulong uploadedBytes { get { return (ulong)(uploadHandler?.data?.Length ?? 0); } }

        public void SetRequestHeader(string name, string value) { mHeaders[name] = value; }
        public string GetRequestHeader(string name) { return mHeaders.TryGetValue(name, out var v) ? v : null; }
        public string GetResponseHeader(string name)
        {
            return mResponseHeaders.FirstOrDefault(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase)).Value;
        }
        public Dictionary<string, string> GetResponseHeaders() { return mResponseHeaders; }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null); }
        public static UnityWebRequest Delete(string uri) { return new UnityWebRequest(uri, kHttpVerbDELETE, new DownloadHandlerBuffer(), null); }
        public static UnityWebRequest Head(string uri) { return new UnityWebRequest(uri, kHttpVerbHEAD); }
        public static UnityWebRequest Put(string uri, string bodyData) { return Put(uri, Encoding.UTF8.GetBytes(bodyData)); }
        public static UnityWebRequest Put(string uri, byte[] bodyData)
        {
            return new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData) { contentType = "application/octet-stream" });
        }
        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
        {
            var form = new WWWForm();
            if (formFields != null) foreach (var p in formFields) form.AddField(p.Key, p.Value);
            return Post(uri, form);
        }
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var up = new UploadHandlerRaw(formData.data) { contentType = formData.headers["Content-Type"] };
            return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), up);
        }

        public static string EscapeURL(string s) { return Uri.EscapeDataString(s).Replace("%20", "+"); }
        public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s.Replace("+", " ")); }

        /// <summary>
        /// Where a request for the given URL really goes: the stand-in server for an outside host,
        /// or nowhere (null) when no stand-in server is named.
        /// </summary>
        public static string Route(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out var u)) return url;
            if (u.Scheme != "http" && u.Scheme != "https") return url;
            if (u.IsLoopback) return url;
            var standIn = Environment.GetEnvironmentVariable("BRIREREL_WEB_STANDIN");
            if (string.IsNullOrEmpty(standIn)) return null;
            return standIn.TrimEnd('/') + "/" + u.Host + u.PathAndQuery;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A second call returns the same operation, whereas Unity refuses a request that was
            // already sent.
            if (mOperation != null) return mOperation;
            mOperation = new UnityWebRequestAsyncOperation { webRequest = this };
            if (downloadHandler == null && method != kHttpVerbHEAD) downloadHandler = new DownloadHandlerBuffer();
            mCancel = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
            lock (sRunning) sRunning.Add(this);
            mTask = Task.Run(Run);
            return mOperation;
        }
        public UnityWebRequestAsyncOperation Send() { return SendWebRequest(); }

        public void Abort() { mCancel?.Cancel(); }
        /// <summary>
        /// Only the cancellation source is released: both dispose flags and the handlers are
        /// ignored, whereas Unity disposes the handlers when those flags are true.
        /// </summary>
        public void Dispose() { mCancel?.Dispose(); }

        private async Task Run()
        {
            try
            {
                if (url != null && url.StartsWith("file://"))
                {
                    var path = Uri.UnescapeDataString(new Uri(url).LocalPath);
                    if (File.Exists(path)) { Store(File.ReadAllBytes(path)); mPendingCode = 200; mPendingResult = Result.Success; }
                    else { mPendingError = "Cannot connect to destination host"; mPendingResult = Result.ConnectionError; }
                    return;
                }
                var target = Route(url);
                if (target == null)
                {
                    mPendingError = "Cannot resolve destination host";
                    mPendingResult = Result.ConnectionError;
                    return;
                }
                using (var msg = new HttpRequestMessage(new HttpMethod(method), target))
                {
                    if (uploadHandler?.data != null)
                    {
                        msg.Content = new ByteArrayContent(uploadHandler.data);
                        if (!string.IsNullOrEmpty(uploadHandler.contentType))
                            msg.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
                    }
                    foreach (var h in mHeaders)
                    {
                        if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value))
                        {
                            if (msg.Content == null) msg.Content = new ByteArrayContent(new byte[0]);
                            msg.Content.Headers.Remove(h.Key);
                            msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                    }
                    using (var resp = await sClient.SendAsync(msg, mCancel.Token))
                    {
                        var bytes = await resp.Content.ReadAsByteArrayAsync(mCancel.Token);
                        var headers = new Dictionary<string, string>();
                        foreach (var h in resp.Headers.Concat(resp.Content.Headers)) headers[h.Key] = string.Join(", ", h.Value);
                        mResponseHeaders = headers;
                        mPendingCode = (long)resp.StatusCode;
                        Store(bytes);
                        if ((int)resp.StatusCode >= 400)
                        {
                            mPendingResult = Result.ProtocolError;
                            mPendingError = "HTTP/1.1 " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
                        }
                        else mPendingResult = Result.Success;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                mPendingResult = Result.ConnectionError;
                mPendingError = timeout > 0 ? "Request timeout" : "Request aborted";
            }
            catch (Exception e) when (e is HttpRequestException || e is IOException || e is UriFormatException || e is InvalidOperationException)
            {
                mPendingResult = Result.ConnectionError;
                mPendingError = "Cannot connect to destination host";
            }
        }
        private void Store(byte[] bytes)
        {
            if (downloadHandler is DownloadHandlerFile file)
            {
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(file.Path)));
                File.WriteAllBytes(file.Path, bytes);
            }
            if (downloadHandler != null) downloadHandler.mData = bytes;
        }

        /// <summary>Completes the finished requests on the main thread.</summary>
        private static void FinishRequests()
        {
            UnityWebRequest[] done;
            lock (sRunning)
            {
                done = sRunning.Where(r => r.mTask.IsCompleted).ToArray();
                foreach (var r in done) sRunning.Remove(r);
            }
            foreach (var r in done) r.Complete();
        }

        private void Complete()
        {
            responseCode = mPendingCode;
            error = mPendingError;
            result = mPendingResult;
            if (downloadHandler != null) downloadHandler.isDone = true;
            isDone = true;
            mOperation.isDone = true;
        }
    }
}

namespace UnityEngine
{
    using UnityEngine.Networking;

    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> mFields = new List<KeyValuePair<string, string>>();
        private readonly List<(string name, byte[] data, string file, string type)> mFiles = new List<(string, byte[], string, string)>();
        private readonly string mBoundary = "----unity" + Guid.NewGuid().ToString("N");

        public void AddField(string fieldName, string value) { mFields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
        public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, "file.dat", "application/octet-stream"); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, "application/octet-stream"); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) { mFiles.Add((fieldName, contents, fileName, mimeType)); }

        public Dictionary<string, string> headers
        {
            get
            {
                return new Dictionary<string, string>
                {
                    { "Content-Type", mFiles.Count == 0 ? "application/x-www-form-urlencoded" : "multipart/form-data; boundary=" + mBoundary }
                };
            }
        }

        public byte[] data
        {
            get
            {
                if (mFiles.Count == 0)
                    return Encoding.UTF8.GetBytes(string.Join("&", mFields.Select(p => UnityWebRequest.EscapeURL(p.Key) + "=" + UnityWebRequest.EscapeURL(p.Value))));
                var ms = new MemoryStream();
                void Write(string s) { var b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
                foreach (var p in mFields)
                    Write("--" + mBoundary + "\r\nContent-Disposition: form-data; name=\"" + p.Key + "\"\r\n\r\n" + p.Value + "\r\n");
                foreach (var f in mFiles)
                {
                    Write("--" + mBoundary + "\r\nContent-Disposition: form-data; name=\"" + f.name + "\"; filename=\"" + f.file + "\"\r\nContent-Type: " + f.type + "\r\n\r\n");
                    ms.Write(f.data, 0, f.data.Length);
                    Write("\r\n");
                }
                Write("--" + mBoundary + "--\r\n");
                return ms.ToArray();
            }
        }
    }

    /// <summary>The old web request: starts at once, and a coroutine may wait on it.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly UnityWebRequest mRequest;

        public WWW(string url) { mRequest = UnityWebRequest.Get(url); mRequest.SendWebRequest(); }
        public WWW(string url, WWWForm form) { mRequest = UnityWebRequest.Post(url, form); mRequest.SendWebRequest(); }
        public WWW(string url, byte[] postData)
        {
            mRequest = new UnityWebRequest(url, "POST", new DownloadHandlerBuffer(), new UploadHandlerRaw(postData));
            mRequest.SendWebRequest();
        }

        public override bool keepWaiting { get { return !mRequest.isDone; } }
        public bool isDone { get { return mRequest.isDone; } }
        public string url { get { return mRequest.url; } }
        public string error { get { return mRequest.error; } }
        public string text { get { return mRequest.downloadHandler.text; } }
        public byte[] bytes { get { return mRequest.downloadHandler.data; } }
        public float progress { get { return mRequest.downloadProgress; } }
        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2);
                t.LoadImage(bytes);
                return t;
            }
        }
        public static string EscapeURL(string s) { return UnityWebRequest.EscapeURL(s); }
        public static string UnEscapeURL(string s) { return UnityWebRequest.UnEscapeURL(s); }
        public void Dispose() { mRequest.Dispose(); }
    }
}
