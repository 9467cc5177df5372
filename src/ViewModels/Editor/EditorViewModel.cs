/*
 * Drives the stereo image editor screen. The view hands in its drawing, key and panel delegates
 * through Init, and one Init method per effect builds a child ViewModel that shares those
 * delegates and reports its start and end through EffectActiveChanged. The image and its list of
 * applied effects live in the effects history service, and the effect being previewed lives in the
 * effects provider service; the commands here move work between the two by applying, undoing,
 * resetting, reverting, saving, deleting and moving to neighbouring files. Init must run before
 * the per-effect Init methods and before AutoHidePopupsCommand or KeyPressedCommand is first read,
 * because those copy the delegate fields at that moment. When InitializeImage loads an image and
 * the setting allows it, a BackgroundWorker compares the sharpness of the two eyes and reports the
 * result as a notification.
 */
using MPO_Editor.Model.Editor.Effects;
using MPO_Editor.Model.Editor.Effects.FilterEffects;
using MPO_Editor.Model.Editor.Effects.SelectionEffects;
using MPO_Editor.Model.Editor.History;
using MPO_Editor.Model.Editor.Settings.ColorEffects.Brightness;
using MPO_Editor.Model.Editor.Settings.ColorEffects.RGBY;
using MPO_Editor.Model.Settings;
using MPO_Editor.Model.StereoImages;
using MPO_Editor.Services.Alerter;
using MPO_Editor.Services.Analysis;
using MPO_Editor.Services.AutoHide;
using MPO_Editor.Services.Content;
using MPO_Editor.Services.Effects.EffectsHistory;
using MPO_Editor.Services.Effects.EffectsProvider;
using MPO_Editor.Services.Notification;
using MPO_Editor.Services.Settings;
using MPO_Editor.Utils.Alerter;
using GalaSoft.MvvmLight.Command;
using CommonServiceLocator;
using MPO_Editor.Model.Content;
using MPO_Editor.Model.IO;
using MPO_Editor.Services.ServiceManager;
using MPO_Editor.Views.Editor;
using System;
using System.IO;
using System.Windows.Input;
using MPO_Editor.Views.Reference;
using MPO_Editor.ViewModels.Reference;
using System.Windows;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Linq;

namespace MPO_Editor.ViewModels.Editor
{
    /// <summary>
    /// ViewModel class for the presentation and interaction with an image that is opened in the client.
    /// </summary>
    /// <seealso cref="MPO_Editor.ViewModels.BaseViewModel" />
    public class EditorViewModel : BaseViewModel
    {
        #region Services
        /// <summary>
        /// Owns the current image, the original image, the ordered list of applied effects, the
        /// pending AppliedEffect and the displayed index. Every command that commits, reverts or
        /// shows history goes through it. It is resolved once in the constructor and reused for the
        /// life of this instance.
        /// </summary>
        private readonly IEffectsHistoryService _effectsHistoryService;
        /// <summary>
        /// Holds CurrentEffect, the effect being previewed but not yet committed, and applies
        /// effects. Its ProgressUpdated event feeds CurrentProgress and ShowApplyBtn through
        /// OnProgressUpdated.
        /// </summary>
        private readonly IEffectsProviderService _effectsProviderService;
        #endregion

        #region HelperCommands
        //parameter: none
        private Action _updateImageAction;

        //parameter: ApplyOptions
        private Action<ApplyOptions> _updateAAPImageAction;

        //parameter: KeyDown
        private Action<object> _keyPressedAction;

        //parameter: none
        private Action _createHistogramAction;
        /// <summary>
        /// Set from the enable-controls delegate passed to Init. Every call site in this class
        /// invokes it with a null check, so it may still be unset when an effect is swapped,
        /// applied or repaired.
        /// </summary>
        public Action enableBtns;
        /// <summary>
        /// Called through a null check in UpdateImageEffectsHistory, because Init calls that method
        /// before storing this delegate. InitializeImage and SaveImageAsCommand call it directly,
        /// so they need Init to have run first.
        /// </summary>
        private Action _disableBtnsAction;
        /// <summary>
        /// Collapses the effect panels. Almost every command calls it before or after changing the
        /// image, so no panel stays open on stale content.
        /// </summary>
        private Action _hideExpandersAction;
        /// <summary>
        /// Hides the effects history panel. The image navigation commands call it before they
        /// switch files.
        /// </summary>
        private Action _hideEffectsHistoryAction;
        /// <summary>
        /// Captured by AutoHidePopupsCommand when that command is first read, so Init must have
        /// stored it before then.
        /// </summary>
        private Action _autoHidePopupsAction;
        #endregion

        #region Private Variables
        /// <summary>
        /// A fresh copy of the history service's list, rebuilt by UpdateImageEffectsHistory. The
        /// first entry stands for the unedited image, so a count of one means nothing has been
        /// applied.
        /// </summary>
        private List<AppliedEffect> _appliedEffectsHistory;
        /// <summary>
        /// Read from the environment settings once, in the constructor. Changing the setting later
        /// does not affect an editor that is already open.
        /// </summary>
        public readonly bool AutoHideEffectGroups;
        /// <summary>
        /// Backs ShowEffectsHistory, which ToggleEffectsHistoryCommand flips.
        /// </summary>
        private bool _showEffectsHistory;
        /// <summary>
        /// Backs ShowFavoriteEffect. The EffectInProgress setter recomputes it each time it is set.
        /// </summary>
        private bool _showFavoriteEffect;
        /// <summary>
        /// Backs EffectInProgress. EffectActiveChanged inverts it on every event, and Init forces
        /// it back to false.
        /// </summary>
        private bool _effectInProgress;
        /// <summary>
        /// Backs ChangesWereMade, which UpdateImageEffectsHistory derives from the history count
        /// and SaveImageAsCommand clears after a successful save.
        /// </summary>
        private bool _changesWereMade;
        /// <summary>
        /// Progress of the running effect, as reported by the provider service. Apply, Undo and
        /// Reset set it back to 0.
        /// </summary>
        private int _currentProgress;
        /// <summary>
        /// Becomes true when the provider reports that the effect's task has completed, and false
        /// while it is still running.
        /// </summary>
        private bool _showApplyBtn;
        #endregion

        #region Effect ViewModels
        /// <summary>
        /// Each child ViewModel below stays null until its Init method runs.
        /// LaunchFavoriteEffectCommand, ResetCommand, UndoCommand and ApplyCommand dereference them
        /// by effect name, so each effect that can become current needs its ViewModel initialized
        /// first.
        /// </summary>
        private Effects.CropViewModel _cropViewModel;
        private Effects.ColorEffects.BrightnessViewModel _briModel;
        private Effects.ColorEffects.GammaViewModel _gammaModel;
        private Effects.ColorEffects.ContrastViewModel _conModel;
        private Effects.ColorEffects.FillLightViewModel _fillModel;
        private Effects.ColorEffects.ExposureViewModel _expModel;
        private Effects.ColorEffects.SaturationViewModel _satModel;
        private Effects.ColorEffects.VibranceViewModel _vibModel;
        private Effects.ColorEffects.RGBYViewModel _rgbyModel;
        private Effects.RotateViewModel _rotModel;
        private Effects.SharpenViewModel _sharpModel;
        private Effects.DeblurViewModel _deblurModel;
        private Effects.NoiseCancelationViewModel _noiseModel;
        /// <summary>
        /// Backs SmartCropViewModel. LaunchRepairToolsCommand also hands it to the repair effect.
        /// </summary>
        private Effects.SmartCropViewModel _cloneModel;
        private Effects.DepthViewModel _depthModel;
        private Effects.VerticalParalaxFixViewModel _vertModel;
        #endregion

        #region Background Workers
        /// <summary>
        /// Supports cancellation so that PerformSharpnessAnalysis can stop a running analysis
        /// before it starts a new one. The constructor attaches its handlers and CloseCommand
        /// detaches them.
        /// </summary>
        private readonly BackgroundWorker _sharpAnalysis = new BackgroundWorker { WorkerSupportsCancellation = true };
        #endregion

        #region Text Sources
        /// <summary>
        /// Folder of the opened image, set in Init. GenericIO uses it to find the position and the
        /// next or previous file.
        /// </summary>
        private string _path;
        /// <summary>
        /// Display name of the current image without its folder part, set by UpdateCurrentPosition.
        /// </summary>
        private string _currentImgName;
        /// <summary>
        /// Position text of the current image within its folder, computed by GenericIO in
        /// UpdateCurrentPosition.
        /// </summary>
        private string _currentImgPosition;
        #endregion

        #region Commands
        //Parameter: F8 hotkey
        private ICommand _examineCommand;

        //Parameter: none
        private ICommand _autoHidePopupsCommand;

        //Parameter: MouseWheel Delta
        private ICommand _swapImgCommand;

        //Parameter: none
        private ICommand _toggleEffectsHistoryCommand;

        //Parameter: KeyDown
        private ICommand _keyPressedCommand;

        //Parameter: EventArgs
        private ICommand _navigationCommand;

        //Parameter: none
        private ICommand _nextImageCommand;

        //Paramater: none
        private ICommand _previousImageCommand;

        //Parameter: none
        private ICommand _launchFavoriteEffectCommand;

        //Parameter: none
        private ICommand _launchRepairToolsCommand;

        //Parameter: none
        private ICommand _discardCommand;

        //Parameter: none
        private ICommand _saveImageAsCommand;

        //Parameter: none
        private ICommand _deleteImgCommand;

        //Parameter: none
        private ICommand _resetCommand;

        //Parameter: none
        private ICommand _undoCommand;

        //Parameter: none
        private ICommand _applyCommand;

        //Parameter: AppliedEffect
        private ICommand _displayEffectHistoryCommand;

        //Parameter: none
        private ICommand _toggleHistoCommand;

        //Parameter: AppliedEffect
        private ICommand _revToEffectCommand;

        //Parameter: none
        private ICommand _closeCommand;

