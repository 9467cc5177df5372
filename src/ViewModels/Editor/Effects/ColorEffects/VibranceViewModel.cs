namespace MPO_Editor.ViewModels.Editor.Effects.ColorEffects
{
    using Model.Editor.Effects.ColorEffects;
    using GalaSoft.MvvmLight.Command;
    using Model;
    using Model.Editor.Effects.FilterEffects;
    using Model.Editor.Settings.ColorEffects;
    using Services.Effects.EffectsProvider;
    using Services.ServiceManager;
    using System;
    using System.Windows.Input;

    /// <summary>View model for Vibrance color reffect logic.</summary>
    public class VibranceViewModel : ColorEffectViewModel
    {
        #region fields

        /// <summary>Function to initialize the vibrance effect.</summary>
        private readonly Action _initVibranceAction;
            
        /// <summary>Function to generate a new settings object for vibrance effect.</summary>
        private readonly Action _vibranceChangedAction;

        /// <summary>Backing field for initiate the vibrance adjustment effect.</summary>
        private ICommand _initiateVibranceEffectCommand;

        /// <summary>Backing field for apply vibrance effects when the magnitude has changed.</summary>
        private ICommand _vibranceChangedCommand;

        /// <summary>Backing field for apply vibrance adjustments.</summary>
        private ICommand _applyVibranceAdjustmentsCommand;
       
        #endregion

        /// <summary>Constructor to initializes the vibrance color effect logic.</summary>
        /// <param name="initVibranceAction">Function to initialize the vibrance effect.</param>
        /// <param name="displayAction">Function to apply an effect and display the image.</param>
        /// <param name="vibranceChangedAction">Function to apply the Vibrance changed function.</param>
        /// <param name="resetVibranceAction">Function to reset the vibrance.</param>
        public VibranceViewModel(Action initVibranceAction, Action<ApplyOptions> displayAction, Action vibranceChangedAction, Action resetVibranceAction)
            : base(displayAction, resetVibranceAction)
        {
            // Remember the functions to call.
            _initVibranceAction = initVibranceAction;
            // Neither action is null-checked. A missing one shows up only when its command is
            // first read or executed.
            _vibranceChangedAction = vibranceChangedAction;
        }

        #region commands

        /// <summary>Gets the command to initiate the vibrance effect.</summary>
        public ICommand InitiateVibranceEffectCommand
        {
            // The command is built on first access and reused, so all bindings share one instance.
            // With no can-execute predicate, it is always enabled.
            get { return _initiateVibranceEffectCommand ?? (_initiateVibranceEffectCommand = new RelayCommand(InitiateVibranceEffect)); }
        }

        /// <summary>Gets the command to apply vibrance effect when the magnitude has changed.</summary>
        public ICommand VibranceChangedCommand
        {
            // The injected action is wrapped directly. No command parameter is passed on to it.
            get { return _vibranceChangedCommand ?? (_vibranceChangedCommand = new RelayCommand(_vibranceChangedAction)); }
        }

        /// <summary>Gets the command to apply vibrance.</summary>
        public ICommand ApplyVibranceAdjustmentsCommand
        {
            // The parameter must be the vibrance magnitude as a double. Math.Round rounds ties to
            // even, so 6.5 gives 6 and 7.5 gives 8, before the int cast. The apply options are
            // read at execution time.
            get { return _applyVibranceAdjustmentsCommand ?? (_applyVibranceAdjustmentsCommand = new RelayCommand<double>(ApplyVibranceAdjustments)); }
        }
        #endregion
      
        #region methods

        /// <summary>Initiates the vibrance effect.</summary>
        private void InitiateVibranceEffect()
        {
            // Empty the effects collection and add vibrance effect.
            var effectsProviderService = ServiceManager.Resolve<IEffectsProviderService>();
            // The adjuster is activated before the active flag is set and the init action runs, so
            // both follow an already active vibrance effect.
            effectsProviderService.ActivateEffect<VibranceAdjuster>();
                
            // Set the Vibrance effect active indicator.
            IsEffectActive = true;

            // Initiate the effect through the injected action.
            _initVibranceAction();
        }

        /// <summary>Applies vibrance settings.</summary>
        /// <param name="vibrance">Vibrance magnitude to apply.</param>
        private void ApplyVibranceAdjustments(double vibrance)
        {
            // Apply the settings through a call to the applyeffect function.
            ApplyEffect(new VibranceSettings((int)Math.Round(vibrance), applyOptions));
        }

        #endregion
    }
}
