/*
 * Saves the settings service's values to text and loads them back, on a service built without its
 * constructor and given a default UserSettings through its private field. One value from each of
 * the environment, effect and advanced groups is changed before the save and overwritten after it.
 * Only the final load can bring them back.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using MPO_Editor.Model.Editor.Effects;
using MPO_Editor.Model.Settings;
using MPO_Editor.Services.Settings;
using Xunit;

namespace StereoImageEditor.Tests.Services
{
    public class SettingsServiceTests
    {
        [Fact]
        public void TextRoundTripRestoresEveryGroup()
        {
            // The constructor reads the registry, which this machine lacks: start from an
            // uninitialised service holding the defaults it would hold without a stored record.
            var service = (SettingsService)RuntimeHelpers.GetUninitializedObject(typeof(SettingsService));
            typeof(SettingsService).GetField("_settings", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(service, new UserSettings(true));
            service.Settings.EnviromentSettings.Paralax = 33;
            service.Settings.EffectSettings.SelectedFavoriteEffect = EffectName.Gamma;
            service.Settings.AdvancedSettings.ThumbnailSize = ThumbnailSize.LARGE;
            string text = service.SaveContentToString();

            service.LoadContentFromString(null);
            // Between the save and the final load the three values are set to others, so the
            // assertions can only pass if the text restores them.
            service.Settings.EnviromentSettings.Paralax = 5;
            service.Settings.EffectSettings.SelectedFavoriteEffect = EffectName.Crop;
            service.Settings.AdvancedSettings.ThumbnailSize = ThumbnailSize.SMALL;
            service.LoadContentFromString(text);

            Assert.Equal(33, service.Settings.EnviromentSettings.Paralax);
            Assert.Equal(EffectName.Gamma, service.Settings.EffectSettings.SelectedFavoriteEffect);
            Assert.Equal(ThumbnailSize.LARGE, service.Settings.AdvancedSettings.ThumbnailSize);
        }
    }
}
