/*
 * Keeps an editable copy of the application's three settings groups and, on command, commits,
 * persists, reloads, discards or resets it. The constructor resolves the settings service and
 * clones its groups into the view-model properties. It also subscribes to each clone's
 * PropertyChanged, so any edit raises the SettingsChanged flag. Apply and save copy fresh clones
 * back into the service, and save also writes the service's serialized content to the registry.
 * Load, cancel and reset rebuild the working copies and then raise a notification with an empty
 * property name, so the view rebinds every property.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using MPO_Editor.Model.Settings;
using MPO_Editor.Services.Alerter;
using MPO_Editor.Services.Settings;
using MPO_Editor.Services.ServiceManager;
using MPO_Editor.Utils.Registry;
using MPO_Editor.ViewModels.Reference;
using MPO_Editor.Views.Reference;

namespace MPO_Editor.ViewModels.Settings
{
    /// <inheritdoc />
    /// <summary>
    /// ViewModel handling the Settings tab, which is subordinate tab of Settings main tab.
    /// </summary>
    public class SettingsViewModel : BaseViewModel
    {
        #region private vars
        /// <summary>
        /// Shared settings store. The three working copies are clones of its groups and are written
        /// back only by apply, save and reset.
        /// </summary>
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// Set to true by any property change on a working copy. Cleared again by the constructor,
        /// apply, save, load, cancel and reset.
        /// </summary>
        private bool _settingsChanged;
        private EnviromentSettings _enviromentSettings;
        private EffectSettings _effectSettings;
        private AdvancedSettings _advancedSettings;
        private ICommand _applySettingsCommand;
        private ICommand _saveToRegistryCommand;
        private ICommand _loadFromRegistryCommand;
        private ICommand _cancelSettingsCommand;
        private ICommand _resetSettingsCommand;
        private ICommand _preUninstallCleanupCommand;
        private ICommand _showEnviromentReferenceCommand;
        private ICommand _showEffectsReferenceCommand;
        private ICommand _showAdvancedReferenceCommand;
        private ICommand _showOverviewReferenceCommand;
        #endregion

        public SettingsViewModel()
        {
            // Must be resolved before InitData, which reads the service's current settings.
            _settingsService = ServiceManager.Resolve<ISettingsService>();
            InitData();
            // Starts the view with no pending changes.
            SettingsChanged = false;
        }

        public bool SettingsChanged
        {
            get { return _settingsChanged; }
            set
            {
                // Notifies only on a real transition, so further edits while the flag is already
                // true raise nothing.
                if (_settingsChanged != value)
                {
                    _settingsChanged = value;
                    RaisePropertyChanged(nameof(SettingsChanged));
                }
            }
        }

        /// <summary>
        /// These setters raise no notification. Code that replaces the objects must raise one
        /// afterwards, as load, cancel and reset do with an empty name.
        /// </summary>
        public EnviromentSettings EnviromentSettings
        {
            get { return _enviromentSettings; }
            set { _enviromentSettings = value; }
        }

        public EffectSettings EffectSettings
        {
            get { return _effectSettings; }
            set { _effectSettings = value; }
        }

        public AdvancedSettings AdvancedSettings
        {
            get { return _advancedSettings; }
            set { _advancedSettings = value; }
        }

        /// <summary>
        /// Called from the view its ViewModel is set as DataContext of the View.
        /// </summary>
        public void Init(Func<MouseEventArgs, Point> getCursorPositionFunc,
            Action<Point> mouseMoveAction)
        {
            // Forwards the view's cursor-position function and mouse-move action to the base view
            // model.
            InitBaseViewModel(getCursorPositionFunc, mouseMoveAction);
        }

        /// <summary>
        /// One handler is shared by all three working copies. A change to any property of any group
        /// marks the settings as unsaved.
        /// </summary>
        void OnSettingValueChanged(object sender, PropertyChangedEventArgs e)
        {
            SettingsChanged = true;
        }

        void InitData()
        {
            // Cloning keeps view edits away from the service's objects until a command copies them
            // back.
            EnviromentSettings = _settingsService.Settings.EnviromentSettings.Clone();
            EffectSettings = _settingsService.Settings.EffectSettings.Clone();
            AdvancedSettings = _settingsService.Settings.AdvancedSettings.Clone();

            // Subscriptions are made on the fresh clones only, not on the service's objects. Edits
            // in the view therefore set the flag, while changes inside the service do not.
            EnviromentSettings.PropertyChanged += OnSettingValueChanged;
            EffectSettings.PropertyChanged += OnSettingValueChanged;
            AdvancedSettings.PropertyChanged += OnSettingValueChanged;
        }

        void ApplyNewSettings()
        {
            // Clones again when writing back, so the service and the view never share instances.
            // Later edits stay local until the next apply or save.
            _settingsService.Settings.EnviromentSettings = EnviromentSettings.Clone();
            _settingsService.Settings.EffectSettings = EffectSettings.Clone();
            _settingsService.Settings.AdvancedSettings = AdvancedSettings.Clone();
            // The flag is cleared only after the service has persisted its content.
            _settingsService.PernamentlySaveContent();
            SettingsChanged = false;
        }

        /// <summary>
        /// Apply settings to the whole application runtime.
        /// </summary>
        public ICommand ApplySettingsCommand
        {
            get
            {
                if (_applySettingsCommand == null)
                {
                    // Created lazily on first access, and the same instance is returned on every
                    // later get.
                    _applySettingsCommand = new RelayCommand(ApplyNewSettings);
                }

                return _applySettingsCommand;
            }
        }

        /// <summary>
        /// Store current settings to the user's registry, so they remain the same after program restart too.
        /// </summary>
        public ICommand SaveToRegistryCommand
        {
            get
            {
                if (_saveToRegistryCommand == null)
                {
                    _saveToRegistryCommand = new RelayCommand(SaveSettingsToRegistry);
                }
                return _saveToRegistryCommand;
            }
        }

        /// <summary>
        /// Read settings from the user's registry and apply them to ViewModel and whole application runtime.
        /// </summary>
        public ICommand LoadFromRegistryCommand
        {
            get
            {
                if (_loadFromRegistryCommand == null)
                {
                    _loadFromRegistryCommand = new RelayCommand(LoadSettingsFromRegistry);
                }
                return _loadFromRegistryCommand;
            }
        }

        /// <summary>
        /// Discards changed, unsaved settings.
        /// </summary>
        public ICommand CancelSettingsCommand
        {
            get
            {
                if (_cancelSettingsCommand == null)
                {
                    _cancelSettingsCommand = new RelayCommand(CancelSettings);
                }
                return _cancelSettingsCommand;
            }
        }

        /// <summary>
        /// Restores all settings to default values.
        /// </summary>
        public ICommand ResetSettingsCommand
        {
            get
            {
                if (_resetSettingsCommand == null)
                {
                    _resetSettingsCommand = new RelayCommand(ResetSettings);
                }
                return _resetSettingsCommand;
            }
        }
        
        /// <summary>
        /// Deletes all records from the registry. Should be run before the application is uninstalled.
        /// </summary>
        public ICommand PerformPreUnninstallCleanupCommand
        {
            get
            {
                if (_preUninstallCleanupCommand == null)
                {
                    // Bound directly to the registry helper, so it does not touch the view model's
                    // settings or the SettingsChanged flag.
                    _preUninstallCleanupCommand = new RelayCommand(RegistryManager.ClearAllStoredRegistryRecords);
                }
                return _preUninstallCleanupCommand;
            }
        }

        /// <summary>
        /// Open a window with reference material regarding enviroment settings.
        /// </summary>
        public ICommand ShowEnviromentReferenceCommand
        {
            get
            {
                // The ?? operator caches the command the same way as the getters above. The enum
                // value cast to int selects the page inside the Settings section, and the dialog's
                // return value is not used.
                return _showEnviromentReferenceCommand ?? (_showEnviromentReferenceCommand = new RelayCommand(
                        () =>
                        {
                            var result =
                           new ReferenceView(ReferenceSection.Settings,
                           (int) SettingsReferenceType.Enviroment).ShowDialog();
                        }));
            }
        }

        /// <summary>
        /// Open a window with reference material regarding effects.
        /// </summary>
        public ICommand ShowEffectsReferenceCommand
        {
            get
            {
                // Same pattern, opening the effects page of the Settings reference.
                return _showEffectsReferenceCommand ?? (_showEffectsReferenceCommand = new RelayCommand(
                        () =>
                        {
                            var result =
                               new ReferenceView(ReferenceSection.Settings,
                               (int)SettingsReferenceType.Effects).ShowDialog();
                        }));
            }
        }

        /// <summary>
        /// Open a window with reference material regarding advanced settings.
        /// </summary>
        public ICommand ShowAdvancedSettingsReferenceCommand
        {
            get
            {
                // Same pattern, opening the advanced page of the Settings reference.
                return _showAdvancedReferenceCommand ?? (_showAdvancedReferenceCommand = new RelayCommand(
                           () =>
                           {
                               var result =
                                  new ReferenceView(ReferenceSection.Settings,
                                  (int)SettingsReferenceType.Advanced).ShowDialog();
                           }));
            }
        }

        /// <summary>
        /// Open a window with overview reference material.
        /// </summary>
        public ICommand ShowOverviewReferenceCommand
        {
            get
            {
                // Same pattern, opening the overview page of the Settings reference.
                return _showOverviewReferenceCommand ?? (_showOverviewReferenceCommand = new RelayCommand(
                         () =>
                         {
                             var result =
                                new ReferenceView(ReferenceSection.Settings,
                                (int)SettingsReferenceType.Overview).ShowDialog();
                         }));
            }
        }

        private void SaveSettingsToRegistry()
        {
            // Same copy-back as ApplyNewSettings, so the service holds the current edits before it
            // is serialized.
            _settingsService.Settings.EnviromentSettings = EnviromentSettings.Clone();
            _settingsService.Settings.EffectSettings = EffectSettings.Clone();
            _settingsService.Settings.AdvancedSettings = AdvancedSettings.Clone();

            EnviromentSettings.PropertyChanged += OnSettingValueChanged;
            EffectSettings.PropertyChanged += OnSettingValueChanged;
            AdvancedSettings.PropertyChanged += OnSettingValueChanged;
            // The registry gets the string the service produces after the copy-back, so it stores
            // the working copies as they are now.
            RegistryManager.SaveAppSettings(_settingsService.SaveContentToString());
            _settingsService.PernamentlySaveContent();
            SettingsChanged = false;
        }

        private void LoadSettingsFromRegistry()
        {
            // The registry string is passed unchanged to the service. InitData then clones the
            // working copies from the updated service state.
            var content = RegistryManager.LoadAppSettings();
            _settingsService.LoadContentFromString(content);

            InitData();
            SettingsChanged = false;
            // An empty name tells the bindings that every property changed, which is needed
            // because the settings-group setters do not notify.
            RaisePropertyChanged(string.Empty);
        }

        private void CancelSettings()
        {
            // The user is asked with Yes/No buttons, and any answer other than Yes leaves both the
            // working copies and the service unchanged.
            var messageResult = ServiceManager.Resolve<IAlerterService>()
                .ShowAlert("If you proceed, all changed and unsaved settings will be discarded. Do you wish to continue?",
                    "Cancel changes",
                    MessageBoxButton.YesNo);
            if (messageResult == MessageBoxResult.Yes)
            {
                // Re-cloning from the service drops every edit made since the last apply, save,
                // load or reset.
                InitData();
                SettingsChanged = false;
                RaisePropertyChanged(string.Empty);
            }
        }

        private void ResetSettings()
        {
            var messageResult = ServiceManager.Resolve<IAlerterService>()
             .ShowAlert("If you proceed, all changed and unsaved settings will be discarded and for all settings values the defaults are applied. Do you wish to continue?",
                 "Restore default settings",
                 MessageBoxButton.YesNo);
            if (messageResult == MessageBoxResult.Yes)
            {
                // Fresh instances replace the working copies directly instead of clones of the
                // service's groups.
                EnviromentSettings = new EnviromentSettings(true);
                EffectSettings = new EffectSettings(true);
                AdvancedSettings = new AdvancedSettings(true);

                // The new objects need their own subscriptions, otherwise later edits would not
                // set the flag.
                EnviromentSettings.PropertyChanged += OnSettingValueChanged;
                EffectSettings.PropertyChanged += OnSettingValueChanged;
                AdvancedSettings.PropertyChanged += OnSettingValueChanged;

                RaisePropertyChanged(string.Empty);
                // Pushes clones of the defaults into the service and persists them, so a reset
                // takes effect at once rather than waiting for apply.
                ApplyNewSettings();
                SettingsChanged = false;
            }
        }
    }
}
