namespace MPO_Editor.ViewModels.Editor.Effects.ColorEffects
{
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using Model;
    using Model.Editor.Effects.ColorEffects;
    using Model.Editor.Effects.FilterEffects;
    using Model.Editor.Settings.ColorEffects.Brightness;
    using Services.Effects.EffectsProvider;
    using Services.ServiceManager;
    using Services.Settings;
    using System;
    using System.Windows.Input;

    /// <summary>View model for brightness colo reffect logic.</summary>
    public class BrightnessViewModel : ColorEffectViewModel
    {
        #region fields

        /// <summary>Function to initialize the brightness effect.</summary>
        private readonly Action _initBrightnessAction;
            
        /// <summary>Function to generate a new settings object for overall brighness effect.</summary>
        private readonly Action _overallBrightnesChangedAction;
        
        /// <summary>Function to generate a new settings object for brighness range settings.</summary>
        private readonly Func<ApplyOptions, CumulativeRangeBrightnesSettings>
            _generateCumulativeBrightnesSettingsFunc;
            
        /// <summary>Function to generate a new settings object for overall brighness settings.</summary>
        private readonly Func<ApplyOptions, BrightnesSettings> _generateBrightnesSettingsFunc;
        
        /// <summary>Function to generate a new settings object for highlights.</summary>
        private readonly Action _highLightsChangedAction;
        
        /// <summary>Function to generate a new settings object for darkhighlights.</summary>
        private readonly Action _darkHighLightsChangedAction;
        
        /// <summary>Function to generate a new settings object for lightmidtones.</summary>
        private readonly Action _lightMidtonesChangedAction;
        
        /// <summary>Function to generate a new settings object for midtones.</summary>
        private readonly Action _midtonesChangedAction;
        
        /// <summary>Function to generate a new settings object for darkmidtones.</summary>
        private readonly Action _darkMidtonesChangedAction;
        
        /// <summary>Function to generate a new settings object for lightshadows.</summary>
        private readonly Action _lightShadowsChangedAction;
        
        /// <summary>Function to generate a new settings object for shadows.</summary>
        private readonly Action _shadowsChangedAction;

        /// <summary>Backing field for initiate the brightness adjustment effect.</summary>
        private ICommand _initiateBrightnessAdjusterCommand;

        /// <summary>Use the brightness equalizer to make drastic brightness changes.</summary>
        private bool _useBrightnessEqualizer;

        /// <summary>Backing field to apply the overall brightness adjustments when it has changed.</summary>
        private ICommand _overallBrightnesChangedCommand;

        /// <summary>Backing field for apply range brightness adjustments when its range value has changed.</summary>
        private ICommand _highLightsChangedCommand;

        /// <summary>Backing field for apply range brightness adjustments when its range value has changed.</summary>
        private ICommand _darkHighLightsChangedCommand;

        /// <summary>Backing field for apply range brightness adjustments when its range value has changed.</summary>
        private ICommand _lightMidtonesChangedCommand;

        /// <summary>Backing field for apply range brightness adjustments when its range value has changed.</summary>
        private ICommand _midtonesChangedCommand;

        /// <summary>Backing field for apply range brightness adjustments when its range value has changed.</summary>
        private ICommand _darkMidtonesChangedCommand;

        /// <summary>Backing field for apply range brightness adjustments when its range value has changed.</summary>
        private ICommand _lightShadowsChangedCommand;

        /// <summary>Backing field for apply range brightness adjustments when its range value has changed.</summary>
        private ICommand _shadowsChangedCommand;

        /// <summary>Backing field to apply overall brightness adjustments.</summary>
        private ICommand _applyOverallBrightnesAdjustmentCommand;
       
        /// <summary>Backing field to apply range brightness adjustments.</summary>
        private ICommand _applyRangeBrightnessAdjustmentCommand;
       
        #endregion

