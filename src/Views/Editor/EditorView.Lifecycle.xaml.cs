/*
 * Builds the stereo editor window and connects it to its view model and application services. The
 * constructor first creates the view model and hands it callbacks into this view. Then it loads
 * the XAML, applies settings, screen size and cursor choices, and registers with the auto-hide
 * service. Each effect has a primary and a second selector control; a change on either one is
 * mirrored to both, passed to that effect's view model and followed by a preview refresh. Mouse,
 * key and wheel input goes to view model commands.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MPO_Editor.Model.Editor.Effects.FilterEffects;
using MPO_Editor.Model.StereoImages;
using MPO_Editor.Services.AutoHide;
using MPO_Editor.Services.Notification;
using MPO_Editor.Services.Paralax;
using MPO_Editor.Services.ServiceManager;
using MPO_Editor.Services.Settings;
using MPO_Editor.Services.StereoCursor;
using MPO_Editor.Utils.UserControls;
using MPO_Editor.ViewModels.Editor;

namespace MPO_Editor.Views.Editor
{
    /// <summary>
    /// Interaction logic for EditorView.xaml
    /// </summary>
    public partial class EditorView
    {
        #region Fields


        /// <summary>
        /// Fixed per-instance brushes: yellow is RGB (255, 230, 0), white is (255, 255, 255) and
        /// light gray is (192, 192, 192).
        /// </summary>
        private readonly System.Windows.Media.SolidColorBrush YellowBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 230, 0));
        private readonly System.Windows.Media.SolidColorBrush WhiteBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 255, 255));
        private readonly System.Windows.Media.SolidColorBrush GrayBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(192, 192, 192));
        #endregion

        #region Constructors

        #region Lifecycle

        /// <summary>
        /// The order of steps matters: callbacks and DataContext are set before the XAML is loaded,
        /// and every step that touches a named control or a XAML resource comes after
        /// InitializeComponent.
        /// </summary>
        public EditorView(StereoImage image, string path)
        {
            // The view model gets method groups from this view, so it can refresh previews, move
            // the cursor or collapse panels without holding the controls itself.
            viewModel = new EditorViewModel();
            viewModel.Init(image, path,
                RefreshEffectPreview,
                RefreshIndividualPreviews,
                OnPreviewKeyDown,
                UpdateHistogramVisibility,
                GetMousePosition,
                SetCursorPosition,
                ApplyDefaultContentTemplates,
                ApplyContentTemplatesIfUnchanged,
                CollapseAllExpanders,
                CollapseEffectsHistory,
                CollapseExpandersNotHovered);
            // Closing goes through CloseEditor, so the auto-hide registration is removed before
            // the window closes.
            viewModel.CloseView += (sender, args) => CloseEditor();
            // With DataContext set before InitializeComponent, bindings in the loaded XAML find
            // the view model as soon as they are created.
            DataContext = viewModel;

            // This only creates delegates from this view's methods, so it is safe to run before
            // the named controls exist.
            InitViewModels();

            // Creates the named elements and loads the Resources dictionary; HistogramButton,
            // RootGrid, the selectors and the cursor resources are all null or missing before this
            // call.
            InitializeComponent();

            // When the histogram setting is on, both histogram buttons switch to the IterateTmpl2
            // template; otherwise they keep the template given in the XAML.
            if (ServiceManager.Resolve<ISettingsService>().Settings.EnviromentSettings.ShowHistogram)
            {
                HistogramButton.ContentTemplate = (DataTemplate)Resources["IterateTmpl2"];
                HistogramSecondButton.ContentTemplate = (DataTemplate)Resources["IterateTmpl2"];
            }

            // RootGrid is passed by ref, so the parallax service may change the field itself, not
            // just the grid it points to.
            ServiceManager.Resolve<IParalaxService>().AdjustWindowParalax(ref RootGrid, 5, 6);

            ConfigureSelectors();

            // Attaches editor-sourced notifications to the root grid, also passed by ref.
            ServiceManager.Resolve<INotificationService>().InitNotifiers(NotifierSource.EDITOR, ref RootGrid, 3);

            // Sizes the root grid to the primary screen, so positions taken relative to it by
            // GetMousePosition are in the same range as screen pixels on that monitor.
            RootGrid.Width = SystemParameters.PrimaryScreenWidth;
            RootGrid.Height = SystemParameters.PrimaryScreenHeight;

            // Runs after the controls exist, because the view model may call back into the view
            // while it loads the image.
            viewModel.InitializeImage(image);

            // Chooses the pointer by the system cursor width: above 32 pixels it uses
            // EditorCursorVeryBig, and at 32 or below it uses EditorCursorVeryBig_1. Both cursors
            // are read from the Cursor property of FrameworkElement resources.
            if (SystemParameters.CursorWidth > 32)
                Cursor = ((FrameworkElement)Resources["EditorCursorVeryBig"]).Cursor;
            else
                Cursor = ((FrameworkElement)Resources["EditorCursorVeryBig_1"]).Cursor;

            // The drawn stereo cursor starts as the arrow image. SetCursorPosition then moves it.
            cursorImage.Source = StereoCursorService.ArrowCursor;

            var autoHideService = ServiceManager.Resolve<IAutoHideService>();

            // Registers the options and summary grids under ViewType.Editor, the same key that
            // CloseEditor unregisters.
            autoHideService.Register(new GridPair(ViewType.Editor, ref OptionsGrid, ref SummaryGrid));

            // The handler is kept in a local so the exact delegate that was added can be removed
            // on Closed. Until then the service holds a reference to this window through it.
            EventHandler onHide = CreateCursorHideHandler(autoHideService);
            autoHideService.Hide += onHide;
            Closed += (sender, args) => autoHideService.Hide -= onHide;
        }

        /// <summary>
        /// Unregisters from auto-hide before closing, so the service no longer manages this view's
        /// grids once the window is gone.
        /// </summary>
        private void CloseEditor()
        {
            ServiceManager.Resolve<IAutoHideService>().UnRegister(ViewType.Editor);
            Close();
        }

        #endregion

        #endregion

        #region Event Handlers

        /// <summary>
        /// Both steppers run from -5 to 5 in steps of 0.1 and show "LEFT: " before the value and "
        /// RIGHT: " after it. Each effect's primary and second selector are given the same handler,
        /// so a change on either goes through one path.
        /// </summary>
        private void ConfigureSelectors()
        {
            FirstStepper.Change = 0.1;
            FirstStepper.MaxValue = 5;
            FirstStepper.MinValue = -5;
            FirstStepper.Prefix = "LEFT: ";
            FirstStepper.Suffix = " RIGHT: ";
            SecondStepper.Change = 0.1;
            SecondStepper.MaxValue = 5;
            SecondStepper.MinValue = -5;
            SecondStepper.Prefix = "LEFT: ";
            SecondStepper.Suffix = " RIGHT: ";

            SharpnessSelector.OnApplyOptionsChanged += SharpnessSelector_OnApplyOptionsChanged;
            SharpnessSecondSelector.OnApplyOptionsChanged += SharpnessSelector_OnApplyOptionsChanged;
            DeblurSelector.OnApplyOptionsChanged += DeblurSelector_OnApplyOptionsChanged;
            DeblurSecondSelector.OnApplyOptionsChanged += DeblurSelector_OnApplyOptionsChanged;

            NoiseCancelationSelector.OnApplyOptionsChanged += NoiseCancelationSelector_OnApplyOptionsChanged;
            NoiseCancelationSecondSelector.OnApplyOptionsChanged += NoiseCancelationSelector_OnApplyOptionsChanged;
            RotationSelector.OnApplyOptionsChanged += RotationSelector_OnApplyOptionsChanged;
            RotationSecondSelector.OnApplyOptionsChanged += RotationSelector_OnApplyOptionsChanged;
            BrightnessSelector.OnApplyOptionsChanged += BrightnessSelector_OnApplyOptionsChanged;
            BrightnessSecondarySelector.OnApplyOptionsChanged += BrightnessSelector_OnApplyOptionsChanged;
            ContrastSelector.OnApplyOptionsChanged += ContrastSelector_OnApplyOptionsChanged;
            ContrastSecondSelector.OnApplyOptionsChanged += ContrastSelector_OnApplyOptionsChanged;
            ExposureSelector.OnApplyOptionsChanged += ExposureSelector_OnApplyOptionsChanged;
            ExposureSecondSelector.OnApplyOptionsChanged += ExposureSelector_OnApplyOptionsChanged;
            SaturationSelector.OnApplyOptionsChanged += SaturationSelector_OnApplyOptionsChanged;
            SaturationSecondSelector.OnApplyOptionsChanged += SaturationSelector_OnApplyOptionsChanged;
            VibranceSelector.OnApplyOptionsChanged += VibranceSelector_OnApplyOptionsChanged;
            VibranceSecondSelector.OnApplyOptionsChanged += VibranceSelector_OnApplyOptionsChanged;
            FillLightSelector.OnApplyOptionsChanged += FillLightSelector_OnApplyOptionsChanged;
            FillLightSecondSelector.OnApplyOptionsChanged += FillLightSelector_OnApplyOptionsChanged;
            GammaSelector.OnApplyOptionsChanged += GammaSelector_OnApplyOptionsChanged;
            GammaSecondSelector.OnApplyOptionsChanged += GammaSelector_OnApplyOptionsChanged;
            RGBYSelector.OnApplyOptionsChanged += RGBYSelector_OnApplyOptionsChanged;
            RGBYSecondSelector.OnApplyOptionsChanged += RGBYSelector_OnApplyOptionsChanged;
        }

        /// <summary>
        /// Syncs both selectors to the new option first, so the two stay in agreement whichever one
        /// raised the event. Then it passes sender and args unchanged to the effect's view model
        /// and refreshes the previews for that option.
        /// </summary>
        private void NoiseCancelationSelector_OnApplyOptionsChanged(object sender, ApplyOptionsEventArgs args)
        {
            NoiseCancelationSelector.Sync(args.Option);
            NoiseCancelationSecondSelector.Sync(args.Option);

            viewModel.NoiseCancelationViewModel.ChangeApplyOptions(sender, args);
            RefreshIndividualPreviews(args.Option);
        }

        /// <summary>
        /// Follows the same sync, forward and refresh order as the noise handler, here for
        /// sharpness.
        /// </summary>
        private void SharpnessSelector_OnApplyOptionsChanged(object sender, ApplyOptionsEventArgs args)
        {
            SharpnessSelector.Sync(args.Option);
            SharpnessSecondSelector.Sync(args.Option);

            viewModel.SharpenViewModel.ChangeApplyOptions(sender, args);

            RefreshIndividualPreviews(args.Option);
        }

        /// <summary>
        /// Uses the same pattern for deblur.
        /// </summary>
        private void DeblurSelector_OnApplyOptionsChanged(object sender, ApplyOptionsEventArgs args)
        {
            DeblurSelector.Sync(args.Option);
            DeblurSecondSelector.Sync(args.Option);

            viewModel.DeblurViewModel.ChangeApplyOptions(sender, args);

            RefreshIndividualPreviews(args.Option);
        }

        /// <summary>
        /// Uses the same pattern for rotation.
        /// </summary>
        private void RotationSelector_OnApplyOptionsChanged(object sender, ApplyOptionsEventArgs args)
        {
            RotationSelector.Sync(args.Option);
            RotationSecondSelector.Sync(args.Option);

            viewModel.RotateViewModel.ChangeApplyOptions(sender, args);

            RefreshIndividualPreviews(args.Option);
        }

        /// <summary>
        /// Uses the same pattern for brightness. Its second control is named
        /// BrightnessSecondarySelector.
        /// </summary>
        private void BrightnessSelector_OnApplyOptionsChanged(object sender, ApplyOptionsEventArgs args)
        {
            BrightnessSelector.Sync(args.Option);
            BrightnessSecondarySelector.Sync(args.Option);

            viewModel.BrightnessViewModel.ChangeApplyOptions(sender, args);

            RefreshIndividualPreviews(args.Option);
        }

        /// <summary>
        /// The contrast, exposure, saturation, vibrance, fill light, gamma and RGBY handlers below
        /// repeat the same three steps.
        /// </summary>
        private void ContrastSelector_OnApplyOptionsChanged(object sender, ApplyOptionsEventArgs args)
        {
            ContrastSelector.Sync(args.Option);
            ContrastSecondSelector.Sync(args.Option);

            viewModel.ContrastViewModel.ChangeApplyOptions(sender, args);

            RefreshIndividualPreviews(args.Option);
        }

        private void ExposureSelector_OnApplyOptionsChanged(object sender, ApplyOptionsEventArgs args)
        {
            ExposureSelector.Sync(args.Option);
            ExposureSecondSelector.Sync(args.Option);

            viewModel.ExposureViewModel.ChangeApplyOptions(sender, args);

            RefreshIndividualPreviews(args.Option);
        }

        private void SaturationSelector_OnApplyOptionsChanged(object sender, ApplyOptionsEventArgs args)
        {
            SaturationSelector.Sync(args.Option);
            SaturationSecondSelector.Sync(args.Option);

            viewModel.SaturationViewModel.ChangeApplyOptions(sender, args);

            RefreshIndividualPreviews(args.Option);
        }

        private void VibranceSelector_OnApplyOptionsChanged(object sender, ApplyOptionsEventArgs args)
        {
            VibranceSelector.Sync(args.Option);
            VibranceSecondSelector.Sync(args.Option);

            viewModel.VibranceViewModel.ChangeApplyOptions(sender, args);

            RefreshIndividualPreviews(args.Option);
        }

        private void FillLightSelector_OnApplyOptionsChanged(object sender, ApplyOptionsEventArgs args)
        {
            FillLightSelector.Sync(args.Option);
            FillLightSecondSelector.Sync((args.Option));

            viewModel.FillLightViewModel.ChangeApplyOptions(sender, args);

            RefreshIndividualPreviews(args.Option);
        }

        private void GammaSelector_OnApplyOptionsChanged(object sender, ApplyOptionsEventArgs args)
        {
            GammaSelector.Sync(args.Option);
            GammaSecondSelector.Sync(args.Option);

            viewModel.GammaViewModel.ChangeApplyOptions(sender, args);

            RefreshIndividualPreviews(args.Option);
        }

        private void RGBYSelector_OnApplyOptionsChanged(object sender, ApplyOptionsEventArgs args)
        {
            RGBYSelector.Sync(args.Option);
            RGBYSecondSelector.Sync(args.Option);

            viewModel.RGBYViewModel.ChangeApplyOptions(sender, args);

            RefreshIndividualPreviews(args.Option);
        }

        /// <summary>
        /// Closes only the panels the pointer is not over. The effects history closes unless
        /// EffectsHistoryListBox is hovered, and the Color, Geometry and Filters expanders close
        /// unless hovered. The Light, 3D and Repair expanders are left as they are, unlike
        /// CollapseAllExpanders.
        /// </summary>
        private void CollapseExpandersNotHovered()
        {
            if(!EffectsHistoryListBox.IsMouseOver)
            {
                viewModel.ShowEffectsHistory = false;
                // Both history buttons go back to IterateTmpl1 so their look matches the collapsed
                // state.
                EffectsHistoryButton.ContentTemplate = (DataTemplate)Resources["IterateTmpl1"];
                EffectsHistorySecondButton.ContentTemplate = (DataTemplate)Resources["IterateTmpl1"];

            }

            if(!ColorExpander.IsMouseOver)
            {
                ColorExpander.IsExpanded = false;
            }

            if(!GeometryExpander.IsMouseOver)
            {
                GeometryExpander.IsExpanded = false;
            }

            if(!FiltersExpander.IsMouseOver)
            {
                FiltersExpander.IsExpanded = false;
            }
        }

        /// <summary>
        /// Auto-hides or shows the controls and the pointer, then moves the stereo cursor.
        /// </summary>
        private void EditorView_OnMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // The mouse event args are stored in the field named sender. The cursor-move handling
            // runs before the view model command.
            new MouseMoveState { sender = e, view = this }.HandleCursorMove();
            viewModel.MouseMoveCommand.Execute(e);
        }

        private void EditorView_OnPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Key presses are passed straight to the view model command.
            viewModel.KeyPressedCommand.Execute(e);
        }

        private void EditorView_OnMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            // The mouse wheel drives the view model's navigation command.
            viewModel.NavigationCommand.Execute(e);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Positions are relative to RootGrid, which the constructor sized to the primary screen.
        /// </summary>
        private System.Windows.Point GetMousePosition(System.Windows.Input.MouseEventArgs e)
        {
            return e.GetPosition(RootGrid);
        }

        /// <summary>
        /// Places the stereo cursor image through Canvas attached properties. These only take
        /// effect while cursorImage sits inside a Canvas.
        /// </summary>
        private void SetCursorPosition(System.Windows.Point point)
        {
            Canvas.SetLeft(cursorImage, point.X);
            Canvas.SetTop(cursorImage, point.Y);
        }

        /// <summary>
        /// Gives each effect's view model the view methods it calls to apply effects, update labels
        /// and reset settings. Smart crop is the one that gets no callbacks.
        /// </summary>
        private void InitViewModels()
        {
            viewModel.InitCropViewModel(ShowCropLayout, BeginSelection,
                MoveCropSelection, OnStereoCursorMove, RestoreCropView, ClearCropSelection, ReloadHistogram);

            viewModel.InitBrightnessViewModel(ApplyBrightnessEffect, UpdateBrightnessLabels,
                UpdateHighlightsLabels, UpdateDarkHighlightsLabels, UpdateLightMidtonesLabels, UpdateMidtonesLabels,
                UpdateDarkMidtonesLabels, UpdateLightShadowsLabels, UpdateShadowsLabels, CreateCumulativeRangeSettings,
                CreateBrightnessSettings, ResetAllEffectLabels);

            viewModel.InitGammaViewModel(RefreshGammaOptions, UpdateGammaLabels, ResetGammaAndApply);

            viewModel.InitContrastViewModel(RefreshContrastOptions, UpdateContrastLabels, ResetContrastAndApply);

            viewModel.InitFillLightViewModel(RefreshFillLightOptions, UpdateFillLightLabels, ResetFillLightAndApply);

            viewModel.InitExposureViewModel(RefreshExposureOptions, UpdateExposureLabels, ResetExposureAndApply);

            viewModel.InitSaturationViewModel(RefreshSaturationOptions, UpdateSaturationLabels, ResetSaturationAndApply);

            viewModel.InitVibranceViewModel(RefreshVibranceOptions, UpdateVibranceLabels, ResetVibranceAndApply);

            viewModel.InitRGBYViewModel(RefreshRgbyOptions, UpdateIntegerLabelsOne, UpdateIntegerLabelsTwo,
                UpdateIntegerLabelsThree, RGBYPreviewChanged, GetNewRGBYSettings, ResetFlatChangeSettings);

            viewModel.InitRotateViewModel(RotationValueChanged, RotationValueChanged2, ResetRectanglesPositions,
                SharpnessEffect_Click);

            viewModel.InitSharpnessViewModel(ApplySharpness, SharpnessValueChanged, ResetSharpnessSettings);

            viewModel.InitDeblurViewModel(ApplyDeblur, DeblurValueChanged, ResetDeblurSettings);

            viewModel.InitNoiseCancelationViewModel(ApplyNoiseCancelation, NoiseCancelationValueChanged,
                ResetDenoiseSettings);

            viewModel.InitSmartCropViewModel();

            viewModel.InitDeptViewModel(ColorCorrectionPreviewChanged, ResetColorCorrectionSettings);

            viewModel.InitVFixViewModel(DebayerPreviewChanged, ResetDebayerSettings);
        }

        /// <summary>
        /// Closes the effects history whether or not the pointer is over it, and resets both
        /// history buttons to IterateTmpl1.
        /// </summary>
        private void CollapseEffectsHistory()
        {
            viewModel.ShowEffectsHistory = false;

            EffectsHistoryButton.ContentTemplate = (DataTemplate)Resources["IterateTmpl1"];
            EffectsHistorySecondButton.ContentTemplate = (DataTemplate)Resources["IterateTmpl1"];
        }

        /// <summary>
        /// Collapses all six expanders without checking where the pointer is.
        /// </summary>
        private void CollapseAllExpanders()
        {
            ColorExpander.IsExpanded = false;
            LightExpander.IsExpanded = false;
            GeometryExpander.IsExpanded = false;
            FiltersExpander.IsExpanded = false;
            ThreeDExpander.IsExpanded = false;
            RepairExpander.IsExpanded = false;
        }

        #endregion

        /// <summary>
        /// Static, so a single event object is shared by every EditorView instance. It is created
        /// in the non-signaled state.
        /// </summary>
        private static readonly AutoResetEvent ResetEvent = new AutoResetEvent(false);
    }
}
