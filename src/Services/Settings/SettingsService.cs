using System.IO;
using System.Xml.Serialization;
using MPO_Editor.Model.Settings;
using MPO_Editor.Services.ServiceManager;
using MPO_Editor.Utils.Registry;

namespace MPO_Editor.Services.Settings
{
    /// <summary>
    /// Holds the program's settings. They are complete from construction on: the record stored by
    /// PernamentlySaveContent when there is one, else the defaults.
    /// </summary>
    public class SettingsService : ISettingsService, IService
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(UserSettings));

        private UserSettings _settings = new UserSettings(true);

        public SettingsService()
        {
            // LoadTemporarySettings gives "" when nothing is stored, which keeps the defaults.
            LoadContentFromString(RegistryManager.LoadTemporarySettings());
        }

        public UserSettings Settings
        {
            get { return _settings; }
        }

        public void PernamentlySaveContent()
        {
            RegistryManager.SaveTemporarySettings(SaveContentToString());
        }

        public string SaveContentToString()
        {
            using (var writer = new StringWriter())
            {
                Serializer.Serialize(writer, _settings);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Replaces the settings with those in the text; null or empty text keeps them.
        /// </summary>
        public void LoadContentFromString(string content)
        {
            if (string.IsNullOrEmpty(content))
                return;

            using (var reader = new StringReader(content))
            {
                _settings = (UserSettings)Serializer.Deserialize(reader);
            }
        }
    }
}