        /// <summary>Constructor to initializes the view model.</summary>
        /// <param name="initBrightnessAction">Function to initialize the brightness effect.</param>
        /// <param name="displayImageAction">Function to apply an effect and display the image.</param>
        /// <param name="overallBrightnesChangedAction">Function to generate a new settings object for overall brighness effect.</param>
        /// <param name="highLightsChangedAction">Function to generate a new settings object for highlights.</param>
        /// <param name="darkHighLightsChangedAction">Function to generate a new settings object for darkhighlights.</param>
        /// <param name="lightMidtonesChangedAction">Function to generate a new settings object for lightmidtones.</param>
        /// <param name="midtonesChangedAction">Function to generate a new settings object for midtones.</param>
        /// <param name="darkMidtonesChangedAction">Function to generate a new settings object for darkmidtones.</param>
        /// <param name="lightShadowsChangedAction">Function to generate a new settings object for lightshadows.</param>
        /// <param name="shadowsChangedAction">Function to generate a new settings object for shadows.</param>
        /// <param name="generateCumulativeBrightnesSettingsFunc">Function to generate a new settings object for cumulative range brightness settings.</param>
        /// <param name="generateBrightnesSettingsFunc">Function to generate a new settings object for overall brightness settings.</param>
        /// <param name="resetBrightnesAction">Function to reset the brightness settings.</param>
        public BrightnessViewModel(Action initBrightnessAction, Action<ApplyOptions> displayImageAction,
            Action overallBrightnesChangedAction, Action highLightsChangedAction, Action darkHighLightsChangedAction,
            Action lightMidtonesChangedAction, Action midtonesChangedAction, Action darkMidtonesChangedAction,
            Action lightShadowsChangedAction, Action shadowsChangedAction,
            Func<ApplyOptions, CumulativeRangeBrightnesSettings> generateCumulativeBrightnesSettingsFunc,
            Func<ApplyOptions, BrightnesSettings> generateBrightnesSettingsFunc, Action resetBrightnesAction)
            : base(displayImageAction, resetBrightnesAction)
        {
            // Remember the functions to call.
            _initBrightnessAction = initBrightnessAction;
            // None of the injected delegates is checked for null here. A missing action surfaces
            // only when its command is first read or run, and a missing generate function only
            // when an apply command runs.
            _overallBrightnesChangedAction = overallBrightnesChangedAction;
            _highLightsChangedAction = highLightsChangedAction;
            _darkHighLightsChangedAction = darkHighLightsChangedAction;
            _lightMidtonesChangedAction = lightMidtonesChangedAction;
            _midtonesChangedAction = midtonesChangedAction;
            _darkMidtonesChangedAction = darkMidtonesChangedAction;
            _lightShadowsChangedAction = lightShadowsChangedAction;
            _shadowsChangedAction = shadowsChangedAction;
            // Both generate functions are called with the current apply options each time an apply
            // command runs, and their result goes straight to ApplyEffect.
            _generateCumulativeBrightnesSettingsFunc = generateCumulativeBrightnesSettingsFunc;
            _generateBrightnesSettingsFunc = generateBrightnesSettingsFunc;

            // Get the use brightness equalizer setting from the settings service.
            var settingsService = ServiceManager.Resolve<ISettingsService>();
            // This setting is read once, at construction, so later changes to the stored setting
            // do not reach this view model. Because the backing field starts out false, going
            // through the property raises a change notification only when the stored setting is
            // true.
            UseBrightnessEqualizer = settingsService.Settings.EffectSettings.UseBrightnesEqualizer;
        }

        #region properties

        /// <summary>Gets or sets the usage of the brightness equalizer.</summary>
        public bool UseBrightnessEqualizer
        {
            get { return _useBrightnessEqualizer; }
            set
            {
                // The equality guard keeps bindings from being notified when the property is set
                // to the value it already holds.
                if (_useBrightnessEqualizer != value)
                {
                    _useBrightnessEqualizer = value;
                    // The lambda form ties the notified name to the property itself, so renaming
                    // the property keeps the two in step.
                    RaisePropertyChanged(() => UseBrightnessEqualizer);
                }
            }
        }

        #endregion

        #region commands

        /// <summary>Gets the command to initiate the brightness adjuster.</summary>
        public ICommand InitiateBrightnessAdjusterCommand
        {
            // The command is created on first read and then cached, so every binding shares one
            // instance. No can-execute predicate is given, so the command is always enabled.
            get { return _initiateBrightnessAdjusterCommand ?? (_initiateBrightnessAdjusterCommand = new RelayCommand(InitiateBrightnessAdjuster)); }
        }

        /// <summary>Gets the command to apply overall brightness effects when the magnitude has changed.</summary>
        public ICommand OverallBrightnesChangedCommand
        {
            // This wraps the injected action as it is. The command takes no parameter, so nothing
            // from the binding reaches the action.
            get { return _overallBrightnesChangedCommand ?? (_overallBrightnesChangedCommand = new RelayCommand(_overallBrightnesChangedAction)); }
        }

