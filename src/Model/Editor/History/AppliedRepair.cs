/*
 * Represents one entry in the clone history: the resulting stereo image and the repair type that
 * produced it, flagged as original when that type is RepairType.Original. Unlike AppliedEffect,
 * its revert and display actions call the clone history service directly instead of the editor
 * view model. Commands are built on first access and cached.
 */
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using MPO_Editor.Model.Editor.History;
using MPO_Editor.Model.StereoImages;
using MPO_Editor.Services.Effects.EffectsHistory;
using MPO_Editor.Services.ServiceManager;
using MPO_Editor.ViewModels.Reference;
using MPO_Editor.Views.Reference;

namespace MPO_Editor.Model.Editor.History
{
    public class AppliedRepair
    {
        private readonly bool _isOriginal;
        private ICommand _revertCommand;
        private ICommand _displayHistoryEffectCommand;
        private ICommand _showEffectHistoryReferenceCommand;

        public AppliedRepair(StereoImage alteredImage, RepairType repairType)
        {
            _isOriginal = repairType.Equals(RepairType.Original);

            AlteredMpoImage = alteredImage;
            RepairType = repairType;
        }

        public StereoImage AlteredMpoImage { get; private set; }

        public RepairType RepairType { get; private set; }

        public bool IsOriginal => _isOriginal;

        public ICommand RevertCommand =>
            _revertCommand ?? (_revertCommand = new RelayCommand(DoRevertChanges));

        public ICommand DisplayHistoryEffectCommand =>
            _displayHistoryEffectCommand ?? (_displayHistoryEffectCommand = new RelayCommand(DoDisplayHistoryEffect));

        public ICommand ShowEffectHistoryReferenceCommand =>
            _showEffectHistoryReferenceCommand ?? (_showEffectHistoryReferenceCommand = new RelayCommand(() => {
                // Opens the reference window for the editor section as a modal dialog.
                ReferenceView referenceView = new ReferenceView(ReferenceSection.Editor, 2);
                referenceView.ShowDialog();
            }));

        private void DoRevertChanges()
        {
            // IndexOf uses reference equality here, since the class doesn't override Equals; an
            // entry missing from the list yields -1, which is passed on unchanged.
            var index = ServiceManager.Resolve<ICloneHistoryService>().ListAllAppliedEffects().IndexOf(this);
            ServiceManager.Resolve<ICloneHistoryService>().RevertChangesToEffect(index);
        }

        private void DoDisplayHistoryEffect()
        {
            // Passes only the stored image, not the entry itself.
            ServiceManager.Resolve<ICloneHistoryService>().DisplayImg(AlteredMpoImage);
        }
    }
}
