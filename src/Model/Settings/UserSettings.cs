/*
 * Groups the environment, effect and advanced settings objects into one user-settings container,
 * and adds constant postfixes for the file names of left and right pictures.
 */
namespace MPO_Editor.Model.Settings
{
    public class UserSettings
    {
        EnviromentSettings enviromentSettings;
        EffectSettings effectSettings;
        AdvancedSettings advancedSettings;

        /// <summary>
        /// Leaves all three groups null; callers must assign them before use.
        /// </summary>
        public UserSettings() { }

        /// <summary>
        /// Always creates all three groups. The flag only decides whether each one loads its
        /// defaults, so false yields groups that hold language default values.
        /// </summary>
        public UserSettings(bool shouldLoadDefaultSettings)
        {
            EnviromentSettings = new EnviromentSettings(shouldLoadDefaultSettings);
            EffectSettings = new EffectSettings(shouldLoadDefaultSettings);
            AdvancedSettings = new AdvancedSettings(shouldLoadDefaultSettings);
        }

        public EnviromentSettings EnviromentSettings
        {
            get { return enviromentSettings; }
            set { enviromentSettings = value; }
        }

        public EffectSettings EffectSettings
        {
            get { return effectSettings; }
            set { effectSettings = value; }
        }

        public AdvancedSettings AdvancedSettings
        {
            get { return advancedSettings; }
            set { advancedSettings = value; }
        }

        /// <summary>
        /// Fixed values of the settings: the postfixes that name the left and right picture of a
        /// pair saved as two JPEG files (pic_left.jpg and pic_right.jpg).
        /// </summary>
        public static class SettingsContainer
        {
            public const string c_LeftImgPostfix = "_left";
            public const string c_RightImgPostfix = "_right";
            /// <summary>
            /// The lower-case constants hold the same strings as the two constants above.
            /// </summary>
            public const string c_LeftImgPostfixLowerCase = "_left";
            public const string c_RightImgPostfixLowerCase = "_right";
        }
    }
}
