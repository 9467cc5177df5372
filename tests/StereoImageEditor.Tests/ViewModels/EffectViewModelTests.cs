using GalaSoft.MvvmLight.Ioc;
using MPO_Editor.Model.Editor.Effects.ColorEffects;
using MPO_Editor.Services.Effects.EffectsHistory;
using MPO_Editor.Services.Effects.EffectsProvider;
using MPO_Editor.Services.StereoCursor;
using MPO_Editor.ViewModels.Editor;
using StereoImageEditor.Tests.Effects;
using Xunit;

namespace StereoImageEditor.Tests.ViewModels
{
    /// <summary>
    /// The effect panels run on the program's own effects provider and history, registered as the
    /// program registers them. Setting the history's pending result freezes WPF bitmaps, which
    /// can't load here, so apply, undo and the commit are followed through the code instead.
    /// </summary>
    public class EffectViewModelTests
    {
        private static IEffectsProviderService Services()
        {
            EffectImages.Settings();
            lock (typeof(EffectImages))
            {
                if (!SimpleIoc.Default.IsRegistered<IEffectsHistoryService>())
                    SimpleIoc.Default.Register<IEffectsHistoryService, EffectsHistoryService>();
                if (!SimpleIoc.Default.IsRegistered<IEffectsProviderService>())
                    SimpleIoc.Default.Register<IEffectsProviderService, EffectsProviderService>();
                // Every view model resolves the stereo cursor; these panels never use it.
                if (!SimpleIoc.Default.IsRegistered<IStereoCursorService>())
                    SimpleIoc.Default.Register<IStereoCursorService>(() => null);
            }
            return SimpleIoc.Default.GetInstance<IEffectsProviderService>();
        }

        [Fact]
        public void ColourPanel_Initiate_StartsItsAdjusterInTheEditor()
        {
            var provider = Services();
            var editor = new EditorViewModel();
            int inits = 0;
            editor.InitContrastViewModel(() => inits++, () => { }, () => { });

            editor.ContrastViewModel.InitiateContrastEffectCommand.Execute(null);
            editor.ContrastViewModel.InitiateContrastEffectCommand.Execute(null);

            Assert.IsType<ContrastAdjuster>(provider.CurrentEffect);
            // The editor toggles its flag on each change, so a second start must leave it set.
            Assert.True(editor.EffectInProgress);
            Assert.Equal(2, inits);
        }

        [Fact]
        public void SecondEffect_Initiate_EndsTheFirstPanel()
        {
            var provider = Services();
            var editor = new EditorViewModel();
            editor.InitContrastViewModel(() => { }, () => { }, () => { });
            editor.InitExposureViewModel(() => { }, () => { }, () => { });

            editor.ContrastViewModel.InitiateContrastEffectCommand.Execute(null);
            editor.ExposureViewModel.InitiateExposureEffectCommand.Execute(null);

            Assert.IsType<ExposureAdjuster>(provider.CurrentEffect);
            Assert.False(editor.ContrastViewModel.IsEffectActive);
            Assert.True(editor.ExposureViewModel.IsEffectActive);
            Assert.True(editor.EffectInProgress);
        }
    }
}
