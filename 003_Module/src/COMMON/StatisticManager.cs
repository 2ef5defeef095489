using BRIREREL.Foundations;

namespace COMMON
{
    /// <summary>
    /// Counts kept per StatisticType in the prefs (steps of the first-run guide, guides already
    /// seen, modules entered), so they outlive the app.
    /// </summary>
    public static class StatisticManager
    {
        private static string PrefsKey(StatisticType type)
        {
            return "Statistic_" + type;
        }

        public static int GetStatisticValue(StatisticType type)
        {
            return BRIRERELPlayerPrefs.GetInt(PrefsKey(type), 0);
        }

        public static void Set(StatisticType type, int value)
        {
            BRIRERELPlayerPrefs.SetInt(PrefsKey(type), value);
            BRIRERELPlayerPrefs.Save();
        }

        /// <summary>Adds one to the count.</summary>
        public static void Count(StatisticType type)
        {
            Set(type, GetStatisticValue(type) + 1);
        }
    }
}
