/*
 * Shared factory-mode flags, plus the storage key and bulletin namespace names that
 * SystemRobotFactory uses to persist the flags and fetch its whitelist.
 */
namespace Module.RobotFactory.System
{
    public static class FactoryGlobalValue
    {
        public static bool isCrossActivate = false;

        public static readonly string IsCrossActivateBRIRERELPlayerPrefsKey = "IsCrossActivateKey";

        public static bool isFactoryUser = false;

        public static readonly string isFactoryUserBRIRERELPlayerPrefsKey = "isFactoryUserKey";
        
        public static readonly string FactoryWhiteListNameSpace = "FactoryWhiteList";
    }
}
