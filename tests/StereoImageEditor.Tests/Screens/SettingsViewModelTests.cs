using GalaSoft.MvvmLight.Ioc;
using MPO_Editor.Services.StereoCursor;
using MPO_Editor.ViewModels.Settings;
using StereoImageEditor.Tests.Effects;
using Xunit;

namespace StereoImageEditor.Tests.Screens
{
    /// <summary>
    /// The Settings screen's view model on the program's settings service, registered as the
    /// program registers it. Apply, save and load reach the registry, which this machine lacks;
    /// they are followed through the code instead.
    /// </summary>
    public class SettingsViewModelTests
    {
        [Fact]
        public void AnEdit_StaysUnsaved_WhenTheWindowReadsTheApplyAndSaveCommands()
        {
            EffectImages.Settings();
            lock (typeof(EffectImages))
            {
                // Every view model resolves the stereo cursor; this one never uses it here.
                if (!SimpleIoc.Default.IsRegistered<IStereoCursorService>())
                    SimpleIoc.Default.Register<IStereoCursorService>(() => null);
            }
            var viewModel = new SettingsViewModel();

            viewModel.EnviromentSettings.Paralax += 1;
            // The window's buttons read the commands when they bind; the exit prompt and the
            // Apply and Cancel buttons rest on the flag staying set until a command runs.
            _ = viewModel.ApplySettingsCommand;
            _ = viewModel.SaveToRegistryCommand;

            Assert.True(viewModel.SettingsChanged);
        }
    }
}
