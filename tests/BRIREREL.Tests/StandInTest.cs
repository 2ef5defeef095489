using System;
using System.IO;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BRIREREL.Tests
{
    /// <summary>
    /// Each test starts from an empty scene with a fresh persistent data folder, as a first start
    /// of the app would. Objects kept by DontDestroyOnLoad outlive the test, as the app's
    /// process-wide singletons do; a test that makes others (a LogicState root) destroys them.
    /// </summary>
    public abstract class StandInTest : IDisposable
    {
        protected readonly string PersistentPath;

        protected StandInTest()
        {
            PersistentPath = Path.Combine(Path.GetTempPath(), "brirerel-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(PersistentPath);
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", PersistentPath);
            Host.Reset();
        }

        public virtual void Dispose()
        {
            Host.Reset();
            try { Directory.Delete(PersistentPath, true); } catch (IOException) { }
        }
    }
}
