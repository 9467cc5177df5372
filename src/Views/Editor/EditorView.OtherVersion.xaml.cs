/*
 * Code-behind for the photo editor screen, a partial WPF class whose markup supplies the named
 * controls. Instance() creates the single view on demand, and the constructor puts the shared
 * services into editor mode; the static Close() reverses those settings and clears the instance,
 * so the next Instance() call builds a new view. Most members are hover handlers that clone shared
 * storyboards from application resources and play them on a button, list or expander. The static
 * SetMaster and Master pair keeps one Master object, separate from the view's lifetime. Pressing
 * Escape starts a timer-driven check that closes JPEG folder handles once the active image file is
 * no longer locked.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using GalaSoft.MvvmLight.Ioc;
using Microsoft.Practices.ServiceLocation;
using MPO_Editor.ImageProcessors;
using MPO_Editor.Util;
using MPO_Editor.ViewModels;
using Image = System.Windows.Controls.Image;
using Point = System.Windows.Point;

namespace MPO_Editor.Views.Editor {
/// <summary>
/// Interaction logic for EditorView.xaml
/// </summary>
public partial class EditorView {
    OriginalProcessor _originalProcessor;
    /// <summary>
    /// Each EditorView builds its own left and right processors in its constructor, so a view
    /// created after Close() starts with new ones.
    /// </summary>
    readonly MVPProcessor _processorL;
    readonly MVPProcessor _processorR;
    /// <summary>
    /// Filled lazily by Instance() and set to null only by Close(); until then every Instance()
    /// call returns the same view.
    /// </summary>
    private static EditorView _instance;
    /// <summary>
    /// Static and independent of _instance: Close() does not touch it, so a Master chosen before
    /// closing the editor is still returned by Master() afterwards.
    /// </summary>
    private static Master _master;

    /// <summary>
    /// The first call runs the constructor, which changes shared services such as
    /// Display.IsInEditor and the Messager flags. Later calls return the cached view and have no
    /// such effects.
    /// </summary>
    public static EditorView Instance() {
        return _instance ?? (_instance = new EditorView());
    }

    /// <summary>
    /// Mirrors the constructor. Width mode 12 replaces 11, the back and forward button states are
    /// swapped back, and IsInEditor is cleared. Messager.Type stays at -1 while effects are reset
    /// and is set to 3 only afterwards. Setting _instance to null means the next Instance() runs
    /// the full constructor again.
    /// </summary>
    public static void Close() {
        ServiceLocator.Current.GetInstance<Messager>().Type = -1;
        ServiceLocator.Current.GetInstance<Working>().ResetEffects();
        ServiceLocator.Current.GetInstance<Messager>().Type = 3;
        SimpleIoc.Default.GetInstance<MainViewModel>().BuildWidth(12, 0, 0);
        _instance = null;
        ButtonBack.AdjustButtons(false);
        ButtonForward.AdjustButtons(true);
        ServiceLocator.Current.GetInstance<Display>().IsInEditor = false;
    }

    /// <summary>
    /// Returns null until SetMaster is called with 1 or 2, and again after SetMaster is called with
    /// any other value.
    /// </summary>
    public static Master Master() {
        return _master;
    }

    /// <summary>
    /// Each call replaces the previous Master. Index 1 builds it from Display's active pair and
    /// index 2 from the MPOVM's MpoArray. Any other index, including 0 or a negative, clears it to
    /// null.
    /// </summary>
    public static void SetMaster(int index) {
        switch (index) {
            case 1:
                _master = new Master(ServiceLocator.Current.GetInstance<Display>().ActivePair());
                break;
            case 2:
                _master = new Master(ServiceLocator.Current.GetInstance<MPOVM>().MpoArray);
                break;
            default:
                _master = null;
                break;
        }
    }

    public EditorView() {
        // Must run before HookLayoutEvents, because the named controls that method subscribes to
        // are assigned by InitializeComponent and are null before it.
        InitializeComponent();
        HookLayoutEvents();

        ButtonBack.AdjustButtons(true);
        ButtonForward.AdjustButtons(false);
        // Key presses on the view are forwarded to the ButtonBack and ButtonForward handlers. Key
        // releases go to NavigationButtons_OnPreviewKeyUp, which acts only on Escape.
        KeyDown += ButtonBack.PreviewKeyDown;
        KeyDown += ButtonForward.PreviewKeyDown;
        KeyUp += NavigationButtons_OnPreviewKeyUp;

        // Close() calls BuildWidth with 12 in place of 11, so these two values must be kept in
        // step if either changes.
        SimpleIoc.Default.GetInstance<MainViewModel>().BuildWidth(11, 0, 0);

        ServiceLocator.Current.GetInstance<Display>().IsInEditor = true;

        // The Expanded handlers are already attached at this point, so these assignments raise
        // them. The slide animation runs only if the pointer happens to be over the expander at
        // that moment.
        FiltersExpander.IsExpanded = true;
        ThreeDExpander.IsExpanded = true;

        _originalProcessor = new OriginalProcessor();
        _processorL = new MVPProcessor();
        _processorR = new MVPProcessor();
        // Warnings and logging are switched back on every time a new view is constructed.
        ServiceLocator.Current.GetInstance<Messager>().SuppressWarn = false;
        ServiceLocator.Current.GetInstance<Messager>().SuppressLog = false;
    }

    /// <summary>
    /// Attaches hover and expand handlers in code. Buttons get a ScaleUp/ScaleDown pair, and
    /// expanders get LeftToRight/LeftToRightReturn plus an Expanded handler. Only the constructor
    /// calls this, once per instance; a second call would attach every handler again, and each
    /// event would then start its storyboard twice.
    /// </summary>
    private void HookLayoutEvents() {
        PresetListBox.MouseEnter += RatioBox_OnMouseEnter;
        PresetListBox.MouseLeave += RatioBox_MouseLeave;
        FavoriteEffectButton.MouseEnter += FavoriteEffect_OnMouseEnter;
        FavoriteEffectButton.MouseLeave += FavoriteEffect_OnMouseLeave;
        ExitEditorButton.MouseEnter += Exit_OnMouseEnter;
        ExitEditorButton.MouseLeave += Exit_OnMouseLeave;
        DiscardButton.MouseEnter += Discard_OnMouseEnter;
        DiscardButton.MouseLeave += Discard_OnMouseLeave;
        DeleteButton.MouseEnter += Trash_OnMouseEnter;
        DeleteButton.MouseLeave += Trash_OnMouseLeave;
        SaveImageAsButton.MouseEnter += Save_OnMouseEnter;
        SaveImageAsButton.MouseLeave += Save_OnMouseLeave;
        HistogramButton.MouseEnter += Histogram_OnMouseEnter;
        HistogramButton.MouseLeave += Histogram_OnMouseLeave;
        EffectsHistoryButton.MouseEnter += History_OnMouseEnter;
        EffectsHistoryButton.MouseLeave += History_OnMouseLeave;
        ExamineImageButton.MouseEnter += Examine_OnMouseEnter;
        ExamineImageButton.MouseLeave += Examine_OnMouseLeave;
        // ListBox exposes no ScrollChanged event of its own, so the routed
        // ScrollViewer.ScrollChanged event that bubbles up from the list's inner ScrollViewer is
        // handled here.
        EffectsHistoryListBox.AddHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler(EffectsHistoryListBox_ScrollChanged));
        LightExpander.Expanded += LightExpander_OnExpanded;
        LightExpander.MouseEnter += LightExpander_OnMouseEnter;
        LightExpander.MouseLeave += LightExpander_OnMouseLeave;
        BrightnessButton.MouseEnter += Brightnes_OnMouseEnter;
        BrightnessButton.MouseLeave += Brightnes_OnMouseLeave;
        ContrastButton.MouseEnter += Contrast_OnMouseEnter;
        ContrastButton.MouseLeave += Contrast_OnMouseLeave;
        ExposureButton.MouseEnter += Exposure_OnMouseEnter;
        ExposureButton.MouseLeave += Exposure_OnMouseLeave;
        FillLightButton.MouseEnter += FillLight_OnMouseEnter;
        FillLightButton.MouseLeave += FillLight_OnMouseLeave;
        ColorExpander.Expanded += ColorExpander_OnExpanded;
        ColorExpander.MouseEnter += LColorExpander_OnMouseEnter;
        ColorExpander.MouseLeave += LColorExpander_OnMouseLeave;
        SaturationButton.MouseEnter += Saturation_OnMouseEnter;
        SaturationButton.MouseLeave += Saturation_OnMouseLeave;
        VibranceButton.MouseEnter += Vibrance_OnMouseEnter;
        VibranceButton.MouseLeave += Vibrance_OnMouseLeave;
        GammaButton.MouseEnter += Gamma_OnMouseEnter;
        GammaButton.MouseLeave += Gamma_OnMouseLeave;
        RGBYBalanceButton.MouseEnter += RGBYBalance_OnMouseEnter;
        RGBYBalanceButton.MouseLeave += RGBYBalance_OnMouseLeave;
        GeometryExpander.Expanded += GeometryExpander_OnExpanded;
        GeometryExpander.MouseEnter += LGeometryExpander_OnMouseEnter;
        GeometryExpander.MouseLeave += LGeometryExpander_OnMouseLeave;
        CropButton.MouseEnter += Crop_OnMouseEnter;
        CropButton.MouseLeave += Crop_OnMouseLeave;
        SmartCropButton.MouseEnter += SmartCrop_OnMouseEnter;
        SmartCropButton.MouseLeave += SmartCrop_OnMouseLeave;
        RotateButton.MouseEnter += Rotate_OnMouseEnter;
        RotateButton.MouseLeave += Rotate_OnMouseLeave;
        FiltersExpander.Expanded += FiltersExpander_OnExpanded;
        FiltersExpander.MouseEnter += LFiltersExpander_OnMouseEnter;
        FiltersExpander.MouseLeave += LFiltersExpander_OnMouseLeave;
        SharpenButton.MouseEnter += Sharpen_OnMouseEnter;
        SharpenButton.MouseLeave += SharpenR_OnMouseLeave;
        DeblurButton.MouseEnter += Deblur_OnMouseEnter;
        DeblurButton.MouseLeave += DeblurR_OnMouseLeave;
        RemoveNoiseButton.MouseEnter += RemoveNoise_OnMouseEnter;
        RemoveNoiseButton.MouseLeave += RemoveNoise_OnMouseLeave;
        ThreeDExpander.Expanded += _3DExpander_OnExpanded;
        ThreeDExpander.MouseEnter += L3DExpander_OnMouseEnter;
        ThreeDExpander.MouseLeave += L3DExpander_OnMouseLeave;
        DepthButton.MouseEnter += Depth_OnMouseEnter;
        DepthButton.MouseLeave += Depth_OnMouseLeave;
        VerticalFixButton.MouseEnter += HorizontalFix_OnMouseEnter;
        VerticalFixButton.MouseLeave += HorizontalFix_OnMouseLeave;
        SwapButton.MouseEnter += SwapL_OnMouseEnter_OnMouseEnter;
        SwapButton.MouseLeave += SwapL_OnMouseLeave_OnMouseLeave;
        RepairExpander.Expanded += RepairExpander_OnExpanded;
        RepairExpander.MouseEnter += LRepairExpander_OnMouseEnter;
        RepairExpander.MouseLeave += LRepairExpander_OnMouseLeave;
        RepairButton.MouseEnter += Repair_OnMouseEnter;
        RepairButton.MouseLeave += Repair_OnMouseLeave;
        UndoEffectButton.MouseEnter += Undo_OnMouseEnter;
        UndoEffectButton.MouseLeave += UndoL_OnMouseLeave;
        ResetEffectButton.MouseEnter += Reset_OnMouseEnter;
        ResetEffectButton.MouseLeave += Reset_OnMouseLeave;
        ApplyEffectButton.MouseEnter += Apply_OnMouseEnter;
        ApplyEffectButton.MouseLeave += Apply_OnMouseLeave;
        PreviousImageButton.MouseEnter += Previous_OnMouseEnter;
        PreviousImageButton.MouseLeave += Previous_OnMouseLeave;
        NextImageButton.MouseEnter += Next_OnMouseEnter;
        NextImageButton.MouseLeave += Next_OnMouseLeave;
        // PresetSecondListBox reuses the PresetListBox hover handlers. Those handlers always animate
        // PresetListBox, so hovering either list expands or collapses PresetListBox.
        PresetSecondListBox.MouseEnter += RatioBox_OnMouseEnter;
        PresetSecondListBox.MouseLeave += RatioBox_MouseLeave;
        // The second history list shares the same scroll handler, which sizes UndoBlock from the
        // first list's item count.
        EffectsHistorySecondListBox.AddHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler(EffectsHistoryListBox_ScrollChanged));
    }

    /// <summary>
    /// Returns at once when IO.IsFreeR reports the JPEG folder free. Otherwise it marks IO busy and
    /// sets ClosedByApp before ResetEffects, so the flag is already true while the reset runs. It
    /// then polls until the active pair's right-hand file can be opened, and only then closes the
    /// folder's handles and marks IO free again.
    /// </summary>
    private void CheckHandlesClosed() {
        if (IO.IsFreeR(ServiceLocator.Current.GetInstance<IO>().JpegFolderPath)) {
            return;
        }
        IO.IsFree = false;
        ServiceLocator.Current.GetInstance<Display.EffectsCollectionChanged>().ClosedByApp = true;
        ServiceLocator.Current.GetInstance<Working>().ResetEffects();
        // The 200 ms System.Timers.Timer repeats until stopped, and its Elapsed handler runs on a
        // thread-pool thread rather than the UI thread. Each Escape press that finds the folder
        // busy starts another such timer.
        var timer = new System.Timers.Timer(200);
        timer.Elapsed += (sender, args) => {
            var active = ServiceLocator.Current.GetInstance<Display>().ActivePair();
            // Only the right image's file is tested. If that file stays locked, the timer keeps
            // firing every 200 ms and IO.IsFree remains false.
            if (IO.IsFileLocked(new FileInfo(active.Right.MetaData.FilePath))) {
                return;
            }
            ((System.Timers.Timer) sender).Stop();
            IO.CloseHandles(ServiceLocator.Current.GetInstance<IO>().JpegFolderPath);
            IO.IsFree = true;
        };
        timer.Start();
    }

    #region Effects

    #region Crop

    private void Crop_OnMouseEnter(object sender, MouseEventArgs e) {
        // The storyboard is cloned so each start gets a private copy and the shared application
        // resource is never changed. If the resource key is missing, the cast of null succeeds and
        // Clone() then throws a NullReferenceException.
        CropButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleUp"]).Clone());
    }

    private void Crop_OnMouseLeave(object sender, MouseEventArgs e) {
        CropButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleDown"]).Clone());
    }

    private void RatioBox_OnMouseEnter(object sender, MouseEventArgs e) {
        // Also attached to PresetSecondListBox, yet it always targets PresetListBox.
        PresetListBox.BeginStoryboard(((Storyboard) Application.Current.Resources["ExpandL"]).Clone());
    }

    private void RatioBox_MouseLeave(object sender, MouseEventArgs e) {
        // The list is not collapsed while keyboard focus is inside it, so a user moving through
        // the presets with the keys keeps the expanded list after the pointer leaves.
        if (!PresetListBox.IsKeyboardFocusWithin) {
            PresetListBox.BeginStoryboard(((Storyboard) Application.Current.Resources["ExpandS"]).Clone());
        }
    }

    #endregion

    #region Smart Crop

    private void SmartCrop_OnMouseEnter(object sender, MouseEventArgs e) {
        SmartCropButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleUp"]).Clone());
    }

    private void SmartCrop_OnMouseLeave(object sender, MouseEventArgs e) {
        SmartCropButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleDown"]).Clone());
    }

    #endregion

    #region Rotate

    private void Rotate_OnMouseEnter(object sender, MouseEventArgs e) {
        RotateButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleUp"]).Clone());
    }

    private void Rotate_OnMouseLeave(object sender, MouseEventArgs e) {
        RotateButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleDown"]).Clone());
    }

    #endregion

    #region Brightness

    private void Brightnes_OnMouseEnter(object sender, MouseEventArgs e) {
        BrightnessButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleUp"]).Clone());
    }

    private void Brightnes_OnMouseLeave(object sender, MouseEventArgs e) {
        BrightnessButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleDown"]).Clone());
    }

    private void Contrast_OnMouseEnter(object sender, MouseEventArgs e) {
        ContrastButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleUp"]).Clone());
    }

    private void Contrast_OnMouseLeave(object sender, MouseEventArgs e) {
        ContrastButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleDown"]).Clone());
    }

    private void Exposure_OnMouseEnter(object sender, MouseEventArgs e) {
        ExposureButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleUp"]).Clone());
    }

    private void Exposure_OnMouseLeave(object sender, MouseEventArgs e) {
        ExposureButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleDown"]).Clone());
    }

    private void FillLight_OnMouseEnter(object sender, MouseEventArgs e) {
        FillLightButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleUp"]).Clone());
    }

    private void FillLight_OnMouseLeave(object sender, MouseEventArgs e) {
        FillLightButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleDown"]).Clone());
    }

    /// <summary>
    /// The slide plays only when the expansion happened with the pointer over the expander.
    /// Completed is attached to the cloned copy, which keeps the handler off the shared resource;
    /// when the slide ends, Storyboard_Completed toggles the view's IsEnabled. The Color, Geometry,
    /// Filters, 3D and Repair expanders follow the same pattern.
    /// </summary>
    private void LightExpander_OnExpanded(object sender, RoutedEventArgs e) {
        if (LightExpander.IsMouseOver) {
            Storyboard storyboard = ((Storyboard) Application.Current.Resources["RightToLeft"]).Clone();
            storyboard.Completed += Storyboard_Completed;
            LightExpander.BeginStoryboard(storyboard);
        }
    }

    /// <summary>
    /// The enter and leave storyboards are a pair: LeftToRight on enter and LeftToRightReturn on
    /// leave. The same pairing is used by every other expander.
    /// </summary>
    private void LightExpander_OnMouseEnter(object sender, MouseEventArgs e) {
        LightExpander.BeginStoryboard(((Storyboard) Application.Current.Resources["LeftToRight"]).Clone());
    }

    private void LightExpander_OnMouseLeave(object sender, MouseEventArgs e) {
        LightExpander.BeginStoryboard(((Storyboard) Application.Current.Resources["LeftToRightReturn"]).Clone());
    }

    private void Saturation_OnMouseEnter(object sender, MouseEventArgs e) {
        SaturationButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleUp"]).Clone());
    }

    private void Saturation_OnMouseLeave(object sender, MouseEventArgs e) {
        SaturationButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleDown"]).Clone());
    }

    private void Vibrance_OnMouseEnter(object sender, MouseEventArgs e) {
        VibranceButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleUp"]).Clone());
    }

    private void Vibrance_OnMouseLeave(object sender, MouseEventArgs e) {
        VibranceButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleDown"]).Clone());
    }

    private void Gamma_OnMouseEnter(object sender, MouseEventArgs e) {
        GammaButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleUp"]).Clone());
    }

    private void Gamma_OnMouseLeave(object sender, MouseEventArgs e) {
        GammaButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleDown"]).Clone());
    }

    private void RGBYBalance_OnMouseEnter(object sender, MouseEventArgs e) {
        RGBYBalanceButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleUp"]).Clone());
    }

    private void RGBYBalance_OnMouseLeave(object sender, MouseEventArgs e) {
        RGBYBalanceButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleDown"]).Clone());
    }

    /// <summary>
    /// Same expand pattern as LightExpander_OnExpanded, here for the color expander.
    /// </summary>
    private void ColorExpander_OnExpanded(object sender, RoutedEventArgs e) {
        if (ColorExpander.IsMouseOver) {
            Storyboard storyboard = ((Storyboard) Application.Current.Resources["RightToLeft"]).Clone();
            storyboard.Completed += Storyboard_Completed;
            ColorExpander.BeginStoryboard(storyboard);
        }
    }

    private void LColorExpander_OnMouseEnter(object sender, MouseEventArgs e) {
        ColorExpander.BeginStoryboard(((Storyboard) Application.Current.Resources["LeftToRight"]).Clone());
    }

    private void LColorExpander_OnMouseLeave(object sender, MouseEventArgs e) {
        ColorExpander.BeginStoryboard(((Storyboard) Application.Current.Resources["LeftToRightReturn"]).Clone());
    }

    #endregion

    #region Transform

    /// <summary>
    /// Same expand pattern as LightExpander_OnExpanded, here for the geometry expander.
    /// </summary>
    private void GeometryExpander_OnExpanded(object sender, RoutedEventArgs e) {
        if (GeometryExpander.IsMouseOver) {
            Storyboard storyboard = ((Storyboard) Application.Current.Resources["RightToLeft"]).Clone();
            storyboard.Completed += Storyboard_Completed;
            GeometryExpander.BeginStoryboard(storyboard);
        }
    }

    private void LGeometryExpander_OnMouseEnter(object sender, MouseEventArgs e) {
        GeometryExpander.BeginStoryboard(((Storyboard) Application.Current.Resources["LeftToRight"]).Clone());
    }

    private void LGeometryExpander_OnMouseLeave(object sender, MouseEventArgs e) {
        GeometryExpander.BeginStoryboard(((Storyboard) Application.Current.Resources["LeftToRightReturn"]).Clone());
    }

    #endregion

    #region Filters

    private void Sharpen_OnMouseEnter(object sender, MouseEventArgs e) {
        SharpenButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleUp"]).Clone());
    }

    private void SharpenR_OnMouseLeave(object sender, MouseEventArgs e) {
        SharpenButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleDown"]).Clone());
    }

    private void Deblur_OnMouseEnter(object sender, MouseEventArgs e) {
        DeblurButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleUp"]).Clone());
    }

    private void DeblurR_OnMouseLeave(object sender, MouseEventArgs e) {
        DeblurButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleDown"]).Clone());
    }

    private void RemoveNoise_OnMouseEnter(object sender, MouseEventArgs e) {
        RemoveNoiseButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleUp"]).Clone());
    }

    private void RemoveNoise_OnMouseLeave(object sender, MouseEventArgs e) {
        RemoveNoiseButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleDown"]).Clone());
    }

    /// <summary>
    /// Same expand pattern as LightExpander_OnExpanded, here for the filters expander.
    /// </summary>
    private void FiltersExpander_OnExpanded(object sender, RoutedEventArgs e) {
        if (FiltersExpander.IsMouseOver) {
            Storyboard storyboard = ((Storyboard) Application.Current.Resources["RightToLeft"]).Clone();
            storyboard.Completed += Storyboard_Completed;
            FiltersExpander.BeginStoryboard(storyboard);
        }
    }

    private void LFiltersExpander_OnMouseEnter(object sender, MouseEventArgs e) {
        FiltersExpander.BeginStoryboard(((Storyboard) Application.Current.Resources["LeftToRight"]).Clone());
    }

    private void LFiltersExpander_OnMouseLeave(object sender, MouseEventArgs e) {
        FiltersExpander.BeginStoryboard(((Storyboard) Application.Current.Resources["LeftToRightReturn"]).Clone());
    }

    #endregion

    #region Depth Map

    private void Depth_OnMouseEnter(object sender, MouseEventArgs e) {
        DepthButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleUp"]).Clone());
    }

    private void Depth_OnMouseLeave(object sender, MouseEventArgs e) {
        DepthButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleDown"]).Clone());
    }

    /// <summary>
    /// Despite the handler name, this animates VerticalFixButton, the control it is attached to.
    /// </summary>
    private void HorizontalFix_OnMouseEnter(object sender, MouseEventArgs e) {
        VerticalFixButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleUp"]).Clone());
    }

    private void HorizontalFix_OnMouseLeave(object sender, MouseEventArgs e) {
        VerticalFixButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleDown"]).Clone());
    }

    private void SwapL_OnMouseEnter_OnMouseEnter(object sender, MouseEventArgs e) {
        SwapButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleUp"]).Clone());
    }

    private void SwapL_OnMouseLeave_OnMouseLeave(object sender, MouseEventArgs e) {
        SwapButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleDown"]).Clone());
    }

    /// <summary>
    /// Same expand pattern as LightExpander_OnExpanded, here for the 3D expander.
    /// </summary>
    private void _3DExpander_OnExpanded(object sender, RoutedEventArgs e) {
        if (ThreeDExpander.IsMouseOver) {
            Storyboard storyboard = ((Storyboard) Application.Current.Resources["RightToLeft"]).Clone();
            storyboard.Completed += Storyboard_Completed;
            ThreeDExpander.BeginStoryboard(storyboard);
        }
    }

    private void L3DExpander_OnMouseEnter(object sender, MouseEventArgs e) {
        ThreeDExpander.BeginStoryboard(((Storyboard) Application.Current.Resources["LeftToRight"]).Clone());
    }

    private void L3DExpander_OnMouseLeave(object sender, MouseEventArgs e) {
        ThreeDExpander.BeginStoryboard(((Storyboard) Application.Current.Resources["LeftToRightReturn"]).Clone());
    }

    #endregion

    #region Repair

    private void Repair_OnMouseEnter(object sender, MouseEventArgs e) {
        RepairButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleUp"]).Clone());
    }

    private void Repair_OnMouseLeave(object sender, MouseEventArgs e) {
        RepairButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleDown"]).Clone());
    }

    /// <summary>
    /// Same expand pattern as LightExpander_OnExpanded, here for the repair expander.
    /// </summary>
    private void RepairExpander_OnExpanded(object sender, RoutedEventArgs e) {
        if (RepairExpander.IsMouseOver) {
            Storyboard storyboard = ((Storyboard) Application.Current.Resources["RightToLeft"]).Clone();
            storyboard.Completed += Storyboard_Completed;
            RepairExpander.BeginStoryboard(storyboard);
        }
    }

    private void LRepairExpander_OnMouseEnter(object sender, MouseEventArgs e) {
        RepairExpander.BeginStoryboard(((Storyboard) Application.Current.Resources["LeftToRight"]).Clone());
    }

    private void LRepairExpander_OnMouseLeave(object sender, MouseEventArgs e) {
        RepairExpander.BeginStoryboard(((Storyboard) Application.Current.Resources["LeftToRightReturn"]).Clone());
    }

    #endregion

    /// <summary>
    /// Shared by EffectsHistoryListBox and EffectsHistorySecondListBox, but it only reads EffectsHistoryListBox.Items.Count,
    /// whichever list scrolled. An empty EffectsHistoryListBox leaves UndoBlock unchanged.
    /// </summary>
    private void EffectsHistoryListBox_ScrollChanged(object sender, ScrollChangedEventArgs e) {
        if (EffectsHistoryListBox.Items.Count == 0) {
            return;
        }
        // The limit is checked against the current height before the new one is set, so one update
        // can overshoot it. With myDialog at 300 the limit is 260: at 9 items the height is 249
        // and allowed, and at 10 items it becomes 275. After that, every later call returns here,
        // including when items are removed. If myDialog.Height is unset (NaN), the comparison is
        // always false and the height is never capped.
        if (UndoBlock.Height > myDialog.Height - 40) {
            return;
        }
        // Each history item adds 26 to a base of 15; for example, 5 items give 15 + 5 × 26 = 145.
        UndoBlock.Height = 15 + EffectsHistoryListBox.Items.Count * 26;
    }

    private void Undo_OnMouseEnter(object sender, MouseEventArgs e) {
        UndoEffectButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleUp"]).Clone());
    }

    private void UndoL_OnMouseLeave(object sender, MouseEventArgs e) {
        UndoEffectButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleDown"]).Clone());
    }

    #endregion

    #region Buttons

    #region Back Forward Buttons

    /// <summary>
    /// Attached to KeyUp in the constructor. Only Escape is handled, and it starts the handle
    /// check; every other key passes through unchanged.
    /// </summary>
    private void NavigationButtons_OnPreviewKeyUp(object sender, KeyEventArgs e) {
        if (e.Key == Key.Escape) {
            CheckHandlesClosed();
        }
    }

    #endregion

    private void Reset_OnMouseEnter(object sender, MouseEventArgs e) {
        ResetEffectButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleUp"]).Clone());
    }

    private void Reset_OnMouseLeave(object sender, MouseEventArgs e) {
        ResetEffectButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleDown"]).Clone());
    }

    private void Apply_OnMouseEnter(object sender, MouseEventArgs e) {
        ApplyEffectButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleUp"]).Clone());
    }

    private void Apply_OnMouseLeave(object sender, MouseEventArgs e) {
        ApplyEffectButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleDown"]).Clone());
    }

    private void Previous_OnMouseEnter(object sender, MouseEventArgs e) {
        PreviousImageButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleUp"]).Clone());
    }

    private void Previous_OnMouseLeave(object sender, MouseEventArgs e) {
        PreviousImageButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleDown"]).Clone());
    }

    private void Next_OnMouseEnter(object sender, MouseEventArgs e) {
        NextImageButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleUp"]).Clone());
    }

    private void Next_OnMouseLeave(object sender, MouseEventArgs e) {
        NextImageButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleDown"]).Clone());
    }

    /// <summary>
    /// Turns the whole view's IsEnabled off and straight back on within one call, so the view
    /// always ends enabled. That includes a view that had been disabled before the slide finished.
    /// </summary>
    private void Storyboard_Completed(object sender, EventArgs e) {
        IsEnabled = false;
        IsEnabled = true;
    }

    #endregion

    private void FavoriteEffect_OnMouseEnter(object sender, MouseEventArgs e) {
       // Same ScaleUp/ScaleDown pair as the other buttons; the target is always the button named
       // in the handler, whatever the sender.
       FavoriteEffectButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleUp"]).Clone());
    }

    private void FavoriteEffect_OnMouseLeave(object sender, MouseEventArgs e) {
        FavoriteEffectButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleDown"]).Clone());
    }

    private void Exit_OnMouseEnter(object sender, MouseEventArgs e) {
        ExitEditorButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleUp"]).Clone());
    }

    private void Exit_OnMouseLeave(object sender, MouseEventArgs e) {
        ExitEditorButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleDown"]).Clone());
    }

    private void Save_OnMouseEnter(object sender, MouseEventArgs e) {
        SaveImageAsButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleUp"]).Clone());
    }

    private void Save_OnMouseLeave(object sender, MouseEventArgs e) {
        SaveImageAsButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleDown"]).Clone());
    }

    private void Histogram_OnMouseEnter(object sender, MouseEventArgs e) {
        HistogramButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleUp"]).Clone());
    }

    private void Histogram_OnMouseLeave(object sender, MouseEventArgs e) {
        HistogramButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleDown"]).Clone());
    }

    private void History_OnMouseEnter(object sender, MouseEventArgs e) {
        EffectsHistoryButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleUp"]).Clone());
    }

    private void History_OnMouseLeave(object sender, MouseEventArgs e) {
        EffectsHistoryButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleDown"]).Clone());
    }

    private void Examine_OnMouseEnter(object sender, MouseEventArgs e) {
        ExamineImageButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleUp"]).Clone());
    }

    private void Examine_OnMouseLeave(object sender, MouseEventArgs e) {
        ExamineImageButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleDown"]).Clone());
    }

    private void Discard_OnMouseEnter(object sender, MouseEventArgs e) {
        DiscardButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleUp"]).Clone());
    }

    private void Discard_OnMouseLeave(object sender, MouseEventArgs e) {
        DiscardButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleDown"]).Clone());
    }

    private void Trash_OnMouseEnter(object sender, MouseEventArgs e) {
        DeleteButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleUp"]).Clone());
    }

    private void Trash_OnMouseLeave(object sender, MouseEventArgs e) {
        DeleteButton.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleDown"]).Clone());
    }

    /// <summary>
    /// These handlers animate SaveForce and DiscardForce. HookLayoutEvents does not subscribe them,
    /// so these handlers run only if they are attached somewhere else.
    /// </summary>
    private void SaveForce_OnMouseEnter(object sender, MouseEventArgs e) {
        SaveForce.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleUp"]).Clone());
    }

    private void SaveForce_OnMouseLeave(object sender, MouseEventArgs e) {
        SaveForce.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleDown"]).Clone());
    }

    private void DiscardForce_OnMouseEnter(object sender, MouseEventArgs e) {
        DiscardForce.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleUp"]).Clone());
    }

    private void DiscardForce_OnMouseLeave(object sender, MouseEventArgs e) {
        DiscardForce.BeginStoryboard(((Storyboard) Application.Current.Resources["ScaleDown"]).Clone());
    }

    /// <summary>
    /// Sizes the static Display.CanvasHolder from this view. Its width copies WidthR.ActualWidth,
    /// which is 0 before layout has run. Its height is the view's height minus 90; for example, a
    /// view 700 tall gives a canvas 610 tall.
    /// </summary>
    private void OnRenderSizeChanged(object sender, SizeChangedInfo sizeInfo) {
        Display.CanvasHolder.Width = WidthR.ActualWidth;
        Display.CanvasHolder.Height = ActualHeight - 90;
    }
}
}
