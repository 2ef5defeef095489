/*
 * Keeps one download handler per target path and runs each one as a coroutine on a single
 * CoroutineTool, which the first StartDownload creates. StartDownload refuses a path that is
 * already in listRequest and returns null for it. An entry leaves the map in one of two ways:
 * StopDownload removes and aborts it, or the handler reports its end through OnDownloadEnd. Only
 * failed ends reach the callbacks registered through RegisteCompleteBack, and each callback is
 * given the failed path.
 */
using System;
using System.Collections.Generic;
using BRIREREL.Foundations;

namespace Module.FirmwareUpgrade
{
    /// <summary>
    /// Runs the firmware file downloads, at most one per target path (listRequest, keyed by path).
    /// The callbacks given to RegisteCompleteBack hear of each download that fails, with its path.
    /// </summary>
    public class FirmwareDownlaodFile
    {
        public static readonly FirmwareDownlaodFile _Instance = new FirmwareDownlaodFile();

        public Dictionary<string, FirmwareDownloadFileHandler> listRequest = new Dictionary<string, FirmwareDownloadFileHandler>();
        private Action<string> mErrorBack;
        private CoroutineTool mCoroutineTool;

        public void RegisteCompleteBack(Action<string> back)
        {
            mErrorBack += back;
        }

        public void UnRegisteCompleteBack(Action<string> back)
        {
            mErrorBack -= back;
        }

        /// <summary>
        /// Returns null when the path is already being downloaded.
        /// </summary>
        public FirmwareDownloadFileHandler StartDownload(string url, string path, Dictionary<string, string> headers)
        {
            if (listRequest.ContainsKey(path))
            {
                return null;
            }
            if (mCoroutineTool == null)
            {
                mCoroutineTool = CoroutineTool.CreateCoroutineTool("FirmwareDownlaodFile");
            }
            FirmwareDownloadFileHandler handler = new FirmwareDownloadFileHandler(url, path, headers, OnDownloadEnd);
            listRequest.Add(path, handler);
            handler.mCoroutine = mCoroutineTool.StartCoroutine(handler.Download());
            return handler;
        }

        public void StopDownload(string path)
        {
            FirmwareDownloadFileHandler handler;
            if (!listRequest.TryGetValue(path, out handler))
            {
                return;
            }
            // Removing the entry first frees the path, so StartDownload accepts it again at once.
            // Stopping the coroutine keeps Download from resuming, so this download never reports
            // to OnDownloadEnd and no error callback fires for it.
            listRequest.Remove(path);
            if (mCoroutineTool != null && handler.mCoroutine != null)
            {
                mCoroutineTool.StopCoroutine(handler.mCoroutine);
            }
            handler.Abort();
        }

        private void OnDownloadEnd(string path, bool success)
        {
            // Success and failure both free the path, so a failed path can be started again from
            // inside an error callback.
            listRequest.Remove(path);
            if (!success && mErrorBack != null)
            {
                mErrorBack(path);
            }
        }
    }
}
