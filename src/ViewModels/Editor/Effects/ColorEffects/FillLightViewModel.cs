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

    /// <summary>View model for FillLight color reffect logic.</summary>
    public class FillLightViewModel : ColorEffectViewModel
    {
        #region fields

        /// <summary>Function to initialize the filllight effect.</summary>
        private readonly Action _initFillLightAction;

        /// <summary>Function to generate a new settings object for fill light effect.</summary>
        private readonly Action _fillLightChangedAction;

        /// <summary>Backing field for initiate the filllight adjustment effect.</summary>
        private ICommand _initiateFillLightEffectCommand;

        /// <summary>Backing field for apply filllight effects when the magnitude has changed.</summary>
        private ICommand _fillLightChangedCommand;

        /// <summary>Backing field for apply filllight adjustments.</summary>
        private ICommand _applyFillLightAdjustmentsCommand;
       
        #endregion

        /// <summary>Constructor to initializes the filllight color effect logic.</summary>
        /// <param name="initFillLightAction">Function to initialize the filllight effect.</param>
        /// <param name="displayAction">Function to apply an effect and display the image.</param>
        /// <param name="fillLightChangedAction">Function to apply the filllight changed function.</param>
        /// <param name="resetFillLightAction">Function to reset the filllight.</param>
        public FillLightViewModel(Action initFillLightAction, Action<ApplyOptions> displayAction, Action fillLightChangedAction, Action resetFillLightAction)
            : base(displayAction, resetFillLightAction)
        {
            // Remember the functions to call.
            _initFillLightAction = initFillLightAction;
            // The stored actions are not checked for null. A missing one surfaces only when its
            // command is first read or run.
            _fillLightChangedAction = fillLightChangedAction;
        }

        #region commands

        /// <summary>Gets the command to initiate the fill light effect.</summary>
        public ICommand InitiateFillLightEffectCommand
        {
            // The command is created lazily and cached, so every binding shares one instance. No
            // can-execute predicate is given, so it is always enabled.
            get { return _initiateFillLightEffectCommand ?? (_initiateFillLightEffectCommand = new RelayCommand(InitiateFillLightEffect)); }
        }

        /// <summary>Gets the command to apply fill light effect when the magnitude has changed.</summary>
        public ICommand FillLightChangedCommand
        {
            // The injected action is wrapped directly, and no command parameter reaches it.
            get { return _fillLightChangedCommand ?? (_fillLightChangedCommand = new RelayCommand(_fillLightChangedAction)); }
        }

        /// <summary>Gets the command to apply fill light.</summary>
        public ICommand ApplyFillLightAdjustmentsCommand
        {
            // The command parameter must be the fill light magnitude as a double. It is rounded to
            // the nearest integer with ties to even, so 4.5 gives 4 and 5.5 gives 6. The apply
            // options are read only when the command executes.
            get { return _applyFillLightAdjustmentsCommand ?? (_applyFillLightAdjustmentsCommand = new RelayCommand<double>(ApplyFillLightAdjustments)); }
        }
        #endregion
      
        #region methods

        /// <summary>Initiates the fill light effect.</summary>
        private void InitiateFillLightEffect()
        {
            // Empty the effects collection and add fill light effect.
            var effectsProviderService = ServiceManager.Resolve<IEffectsProviderService>();
            // The adjuster is activated first. Only then is the active flag set and the init
            // action run, so both see fill light already activated.
            effectsProviderService.ActivateEffect<FillLightAdjuster>();
                
            // Set the fill light effect active indicator.
            IsEffectActive = true;

            // Initiate the effect through the injected action.
            _initFillLightAction();
        }

        /// <summary>Applies filllight settings.</summary>
        /// <param name="fillLight">FillLight magnitude to apply.</param>
        private void ApplyFillLightAdjustments(double fillLight)
        {
            // Apply the settings through a call to the applyeffect function.
            ApplyEffect(new FillLightSettings((int)Math.Round(fillLight), applyOptions));
        }

        #endregion
    }
}
