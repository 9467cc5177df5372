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

    /// <summary>View model for Contrast color reffect logic.</summary>
    public class ContrastViewModel : ColorEffectViewModel
    {
        #region fields

        /// <summary>Function to initialize the contrast effect.</summary>
        private readonly Action _initContrastAction;

        /// <summary>Function to generate a new settings object for contrast effect.</summary>
        private readonly Action _contrastChangedAction;

        /// <summary>Backing field for initiate the contrast adjustment effect.</summary>
        private ICommand _initiateContrastEffectCommand;

        /// <summary>Backing field for apply contrast effects when the magnitude has changed.</summary>
        private ICommand _contrastChangedCommand;

        /// <summary>Backing field for apply contrast adjustments.</summary>
        private ICommand _applyContrastAdjustmentsCommand;
      
        #endregion

        /// <summary>Constructor to initializes the contrast color effect logic.</summary>
        /// <param name="initContrastAction">Function to initialize the contrast effect.</param>
        /// <param name="displayAction">Function to apply an effect and display the image.</param>
        /// <param name="contrastChangedAction">Function to apply the contrast changed function.</param>
        /// <param name="resetContrastAction">Function to reset the contrast.</param>
        public ContrastViewModel(Action initContrastAction, Action<ApplyOptions> displayAction, Action contrastChangedAction, Action resetContrastAction)
            : base(displayAction, resetContrastAction)
        {
            // Remember the functions to call.
            _initContrastAction = initContrastAction;
            // Neither action is checked for null. A missing one shows up only when its command is
            // first read or executed.
            _contrastChangedAction = contrastChangedAction;
        }

        #region commands

        /// <summary>Gets the command to initiate the contrast effect.</summary>
        public ICommand InitiateContrastEffectCommand
        {
            // The command is built lazily and cached, so all bindings share one instance. With no
            // can-execute predicate, it is always enabled.
            get { return _initiateContrastEffectCommand ?? (_initiateContrastEffectCommand = new RelayCommand(InitiateContrastEffect)); }
        }

        /// <summary>Gets the command to apply contrast effect when the magnitude has changed.</summary>
        public ICommand ContrastChangedCommand
        {
            // The injected action is wrapped without a parameter, so no slider value passes
            // through this command.
            get { return _contrastChangedCommand ?? (_contrastChangedCommand = new RelayCommand(_contrastChangedAction)); }
        }

        /// <summary>Gets the command to apply contrast.</summary>
        public ICommand ApplyContrastAdjustmentsCommand
        {
            // The command parameter must be the contrast magnitude as a double. It is rounded with
            // ties to even before the int cast, so 2.5 becomes 2 and 3.5 becomes 4. The apply
            // options are read at execution time.
            get { return _applyContrastAdjustmentsCommand ?? (_applyContrastAdjustmentsCommand = new RelayCommand<double>(ApplyContrastAdjustments)); }
        }
        #endregion
      
        #region methods

        /// <summary>Initiates the contrast effect.</summary>
        private void InitiateContrastEffect()
        {
            // Empty the effects collection and add contrast effect.
            var effectsProviderService = ServiceManager.Resolve<IEffectsProviderService>();
            // The adjuster is activated before the active flag is set and before the init action
            // runs, so both follow an already active contrast effect.
            effectsProviderService.ActivateEffect<ContrastAdjuster>();

            // Set the contrast effect active indicator.
            IsEffectActive = true;

            // Initiate the effect through the injected action.
            _initContrastAction();
        }

        /// <summary>Applies contrast settings.</summary>
        /// <param name="contrast">Contrast magnitude to apply.</param>
        private void ApplyContrastAdjustments(double contrast)
        {
            // Apply the settings through a call to the applyeffect function.
            ApplyEffect(new ContrastSettings((int)Math.Round(contrast), applyOptions));
        }

        #endregion
    }
}
