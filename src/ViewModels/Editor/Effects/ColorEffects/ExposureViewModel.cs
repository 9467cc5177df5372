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

    /// <summary>View model for Exposure color reffect logic.</summary>
    public class ExposureViewModel : ColorEffectViewModel
    {
        #region fields

        /// <summary>Function to initialize the exposure effect.</summary>
        private readonly Action _initExposureAction;
            
        /// <summary>Function to generate a new settings object for exposure effect.</summary>
        private readonly Action _exposureChangedAction;

        /// <summary>Backing field for initiate the exposure adjustment effect.</summary>
        private ICommand _initiateExposureEffectCommand;

        /// <summary>Backing field for apply exposure effects when the magnitude has changed.</summary>
        private ICommand _exposureChangedCommand;

        /// <summary>Backing field for apply exposure adjustments.</summary>
        private ICommand _applyExposureAdjustmentsCommand;
       
        #endregion

        /// <summary>Constructor to initializes the exposure color effect logic.</summary>
        /// <param name="initExposureAction">Function to initialize the exposure effect.</param>
        /// <param name="displayAction">Function to apply an effect and display the image.</param>
        /// <param name="exposureChangedAction">Function to apply the Exposure changed function.</param>
        /// <param name="resetExposureAction">Function to reset the exposure.</param>
        public ExposureViewModel(Action initExposureAction, Action<ApplyOptions> displayAction, Action exposureChangedAction, Action resetExposureAction)
            : base(displayAction, resetExposureAction)
        {
            // Remember the functions to call.
            _initExposureAction = initExposureAction;
            // Neither action is checked for null. A missing one only fails once its command is
            // read or executed.
            _exposureChangedAction = exposureChangedAction;
        }

        #region commands

         /// <summary>Gets the command to initiate the exposure effect.</summary>
        public ICommand InitiateExposureEffectCommand
        {
            // The command is created on first access and reused afterwards. Without a can-execute
            // predicate, it is always enabled.
            get { return _initiateExposureEffectCommand ?? (_initiateExposureEffectCommand = new RelayCommand(InitiateExposureEffect)); }
        }

         /// <summary>Gets the command to apply exposure effect when the magnitude has changed.</summary>
        public ICommand ExposureChangedCommand
        {
            // The injected action is wrapped with no parameter, so the binding passes nothing to
            // it.
            get { return _exposureChangedCommand ?? (_exposureChangedCommand = new RelayCommand(_exposureChangedAction)); }
        }

         /// <summary>Gets the command to apply exposure.</summary>
        public ICommand ApplyExposureAdjustmentsCommand
        {
            // The parameter is the exposure magnitude as a double. Math.Round uses ties to even,
            // so 1.5 gives 2, 2.5 gives 2 and -0.5 gives 0. The apply options in force at
            // execution decide which image is affected.
            get { return _applyExposureAdjustmentsCommand ?? (_applyExposureAdjustmentsCommand = new RelayCommand<double>(ApplyExposureAdjustments)); }
        }
        #endregion
      
        #region methods

        /// <summary>Initiates the exposure effect.</summary>
        private void InitiateExposureEffect()
        {
            // Empty the effects collection and add exposure effect.
            var effectsProviderService = ServiceManager.Resolve<IEffectsProviderService>();
            // Activation precedes the active flag and the init action, so both run once the
            // exposure adjuster is in place.
            effectsProviderService.ActivateEffect<ExposureAdjuster>();
                
            // Set the exposure effect active indicator.
            IsEffectActive = true;

            // Initiate the effect through the injected action.
            _initExposureAction();
        }

        /// <summary>Applies exposure settings.</summary>
        /// <param name="exposure">Exposure magnitude to apply.</param>
        private void ApplyExposureAdjustments(double exposure)
        {
            // Apply the settings through a call to the applyeffect function.
            ApplyEffect(new ExposureSettings((int)Math.Round(exposure), applyOptions));
        }

        #endregion
    }
}
