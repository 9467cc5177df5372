/*
 * Represents one entry in the effects history: the resulting stereo image, the effect that
 * produced it, and its optional settings with a text summary. Revert and display requests are not
 * handled here but forwarded, with this entry as the parameter, to the editor view model obtained
 * from the effects provider service. Each command is built on first access and cached in its
 * backing field.
 */
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using CommonServiceLocator;
using MPO_Editor.Model.Editor.Effects;
using MPO_Editor.Model.Editor.Settings;
using MPO_Editor.Model.StereoImages;
using MPO_Editor.Services.Effects.EffectsHistory;
using MPO_Editor.Services.Effects.EffectsProvider;
using MPO_Editor.Services.ServiceManager;
using MPO_Editor.ViewModels.Home;
using MPO_Editor.ViewModels.Reference;
using MPO_Editor.Views.Reference;

namespace MPO_Editor.Model.Editor.History
{
    public class AppliedEffect
    {
        private readonly bool _isOriginal;
        private ICommand _revertCommand;
        private ICommand _displayHistoryEffectCommand;
        private ICommand _showEffectHistoryReferenceCommand;

        public AppliedEffect(StereoImage alteredImage, EffectName effectName, IEffectSettings effectSettings = null)
        {
            // Computed once at construction: true only when the effects history service lists no
            // applied effects at that moment, so later changes to the history don't alter it.
            _isOriginal = !ServiceManager.Resolve<IEffectsHistoryService>().ListAllAppliedEffects().Any();

            AlteredMpoImage = alteredImage;
            EffectName = effectName;
            // Without settings, both EffectSettings and SettingsInfo stay null.
            if (effectSettings != null)
            {
                EffectSettings = effectSettings;
                SettingsInfo = effectSettings.ToString();
            }
        }

        public StereoImage AlteredMpoImage { get; private set; }

        public EffectName EffectName { get; private set; }

        public string SettingsInfo { get; set; }

        public IEffectSettings EffectSettings { get; private set; }

        /// <summary>
        /// Read from the HomeViewModel instance on every get rather than stored, so it follows that
        /// view model's current value.
        /// </summary>
        public bool ShowReference => 
            ServiceLocator.Current.GetInstance<HomeViewModel>().ShowReference;

        public bool IsOriginal => _isOriginal;

        public ICommand RevertCommand =>
            _revertCommand ?? (_revertCommand = new RelayCommand(DoRevertChanges));

        public ICommand DisplayHistoryEffectCommand =>
            _displayHistoryEffectCommand ?? (_displayHistoryEffectCommand = new RelayCommand(DoDisplayHistoryEffect));

        public ICommand ShowEffectHistoryReferenceCommand =>
            _showEffectHistoryReferenceCommand ?? (_showEffectHistoryReferenceCommand = new RelayCommand(() => {
                                        // Opens the reference window for the editor section as a
                                        // modal dialog.
                                        ReferenceView referenceView = new ReferenceView(ReferenceSection.Editor, 2);
                                        referenceView.ShowDialog();
                                    }));

        private void DoRevertChanges()
        {
            ServiceManager.Resolve<IEffectsProviderService>().EditorViewModel.RevertToEffectCommand.Execute(this);
        }

        private void DoDisplayHistoryEffect()
        {
            ServiceManager.Resolve<IEffectsProviderService>().EditorViewModel.DisplayHistoryEffectCommand.Execute(this);
        }
    }
}
