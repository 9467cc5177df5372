namespace MPO_Editor.ViewModels.Editor.Effects.ColorEffects
{
    using GalaSoft.MvvmLight.Command;
    using Model;
    using Model.Editor.Effects.ColorEffects;
    using Model.Editor.Effects.FilterEffects;
    using Model.Editor.Settings.ColorEffects;
    using Services.Effects.EffectsProvider;
    using Services.ServiceManager;
    using System;
    using System.Windows.Input;

    /// <summary>View model for Saturation color reffect logic.</summary>
    public class SaturationViewModel : ColorEffectViewModel
    {
        #region fields

        /// <summary>Function to initialize the saturation effect.</summary>
        private readonly Action _initSaturationAction;
            
        /// <summary>Function to generate a new settings object for saturation effect.</summary>
        private readonly Action _saturationChangedAction;

        /// <summary>Backing field for initiate the saturation adjustment effect.</summary>
        private ICommand _initiateSaturationEffectCommand;

        /// <summary>Backing field for apply saturation effects when the magnitude has changed.</summary>
        private ICommand _saturationChangedCommand;

        /// <summary>Backing field for apply saturation adjustments.</summary>
        private ICommand _applySaturationAdjustmentsCommand;
       
        #endregion

        /// <summary>Constructor to initializes the saturation color effect logic.</summary>
        /// <param name="initSaturationAction">Function to initialize the saturation effect.</param>
        /// <param name="displayAction">Function to apply an effect and display the image.</param>
        /// <param name="saturationChangedAction">Function to apply the Saturation changed function.</param>
        /// <param name="resetSaturationAction">Function to reset the saturation.</param>
        public SaturationViewModel(Action initSaturationAction, Action<ApplyOptions> displayAction, Action saturationChangedAction, Action resetSaturationAction)
            : base(displayAction, resetSaturationAction)
        {
            // Remember the functions to call.
            _initSaturationAction = initSaturationAction;
            // The injected actions are kept without null checks. A missing one fails only when its
            // command is first read or executed.
            _saturationChangedAction = saturationChangedAction;
        }

        #region commands

        /// <summary>Gets the command to initiate the saturation effect.</summary>
        public ICommand InitiateSaturationEffectCommand
        {
            // The command is created on first read and cached, so bindings share a single
            // instance. No can-execute predicate is supplied, so the command stays enabled.
            get { return _initiateSaturationEffectCommand ?? (_initiateSaturationEffectCommand = new RelayCommand(InitiateSaturationEffect)); }
        }

        /// <summary>Gets the command to apply saturation effect when the magnitude has changed.</summary>
        public ICommand SaturationChangedCommand
        {
            // The action is wrapped as given. The command has no parameter, so the binding
            // contributes nothing to it.
            get { return _saturationChangedCommand ?? (_saturationChangedCommand = new RelayCommand(_saturationChangedAction)); }
        }

        /// <summary>Gets the command to apply saturation.</summary>
        public ICommand ApplySaturationAdjustmentsCommand
        {
            // The parameter must be the saturation magnitude as a double. Rounding uses ties to
            // even before the int cast, so -1.5 gives -2 and -2.5 gives -2. The apply options
            // current at execution decide whether one or both images change.
            get { return _applySaturationAdjustmentsCommand ?? (_applySaturationAdjustmentsCommand = new RelayCommand<double>(ApplySaturationAdjustments)); }
        }
        #endregion
      
        #region methods

        /// <summary>Initiates the saturation effect.</summary>
        private void InitiateSaturationEffect()
        {
            // Empty the effects collection and add saturation effect.
            var effectsProviderService = ServiceManager.Resolve<IEffectsProviderService>();
            // Activation comes before the active flag and the init action, so both run with the
            // saturation adjuster already active.
            effectsProviderService.ActivateEffect<SaturationAdjuster>();
                
            // Set the saturation effect active indicator.
            IsEffectActive = true;

            // Initiate the effect through the injected action.
            _initSaturationAction();
        }

        /// <summary>Applies saturation settings.</summary>
        /// <param name="saturation">Saturation magnitude to apply.</param>
        private void ApplySaturationAdjustments(double saturation)
        {
            // Apply the settings through a call to the applyeffect function.
            ApplyEffect(new SaturationSettings((int)Math.Round(saturation), applyOptions));
        }

        #endregion
    }
}
