using System.IO;
using COMMON;
using UnityEngine;

namespace Base.TOOL
{
    /// <summary>
    /// Writes the app's log to a file in the persistent data folder while the setting
    /// System/PrintLog is on, so it can go with a feedback (the LAB page uploads it, pausing the
    /// writing while it reads the file). The file starts anew with each run.
    /// </summary>
    public class UnityOutLog : U3DSingleton<UnityOutLog>
    {
        private readonly object mLock = new object();
        private StreamWriter mWriter;
        private bool mPaused;
        private bool mStarted;

        private void Awake()
        {
            Application.logMessageReceived += OnLogMessageReceived;
        }

        private void OnDestroy()
        {
            Application.logMessageReceived -= OnLogMessageReceived;
            PauseLog();
        }

        public string getOutPath()
        {
            return Path.Combine(Application.persistentDataPath, "OutLog.txt");
        }

        /// <summary>Stops writing and closes the file, so it can be read whole.</summary>
        public void PauseLog()
        {
            lock (mLock)
            {
                mPaused = true;
                if (mWriter != null)
                {
                    mWriter.Dispose();
                    mWriter = null;
                }
            }
        }

        public void ResumeLog()
        {
            mPaused = false;
        }

        /// <summary>Lines come from any thread that logs.</summary>
        private void OnLogMessageReceived(string condition, string stackTrace, LogType type)
        {
            if (!SettingManager.GetValue<bool>("System", "PrintLog"))
            {
                return;
            }
            lock (mLock)
            {
                if (mPaused)
                {
                    return;
                }
                if (mWriter == null)
                {
                    mWriter = new StreamWriter(getOutPath(), mStarted) { AutoFlush = true };
                    mStarted = true;
                }
                mWriter.WriteLine(System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + type + "] " + condition);
                if (type == LogType.Error || type == LogType.Exception)
                {
                    mWriter.WriteLine(stackTrace);
                }
            }
        }
    }
}
