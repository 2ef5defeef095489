using COMMON;
using LOGIC;

namespace Module.Setting.System
{
    /// <summary>
    /// The user's settings for the whole run: read from the settings file when the app starts
    /// (before the start reads display quality and window mode), written back when it stops. The
    /// settings view (MT_Setting) changes them in between. The judge configuration the modes send to
    /// the robot is read with them: the saved files over the defaults ConfigurationManager builds.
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
