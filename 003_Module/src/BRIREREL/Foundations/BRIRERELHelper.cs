using System;
using System.Globalization;

namespace BRIREREL.Foundations
{
    public static class BRIRERELHelper
    {
        private const string kAppIDKey = "BRIRERELAppID";

        public static ulong TimeFrom1970InSeconds()
        {
            return (ulong)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        public static DateTime DateTimeFromUnixTime(ulong seconds)
        {
            return DateTimeOffset.FromUnixTimeSeconds((long)seconds).LocalDateTime;
        }

        /// <summary>Local time in a form DateTime.Parse reads back with en-US formats.</summary>
        public static string GetDateTimeString()
        {
            return DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>This installation's id, made once at random and kept in the prefs; the robot
        /// pairs with it.</summary>
        public static ulong GetAppID()
        {
            var saved = BRIRERELPlayerPrefs.GetString(kAppIDKey, "");
            if (ulong.TryParse(saved, out var id) && id != 0)
            {
                return id;
            }
            var bytes = Guid.NewGuid().ToByteArray();
            id = BitConverter.ToUInt64(bytes, 0);
            BRIRERELPlayerPrefs.SetString(kAppIDKey, id.ToString());
            BRIRERELPlayerPrefs.Save();
            return id;
        }
    }
}