        //Parameter: none
        private ICommand _showOverviewReferenceCommand;

        //Parameter: none
        private ICommand _showEffectApplicationReferenceCommand;

        //Parameter: none
        private ICommand _showBrightnessEQReferenceCommand;

        #endregion

        /// <summary>
        /// Resolves both effect services, subscribes to progress reports and wires the sharpness
        /// worker. None of the view delegates exist yet; they arrive later through Init.
        /// </summary>
        public EditorViewModel()
            : base()
        {
            _effectsHistoryService = ServiceManager.Resolve<IEffectsHistoryService>();
            _effectsProviderService = ServiceManager.Resolve<IEffectsProviderService>();
            // Progress from any effect the provider runs is routed to OnProgressUpdated, which
            // drives the progress value and the apply button.
            _effectsProviderService.ProgressUpdated += OnProgressUpdated;
            
            // Captured once here; the property is read-only afterwards.
            AutoHideEffectGroups = ServiceManager.Resolve<ISettingsService>().Settings.EnviromentSettings.AutoHideEffectGroups;
            // DoWork runs the analysis on a worker thread, and RunWorkerCompleted then hands the
            // result to HandleSharpnessAnalysisResult.
            _sharpAnalysis.DoWork += TaskToDo;
            _sharpAnalysis.RunWorkerCompleted += TaskFinished;
        }

