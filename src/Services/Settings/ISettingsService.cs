/*
 * Exposes the program's user settings and moves them to and from text and permanent storage.
 */
using MPO_Editor.Model.Settings;

namespace MPO_Editor.Services.Settings
{
    public interface ISettingsService
    {
        UserSettings Settings { get; }

        void PernamentlySaveContent();

        string SaveContentToString();

        void LoadContentFromString(string content);
    }
}
