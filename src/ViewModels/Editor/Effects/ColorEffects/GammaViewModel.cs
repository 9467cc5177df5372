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

    /// <summary>View model for Gamma color reffect logic.</summary>
    public class GammaViewModel : ColorEffectViewModel
    {
        #region fields

        /// <summary>Function to initialize the gamma effect.</summary>
        private readonly Action _initGammaAction;
            
        /// <summary>Function to generate a new settings object for gamma effect.</summary>
        private readonly Action _gammaChangedAction;

        /// <summary>Backing field for initiate the gamma adjustment effect.</summary>
        private ICommand _initiateGammaEffectCommand;

        /// <summary>Backing field for apply gamma effects when the magnitude has changed.</summary>
        private ICommand _gammaChangedCommand;

        /// <summary>Backing field for apply gamma adjustments.</summary>
        private ICommand _applyGammaAdjustmentsCommand;
       
        #endregion

        /// <summary>Constructor to initializes the gamma color effect logic.</summary>
        /// <param name="initGammaAction">Function to initialize the gamma effect.</param>
        /// <param name="displayAction">Function to apply an effect and display the image.</param>
        /// <param name="gammaChangedAction">Function to apply the Gamma changed function.</param>
        /// <param name="resetGammaAction">Function to reset the gamma.</param>
        public GammaViewModel(Action initGammaAction, Action<ApplyOptions> displayAction, Action gammaChangedAction, Action resetGammaAction)
            : base(displayAction, resetGammaAction)
        {
            // Remember the functions to call.
            _initGammaAction = initGammaAction;
            // The actions are stored without null checks. A missing one surfaces when its command
            // is first read or executed.
            _gammaChangedAction = gammaChangedAction;
        }

        #region commands

         /// <summary>Gets the command to initiate the Gamma effect.</summary>
        public ICommand InitiateGammaEffectCommand
        {
            // The command is created lazily and cached, so bindings share one instance. No
            // can-execute predicate is given, so it is always enabled.
            get { return _initiateGammaEffectCommand ?? (_initiateGammaEffectCommand = new RelayCommand(InitiateGammaEffect)); }
        }

        /// <summary>Gets the command to apply Gamma effect when the magnitude has changed.</summary>
        public ICommand GammaChangedCommand
        {
            // The injected action is wrapped as given, and the command carries no parameter to it.
            get { return _gammaChangedCommand ?? (_gammaChangedCommand = new RelayCommand(_gammaChangedAction)); }
        }

        /// <summary>Gets the command to apply Gamma.</summary>
        public ICommand ApplyGammaAdjustmentsCommand
        {
            // The parameter must be the gamma magnitude as a double. It is rounded with ties to
            // even, so 8.5 gives 8 and 9.5 gives 10, before the int cast. The apply options in
            // effect when the command runs are the ones used.
            get { return _applyGammaAdjustmentsCommand ?? (_applyGammaAdjustmentsCommand = new RelayCommand<double>(ApplyGammaAdjustments)); }
        }
        #endregion
      
        #region methods

        /// <summary>Initiates the Gamma effect.</summary>
        private void InitiateGammaEffect()
        {
            // Empty the effects collection and add gamma effect.
            var effectsProviderService = ServiceManager.Resolve<IEffectsProviderService>();
            // Activation precedes the active flag and the init action, so both run with the gamma
            // adjuster already activated.
            effectsProviderService.ActivateEffect<GammaAdjuster>();
                
            // Set the gamma effect active indicator.
            IsEffectActive = true;

            // Initiate the effect through the injected action.
            _initGammaAction();
        }

        /// <summary>Applies gamma settings.</summary>
        /// <param name="gamma">Gamma magnitude to apply.</param>
        private void ApplyGammaAdjustments(double gamma)
        {
            // Apply the settings through a call to the applyeffect function.
            ApplyEffect(new GammaSettings((int)Math.Round(gamma), applyOptions));
        }

        #endregion
    }
}
