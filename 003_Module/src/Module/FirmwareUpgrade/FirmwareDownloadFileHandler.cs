/*
 * Downloads one file with a UnityWebRequest GET inside a coroutine that FirmwareDownlaodFile
 * starts. It resumes from the bytes an earlier try left in path + ".temp". The whole answer is
 * held in memory, then appended to or written over the .temp, which is then moved onto path. The
 * end callback from the constructor is called once with the outcome. The length and progress
 * callbacks run only on success, after the write, and the complete callback runs last.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace Module.FirmwareUpgrade
{
    /// <summary>
    /// One firmware file download: a GET of the firm url with the given headers into
    /// path + ".temp", which goes on from a .temp an earlier try left, and is renamed to path once
    /// complete. Started and stopped by FirmwareDownlaodFile.
    /// </summary>
    public class FirmwareDownloadFileHandler
    {
        private string mUrl;
        private string mPath;
        private Dictionary<string, string> mHeaders;
        private UnityWebRequest mRequest;
        private Action<float> mProgressBack;
        private Action<int> mReceiveTotalLengthBack;
        private Action<int> mReceiveLengthBack;
        private Action<string> mCompleteBack;
        private Action<string, bool> mEndBack;
        public Coroutine mCoroutine;

        public FirmwareDownloadFileHandler(string url, string path, Dictionary<string, string> headers, Action<string, bool> endBack)
        {
            mUrl = url;
            mPath = path;
            mHeaders = headers;
            mEndBack = endBack;
        }

        public void RegisteProgressBack(Action<float> back)
        {
            mProgressBack += back;
        }

        public void RegisteReceiveTotalLengthBack(Action<int> back)
        {
            mReceiveTotalLengthBack += back;
        }

        public void RegisteReceiveLength(Action<int> back)
        {
            mReceiveLengthBack += back;
        }

        public void RegisteCompleteBack(Action<string> back)
        {
            mCompleteBack += back;
        }

        public IEnumerator Download()
        {
            string tempPath = mPath + ".temp";
            // With no .temp, hadLength is 0, so no Range header is sent and the whole file is
            // asked for.
            long hadLength = File.Exists(tempPath) ? new FileInfo(tempPath).Length : 0;
            mRequest = UnityWebRequest.Get(mUrl);
            if (mHeaders != null)
            {
                foreach (KeyValuePair<string, string> item in mHeaders)
                {
                    mRequest.SetRequestHeader(item.Key, item.Value);
                }
            }
            //断点续传：已下载的部分不再下载
            if (hadLength > 0)
            {
                // For example, a 1000-byte .temp sends "Range: bytes=1000-", which asks the server
                // for byte 1000 onward.
                mRequest.SetRequestHeader("Range", "bytes=" + hadLength + "-");
            }
            yield return mRequest.SendWebRequest();
            // On failure the .temp is kept as it was, so a later try resumes from it. Only the end
            // callback is told.
            if (mRequest.isNetworkError || mRequest.isHttpError)
            {
                Debug.Log("固件下载失败：" + mPath + " error:" + mRequest.error);
                mEndBack(mPath, false);
                yield break;
            }
            byte[] data = mRequest.downloadHandler.data;
            // Only a partial answer (206) goes on from the .temp; a whole file replaces it.
            bool isPartial = mRequest.responseCode == 206;
            // For a 206 answer with 1000 bytes already held and 500 received, the total is 1500. A
            // 200 answer counts only the new bytes.
            mReceiveTotalLengthBack?.Invoke((int)(isPartial ? hadLength : 0) + data.Length);
            // The .temp sits beside the target, so the target's folder must exist before the
            // write.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(mPath)));
            using (FileStream stream = new FileStream(tempPath, isPartial ? FileMode.Append : FileMode.Create, FileAccess.Write))
            {
                stream.Write(data, 0, data.Length);
            }
            mReceiveLengthBack?.Invoke(data.Length);
            mProgressBack?.Invoke(1f);
            // File.Move throws if the destination exists, so an older file at path is deleted
            // first.
            if (File.Exists(mPath))
            {
                File.Delete(mPath);
            }
            File.Move(tempPath, mPath);
            // The end callback runs before the complete callback, so the owner has already dropped
            // this path when the complete callbacks run.
            mEndBack(mPath, true);
            mCompleteBack?.Invoke(mPath);
        }

        public void Abort()
        {
            // Download creates the request, so before it runs there is nothing to abort.
            if (mRequest != null)
            {
                mRequest.Abort();
            }
        }
    }
}
