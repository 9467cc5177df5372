/*
 * Connects the noise-cancelation controls to the effect pipeline. Starting the effect activates a
 * NoiseCancelingAdjuster in the effects provider, marks the effect active and runs a callback from
 * the caller. Each applied value is wrapped with the current apply options and handed to the base
 * class's ApplyEffect. Value-change notifications go straight to a caller-supplied action.
 * Adjustments assume the initiate command has run first, because activation happens only there.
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
    public class NoiseCancelationViewModel : FilterEffectViewModel
    {
        /// <summary>
        /// Runs unchanged as the body of NoiseCancelationChangedCommand; this class adds nothing
        /// around it.
        /// </summary>
        private readonly Action _noiseCancelationChangedAction;
        private readonly Action _initNoiseCancelationAction;
        private ICommand _initiateNoiseCancelationEffectCommand;
        private ICommand _noiseCancelationValueChangedCommand;
        private ICommand _applyNoiseCancelationAdjustmentCommand;

        /// <summary>
        /// The display and reset actions go to the base class, so only the init and changed actions
        /// are kept here.
        /// </summary>
        public NoiseCancelationViewModel(Action initNoiseCancelationAction, Action<ApplyOptions> displayImageAction,
                                         Action noiseCancelationChangedAction, Action resetNoiseCancelationAction)
            : base(displayImageAction, resetNoiseCancelationAction)
        {
            _initNoiseCancelationAction = initNoiseCancelationAction;
            _noiseCancelationChangedAction = noiseCancelationChangedAction;
        }

        #region Public properties
        public ICommand InitiateNoiseCancelationEffectCommand
        {
            get
            {
                // The command is created on first read and cached, so every binding sees the same
                // instance.
                return _initiateNoiseCancelationEffectCommand ??
                (_initiateNoiseCancelationEffectCommand = new RelayCommand(InitiateNoiseCancelationEffect));
            }
        }

        public ICommand NoiseCancelationChangedCommand
        {
            get
            {
                return _noiseCancelationValueChangedCommand ??
                (_noiseCancelationValueChangedCommand = new RelayCommand(_noiseCancelationChangedAction));
            }
        }

        public ICommand ApplyNoiseCancelationAdjustmentCommand
        {
            get
            {
                // The bound command parameter reaches ApplyNoiseCancelationAdjustment as a double.
                return _applyNoiseCancelationAdjustmentCommand
                       ?? (_applyNoiseCancelationAdjustmentCommand = new RelayCommand<double>(ApplyNoiseCancelationAdjustment));
            }
        }
        #endregion

        #region Private methods
        private void InitiateNoiseCancelationEffect()
        {
            // The adjuster is activated and IsEffectActive is set before the init callback runs,
            // so the effect is already flagged active when the callback executes.
            ServiceManager.Resolve<IEffectsProviderService>().ActivateEffect<NoiseCancelingAdjuster>();
            IsEffectActive = true;
            _initNoiseCancelationAction();
        }

        private void ApplyNoiseCancelationAdjustment(double value)
        {
            // applyOptions is read at call time, so a change to the inherited field applies from
            // the next adjustment onward.
            ApplyEffect(new NoiseCancelingSettings(value, applyOptions));
        }
        #endregion
    }
}
