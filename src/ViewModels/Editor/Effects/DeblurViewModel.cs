/*
 * Wires the deblurring panel's three commands. Initiating activates the DeblurAdjuster in the
 * effects provider, marks the panel active and runs the view's init action. A value change only
 * runs the view's action. Applying packs the slider value with the current applyOptions into
 * DeblurSettings and hands them to the base worker. Each command is built on first read and then
 * reused.
 */
using System;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using MPO_Editor.Model.Editor.Effects.FilterEffects;
using MPO_Editor.Model.Editor.Settings.FilterEffects;
using MPO_Editor.Services.Effects.EffectsProvider;
using MPO_Editor.Services.ServiceManager;

namespace MPO_Editor.ViewModels.Editor.Effects
{
    /// <summary>
    /// Deblurring panel, built the same way as sharpening. The value reaches the effect only
    /// through the base ApplyEffect.
    /// </summary>
    public class DeblurViewModel : FilterEffectViewModel
    {
        private readonly Action _deblurChangedAction;
        private readonly Action _initDeblurAction;
        private ICommand _initiateDeblurEffectCommand;
        private ICommand _deblurValueChangedCommand;
        private ICommand _applyDeblurAdjustmentCommand;

        public DeblurViewModel(Action initDeblurAction, Action<ApplyOptions> displayImageAction,
                               Action deblurChangedAction, Action resetDeblurAction)
            : base(displayImageAction, resetDeblurAction)
        {
            _initDeblurAction = initDeblurAction;
            _deblurChangedAction = deblurChangedAction;
        }

        #region Public properties
        public ICommand InitiateDeblurEffectCommand
        {
            get
            {
                return _initiateDeblurEffectCommand ??
                (_initiateDeblurEffectCommand = new RelayCommand(InitiateDeblurEffect));
            }
        }

        public ICommand DeblurChangedCommand
        {
            get
            {
                return _deblurValueChangedCommand ??
                (_deblurValueChangedCommand = new RelayCommand(_deblurChangedAction));
            }
        }

        public ICommand ApplyDeblurAdjustmentCommand
        {
            get
            {
                return _applyDeblurAdjustmentCommand
                       ?? (_applyDeblurAdjustmentCommand = new RelayCommand<double>(ApplyDeblurAdjustment));
            }
        }
        #endregion

        #region Private methods
        private void InitiateDeblurEffect()
        {
            // Activation must come first: starting an effect deactivates the current one, and that
            // event sets IsEffectActive false on each subscribed panel, this one too, so setting
            // the flag earlier would be undone.
            ServiceManager.Resolve<IEffectsProviderService>().ActivateEffect<DeblurAdjuster>();
            IsEffectActive = true;
            _initDeblurAction();
        }

        private void ApplyDeblurAdjustment(double value)
        {
            // The halves stored in the settings are the ones chosen now, while the result is
            // displayed for applyOptions as they stand when the worker completes.
            ApplyEffect(new DeblurSettings(value, applyOptions));
        }
        #endregion
    }
}
