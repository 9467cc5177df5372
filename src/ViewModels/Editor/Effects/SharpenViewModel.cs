/*
 * Connects the sharpness controls to the effect pipeline. Starting the effect activates a
 * SharpnessAdjuster, flags the effect active and calls the init callback. Each applied value
 * becomes SharpnessSettings with the current apply options and is handed to the base ApplyEffect.
 * Value-change events are only forwarded to a caller action.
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
    public class SharpenViewModel : FilterEffectViewModel
    {
        /// <summary>
        /// Forwarded as-is as the body of SharpnessChangedCommand.
        /// </summary>
        private readonly Action _sharpnessChangedAction;
        private readonly Action _initSharpnessAction;
        private ICommand _initiateSharpenEffectCommand;
        private ICommand _sharpnessValueChangedCommand;
        private ICommand _applySharpnessAdjustmentCommand;

        /// <summary>
        /// The display and reset actions are owned by the base class.
        /// </summary>
        public SharpenViewModel(Action initSharpnessAction, Action<ApplyOptions> displayImageAction,
                                Action sharpnessChangedAction, Action resetSharpnessAction)
            : base(displayImageAction, resetSharpnessAction)
        {
            _initSharpnessAction = initSharpnessAction;
            _sharpnessChangedAction = sharpnessChangedAction;
        }

        #region Public properties
        public ICommand InitiateSharpenEffectCommand
        {
            get
            {
                // The command is created lazily once and reused on every later read.
                return _initiateSharpenEffectCommand ??
                (_initiateSharpenEffectCommand = new RelayCommand(InitiateSharpenEffect));
            }
        }

        public ICommand SharpnessChangedCommand
        {
            get
            {
                return _sharpnessValueChangedCommand ??
                (_sharpnessValueChangedCommand = new RelayCommand(_sharpnessChangedAction));
            }
        }

        public ICommand ApplySharpnessAdjustmentCommand
        {
            get
            {
                // The bound parameter arrives as a double, the raw sharpness value.
                return _applySharpnessAdjustmentCommand
                       ?? (_applySharpnessAdjustmentCommand = new RelayCommand<double>(ApplySharpnessAdjustment));
            }
        }
        #endregion

        #region Private methods
        private void InitiateSharpenEffect()
        {
            // Activation and IsEffectActive come before the init callback, so the effect is
            // flagged active when the callback runs.
            ServiceManager.Resolve<IEffectsProviderService>().ActivateEffect<SharpnessAdjuster>();
            IsEffectActive = true;
            _initSharpnessAction();
        }

        private void ApplySharpnessAdjustment(double value)
        {
            // There is no rounding or repeat check here, unlike rotation; every value is passed
            // on.
            ApplyEffect(new SharpnessSettings(value, applyOptions));
        }
        #endregion
    }
}
