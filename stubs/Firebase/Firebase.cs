// Stand-in for the Firebase Unity SDK (FirebaseApp and Crashlytics), written here from the calls
// the app makes; not the SDK's code. Nothing is sent anywhere: the stand-in needs nothing else, so
// its dependency check answers Available, and Crashlytics collects nothing.
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableDisabled, UnavailableInvalid, UnavilableMissing, UnavailablePermission, UnavailableUpdateRequired, UnavailableUpdating, UnavailableOther }
    public enum LogLevel { Verbose, Debug, Info, Warning, Error, Assert }

    public sealed class FirebaseApp
    {
        private static FirebaseApp sDefault;
        private FirebaseApp() { }

        public static FirebaseApp DefaultInstance { get { return sDefault ?? (sDefault = new FirebaseApp()); } }
        public static LogLevel LogLevel { get; set; } = LogLevel.Info;
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync() { return Task.Run(() => DependencyStatus.Available); }
    }
}

namespace Firebase.Crashlytics
{
    public static class Crashlytics
    {
        public static bool IsCrashlyticsCollectionEnabled { get { return false; } }
    }
}