        /// <summary>Gets the command to apply brightness effects when the magnitude has changed.</summary>
        public ICommand HighLightsChangedCommand
        {
            // Each of the seven range commands maps one tonal band to its own injected action.
            // Keep each band paired with its action when bands are added or reordered.
            get { return _highLightsChangedCommand ?? (_highLightsChangedCommand = new RelayCommand(_highLightsChangedAction)); }
        }

        /// <summary>Gets the command to apply brightness effects when the magnitude has changed.</summary>
        public ICommand DarkHighLightsChangedCommand
        {
            get { return _darkHighLightsChangedCommand ?? (_darkHighLightsChangedCommand = new RelayCommand(_darkHighLightsChangedAction)); }
        }

        /// <summary>Gets the command to apply brightness effects when the magnitude has changed.</summary>
        public ICommand LightMidtonesChangedCommand
        {
            get { return _lightMidtonesChangedCommand ?? (_lightMidtonesChangedCommand = new RelayCommand(_lightMidtonesChangedAction)); }
        }

        /// <summary>Gets the command to apply brightness effects when the magnitude has changed.</summary>
        public ICommand MidtonesChangedCommand
        {
            get { return _midtonesChangedCommand ?? (_midtonesChangedCommand = new RelayCommand(_midtonesChangedAction)); }
        }

        /// <summary>Gets the command to apply brightness effects when the magnitude has changed.</summary>
        public ICommand DarkMidtonesChangedCommand
        {
            get { return _darkMidtonesChangedCommand ?? (_darkMidtonesChangedCommand = new RelayCommand(_darkMidtonesChangedAction)); }
        }

        /// <summary>Gets the command to apply brightness effects when the magnitude has changed.</summary>
        public ICommand LightShadowsChangedCommand
        {
            get { return _lightShadowsChangedCommand ?? (_lightShadowsChangedCommand = new RelayCommand(_lightShadowsChangedAction)); }
        }

        /// <summary>Gets the command to apply brightness effects when the magnitude has changed.</summary>
        public ICommand ShadowsChangedCommand
        {
            get { return _shadowsChangedCommand ?? (_shadowsChangedCommand = new RelayCommand(_shadowsChangedAction)); }
        }

        /// <summary>Gets the command to apply overall brightness effects.</summary>
        public ICommand ApplyOverallBrightnesAdjustmentCommand
        {
            // Unlike the single-value colour commands, this one takes no parameter, because the
            // settings come from the injected generate function. The apply options are read when
            // the command runs, so the last choice passed to ChangeApplyOptions decides which
            // image or images change.
            get { return _applyOverallBrightnesAdjustmentCommand ?? (_applyOverallBrightnesAdjustmentCommand = new RelayCommand(ApplyOverallBrightnesAdjustments)); }
        }

        /// <summary>Gets the command to apply range brightness effects.</summary>
        public ICommand ApplyRangeBrightnessAdjustmentCommand
        {
            // This follows the same pattern as the overall command, but the generate function
            // yields CumulativeRangeBrightnesSettings. Both apply paths go through ApplyEffect
            // with the current apply options.
            get { return _applyRangeBrightnessAdjustmentCommand ?? (_applyRangeBrightnessAdjustmentCommand = new RelayCommand(ApplyRangeBrightnesAdjustments)); }
        }
        #endregion

        #region methods

        /// <summary>Initiates the brighness effect.</summary>
        private void InitiateBrightnessAdjuster()
        {
            // Empty the effects collection and add brightness effect.
            var effectsProviderService = ServiceManager.Resolve<IEffectsProviderService>();
            // Activation comes first, then the active flag, then the injected initialisation. That
            // way both the flag and the init action run with the brightness adjuster already
            // activated.
            effectsProviderService.ActivateEffect<BrightnesAdjuster>();
                
            // Set the brightness effect active indicator.
            IsEffectActive = true;

            // Initiate the effect through the injected action.
            _initBrightnessAction();
        }

        /// <summary>Applies brightness overall adjustment  settings.</summary>
        private void ApplyOverallBrightnesAdjustments()
        {
            // Apply the settings through a call to the applyeffect function.
            ApplyEffect(_generateBrightnesSettingsFunc(applyOptions));
        }

        /// <summary>Applies range brightness settings.</summary>
        private void ApplyRangeBrightnesAdjustments()
        {
            // Apply the settings through a call to the applyeffect function.
            ApplyEffect(_generateCumulativeBrightnesSettingsFunc(applyOptions));
        }

        #endregion
    }
}