        #region Properties
        /// <summary>
        /// The setter raises no change notification. UpdateImageEffectsHistory raises it explicitly
        /// after it assigns a new list.
        /// </summary>
        public List<AppliedEffect> AppliedEffectsHistory
        {
            get
            {
                return _appliedEffectsHistory;
            }
            set
            {
                _appliedEffectsHistory = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the effects history is shown.
        /// </summary>
        public bool ShowEffectsHistory
        {
            get
            {
                return _showEffectsHistory;
            }
            set
            {
                // The event is raised only on a real change, so setting the same value twice does
                // not refresh bindings.
                if (_showEffectsHistory != value)
                {
                    _showEffectsHistory = value;
                    RaisePropertyChanged(() => ShowEffectsHistory);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indiating whether the apply favorite effect button will be shown.
        /// </summary>
        public bool ShowFavoriteEffect
        {
            get
            {
                return _showFavoriteEffect;
            }
            set
            {
                if (_showFavoriteEffect != value)
                {
                    _showFavoriteEffect = value;
                    RaisePropertyChanged(() => ShowFavoriteEffect);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether an effect is active.
        /// </summary>
        public bool EffectInProgress
        {
            get
            {
                return _effectInProgress;
            }
            set
            {
                // Recomputed on every set, even when the value does not change. The favorite
                // effect button shows only when the setting is on and no effect is running. For
                // example, with UseFavoriteEffect on, setting true hides it and setting false
                // shows it; with the setting off it is always hidden.
                ShowFavoriteEffect = ServiceManager.Resolve<ISettingsService>().Settings.EffectSettings.UseFavoriteEffect ? !value : false;

                // The flag and its notification change only on a real transition. The favorite
                // button above is refreshed in either case.
                if (_effectInProgress != value)
                {
                    _effectInProgress = value;
                    RaisePropertyChanged(() => EffectInProgress);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether changes were made to the current image.
        /// </summary>
        public bool ChangesWereMade
        {
            get
            {
                return _changesWereMade;
            }
            set
            {
                // Drives save prompts in the navigation and close commands and gates
                // SaveImageAsCommand. It is true while the history holds more than the unedited
                // image.
                if (_changesWereMade != value)
                {
                    _changesWereMade = value;
                    RaisePropertyChanged(() => ChangesWereMade);
                }
            }
        }

        /// <summary>
        /// Gets or sets the current progress of an effect.
        /// </summary>
        public int CurrentProgress
        {
            get
            {
                return _currentProgress;
            }
            // The setter is private. Only OnProgressUpdated and the Apply, Undo and Reset commands
            // set this value.
            private set
            {
                if(_currentProgress != value)
                {
                    _currentProgress = value;
                    RaisePropertyChanged(() => CurrentProgress);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show the apply effect button.
        /// </summary>
        public bool ShowApplyBtn
        {
            get
            {
                return _showApplyBtn;
            }
            set
            {
                // Raises changes for both this property and ShowEffectsReference, because the
                // latter is computed from this value.
                if (_showApplyBtn != value)
                {
                    _showApplyBtn = value;
                    RaisePropertyChanged(() => ShowApplyBtn);
                    // ShowEffectsReference has no backing field, so this is how its binding learns
                    // of a change.
                    RaisePropertyChanged(() => ShowEffectsReference);
                }
            }
        }

        /// <summary>
        /// Gets or sets the ViewModel responsible for initializing the crop effect.
        /// </summary>
        public Effects.CropViewModel CropViewModel
        {
            // The setter is private. Only InitCropViewModel assigns it, and until then the value
            // is null.
            get { return _cropViewModel; }
            private set
            {
                _cropViewModel = value;
            }
        }

        /// <summary>
        /// Gets or sets the ViewModel responsible for initializing the brightness effect.
        /// </summary>
        public Effects.ColorEffects.BrightnessViewModel BrightnessViewModel
        {
            // Assigned only by InitBrightnessViewModel.
            get { return _briModel; }
            private set
            {
                _briModel = value;
            }
        }

        /// <summary>
        /// Gets or sets the ViewModel responsible for initializing the gamma effect.
        /// </summary>
        public Effects.ColorEffects.GammaViewModel GammaViewModel
        {
            get { return _gammaModel; }
            private set
            {
                _gammaModel = value;
            }
        }

        /// <summary>
        /// Gets or sets the ViewModel responsible for initializing the contrast effect.
        /// </summary>
        public Effects.ColorEffects.ContrastViewModel ContrastViewModel
        {
            get { return _conModel; }
            private set
            {
                _conModel = value;
            }
        }

        /// <summary>
        /// Gets or sets the ViewModel responsible for initializing the fill light effect.
        /// </summary>
        public Effects.ColorEffects.FillLightViewModel FillLightViewModel
        {
            get { return _fillModel; }
            private set
            {
                _fillModel = value;
            }
        }

        /// <summary>
        /// Gets or sets the ViewModel responsible for initializing the exposure effect.
        /// </summary>
        public Effects.ColorEffects.ExposureViewModel ExposureViewModel
        {
            get { return _expModel; }
            private set
            {
                _expModel = value;
            }
        }

        /// <summary>
        /// Gets or sets the ViewModel responsible for initializing the saturation effect.
        /// </summary>
        public Effects.ColorEffects.SaturationViewModel SaturationViewModel
        {
            get { return _satModel; }
            private set
            {
                _satModel = value;
            }
        }

        /// <summary>
        /// Gets or sets the ViewModel responsible for initializing the vibrance effect.
        /// </summary>
        public Effects.ColorEffects.VibranceViewModel VibranceViewModel
        {
            get { return _vibModel; }
            private set
            {
                _vibModel = value;
            }
        }

        /// <summary>
        /// Gets or sets the ViewModel responsible for initializing the layer balance effect.
        /// </summary>
        public Effects.ColorEffects.RGBYViewModel RGBYViewModel
        {
            // Assigned only by InitRGBYViewModel. The effect name ColorAdjustment maps to this
            // ViewModel in the command switches.
            get { return _rgbyModel; }
            private set
            {
                _rgbyModel = value;
            }
        }

        /// <summary>
        /// Gets or sets the ViewModel responsible for initializing the rotation effect.
        /// </summary>
        public Effects.RotateViewModel RotateViewModel
        {
            get { return _rotModel; }
            private set
            {
                _rotModel = value;
            }
        }

        /// <summary>
        /// Gets or sets the ViewModel responsible for initializing the sharpen effect.
        /// </summary>
        public Effects.SharpenViewModel SharpenViewModel
        {
            get { return _sharpModel; }
            private set
            {
                _sharpModel = value;
            }
        }

        /// <summary>
        /// Gets or sets the ViewModel responsible for initializing the deblurring effect.
        /// </summary>
        public Effects.DeblurViewModel DeblurViewModel
        {
            get { return _deblurModel; }
            private set
            {
                _deblurModel = value;
            }
        }

        /// <summary>
        /// Gets or sets the ViewModel responsible for initializing the noise cancelation effect.
        /// </summary>
        public Effects.NoiseCancelationViewModel NoiseCancelationViewModel
        {
            get { return _noiseModel; }
            private set
            {
                _noiseModel = value;
            }
        }

        /// <summary>
        /// Gets or sets the ViewModel responsible for initializing the smart crop effect.
        /// </summary>
        public Effects.SmartCropViewModel SmartCropViewModel
        {
            // Returns the field named _cloneModel, which InitSmartCropViewModel sets.
            get { return _cloneModel; }
            private set
            {
                _cloneModel = value;
            }
        }

        /// <summary>
        /// Gets or sets the ViewModel responsible for initializing the depth effect.
        /// </summary>
        public Effects.DepthViewModel DepthViewModel
        {
            get { return _depthModel; }
            private set
            {
                _depthModel = value;
            }
        }

        /// <summary>
        /// Gets or sets the ViewModel responsible for initializing the vertical fix (streching) effect.
        /// </summary>
        public Effects.VerticalParalaxFixViewModel VerticalParalaxFixViewModel
        {
            get { return _vertModel; }
            private set
            {
                _vertModel = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the watermark is active.
        /// </summary>
        public bool WatermarkActive
        {
            // Computed from EffectInProgress, so the watermark is active exactly when no effect is
            // running.
            get
            {
                return !EffectInProgress;
            }
        }

        /// <summary>
        /// Gets or sets the name of the current image.
        /// </summary>
        public string CurrentImgName
        {
            get
            {
                return _currentImgName;
            }
            set
            {
                if (_currentImgName != value)
                {
                    _currentImgName = value;
                    RaisePropertyChanged(() => CurrentImgName);
                }
            }
        }

        /// <summary>
        /// Gets or sets the current image position.
        /// </summary>
        public string CurrentImgPosition
        {
            get
            {
                return _currentImgPosition;
            }
            set
            {
                if (_currentImgPosition != value)
                {
                    _currentImgPosition = value;
                    RaisePropertyChanged(() => CurrentImgPosition);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the effect references (tips) should be shown.
        /// </summary>
        public bool ShowEffectsReference
        {
            get
            {
                // True only when the apply button is shown and the base class ShowReference is
                // set. ShowApplyBtn's setter raises its change.
                if (ShowApplyBtn && ShowReference)
                {
                    return true;
                }

                return false;
            }
        }
        #endregion

        /// <summary>
        /// Runs when the worker finishes and casts its result to a sharpness result. A null result
        /// is ignored by the handler it calls.
        /// </summary>
        private void TaskFinished(object sender, RunWorkerCompletedEventArgs e)
        {
            HandleSharpnessAnalysisResult((SharpnessAnalysisResult)e.Result);
        }

        /// <summary>
        /// Runs on the worker thread and hands the worker itself to Analyze. Whatever Analyze
        /// returns becomes the Result that TaskFinished reads.
        /// </summary>
        private void TaskToDo(object sender, DoWorkEventArgs e)
        {
            e.Result = ServiceManager.Resolve<ISharpnesAnalysis>().Analyze(sender as BackgroundWorker);
        }

        /// <summary>
        /// Initializes the crop effect ViewModel.
        /// </summary>
        /// <param name="initiateCropAction">Initiate parameter.</param>
        /// <param name="beginSelectionAction">Begin parameter.</param>
        /// <param name="endSelectionAction">End parameter.</param>
        /// <param name="dragSelectionAction">Drag parameter.</param>
        /// <param name="applyCropAction">Apply parameter.</param>
        /// <param name="cancelSelectionAction">Cancel parameter.</param>
        /// <param name="cancelCropAction">Cancel Image Processing parameter.</param>
        public void InitCropViewModel(
            Action initiateCropAction,
            Action<object> beginSelectionAction,
            Action endSelectionAction,
            Action<object> dragSelectionAction,
            Action applyCropAction,
            Action cancelSelectionAction,
            Action cancelCropAction)
        {
            // The crop child receives the plain redraw delegate as its first argument and the
            // view's selection callbacks after it. The redraw delegate is whatever Init stored at
            // this moment.
            this.CropViewModel = new Effects.CropViewModel(
                _updateImageAction,
                initiateCropAction,
                beginSelectionAction,
                endSelectionAction,
                dragSelectionAction,
                applyCropAction,
                cancelSelectionAction,
                cancelCropAction);

            // Every child is subscribed to the same handler, which inverts EffectInProgress and
            // refreshes the history list.
            this.CropViewModel.EffectActiveChanged += EffectActiveChanged;
        }

        /// <summary>
        /// Initializes the brightness effect ViewModel.
        /// </summary>
        /// <param name="initBrightnessAction">Initiate parameter.</param>
        /// <param name="overallBrightnesChangedAction">Overall Brightness Changed parameter.</param>
        /// <param name="highLightsChangedAction">Highlights Changed parameter.</param>
        /// <param name="darkHighLightsChangedAction">Dark Highlights Changed parameter.</param>
        /// <param name="lightMidtonesChangedAction">Light Midtones Changed parameter.</param>
        /// <param name="midtonesChangedAction">Midtones Changed parameter.</param>
        /// <param name="darkMidtonesChangedAction">Dark Midtones Changed parameter.</param>
        /// <param name="lightShadowsChangedAction">Light Shadows Changed parameter.</param>
        /// <param name="shadowsChangedAction">Shadows Changed parameter.</param>
        /// <param name="generateCumulativeBrightnesSettingsFunc">Generate Cumulative Brightnes Settings parameter.</param>
        /// <param name="generateBrightnesSettingsFunc">Generate Brightnes Settings parameter.</param>
        /// <param name="resetBrightnesAction">Reset Brightnes parameter.</param>
        public void InitBrightnessViewModel(
            Action initBrightnessAction,
            Action overallBrightnesChangedAction,
            Action highLightsChangedAction,
            Action darkHighLightsChangedAction,
            Action lightMidtonesChangedAction,
            Action midtonesChangedAction,
            Action darkMidtonesChangedAction,
            Action lightShadowsChangedAction,
            Action shadowsChangedAction,
            Func<ApplyOptions, CumulativeRangeBrightnesSettings> generateCumulativeBrightnesSettingsFunc,
            Func<ApplyOptions, BrightnesSettings> generateBrightnesSettingsFunc,
            Action resetBrightnesAction)
        {
            // Color effect children take their init delegate first and the apply-options redraw
            // delegate second, so they can redraw one or both eyes. The same order is used for
            // gamma, contrast, fill light, saturation, vibrance, exposure, sharpen, deblur and
            // noise cancelation.
            this.BrightnessViewModel = new Effects.ColorEffects.BrightnessViewModel(
                initBrightnessAction,
                _updateAAPImageAction,
                overallBrightnesChangedAction,
                highLightsChangedAction,
                darkHighLightsChangedAction,
                lightMidtonesChangedAction,
                midtonesChangedAction,
                darkMidtonesChangedAction,
                lightShadowsChangedAction,
                shadowsChangedAction,
                generateCumulativeBrightnesSettingsFunc,
                generateBrightnesSettingsFunc,
                resetBrightnesAction);

            this.BrightnessViewModel.EffectActiveChanged += EffectActiveChanged; 
        }

        /// <summary>
        /// Initializes the gamma effect ViewModel.
        /// </summary>
        /// <param name="initGammaAction">Initiate Gamma parameter.</param>
        /// <param name="gammaChangedAction">Gamma Changed parameter.</param>
        /// <param name="resetGammaAction">Reset Gamma parameter.</param>
        public void InitGammaViewModel(
            Action initGammaAction,
            Action gammaChangedAction,
            Action resetGammaAction)
        {
            // Passes the redraw delegate currently stored in _updateAAPImageAction. A later Init
            // does not update what this child holds.
            this.GammaViewModel = new Effects.ColorEffects.GammaViewModel(
                initGammaAction,
                _updateAAPImageAction,
                gammaChangedAction,
                resetGammaAction);

            this.GammaViewModel.EffectActiveChanged += EffectActiveChanged; 
        }

        /// <summary>
        /// Initializes the contrast effect ViewModel.
        /// </summary>
        /// <param name="initContrastAction">Initiate Contrast parameter.</param>
        /// <param name="contrastChangedAction">Contrast Changed parameter.</param>
        /// <param name="resetContrastAction">Reset Contrast parameter.</param>
        public void InitContrastViewModel(
            Action initContrastAction, 
            Action contrastChangedAction,
            Action resetContrastAction)
        {
            this.ContrastViewModel = new Effects.ColorEffects.ContrastViewModel(
                initContrastAction,
                _updateAAPImageAction,
                contrastChangedAction,
                resetContrastAction);

            this.ContrastViewModel.EffectActiveChanged += EffectActiveChanged; 
        }

        /// <summary>
        /// Initializes the fill light effect ViewModel.
        /// </summary>
        /// <param name="initFillLightAction">Initiate Fill Light parameter.</param>
        /// <param name="fillLightChangedAction">Fill Light Changed parameter.</param>
        /// <param name="resetFillLightAction">Reset Fill Light parameter.</param>
        public void InitFillLightViewModel(
            Action initFillLightAction,
            Action fillLightChangedAction,
            Action resetFillLightAction)
        {
            this.FillLightViewModel = new Effects.ColorEffects.FillLightViewModel(
                initFillLightAction,
                _updateAAPImageAction,
                fillLightChangedAction,
                resetFillLightAction);

            this.FillLightViewModel.EffectActiveChanged += EffectActiveChanged; 
        }

        /// <summary>
        /// Initializes the saturation effect ViewModel.
        /// </summary>
        /// <param name="initSaturationAction">Initiate Saturation Action parameter.</param>
        /// <param name="saturationChangedAction">Saturation Changed parameter.</param>
        /// <param name="resetSaturationAction">Reset Saturation Action parameter.</param>
        public void InitSaturationViewModel(
            Action initSaturationAction,
            Action saturationChangedAction,
            Action resetSaturationAction)
        {
            this.SaturationViewModel = new Effects.ColorEffects.SaturationViewModel(
                initSaturationAction,
                _updateAAPImageAction,
                saturationChangedAction,
                resetSaturationAction);

            this.SaturationViewModel.EffectActiveChanged += EffectActiveChanged; 
        }

        /// <summary>
        /// Initializes the vibrance effect ViewModel.
        /// </summary>
        /// <param name="initVibranceAction">Initiate Vibrance Action parameter.</param>
        /// <param name="vibranceChangedAction">Vibrance Changed parameter.</param>
        /// <param name="resetVibranceAction">Reset Vibrance Action parameter.</param>
        public void InitVibranceViewModel(
            Action initVibranceAction,
            Action vibranceChangedAction,
            Action resetVibranceAction)
        {
            this.VibranceViewModel = new Effects.ColorEffects.VibranceViewModel(
                initVibranceAction,
                _updateAAPImageAction,
                vibranceChangedAction,
                resetVibranceAction);

            this.VibranceViewModel.EffectActiveChanged += EffectActiveChanged; 
        }

        /// <summary>
        /// Initializes the exposure effect ViewModel.
        /// </summary>
        /// <param name="initExposureAction">Initiate Exposure Action parameter.</param>
        /// <param name="exposureChangedAction">Exposure Changed parameter.</param>
        /// <param name="resetExposureAction">Reset Exposure Changed parameter.</param>
        public void InitExposureViewModel(
            Action initExposureAction,
            Action exposureChangedAction,
            Action resetExposureAction)
        {
            this.ExposureViewModel = new Effects.ColorEffects.ExposureViewModel(
                initExposureAction,
                _updateAAPImageAction,
                exposureChangedAction,
                resetExposureAction);

            this.ExposureViewModel.EffectActiveChanged += EffectActiveChanged; 
        }

        /// <summary>
        /// Initializes the layer balance effect ViewModel.
        /// </summary>
        /// <param name="initRGBYAction">Initiate RGBY parameter.</param>
        /// <param name="blueChangedAction">Blue Changed parameter.</param>
        /// <param name="greenChangedAction">Green Changed parameter.</param>
        /// <param name="redChangedAction">Red Changed parameter.</param>
        /// <param name="yellowChangedAction">Yellow Changed parameter.</param>
        /// <param name="generateRGBYSettingsFunc">Generate RGBY Settings parameter.</param>
        /// <param name="resetRGBYAction">Reset RGBY parameter.</param>
        public void InitRGBYViewModel(
            Action initRGBYAction,
            Action blueChangedAction,
            Action greenChangedAction,
            Action redChangedAction,
            Action yellowChangedAction,
            Func<ApplyOptions, CumulativeRGBYSettings> generateRGBYSettingsFunc,
            Action resetRGBYAction)
        {
            // The two settings generators are passed through unchanged. The child calls them with
            // an ApplyOptions value to build the cumulative RGBY settings.
            this.RGBYViewModel = new Effects.ColorEffects.RGBYViewModel(
                initRGBYAction,
                _updateAAPImageAction,
                blueChangedAction,
                greenChangedAction,
                redChangedAction,
                yellowChangedAction,
                generateRGBYSettingsFunc,
                resetRGBYAction);

            this.RGBYViewModel.EffectActiveChanged += EffectActiveChanged;
        }

        /// <summary>
        /// Initializes the rotation effect ViewModel.
        /// </summary>
        /// <param name="initRotateEffectAction">Initiate Rotate Effect Action parameter.</param>
        /// <param name="rotationChangedAction">Rotation Changed parameter.</param>
        /// <param name="resetRotationAction">Reset Rotation Action parameter.</param>
        /// <param name="uncheckHelperGridLines">Uncheck Helper Grid Lines parameter.</param>
        public void InitRotateViewModel(
            Action initRotateEffectAction,
            Action rotationChangedAction,
            Action resetRotationAction,
            Action uncheckHelperGridLines)
        {
            // Unlike the color effects, the rotate child takes the apply-options redraw delegate
            // first and its init delegate second. It also receives a callback that unchecks the
            // helper grid lines, which UndoCommand triggers.
            this.RotateViewModel = new Effects.RotateViewModel(
                _updateAAPImageAction,
                initRotateEffectAction,
                rotationChangedAction,
                resetRotationAction,
                uncheckHelperGridLines);

            this.RotateViewModel.EffectActiveChanged += EffectActiveChanged;
        }

        /// <summary>
        /// Initializes the sharpen effect ViewModel.
        /// </summary>
        /// <param name="initSharpnessAction">Initiate Effect parameter.</param>
        /// <param name="sharpnessChangedAction">Sharpness Changed parameter.</param>
        /// <param name="resetSharpnessAction">Reset Sharpness parameter.</param>
        public void InitSharpnessViewModel(
            Action initSharpnessAction,
            Action sharpnessChangedAction,
            Action resetSharpnessAction)
        {
            // Built in the same argument order as the color effects. ResetCommand, UndoCommand and
            // ApplyCommand call CancelImageProcessing on it.
            this.SharpenViewModel = new Effects.SharpenViewModel(
                initSharpnessAction,
                _updateAAPImageAction,
                sharpnessChangedAction,
                resetSharpnessAction);

            this.SharpenViewModel.EffectActiveChanged += EffectActiveChanged;
        }

        /// <summary>
        /// Initializes the deblurring effect ViewModel.
        /// </summary>
        /// <param name="initDeblurAction">Initiate Effect parameter.</param>
        /// <param name="deblurChangedAction">Deblur Changed parameter.</param>
        /// <param name="resetDeblurAction">Reset Deblur parameter.</param>
        public void InitDeblurViewModel(
            Action initDeblurAction,
            Action deblurChangedAction,
            Action resetDeblurAction)
        {
            this.DeblurViewModel = new Effects.DeblurViewModel(
                initDeblurAction,
                _updateAAPImageAction,
                deblurChangedAction,
                resetDeblurAction);

            this.DeblurViewModel.EffectActiveChanged += EffectActiveChanged;
        }

        /// <summary>
        /// Initializes the noise cancelation effect ViewModel.
        /// </summary>
        /// <param name="initNoiseCancelationAction">Initiate Noise Cancelation parameter.</param>
        /// <param name="noiseCancelationChangedAction">Noise Cancelation Changed parameter.</param>
        /// <param name="resetNoiseCancelationAction">Reset Noise Cancelation parameter.</param>
        public void InitNoiseCancelationViewModel(
            Action initNoiseCancelationAction,
            Action noiseCancelationChangedAction,
            Action resetNoiseCancelationAction)
        {
            this.NoiseCancelationViewModel = new Effects.NoiseCancelationViewModel(
                initNoiseCancelationAction,
                _updateAAPImageAction,
                noiseCancelationChangedAction,
                resetNoiseCancelationAction);

            this.NoiseCancelationViewModel.EffectActiveChanged += EffectActiveChanged;
        }

        /// <summary>
        /// Initializes the smart crop effect ViewModel.
        /// </summary>
        public void InitSmartCropViewModel()
        {
            // Needs no view delegates. It gets the plain redraw delegate, a null second argument,
            // a false last argument, and this class's UpdateImageEffectsHistory so it can refresh
            // the history list itself.
            this.SmartCropViewModel = new Effects.SmartCropViewModel(
                _updateImageAction,
                null,
                UpdateImageEffectsHistory,
                false);

            this.SmartCropViewModel.EffectActiveChanged += EffectActiveChanged;
        }

        /// <summary>
        /// Initializes the depth effect ViewModel.
        /// </summary>
        /// <param name="depthChangedAction">Depth Changed parameter.</param>
        /// <param name="resetDepthAction">Reset Depth Action parameter.</param>
        public void InitDeptViewModel(
            Action depthChangedAction,
            Action resetDepthAction)
        {
            // The argument order is reversed compared with the color effects: the depth child
            // takes the changed delegate first and the plain redraw delegate second.
            // InitializeImage drives this child when automatic alignment is on.
            this.DepthViewModel = new Effects.DepthViewModel(
                depthChangedAction,
                _updateImageAction,
                resetDepthAction);

            this.DepthViewModel.EffectActiveChanged += EffectActiveChanged;
        }

        /// <summary>
        /// Initializes the vertical fix effect ViewModel.
        /// </summary>
        /// <param name="vFixChangedAction">Vertical Fix Changed parameter.</param>
        /// <param name="resetVFixAction">Reset Vertical Fix parameter.</param>
        public void InitVFixViewModel(
            Action vFixChangedAction,
            Action resetVFixAction)
        {
            // Uses the same argument order as the depth child: changed delegate, plain redraw
            // delegate, reset delegate.
            this.VerticalParalaxFixViewModel = new Effects.VerticalParalaxFixViewModel(
                vFixChangedAction,
                _updateImageAction,
                resetVFixAction);
            this.VerticalParalaxFixViewModel.EffectActiveChanged += EffectActiveChanged;
        }

        /// <summary>
        /// Handles the EffectActiveChanged event of importent ViewModels, sets private variables and updates the image effects history.
        /// </summary>
        /// <param name="sender">The object that has raised the event.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void EffectActiveChanged(object sender, EventArgs e)
        {
            // Each event flips the flag instead of reading the child's state, so the events must
            // arrive in start and end pairs. A start sets it to true and the matching end sets it
            // back to false. Init sets it to false again to resynchronise.
            this.EffectInProgress = !_effectInProgress;

            // Starting or ending an effect can change the history, so the list and ChangesWereMade
            // are refreshed on every event.
            UpdateImageEffectsHistory();
        }

        /// <summary>
        /// Initializes this instance, called when the view is loaded.
        /// </summary>
        /// <param name="img">Image parameter.</param>
        /// <param name="path">Path parameter.</param>
        /// <param name="displayImageAction">Display Image parameter.</param>
        /// <param name="displayImageAAPAction">Display Image with apply options parameter.</param>
        /// <param name="keyPressedAction">Key Pressed parameter.</param>
        /// <param name="createHistogramAction">Create Histogram parameter.</param>
        /// <param name="getCursorPositionFunc">Cursor Position parameter.</param>
        /// <param name="mouseMoveAction">Mouse Move Actionparameter.</param>
        /// <param name="enableNavControlsAction">Enable Controls parameter.</param>
        /// <param name="disableNavControlsAction">Disable Controls parameter.</param>
        /// <param name="hideAllExpandersAction">Hide All Expanders parameter.</param>
        /// <param name="hideEffectsHistoryAction">Hide Effects History parameter.</param>
        /// <param name="autoHidePopupsAction">Hide Popups parameter.</param>
        public void Init(
            StereoImage img,
            string path,
            Action displayImageAction,
            Action<ApplyOptions> displayImageAAPAction,
            Action<object> keyPressedAction,
            Action createHistogramAction,
            Func<System.Windows.Input.MouseEventArgs, Point> getCursorPositionFunc,
            Action<Point> mouseMoveAction,
            Action enableNavControlsAction,
            Action disableNavControlsAction,
            Action hideAllExpandersAction,
            Action hideEffectsHistoryAction,
            Action autoHidePopupsAction)
        {
            // Marks the browser's load as finished now that the editor has its image.
            ServiceLocator.Current.GetInstance<ViewModels.Browser.BrowserViewModel>().ContentIsLoading = false;

            //reinitialize instances to prevent ui updating when toggling to browser view
            _effectsProviderService.InitializeVM(this);
            // The history service must hold the new image before the list is read in the next
            // step.
            _effectsHistoryService.InitializeHistory(img);

            // Runs before the delegates below are stored, so on a first Init the disable-buttons
            // delegate is still null. This is why UpdateImageEffectsHistory invokes it with a null
            // check.
            UpdateImageEffectsHistory();

            // Must be stored before UpdateCurrentPosition, whose fallback branch combines this
            // path with the image name.
            _path = path;
            // Children built by the per-effect Init methods copy this field's value when they are
            // constructed, so those methods must be called after this assignment.
            _updateImageAction = displayImageAction;
            _updateAAPImageAction = displayImageAAPAction;
            _keyPressedAction = keyPressedAction;
            _createHistogramAction = createHistogramAction;

            enableBtns = enableNavControlsAction;
            _disableBtnsAction = disableNavControlsAction;
            _hideExpandersAction = hideAllExpandersAction;
            _hideEffectsHistoryAction = hideEffectsHistoryAction;
            _autoHidePopupsAction = autoHidePopupsAction;

            // Clears any stale running state and, through the setter, recomputes the favorite
            // effect button from the current settings.
            EffectInProgress = false;

            UpdateCurrentPosition(img.ImageName);

            // Hands the cursor position and mouse move delegates to the base ViewModel, which
            // handles pointer tracking.
            InitBaseViewModel(getCursorPositionFunc, mouseMoveAction);
        }

        /// <summary>
        /// Updates the current image position.
        /// </summary>
        /// <param name="name">Name parameter.</param>
        private void UpdateCurrentPosition(string name)
        {
            // A name that contains a backslash is treated as a full path, so its position is found
            // from the name alone and the displayed name keeps only the last segment. For example,
            // "folder\\a.mpo" shows as "a.mpo". A bare name is located inside _path instead. The
            // name must not be null.
            if (name.Contains('\\'))
            {
                CurrentImgPosition = GenericIO.GetPositionOfCurrentImage(name);

                name = name.Split('\\').Last();

            }
            else
            {
                CurrentImgPosition = GenericIO.GetPositionOfCurrentImage(_path, name);
            }

            // Set after the optional split, so the displayed name never contains a folder.
            CurrentImgName = name;
        }

        /// <summary>
        /// Initializes the image.
        /// </summary>
        /// <param name="temp">The temporary image.</param>
        public void InitializeImage(StereoImage temp)
        {
            // A null image leaves the editor unchanged. The navigation and delete commands rely on
            // this when there is no neighbouring file.
            if (temp != null)
            {
                // Buttons are disabled first. UpdateImageEffectsHistory leaves them disabled
                // because the new history has only one entry.
                _disableBtnsAction();

                UpdateCurrentPosition(temp.ImageName);

                // Replaces the history with the new image, so earlier effects and the pending
                // effect of the previous file are dropped.
                _effectsHistoryService.InitializeHistory(temp);

                UpdateImageEffectsHistory();

                EffectSettings settings = ServiceManager.Resolve<ISettingsService>().Settings.EffectSettings;

                // Automatic alignment runs the depth effect programmatically. It initiates the
                // effect, previews it with the configured amount cast to double, then commits it
                // through ApplyCommand, so the loaded image already holds one history entry beyond
                // the original.
                if (settings.PerformImageAlign)
                {
                    DepthViewModel.InitiateDepthCommand.Execute(null);
                    DepthViewModel.ApplyCommand.Execute((double)settings.AlignAmount);
                    ApplyCommand.Execute(null);
                }

                // Redraws once, after any alignment, so the view shows the final state.
                _updateImageAction();

                // The analysis is optional and runs in the background. Its outcome arrives later
                // as a notification.
                if (ServiceManager.Resolve<ISettingsService>().Settings.AdvancedSettings.PerformAnalysis)
                {
                    PerformSharpnessAnalysis();
                }
            }
        }

        /// <summary>
        /// Updates the image effects history.
        /// </summary>
        public void UpdateImageEffectsHistory()
        {
            // A new list instance is built each time, so the binding sees a new reference. Later
            // changes inside the service stay invisible until this method runs again.
            AppliedEffectsHistory = new List<AppliedEffect>(_effectsHistoryService.ListAllAppliedEffects());
            RaisePropertyChanged(() => AppliedEffectsHistory);

            // The first entry is the unedited image, so a count of 1 gives false and a count of 3
            // gives true.
            ChangesWereMade = AppliedEffectsHistory.Count > 1;

            if(!ChangesWereMade)
            {
                // Without changes there is nothing to save or discard, so the view's navigation
                // controls are disabled. The null check covers the call made from Init before the
                // delegate is stored.
                _disableBtnsAction?.Invoke();
            }
        }

        /// <summary>
        /// Performs the sharpness analysis.
        /// </summary>
        public async void PerformSharpnessAnalysis()
        {
            // A worker that is still busy cannot be restarted, so any running analysis is asked to
            // stop. The method then polls every 10 ms until the worker is idle and starts a new
            // run. The method is async void, so callers return at the first await and cannot
            // observe when the run starts.
            _sharpAnalysis.CancelAsync();

            while (_sharpAnalysis.IsBusy)
                await Task.Delay(10);

            _sharpAnalysis.RunWorkerAsync();
        }

        /// <summary>
        /// Handles the sharpness analysis result.
        /// </summary>
        /// <param name="result">The result.</param>
        void HandleSharpnessAnalysisResult(SharpnessAnalysisResult result)
        {
            // A null result skips both notifications.
            if (result != null)
            {
                if (result.ImagesAreNotEqualySharp)
                {
                    // The message names whichever eye is blurred: the left eye when
                    // LeftImageIsBlured is set, otherwise the right eye.
                    string eye = result.LeftImageIsBlured ? Properties.Resources.ViewModel_EditorViewModel_Sharpness_Analysis_Left_Eye : Properties.Resources.ViewModel_EditorViewModel_Sharpness_Analysis_Right_Eye;

                    // The notification carries an action that opens the examine dialog, so the
                    // user can compare the eyes directly from the message.
                    ServiceManager.Resolve<INotificationService>().ShowNotificationWithAction(NotifierSource.EDITOR, string.Format(Properties.Resources.ViewModel_EditorViewModel_Sharpness_Analysis_Info, eye), () =>
                    {
                        ExamineCommand.Execute(null);
                    }, Properties.Resources.ViewModel_EditorViewModel_Sharpness_Analysis_Provide);
                }
                else
                {
                    ServiceManager.Resolve<INotificationService>().ShowNotification(NotifierSource.EDITOR, Properties.Resources.ViewModel_EditorViewModel_Sharpness_Analysis_Done);
                }
            }
        }

        /// <summary>
        /// Tells whether an effect has been started and not yet applied or undone.
        /// </summary>
        public bool EffectIsInitialized()
        {
            // True while the provider holds a current effect, meaning one has been started but not
            // yet applied or undone.
            return _effectsProviderService.CurrentEffect != null;
        }

        #region Commands
        /// <summary>
        /// Gets the command which opens the user to ExamineView
        /// </summary>
        public ICommand ExamineCommand
        {
            get
            {
                if (_examineCommand == null)
                {
                    // Like every command here, it is created on the first read of the property and
                    // cached afterwards.
                    _examineCommand = new RelayCommand(() =>
                      {
                          //fire redraw on showview
                          ServiceManager.Resolve<IAutoHideService>().ForceCursorRedraw = true;

                          // The examine dialog gets the history service's current image and is
                          // shown modally, so this command blocks until it closes.
                          var view = new ExamineView(ServiceManager.Resolve<IEffectsHistoryService>().GetCurrentImage());
                          view.ShowDialog();
                      }
                    );
                }
                return _examineCommand;
            }
        }

        /// <summary>
        /// This commands automatically invokes the action encapsulated in the _autoHidePopupsAction delegate.
        /// </summary>
        public ICommand AutoHidePopupsCommand
        {
            get
            {
                if (_autoHidePopupsCommand == null)
                {
                    // Wraps whatever _autoHidePopupsAction holds when this property is first read.
                    // Reassigning the field later does not reach the cached command.
                    _autoHidePopupsCommand = new RelayCommand(_autoHidePopupsAction);
                }
                return _autoHidePopupsCommand;
            }
        }

        /// <summary>
        /// Gets the command that swaps the right and left image.
        /// </summary>
        public ICommand SwapImagesCommand
        {
            get
            {
                if (_swapImgCommand == null)
                {
                    //double: MouseWheel Delta 
                    _swapImgCommand = new RelayCommand<double>(wheelDelta =>
                    {
                        // The wheel delta parameter is not used. The swap builds a new image with
                        // the same name and the right and left eyes exchanged.
                        StereoImage img = ServiceManager.Resolve<IEffectsHistoryService>().GetCurrentImage();
                        StereoImage swappedImg = new StereoImage(img.ImageName, img.RightImage, img.LeftImage);
                        // The swap goes through the provider like any other effect, with default
                        // swap settings.
                        _effectsProviderService.ApplyEffect(new SwapEffect(), swappedImg, new MPO_Editor.Model.Editor.Settings.SelectionEffects.SwapSettings());
                        // Refreshes the list after the swap so ChangesWereMade reflects it, then
                        // enables the buttons and redraws both eyes.
                        UpdateImageEffectsHistory();

                        enableBtns?.Invoke();
                        _hideExpandersAction();
                        _updateAAPImageAction(MPO_Editor.Model.Editor.Effects.FilterEffects.ApplyOptions.Both);
                    }
                    );
                }
                return _swapImgCommand;
            }
        }

        /// <summary>
        /// Gets the command to toggle the effects history window
        /// </summary>
        public ICommand ToggleEffectsHistoryCommand
        {
            get
            {
                if (_toggleEffectsHistoryCommand == null)
                {
                    _toggleEffectsHistoryCommand = new RelayCommand(() =>
                    {
                        // Flips the history panel and closes the effect panels, so the two never
                        // overlap.
                        ShowEffectsHistory = !_showEffectsHistory;
                        _hideExpandersAction();
                    }
                    );
                }
                return _toggleEffectsHistoryCommand;
            }
        }

        /// <summary>
        /// This command is invoked when a hotkey is pressed.
        /// </summary>
        public ICommand KeyPressedCommand
        {
            get
            {
                if (_keyPressedCommand == null)
                {
                    //object: keyeventargs
                    _keyPressedCommand = new RelayCommand<object>(_keyPressedAction);
                }
                return _keyPressedCommand;
            }
        }

        /// <summary>
        /// Gets called when navigating between images via mouse wheel.
        /// </summary>
        public ICommand NavigationCommand
        {
            get
            {
                if (_navigationCommand == null)
                {
                    //EventArgs: mouse wheel delta 
                    _navigationCommand = new RelayCommand<EventArgs>(e =>
                    {
                        // Navigation is ignored while an effect runs. A positive delta, such as
                        // 120 for wheel up, goes to the previous image; zero or a negative delta,
                        // such as -120, goes to the next one. The argument must be
                        // MouseWheelEventArgs or the cast throws.
                        if (!EffectInProgress)
                        {
                            if (((MouseWheelEventArgs)e).Delta > 0)
                            {
                                PreviousImageCommand.Execute(null);
                            }
                            else
                            {
                                NextImageCommand.Execute(null);
                            }
                        }
                    }
                    );
                }
                return _navigationCommand;
            }
        }

        /// <summary>
        /// Gets the command that displays the next image in the opened file location
        /// </summary>
        public ICommand NextImageCommand
        {
            get
            {
                if (_nextImageCommand == null)
                {
                    _nextImageCommand = new RelayCommand(() =>
                    {
                        // Unsaved changes are handled before leaving. With autosave on, the image
                        // is saved without asking. Otherwise No continues without saving, Yes
                        // opens the save dialog and continues whatever that dialog returns, and
                        // Cancel stays on this image.
                        if (ChangesWereMade)
                        {
                            if (_effectsHistoryService.GetCurrentImage() != null)
                            {
                                if (ServiceManager.Resolve<ISettingsService>().Settings.AdvancedSettings.EnableAutosave)
                                {
                                    SaveAlerter.SaveImg(_effectsHistoryService.GetCurrentImage());
                                }
                                else
                                {
                                    var result = ServiceManager.Resolve<IAlerterService>().ShowSaveAlert(_effectsHistoryService.GetCurrentImage(), Properties.Resources.ViewModel_Alert_Save_NoChanged_Msg, Properties.Resources.ViewModel_Alert_Save_NoChanged_Caption);

                                    switch (result)
                                    {
                                        case MessageBoxResult.No:
                                            break;
                                        case MessageBoxResult.Yes:
                                            new SaveFileDialog(_effectsHistoryService.GetCurrentImage()).ShowDialog();
                         
                                            break;
                                        case MessageBoxResult.Cancel:
                                            return;
                                    }
                                }
                            }
                        }

                        // Panels are closed before the image changes, so they do not show controls
                        // for the old file.
                        _hideExpandersAction();
                        _hideEffectsHistoryAction();

                        // The neighbour is looked up from the current image's name, so this must
                        // happen before InitializeImage replaces the history. When there is no
                        // next file, the result is null and the editor stays where it is.
                        StereoImage temp = GenericIO.GetNextPicture(_path, _effectsHistoryService.GetCurrentImage().ImageName, true, 1);

                        InitializeImage(temp);
                    }
                    );
                }
                return _nextImageCommand;
            }
        }

        /// <summary>
        /// Gets the command that displays the previous image in the opened file location.
        /// </summary>
        public ICommand PreviousImageCommand
        {
            get
            {
                if (_previousImageCommand == null)
                {
                    _previousImageCommand = new RelayCommand(() =>
                    {
                        // Follows the same save-prompt rules as NextImageCommand. Cancel returns
                        // before any panel is hidden.
                        if (ChangesWereMade)
                        {
                            if (_effectsHistoryService.GetCurrentImage() != null)
                            {
                                if (ServiceManager.Resolve<ISettingsService>().Settings.AdvancedSettings.EnableAutosave)
                                {
                                    SaveAlerter.SaveImg(_effectsHistoryService.GetCurrentImage());
                                }
                                else
                                {
                                    var result = ServiceManager.Resolve<IAlerterService>().ShowSaveAlert(_effectsHistoryService.GetCurrentImage(), Properties.Resources.ViewModel_Alert_Save_NoChanged_Msg, Properties.Resources.ViewModel_Alert_Save_NoChanged_Caption);

                                    switch (result)
                                    {
                                        case MessageBoxResult.No:
                                            break;
                                        case MessageBoxResult.Yes:
                                            new SaveFileDialog(_effectsHistoryService.GetCurrentImage()).ShowDialog();

                                            break;
                                        case MessageBoxResult.Cancel:
                                            return;
                                    }
                                }
                            }
                        }

                        _hideEffectsHistoryAction();
                        _hideExpandersAction();

                        // Mirrors the next-image lookup. A null result leaves the current image in
                        // place.
                        StereoImage temp = GenericIO.GetPreviousPicture(_path, _effectsHistoryService.GetCurrentImage().ImageName, true);

                        InitializeImage(temp);
                    }
                    );
                }
                return _previousImageCommand;
            }
        }

        /// <summary>
        /// Gets the command that launches the favorite effect.
        /// </summary>
        public ICommand LaunchFavoriteEffectCommand
        {
            get
            {
                if (_launchFavoriteEffectCommand == null)
                {
                    _launchFavoriteEffectCommand = new RelayCommand(() =>
                    {
                        // The setting is read on every execution, so changing the favorite takes
                        // effect immediately. Each case needs its child ViewModel to be
                        // initialized. An effect name with no case does nothing.
                        switch (ServiceManager.Resolve<ISettingsService>().Settings.EffectSettings.SelectedFavoriteEffect)
                        {
                            case EffectName.Brightness:
                                BrightnessViewModel.InitiateBrightnessAdjusterCommand.Execute(null);
                                break;
                            case EffectName.Contrast:
                                ContrastViewModel.InitiateContrastEffectCommand.Execute(null);
                                break;
                            case EffectName.Exposure:
                                ExposureViewModel.InitiateExposureEffectCommand.Execute(null);
                                break;
                            case EffectName.FillLight:
                                FillLightViewModel.InitiateFillLightEffectCommand.Execute(null);
                                break;
                            case EffectName.Saturation:
                                SaturationViewModel.InitiateSaturationEffectCommand.Execute(null);
                                break;
                            case EffectName.Vibrance:
                                VibranceViewModel.InitiateVibranceEffectCommand.Execute(null);
                                break;
                            case EffectName.Gamma:
                                GammaViewModel.InitiateGammaEffectCommand.Execute(null);
                                break;
                            case EffectName.ColorAdjustment:
                                RGBYViewModel.InitiateRGBYEffectCommand.Execute(null);
                                break;
                            case EffectName.Crop:
                                CropViewModel.InitiateCropCommand.Execute(null);
                                break;
                            case EffectName.SmartCrop:
                                SmartCropViewModel.InitiateSmartCropCommand.Execute(null);
                                break;
                            case EffectName.Rotation:
                                RotateViewModel.InitiateRotateEffectCommand.Execute(null);
                                break;
                            case EffectName.NoiseCancelation:
                                NoiseCancelationViewModel.InitiateNoiseCancelationEffectCommand.Execute(null);
                                break;
                            case EffectName.Sharpness:
                                SharpenViewModel.InitiateSharpenEffectCommand.Execute(null);
                                break;
                            case EffectName.Deblur:
                                DeblurViewModel.InitiateDeblurEffectCommand.Execute(null);
                                break;
                            case EffectName.Depth:
                                DepthViewModel.InitiateDepthCommand.Execute(null);
                                break;
                            case EffectName.Vertical_Fix:
                                VerticalParalaxFixViewModel.InitiateVerticalParalaxFixCommand.Execute(null);
                                break;
                        }
                    }
                    );
                }
                return _launchFavoriteEffectCommand;
            }
        }

        /// <summary>
        /// Gets the command that launches the repair effect.
        /// </summary>
        public ICommand LaunchRepairToolsCommand
        {
            get
            {
                if (_launchRepairToolsCommand == null)
                {
                    _launchRepairToolsCommand = new RelayCommand(() =>
                    {
                        // The repair effect works on the smart crop child. Afterwards the history
                        // list is refreshed and the image redrawn, so any change it made shows up.
                        new MPO_Editor.Model.Editor.Effects.RepairEffects.RepairEffect(SmartCropViewModel).SelectWorkArea();
                        UpdateImageEffectsHistory();
                        _updateImageAction();

                        enableBtns?.Invoke();
                        _hideExpandersAction();
                    }
                    );
                }
                return _launchRepairToolsCommand;
            }
        }

        /// <summary>
        /// Gets the command that resets all changes.
        /// </summary>
        public ICommand DiscardChangesCommand
        {
            get
            {
                if (_discardCommand == null)
                {
                    _discardCommand = new RelayCommand(() =>
                    {
                        _hideExpandersAction();

                        // Any running preview is dropped before the history is touched, so it
                        // cannot be re-applied on top of the reverted image.
                        _effectsProviderService.DeactivateCurrentEffect();

                        // Index 0 is the unedited image, so this reverts every applied effect. The
                        // refresh that follows then clears ChangesWereMade and disables the
                        // buttons.
                        _effectsHistoryService.RevertChangesToEffect(0);

                        UpdateImageEffectsHistory();

                        // Both eyes are redrawn and the histogram rebuilt from the reverted image.
                        _updateAAPImageAction(MPO_Editor.Model.Editor.Effects.FilterEffects.ApplyOptions.Both);
                        _createHistogramAction();
                    }
                    );
                }
                return _discardCommand;
            }
        }

        /// <summary>
        /// Gets the command that saves the current image as.
        /// </summary>
        public ICommand SaveImageAsCommand
        {
            get
            {
                if (_saveImageAsCommand == null)
                {
                    _saveImageAsCommand = new RelayCommand(() =>
                    {
                        // Does nothing when there is no image or when nothing has changed since
                        // loading.
                        if (_effectsHistoryService.GetCurrentImage() != null)
                        {
                            if (ChangesWereMade)
                            {
                                _hideExpandersAction();

                                // A deep copy of the original image is taken before the dialog
                                // opens. After a successful save the editor reloads this copy with
                                // a fresh history.
                                StereoImage temp = _effectsHistoryService.GetOriginalImage().DeepClone();

                                bool? saved = new SaveFileDialog(_effectsHistoryService.GetCurrentImage()).ShowDialog();

                                // A null or false dialog result means no save happened, so the
                                // flags and history stay as they are.
                                if (saved != null && (bool)saved)
                                {
                                    // The flag is cleared first so the reload does not treat the
                                    // saved edits as pending.
                                    ChangesWereMade = false;
                                    _disableBtnsAction();
                                    InitializeImage(temp);
                                }
                            }
                        }
                    }
                    );
                }
                return _saveImageAsCommand;
            }
        }

        /// <summary>
        /// Gets the command that deletes the current image upon confirmation.
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                if (_deleteImgCommand == null)
                {
                    _deleteImgCommand = new RelayCommand(() =>
                    {
                        // The image name doubles as the file path that is checked and deleted
                        // below.
                        string tempPath = _effectsHistoryService.GetCurrentImage().ImageName;

                        // Defaults to Yes, so deletion proceeds without a prompt unless the
                        // ConfirmDeletion setting is on.
                        MessageBoxResult deletionConfirmation = MessageBoxResult.Yes;

                        if (ServiceManager.Resolve<ISettingsService>().Settings.AdvancedSettings.ConfirmDeletion)
                        {
                            deletionConfirmation = ServiceManager.Resolve<IAlerterService>().ShowAlert(string.Format(Properties.Resources.ViewModel_Alert_Delete_Msg, tempPath), Properties.Resources.ViewModel_Alert_Delete_Caption, MessageBoxButton.YesNo, false, _effectsHistoryService.GetCurrentImage());
                        }
                        if (deletionConfirmation.Equals(MessageBoxResult.Yes))
                        {
                            // Nothing happens when the file no longer exists on disk.
                            if (File.Exists(tempPath))
                            {
                                _hideExpandersAction();

                                // The content provider is told about the removal before the file
                                // goes, so lists built from it can drop the entry.
                                AdjustedContentProvider.Instance.AddItem(tempPath, Operation.Remove);

                                // A neighbour must be found before the file is deleted, because
                                // the lookup starts from the current name. The next file is tried
                                // first, then the previous one.
                                StereoImage temp = GenericIO.GetNextPicture(_path, _effectsHistoryService.GetCurrentImage().ImageName, true, 1);

                                if (temp != null)
                                {
                                    // Deletes only after a neighbour has been found, then loads
                                    // that neighbour.
                                    File.Delete(tempPath);

                                    InitializeImage(temp);
                                }
                                else
                                {
                                    temp = GenericIO.GetPreviousPicture(_path, _effectsHistoryService.GetCurrentImage().ImageName, true);

                                    if (temp != null)
                                    {
                                        File.Delete(tempPath);

                                        InitializeImage(temp);
                                    }
                                    else
                                    {
                                        // With no file left to show, the image is deleted and the
                                        // editor closes. CloseCommand still shows its save prompt
                                        // when ChangesWereMade is set.
                                        File.Delete(tempPath);
                                        CloseCommand.Execute(null);
                                    }
                                }
                            }
                        }
                    }
                    );
                }
                return _deleteImgCommand;
            }
        }

        /// <summary>
        /// Gets the command that reverts to the original image.
        /// </summary>
        public ICommand ResetCommand
        {
            get
            {
                if (_resetCommand == null)
                {
                    _resetCommand = new RelayCommand(() =>
                    {
                        // Reset applies only while an effect is current; otherwise the command
                        // does nothing at all.
                        if (_effectsProviderService.CurrentEffect != null)
                        {
                            CurrentProgress = 0;

                            // Filter effects stop their processing and then reset their controls.
                            // Crop only cancels its selection. Smart crop, rotation, depth and
                            // vertical fix only reset.
                            switch (_effectsProviderService.CurrentEffect.EffectName)
                            {
                                case EffectName.Brightness:
                                    BrightnessViewModel.CancelImageProcessing();
                                    BrightnessViewModel.ResetEffect();
                                    break;
                                case EffectName.ColorAdjustment:
                                    RGBYViewModel.CancelImageProcessing();
                                    RGBYViewModel.ResetEffect();
                                    break;
                                case EffectName.Contrast:
                                    ContrastViewModel.CancelImageProcessing();
                                    ContrastViewModel.ResetEffect();
                                    break;
                                case EffectName.Gamma:
                                    GammaViewModel.CancelImageProcessing();
                                    GammaViewModel.ResetEffect();
                                    break;
                                case EffectName.Exposure:
                                    ExposureViewModel.CancelImageProcessing();
                                    ExposureViewModel.ResetEffect();
                                    break;
                                case EffectName.FillLight:
                                    FillLightViewModel.CancelImageProcessing();
                                    FillLightViewModel.ResetEffect();
                                    break;
                                case EffectName.Saturation:
                                    SaturationViewModel.CancelImageProcessing();
                                    SaturationViewModel.ResetEffect();
                                    break;
                                case EffectName.Vibrance:
                                    VibranceViewModel.CancelImageProcessing();
                                    VibranceViewModel.ResetEffect();
                                    break;
                                case EffectName.Crop:
                                    CropViewModel.CancelCropSelection();
                                    break;
                                case EffectName.SmartCrop:
                                    SmartCropViewModel.ResetEffect();
                                    break;
                                case EffectName.Rotation:
                                    RotateViewModel.ResetEffect();
                                    break;
                                case EffectName.Sharpness:
                                    SharpenViewModel.CancelImageProcessing();
                                    SharpenViewModel.ResetEffect();
                                    break;
                                case EffectName.Deblur:
                                    DeblurViewModel.CancelImageProcessing();
                                    DeblurViewModel.ResetEffect();
                                    break;
                                case EffectName.NoiseCancelation:
                                    NoiseCancelationViewModel.CancelImageProcessing();
                                    NoiseCancelationViewModel.ResetEffect();
                                    break;
                                case EffectName.Depth:
                                    DepthViewModel.ResetEffect();
                                    break;
                                case EffectName.Vertical_Fix:
                                    VerticalParalaxFixViewModel.ResetEffect();
                                    break;
                            }

                            // The history service drops the pending result of the effect. The
                            // provider's current effect is not deactivated here, so the effect
                            // stays open for new adjustments.
                            _effectsHistoryService.RevertCurrentEffect();

                            _updateImageAction();
                            _createHistogramAction();
                        }
                    }
                    );
                }
                return _resetCommand;
            }
        }

        /// <summary>
        /// Gets the command that cancels the current effect.
        /// </summary>
        public ICommand UndoCommand
        {
            get
            {
                if (_undoCommand == null)
                {
                    // Cancels background processing for the filter effects and unchecks the
                    // rotation grid lines. Crop, smart crop, depth and vertical fix have no case
                    // and are only deactivated.
                    _undoCommand = new RelayCommand(() =>
                    {
                        if (_effectsProviderService.CurrentEffect != null)
                        {
                            CurrentProgress = 0;

                            switch (_effectsProviderService.CurrentEffect.EffectName)
                            {
                                case EffectName.Brightness:
                                    BrightnessViewModel.CancelImageProcessing();
                                    break;
                                case EffectName.ColorAdjustment:
                                    RGBYViewModel.CancelImageProcessing();
                                    break;
                                case EffectName.Contrast:
                                    ContrastViewModel.CancelImageProcessing();
                                    break;
                                case EffectName.Gamma:
                                    GammaViewModel.CancelImageProcessing();
                                    break;
                                case EffectName.Exposure:
                                    ExposureViewModel.CancelImageProcessing();
                                    break;
                                case EffectName.FillLight:
                                    FillLightViewModel.CancelImageProcessing();
                                    break;
                                case EffectName.Saturation:
                                    SaturationViewModel.CancelImageProcessing();
                                    break;
                                case EffectName.Vibrance:
                                    VibranceViewModel.CancelImageProcessing();
                                    break;
                                case EffectName.Sharpness:
                                    SharpenViewModel.CancelImageProcessing();
                                    break;
                                case EffectName.Deblur:
                                    DeblurViewModel.CancelImageProcessing();
                                    break;
                                case EffectName.Rotation:
                                    RotateViewModel.UncheckHelperGridLinesAction();
                                    break;
                                case EffectName.NoiseCancelation:
                                    NoiseCancelationViewModel.CancelImageProcessing();
                                    break;
                            }
                        }

                        // Runs even when no effect is current, so Undo always clears the provider
                        // state, redraws both eyes and closes the panels.
                        _effectsProviderService.DeactivateCurrentEffect();
                        _updateAAPImageAction(MPO_Editor.Model.Editor.Effects.FilterEffects.ApplyOptions.Both);
                        _createHistogramAction();

                        _hideExpandersAction();
                    }
                    );
                }
                return _undoCommand;
            }
        }

        /// <summary>
        /// Gets the command that applies the changes.
        /// </summary>
        public ICommand ApplyCommand
        {
            get
            {
                if (_applyCommand == null)
                {
                    _applyCommand = new RelayCommand(() =>
                    {
                        // The commit steps run only while an effect is current. Deactivation,
                        // redraw and hiding of the panels below run in every case.
                        if (_effectsProviderService.CurrentEffect != null)
                        {
                            // The progress indicator is reset before commit, ahead of the next
                            // effect's reports.
                            CurrentProgress = 0;

                            // Background processing of the filter effects is cancelled before the
                            // commit. Effects without a case here are committed as they are.
                            switch (_effectsProviderService.CurrentEffect.EffectName)
                            {
                                case EffectName.Brightness:
                                    BrightnessViewModel.CancelImageProcessing();
                                    break;
                                case EffectName.ColorAdjustment:
                                    RGBYViewModel.CancelImageProcessing();
                                    break;
                                case EffectName.Contrast:
                                    ContrastViewModel.CancelImageProcessing();
                                    break;
                                case EffectName.Gamma:
                                    GammaViewModel.CancelImageProcessing();
                                    break;
                                case EffectName.Exposure:
                                    ExposureViewModel.CancelImageProcessing();
                                    break;
                                case EffectName.FillLight:
                                    FillLightViewModel.CancelImageProcessing();
                                    break;
                                case EffectName.Saturation:
                                    SaturationViewModel.CancelImageProcessing();
                                    break;
                                case EffectName.Vibrance:
                                    VibranceViewModel.CancelImageProcessing();
                                    break;
                                case EffectName.Sharpness:
                                    SharpenViewModel.CancelImageProcessing();
                                    break;
                                case EffectName.Deblur:
                                    DeblurViewModel.CancelImageProcessing();
                                    break;
                                case EffectName.NoiseCancelation:
                                    NoiseCancelationViewModel.CancelImageProcessing();
                                    break;
                                case EffectName.Crop:
                                    // The selection is cut out now and becomes the pending result.
                                    CropViewModel.ApplyCrop();
                                    break;
                            }

                            // The pending result goes into the history before deactivation drops
                            // it. A crop without a selection has no image to keep.
                            if (_effectsHistoryService.AppliedEffect != null && _effectsHistoryService.AppliedEffect.AlteredMpoImage != null)
                            {
                                // Adds the pending result as a new history entry and enables the
                                // buttons. The bound history list is not rebuilt here;
                                // UpdateImageEffectsHistory does that.
                                _effectsHistoryService.AddEffect();
                                enableBtns?.Invoke();
                            }
                        }

                        // Both eyes are redrawn, since a one-eye preview showed one eye in both.
                        // InitializeImage uses this command to finish automatic alignment.
                        _effectsProviderService.DeactivateCurrentEffect();
                        // Uses the plain redraw, unlike Undo, then rebuilds the histogram and
                        // closes the panels.
                        _updateImageAction();
                        _createHistogramAction();

                        _hideExpandersAction();
                    }
                    );
                }
                return _applyCommand;
            }
        }

        /// <summary>
        /// Gets the command that displays the selected effect of the history.
        /// </summary>
        public ICommand DisplayHistoryEffectCommand
        {
            get
            {
                if (_displayEffectHistoryCommand == null)
                {
                    _displayEffectHistoryCommand = new RelayCommand<AppliedEffect>(he =>
                    {
                        // Only shows a history state; it does not revert or change the list. A
                        // null selection does nothing.
                        if (he != null)
                        {
                            // The highest valid index. For example, three entries give 2 here.
                            int size = _effectsHistoryService.ListAllAppliedEffects().Count - 1;

                            int index = _effectsHistoryService.ListAllAppliedEffects().IndexOf(he);

                            // With only the unedited entry in the list, selecting it changes
                            // nothing.
                            if (index == 0 && size == 0)
                            {
                                //dont revert to original if its the only applied effect
                                return;
                            }

                            if (index == size)
                            {
                                // A null AppliedEffect makes the latest state the one displayed,
                                // and the history service sets CurrentlyDisplayedEffectIndex back to it.
                                _effectsHistoryService.AppliedEffect = null;
                            }
                            else
                            {
                                // An earlier entry is shown by making it the applied effect and
                                // recording its index. For example, selecting index 1 of three
                                // entries displays that state while entry 2 stays in the history.
                                _effectsHistoryService.AppliedEffect = he;
                                _effectsHistoryService.CurrentlyDisplayedEffectIndex = index;
                            }

                            // Redraws and rebuilds the histogram for whichever state is now
                            // displayed.
                            _updateImageAction();
                            _createHistogramAction();
                        }
                    }
                    );
                }
                return _displayEffectHistoryCommand;
            }
        }

        /// <summary>
        /// Gets the command that toggles the histogram.
        /// </summary>
        public ICommand ToggleHistogramCommand
        {
            get
            {
                if (_toggleHistoCommand == null)
                {
                    _toggleHistoCommand = new RelayCommand(() =>
                    {
                        // Builds a synthetic key press of H with timestamp 0 and sends it to the
                        // view's key handler, so the button and the hotkey share one code path. It
                        // needs Init to have stored the key handler.
                        _keyPressedAction(new KeyEventArgs(Keyboard.PrimaryDevice, Keyboard.PrimaryDevice.ActiveSource, 0, Key.H));
                    }
                    );
                }
                return _toggleHistoCommand;
            }
        }

        /// <summary>
        /// Gets the command that reverts to the selected effect within the history
        /// </summary>
        public ICommand RevertToEffectCommand
        {
            get
            {
                if (_revToEffectCommand == null)
                {
                    //object: AppliedEffect object
                    _revToEffectCommand = new RelayCommand<object>(i =>
                    {
                        // Reverts only when something was selected and the history holds more than
                        // the unedited entry. The argument must be an AppliedEffect or the cast
                        // throws.
                        if (i != null)
                        {
                            if (_effectsHistoryService.ListAllAppliedEffects().Count > 1)
                            {
                                // The position of the selected entry in the service's list is the
                                // index passed to the revert.
                                _effectsHistoryService.RevertChangesToEffect(_effectsHistoryService.ListAllAppliedEffects().IndexOf((AppliedEffect)i));

                                // The list, the change flag and the buttons are refreshed before
                                // redrawing, so the view matches the reverted history.
                                UpdateImageEffectsHistory();

                                _updateImageAction();
                                _createHistogramAction();
                            }
                        }
                    }
                    );
                }
                return _revToEffectCommand;
            }
        }

        /// <summary>
        /// Gets the command that closes the this view and navigates back to the browser.
        /// </summary>
        public ICommand CloseCommand
        {
            get
            {
                if (_closeCommand == null)
                {
                    _closeCommand = new RelayCommand(() =>
                    {
                        // Unlike navigation, closing never autosaves; changes are always prompted
                        // for. Cancel aborts the close, and No or Yes both continue.
                        if (ChangesWereMade)
                        {
                            if (_effectsHistoryService.GetCurrentImage() != null)
                            {
                                var result = ServiceManager.Resolve<IAlerterService>().ShowSaveAlert(_effectsHistoryService.GetCurrentImage(), Properties.Resources.ViewModel_Alert_Save_NoChanged_Msg, Properties.Resources.ViewModel_Alert_Save_NoChanged_Caption);

                                switch (result)
                                {
                                    case MessageBoxResult.No:
                                        break;
                                    case MessageBoxResult.Yes:
                                        new SaveFileDialog(_effectsHistoryService.GetCurrentImage()).ShowDialog();

                                        break;
                                    case MessageBoxResult.Cancel:
                                        return;
                                }
                            }
                        }

                        // Records the current image's name so the content service knows the last
                        // edited file. The current image must not be null here.
                        ServiceManager.Resolve<IContentService>().UpdateLastEditedFilePath(_effectsHistoryService.GetCurrentImage().ImageName);

                        // Detaches the worker handlers, so an analysis still running when the
                        // editor closes completes without calling TaskFinished.
                        _sharpAnalysis.DoWork -= TaskToDo;
                        _sharpAnalysis.RunWorkerCompleted -= TaskFinished;

                        // Hands control back to the base ViewModel to leave the editor view.
                        OnClosingView();
                    });

                }
                return _closeCommand;
            }
        }

        /// <summary>
        /// Gets the command that display the OverviewReferenceText.
        /// </summary>
        public ICommand ShowOverviewReferenceCommand
        {
            get
            {
                if (_showOverviewReferenceCommand == null)
                {
                    _showOverviewReferenceCommand = new RelayCommand(() =>
                        {
                            // Opens the editor section of the reference dialog modally, at a fixed
                            // index.
                            new ReferenceView(ReferenceSection.Editor, 0).ShowDialog();
                        }
                    );
                }
                return _showOverviewReferenceCommand;
            }
        }

        /// <summary>
        /// Gets the command that display the EffectApplicationReferenceText.
        /// </summary>
        public ICommand ShowEffectApplicationReferenceCommand
        {
            get
            {
                if (_showEffectApplicationReferenceCommand == null)
                {
                    _showEffectApplicationReferenceCommand = new RelayCommand(() =>
                        {
                            // Opens the editor reference dialog modally at another fixed index.
                            new ReferenceView(ReferenceSection.Editor, 1).ShowDialog();
                        }
                    );
                }
                return _showEffectApplicationReferenceCommand;
            }
        }

        /// <summary>
        /// Gets the command that display the BrightnessEqReferenceText.
        /// </summary>
        public ICommand ShowBrightnessEQReferenceCommand
        {
            get
            {
                if (_showBrightnessEQReferenceCommand == null)
                {
                    _showBrightnessEQReferenceCommand = new RelayCommand(() =>
                        {
                            // Opens the editor reference dialog modally at a third fixed index.
                            new ReferenceView(ReferenceSection.Editor, 3).ShowDialog();
                        }
                    );
                }
                return _showBrightnessEQReferenceCommand;
            }
        }
        #endregion

        /// <summary>
        /// Ignores any event data that is not ProgressUpdatedArgs.
        /// </summary>
        private void OnProgressUpdated(object sender, EventArgs e)
        {
            if (e as ProgressUpdatedArgs != null)
            {
                ProgressUpdatedArgs args = e as ProgressUpdatedArgs;

                // Copies the reported progress. The private setter raises the change only when the
                // value differs.
                CurrentProgress = args.Progress;

                // The apply button follows the task state: it is shown once the effect has
                // finished computing and hidden while it runs. Through the setter, this also
                // refreshes ShowEffectsReference.
                if (args.TaskHasCompleted)
                    ShowApplyBtn = true;
                else
                    ShowApplyBtn = false;
            }
        }
    }
}
