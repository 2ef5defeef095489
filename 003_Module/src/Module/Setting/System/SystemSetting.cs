using COMMON;
using LOGIC;

namespace Module.Setting.System
{
    /// <summary>
    /// The user's settings for the whole run: read from the settings file when the app starts
    /// (before the start reads display quality and window mode), written back when it stops; the
    /// game-mode configurations (fire mode and the judge's) are read with them. The settings view
    /// (MT_Setting) changes them in between.
    /// </summary>
    public class SystemSetting : ISystem
    {
        public void start()
        {
            SettingManager.LoadSettingFormXML();
            ConfigurationManager.LoadConfigurationFormXml();
        }

        public void stop()
        {
            SettingManager.SaveSettingToXML();
        }

        public void update()
        {
        }
    }
}
