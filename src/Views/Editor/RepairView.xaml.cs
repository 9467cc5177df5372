/*
 * Drives the repair (clone) editing window for a stereo image pair, with a left and a right canvas
 * that each carry a copy of the image and of the brush circles. The constructor gives the view
 * model a set of callbacks, which it then uses to read mouse positions and to update sliders,
 * labels, circle positions, button templates and preview images. The view model owns the ellipses,
 * which are added to the canvases here, and the view moves and colors them. The right-hand copy of
 * each circle is shifted by the view model's ImgParalax. Hover handlers swap button templates and
 * the stereo cursor image, and they keep the history and revert lists in step by row index.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using MPO_Editor.Services;
using MPO_Editor.Services.AutoHide;
using MPO_Editor.Services.Effects.EffectsHistory;
using MPO_Editor.Services.Paralax;
using MPO_Editor.Services.ServiceManager;
using MPO_Editor.Services.Settings;
using MPO_Editor.Services.StereoCursor;
using MPO_Editor.Utils.UserControls;
using MPO_Editor.Utils.ViewSideUtils;
using MPO_Editor.ViewModels.Editor;
using MPO_Editor.Model.Editor.Effects.FilterEffects;
using MPO_Editor.Model.Editor.Effects.RepairEffects;
using MPO_Editor.Model.StereoImages;
using Brush = System.Windows.Media.Brush;
using Color = System.Windows.Media.Color;

namespace MPO_Editor.Views.Editor
{
    public partial class RepairView : Window
    {
        #region Master Dependency Properties

        /// <summary>
        /// Created in the constructor and never replaced; the callbacks passed to it and the
        /// handlers below all act on this one instance.
        /// </summary>
        private readonly RepairViewModel _mViewModel;

        /// <summary>
        /// Shared by CloneBoxFadeIn and PositionPreview; each call appends its animations to this
        /// storyboard and then begins it against this window's name scope.
        /// </summary>
        private Storyboard _masterStoryBoard = new Storyboard();

        #endregion Master Dependency Properties

        #region Instantiation

        /// <summary>
        /// Takes the image shown in both previews and the repair effect the view model edits.
        /// </summary>
        public RepairView(StereoImage img, RepairEffect repairEffect)
        {
            // The view model is built and initialised before InitializeComponent so the
            // DataContext is in place when the XAML bindings first resolve. The callbacks let it
            // query and update this view without holding references to its controls.
            _mViewModel = new RepairViewModel();
            _mViewModel.Init(img, repairEffect, GetCursorPosition,
                MoveCursorImage, ShowCloneSize,
                ShowImgParalax, ShowCloneFeatherSize,
                IsPointerOverHistory, GetPositionOnImage, SetPreviewSource, ShowSourceCircles,
                ShowTotalMaskSize, WheelCloneSize, ShowSourcePickingOn, ShowSourcePickingOff);
            // Closing from the view model first unregisters the repair grids from the auto-hide
            // service, then closes the window.
            _mViewModel.CloseView += (sender, args) =>
            {
                ServiceManager.Resolve<IAutoHideService>().UnRegister(ViewType.Repair);
                Close();
            };
            DataContext = _mViewModel;
            InitializeComponent();
            // Must run after InitializeComponent, because it uses the named canvases, sliders,
            // overlays and selectors created there.
            initialiseFeatheredCombos();
            setUpParalaxValues();
            // The large brush cursor resource is used when the system cursor width is above 32,
            // and the small one otherwise.
            if (SystemParameters.CursorWidth > 32)
            { Cursor = ((FrameworkElement)Resources["BrushToggleOffCursor"]).Cursor; }
            else
            { Cursor = ((FrameworkElement)Resources["BrushToggleOffSmall"]).Cursor; }
            CursorImage.Source = StereoCursorService.ArrowCursor;
            var autoHideService = ServiceManager.Resolve<IAutoHideService>();
            // Passes the toolbar and footer grids by ref so the auto-hide service can show and
            // hide them for this view type.
            autoHideService.Register(new GridPair(ViewType.Repair, ref ToolbarGrid, ref FooterGrid));
            // On each hide, records the mouse position relative to ViewportGrid; the
            // Dispatcher.Invoke makes the read happen on the UI thread whichever thread raised
            // Hide.
            EventHandler onHide = (sender, args) => Application.Current.Dispatcher.Invoke(() => { autoHideService.PreviousMousePosition = new Point?(Mouse.GetPosition(ViewportGrid)); });
            autoHideService.Hide += onHide;
            // Removing the handler on Closed stops the service from calling into this window after
            // it has closed.
            Closed += (sender, args) => autoHideService.Hide -= onHide;
            // Fills both previews from the incoming image before any apply option has been
            // changed.
            SetPreviewSource(img, ApplyOptions.Both);
        }

        /// <summary>
        /// Applies the paralax service's window adjustment to ViewportGrid, and only does so once
        /// both the grid and the view model exist.
        /// </summary>
        private void setUpParalaxValues()
        {
            if (ViewportGrid != null)
            { 
                if(_mViewModel!=null)
                {
                    ServiceManager.Resolve<IParalaxService>().AdjustWindowParalax(ref ViewportGrid, 6, 7);
                }
            }
        }
        /// <summary>
        /// Initialise feathered combos.
        /// </summary>
        private void initialiseFeatheredCombos()
        {
            // Both selectors share one handler, so a change made in either one is mirrored to the
            // other and to the view model.
            LeftApplySelector.OnApplyOptionsChanged += CloneSelector_OnApplyOptionsChanged;
            RightApplySelector.OnApplyOptionsChanged += CloneSelector_OnApplyOptionsChanged;
            ShowTotalMaskSize(false);
            // These must run after ShowTotalMaskSize(false). That call sets both overlays to opacity 1
            // through a synchronous Invoke on the UI thread, and these lines bring them back to 0
            // so the overlays start hidden.
            LeftOverlay.Opacity = 0;
            RightOverlay.Opacity = 0;
            // The order of these Add calls fixes the child indices. Indices 0 and 1 on each canvas
            // are always the source outer and inner ellipses, and 2 and 3 are the destination
            // pair. The visibility code in this method and in ShowSourceCircles relies on that,
            // so adding or reordering children here shifts what those indices hide and show.
            LeftCanvas.Children.Add(_mViewModel.SourceOuterEllipse);
            LeftCanvas.Children.Add(_mViewModel.SourceInnerEllipse);
            RightCanvas.Children.Add(_mViewModel.SourceOuterEllipse2);
            RightCanvas.Children.Add(_mViewModel.SourceInnerEllipse2);
            LeftCanvas.Children.Add(_mViewModel.DestinationOuterEllipse);
            LeftCanvas.Children.Add(_mViewModel.DestinationInnerEllipse);
            RightCanvas.Children.Add(_mViewModel.DestinationOuterEllipse2);
            RightCanvas.Children.Add(_mViewModel.DestinationInnerEllipse2);
            // Places and colors every circle, and makes the source pair visible on both canvases;
            // the next four lines then hide indices 0 and 1 again, so the source circles start
            // positioned and colored but unseen.
            ShowSourceCircles(false);
            LeftCanvas.Children[0].Visibility = Visibility.Hidden;
            LeftCanvas.Children[1].Visibility = Visibility.Hidden;
            RightCanvas.Children[0].Visibility = Visibility.Hidden;
            RightCanvas.Children[1].Visibility = Visibility.Hidden;
            // Keeps the destination circles following the mouse on every move over the left
            // canvas.
            LeftCanvas.MouseMove += (sender, args) =>
            {
                SetPreviewCircles();
            };
            // Releasing a mouse button over the left canvas hides the source circles on both
            // canvases again, until ShowSourceCircles shows them.
            LeftCanvas.MouseUp += (e, i) =>
            {
                
                    LeftCanvas.Children[0].Visibility = Visibility.Hidden;
                    LeftCanvas.Children[1].Visibility = Visibility.Hidden;
                    RightCanvas.Children[0].Visibility = Visibility.Hidden;
                    RightCanvas.Children[1].Visibility = Visibility.Hidden;
                
            };
        }
        /// <summary>
        /// Sets the new apply option in both selectors, the view model and the clone history
        /// service, then redraws the previews from the history service's current image using that
        /// option.
        /// </summary>
        private void CloneSelector_OnApplyOptionsChanged(object sender, ApplyOptionsEventArgs args)
        {
            LeftApplySelector.Sync(args.Option);
            RightApplySelector.Sync(args.Option);
            _mViewModel.ApplyOptions = args.Option;
            ServiceManager.Resolve<ICloneHistoryService>().ApplyOptions = args.Option;
            SetPreviewSource(ServiceManager.Resolve<ICloneHistoryService>().GetCurrentImage(), args.Option);
        }
        #endregion Instantiation

        #region Class Methods

        /// <summary>
        /// Reports whether the pointer is over the history UI, so the view model can tell. As a
        /// side effect, while the history is shown and the pointer is over the list, the source
        /// circles are revealed.
        /// </summary>
        private bool IsPointerOverHistory()
        {
            try
            {
                if (_mViewModel.ShowEffectsHistory)
                {
                    if (HistoryListBox.IsMouseOver) ShowSourceCircles(true);
                }
                // With more than 12 items only the list and panel as a whole are tested. The
                // per-item test below is skipped, because it needs a generated container for each
                // item.
                if (HistoryListBox.Items.Count > 12)
                {
                    return HistoryListBox.IsMouseOver || HistoryPanel.IsMouseOver;
                }
                var itemsEnabled = HistoryListBox.Items.Cast<object>().ToList();
                if (_mViewModel.ShowEffectsHistory)
                {
                    // ContainerFromItem gives null for an item whose container has not been
                    // generated; the cast then yields null and reading IsMouseOver throws, which
                    // the catch below absorbs.
                    if (itemsEnabled.Any(i => ((ListBoxItem)HistoryListBox.ItemContainerGenerator.ContainerFromItem(i)).IsMouseOver)) return true;
                }
            }

            catch (NullReferenceException)
            {

            }

            // Reached when the history is hidden, when no item is hovered, or after the exception;
            // in each case only the panel's hover state decides.
            return HistoryPanel.IsMouseOver;
        }

        /// <summary>
        /// Gives mouse positions relative to ViewportGrid, the same element used for the auto-hide
        /// position.
        /// </summary>
        private Point GetCursorPosition(MouseEventArgs e)
        {
            return e.GetPosition(ViewportGrid);
        }

        /// <summary>
        /// Places the stereo cursor image. Its X comes from the current mouse position over
        /// LeftCanvas, converted to pixels, shifted by ImgParalax and converted back. Its Y is
        /// taken unchanged from the argument.
        /// </summary>
        private void MoveCursorImage(Point pixelCoordinates)
        {
            var pos = _mViewModel.GetPositionInPixels(Mouse.GetPosition(LeftCanvas));
            var deltaPos = _mViewModel.GetPositionInPoints(new Point(pos.X + _mViewModel.ImgParalax, 0));
            // Resets to the arrow cursor when the pixel X is below a third of the primary screen
            // width; for a 1920-wide screen that is 960 - 320 = 640.
            if (pos.X < (SystemParameters.PrimaryScreenWidth / 2) - (SystemParameters.PrimaryScreenWidth / 6))
            { CursorImage.Source = StereoCursorService.ArrowCursor; }
            Canvas.SetLeft(CursorImage, deltaPos.X);
            Canvas.SetTop(CursorImage, pixelCoordinates.Y);
        }

        /// <summary>
        /// Always repositions the destination circles. Unless destinationOnly is set, it also
        /// shows, positions and colors the source circles around ImgDataSourcePoint.
        /// </summary>
        private void ShowSourceCircles(bool destinationOnly = false)
        {
            SetPreviewCircles();
            if (destinationOnly) return;
            // The count checks guard the index access; after initialiseFeatheredCombos each canvas
            // holds four children, so indices 0 and 1 are the source pair.
            if (LeftCanvas.Children.Count > 1)
            {
                LeftCanvas.Children[0].Visibility = Visibility.Visible;
                LeftCanvas.Children[1].Visibility = Visibility.Visible;
            }

            if (RightCanvas.Children.Count > 1)
            {
                RightCanvas.Children[0].Visibility = Visibility.Visible;
                RightCanvas.Children[1].Visibility = Visibility.Visible;
            }
            // The outer circle's top-left is the source point minus half of TotalMaskSize on each
            // axis. For example, a point at (200, 150) with a mask of 80 gives (160, 110) before
            // conversion to points.
            var positionInPoints = _mViewModel.GetPositionInPoints(new Point(_mViewModel.ImgDataSourcePoint.X - _mViewModel.TotalMaskSize / 2, _mViewModel.ImgDataSourcePoint.Y - _mViewModel.TotalMaskSize / 2));
            Canvas.SetLeft(_mViewModel.SourceOuterEllipse, positionInPoints.X);
            Canvas.SetTop(_mViewModel.SourceOuterEllipse, positionInPoints.Y);
            // The inner circle is centred with CloneSize and moved left by a sixteenth of
            // CloneFeatherSize. For example, with the point at (200, 150), a size of 40 and a
            // feather of 32, this gives (200 - 20 - 2, 150 - 20) = (178, 130).
            var innerPositionInPoints = _mViewModel.GetPositionInPoints(new Point(_mViewModel.ImgDataSourcePoint.X - _mViewModel.CloneSize / 2 - _mViewModel.CloneFeatherSize / 16, _mViewModel.ImgDataSourcePoint.Y - _mViewModel.CloneSize / 2));
            Canvas.SetLeft(_mViewModel.SourceInnerEllipse, innerPositionInPoints.X);
            Canvas.SetTop(_mViewModel.SourceInnerEllipse, innerPositionInPoints.Y);
            // The right-canvas copies use the same offsets plus ImgParalax on X, so they sit at
            // the matching place in the other eye's image.
            var pos = _mViewModel.GetPositionInPoints(new Point(_mViewModel.ImgDataSourcePoint.X - _mViewModel.TotalMaskSize / 2 + _mViewModel.ImgParalax, _mViewModel.ImgDataSourcePoint.Y - _mViewModel.TotalMaskSize / 2));
            Canvas.SetLeft(_mViewModel.SourceOuterEllipse2, pos.X);
            Canvas.SetTop(_mViewModel.SourceOuterEllipse2, pos.Y);
            var location = _mViewModel.GetPositionInPoints(new Point(_mViewModel.ImgDataSourcePoint.X - _mViewModel.CloneSize / 2 - _mViewModel.CloneFeatherSize / 16 + _mViewModel.ImgParalax, _mViewModel.ImgDataSourcePoint.Y - _mViewModel.CloneSize / 2));
            Canvas.SetLeft(_mViewModel.SourceInnerEllipse2, location.X);
            Canvas.SetTop(_mViewModel.SourceInnerEllipse2, location.Y);
            // The far corner of the source area, including the ImgParalax shift and converted to
            // points; it is the point tested against the canvas width and height below.
            var pnt = _mViewModel.GetPositionInPoints(new Point(_mViewModel.ImgDataSourcePoint.X + 5 * _mViewModel.TotalMaskSize / 8 +_mViewModel.ImgParalax, _mViewModel.ImgDataSourcePoint.Y + _mViewModel.TotalMaskSize / 2));
            // Red when the source area reaches past the canvas edge. Orange when it is within 10
            // horizontally or 5 vertically of an edge, yellow when it is within 40 or 20, and
            // green otherwise. Each inner circle is less transparent than its outer circle.
            if (_mViewModel.ImgDataSourcePoint.X - _mViewModel.TotalMaskSize / 2 <= 0 || pnt.X > LeftCanvas.ActualWidth || _mViewModel.ImgDataSourcePoint.Y - _mViewModel.TotalMaskSize / 2 <= 0 || pnt.Y >= LeftCanvas.ActualHeight)
            {
                _mViewModel.SourceOuterEllipse.Fill = new SolidColorBrush(Color.FromArgb(128, 255, 0, 0));
                _mViewModel.SourceInnerEllipse.Fill = new SolidColorBrush(Color.FromArgb(192, 255, 0, 0));
                _mViewModel.SourceOuterEllipse2.Fill = new SolidColorBrush(Color.FromArgb(128, 255, 0, 0));
                _mViewModel.SourceInnerEllipse2.Fill = new SolidColorBrush(Color.FromArgb(192, 255, 0, 0));
            }
            else if (_mViewModel.ImgDataSourcePoint.X - _mViewModel.TotalMaskSize / 2 - 40 <= 0 || pnt.X + 40 > LeftCanvas.ActualWidth || _mViewModel.ImgDataSourcePoint.Y - _mViewModel.TotalMaskSize / 2 - 20 <= 0 || pnt.Y + 20 >= LeftCanvas.ActualHeight)
            {
                if (_mViewModel.ImgDataSourcePoint.X - _mViewModel.TotalMaskSize / 2 - 10 <= 0 || pnt.X + 10 > LeftCanvas.ActualWidth || _mViewModel.ImgDataSourcePoint.Y - _mViewModel.TotalMaskSize / 2 - 5 <= 0 || pnt.Y + 5 >= LeftCanvas.ActualHeight)
                {
                    _mViewModel.SourceOuterEllipse.Fill = new SolidColorBrush(Color.FromArgb(128, 255, 128, 0));
                    _mViewModel.SourceInnerEllipse.Fill = new SolidColorBrush(Color.FromArgb(192, 255, 128, 0));
                    _mViewModel.SourceOuterEllipse2.Fill = new SolidColorBrush(Color.FromArgb(128, 255, 128, 0));
                    _mViewModel.SourceInnerEllipse2.Fill = new SolidColorBrush(Color.FromArgb(192, 255, 128, 0));
                }
                else
                {
                    _mViewModel.SourceOuterEllipse.Fill = new SolidColorBrush(Color.FromArgb(128, 255, 255, 0));
                    _mViewModel.SourceInnerEllipse.Fill = new SolidColorBrush(Color.FromArgb(192, 255, 255, 0));
                    _mViewModel.SourceOuterEllipse2.Fill = new SolidColorBrush(Color.FromArgb(128, 255, 255, 0));
                    _mViewModel.SourceInnerEllipse2.Fill = new SolidColorBrush(Color.FromArgb(192, 255, 255, 0));
                }
            }
            else
            {
                _mViewModel.SourceOuterEllipse.Fill = new SolidColorBrush(Color.FromArgb(64, 0, 255, 0));
                _mViewModel.SourceInnerEllipse.Fill = new SolidColorBrush(Color.FromArgb(128, 0, 255, 0));
                _mViewModel.SourceOuterEllipse2.Fill = new SolidColorBrush(Color.FromArgb(64, 0, 255, 0));
                _mViewModel.SourceInnerEllipse2.Fill = new SolidColorBrush(Color.FromArgb(128, 0, 255, 0));
            }

        }
        /// <summary>
        /// Positions the four destination ellipses around the current mouse position over
        /// LeftCanvas. It uses the same offsets as the source circles: half of TotalMaskSize for
        /// the outer circles, half of CloneSize plus a sixteenth of CloneFeatherSize for the inner
        /// ones, and ImgParalax added for the right-canvas pair.
        /// </summary>
        private void SetPreviewCircles()
        {
            // Reads the mouse directly rather than from event args, so any caller, including
            // ShowSourceCircles, can refresh the circles at any time.
            var pos = _mViewModel.GetPositionInPixels(Mouse.GetPosition(LeftCanvas));
            var outerPosition = _mViewModel.GetPositionInPoints(new Point(pos.X - _mViewModel.TotalMaskSize / 2, pos.Y - _mViewModel.TotalMaskSize / 2));
            Canvas.SetLeft(_mViewModel.DestinationOuterEllipse, outerPosition.X);
            Canvas.SetTop(_mViewModel.DestinationOuterEllipse, outerPosition.Y);
            var innerPosition = _mViewModel.GetPositionInPoints(new Point(pos.X - _mViewModel.CloneSize / 2 - _mViewModel.CloneFeatherSize / 16, pos.Y - _mViewModel.CloneSize / 2));
            Canvas.SetLeft(_mViewModel.DestinationInnerEllipse, innerPosition.X);
            Canvas.SetTop(_mViewModel.DestinationInnerEllipse, innerPosition.Y);
            var outerPosition2 = _mViewModel.GetPositionInPoints(new Point(pos.X - _mViewModel.TotalMaskSize / 2 + _mViewModel.ImgParalax, pos.Y - _mViewModel.TotalMaskSize / 2));
            Canvas.SetLeft(_mViewModel.DestinationOuterEllipse2, outerPosition2.X);
            Canvas.SetTop(_mViewModel.DestinationOuterEllipse2, outerPosition2.Y);
            var location2 = _mViewModel.GetPositionInPoints(new Point(pos.X - _mViewModel.CloneSize / 2 - _mViewModel.CloneFeatherSize / 16 +_mViewModel.ImgParalax, pos.Y - _mViewModel.CloneSize / 2));
            Canvas.SetLeft(_mViewModel.DestinationInnerEllipse2, location2.X);
            Canvas.SetTop(_mViewModel.DestinationInnerEllipse2, location2.Y);
        }

        /// <summary>
        /// Any argument that is not a MouseEventArgs, null included, yields the origin. Otherwise
        /// the position is taken relative to LeftImage.
        /// </summary>
        private Point GetPositionOnImage(object o)
        {
            return o as MouseEventArgs == null ? new Point(0, 0) : ((MouseEventArgs)o).GetPosition(LeftImage);
        }

        /// <summary>
        /// Steps FeatherSliderRight by 2 per wheel event and keeps it between 5 and 99. For
        /// example, 98 goes to 99 on a scroll up, and 6 goes to 5 on a scroll down.
        /// </summary>
        private double WheelCloneSize(object e)
        {
            // An argument that is not a wheel event returns 0 and leaves the slider unchanged.
            if (e as MouseWheelEventArgs == null)
            { return 0; }
            // A zero delta takes the else branch and counts as a step down.
            if (((MouseWheelEventArgs)e).Delta > 0)
            {
                FeatherSliderRight.Value = Math.Min(99, FeatherSliderRight.Value + 2);
            }
            else
            {
                FeatherSliderRight.Value = Math.Max(5, FeatherSliderRight.Value - 2);
            }
            return FeatherSliderRight.Value;
        }

        /// <summary>
        /// Copies OffsetSlider's value, rounded to a whole number, into the left and right offset
        /// labels.
        /// </summary>
        private void ShowImgParalax()
        {
            var sizeToDouble = OffsetSlider.Value;
            OffsetLabel.Content = "BlurRadiusFormat1: " + sizeToDouble.ToString("0");
            OffsetLabelRight.Content = "BlurRadiusFormat1: " + sizeToDouble.ToString("0");
        }

        /// <summary>
        /// Copies FeatherSlider's value, rounded, into both clone-size labels.
        /// </summary>
        private void ShowCloneSize()
        {
            var sizeToDouble = FeatherSlider.Value;
            FeatherLabel.Content = "CloneSizeFormat1: " + sizeToDouble.ToString("0");
            FeatherLabelRight.Content = "CloneSizeFormat1: " + sizeToDouble.ToString("0");
        }

        /// <summary>
        /// Copies StrengthSlider's value, rounded, into both feather labels.
        /// </summary>
        private void ShowCloneFeatherSize()
        {
            var sizeToDouble = StrengthSlider.Value;
            StrengthLabel.Content = "CloneFeatherSizeFormat1: " + sizeToDouble.ToString("0");
            StrengthLabelRight.Content = "CloneFeatherSizeFormat1: " + sizeToDouble.ToString("0");
        }

        /// <summary>
        /// Updates both mask-size labels, moves the guidelines, and shows the overlays. When b is
        /// true it also starts the fade of the clone boxes.
        /// </summary>
        private void ShowTotalMaskSize(bool b)
        {
            var maskSize = ShiftSlider.Value;
            ShiftLabel.Content = "TotalMaskSizeFormat1: " + maskSize.ToString("0");
            ShiftLabelRight.Content = "TotalMaskSizeFormat1: " + maskSize.ToString("0");
            // The six guidelines sit 80 apart starting at 60, each moved right by the mask size; a
            // mask of 20 places them at 80, 160, 240, 320, 400 and 480.
            Canvas.SetLeft(Guideline1, 60 + maskSize);
            Canvas.SetLeft(Guideline2, 140 + maskSize);
            Canvas.SetLeft(Guideline3, 220 + maskSize);
            Canvas.SetLeft(Guideline4, 300 + maskSize);
            Canvas.SetLeft(Guideline5, 380 + maskSize);
            Canvas.SetLeft(Guideline6, 460 + maskSize);
            // Invoke is synchronous, so the overlays are already at opacity 1 when this method
            // returns; initialiseFeatheredCombos relies on that to reset them afterwards.
            Application.Current.Dispatcher.Invoke(() =>
            {
                this.LeftOverlay.Opacity = 1;
                this.RightOverlay.Opacity = 1;
                if (b)
                {
                    this.CloneBoxFadeIn();
                }
            });
        }

        /// <summary>
        /// Fades CloneComboView and CloneComboView2 from fully opaque to transparent over four
        /// seconds, starting at once.
        /// </summary>
        private void CloneBoxFadeIn()
        {
            var cloneBoxFadeInAnimation = new DoubleAnimation
            {
                From = 1.0,
                To = 0.0,
                Duration = new Duration(TimeSpan.FromMilliseconds(4000)),
                BeginTime = TimeSpan.FromMilliseconds(0.0)
            };
            // Caps the animation at 30 frames per second.
            Timeline.SetDesiredFrameRate(cloneBoxFadeInAnimation, 30);
            // Targets are given by name, so they resolve through this window's name scope when the
            // storyboard begins with this window as the containing object.
            Storyboard.SetTargetName(cloneBoxFadeInAnimation, "CloneComboView");
            Storyboard.SetTargetProperty(cloneBoxFadeInAnimation, new PropertyPath("(UIElement.Opacity)", 0));
            var cloneBoxFadeInAnimation2 = new DoubleAnimation
            {
                From = 1.0,
                To = 0.0,
                Duration = new Duration(TimeSpan.FromMilliseconds(4000)),
                BeginTime = TimeSpan.FromMilliseconds(0.0)
            };
            Timeline.SetDesiredFrameRate(cloneBoxFadeInAnimation2, 30);
            Storyboard.SetTargetName(cloneBoxFadeInAnimation2, "CloneComboView2");
            Storyboard.SetTargetProperty(cloneBoxFadeInAnimation2, new PropertyPath("(UIElement.Opacity)", 0));
            _masterStoryBoard.Children.Add(cloneBoxFadeInAnimation);
            _masterStoryBoard.Children.Add(cloneBoxFadeInAnimation2);
            _masterStoryBoard.Begin(this);
        }

        /// <summary>
        /// Fades the same two clone views back in from transparent. The first takes one second and
        /// the second a quarter second, run on the UI thread through Dispatcher.Invoke.
        /// </summary>
        private void PositionPreview()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                var cloneBoxFadeInAnimation = new DoubleAnimation
                {
                    From = 0.0,
                    To = 1.0,
                    Duration = new Duration(TimeSpan.FromMilliseconds(1000)),
                    BeginTime = TimeSpan.FromSeconds(0.0)
                };
                Storyboard.SetTargetName(cloneBoxFadeInAnimation, "CloneComboView");
                Storyboard.SetTargetProperty(cloneBoxFadeInAnimation, new PropertyPath("(UIElement.Opacity)"));
                var cloneBoxFadeInAnimation2 = new DoubleAnimation
                {
                    From = 0.0,
                    To = 1.0,
                    Duration = new Duration(TimeSpan.FromMilliseconds(250)),
                    BeginTime = TimeSpan.FromSeconds(0.0)
                };
                Storyboard.SetTargetName(cloneBoxFadeInAnimation2, "CloneComboView2");
                Storyboard.SetTargetProperty(cloneBoxFadeInAnimation2, new PropertyPath("(UIElement.Opacity)"));
                _masterStoryBoard.Children.Add(cloneBoxFadeInAnimation);
                _masterStoryBoard.Children.Add(cloneBoxFadeInAnimation2);
                _masterStoryBoard.Begin(this);
            });
        }

        /// <summary>
        /// Load the image chosen for preview purposes.
        /// </summary>
        private void SetPreviewSource(StereoImage img, ApplyOptions applyOption = ApplyOptions.Both)
        {
            // Both assignments are queued at Render priority, so they run after the caller returns
            // and may apply after later code in the same dispatcher turn.
            Dispatcher.BeginInvoke((Action)(() =>
            {
                // With LoadIndividualImages set, the option decides which eye fills the left
                // preview. Both and LeftOnly use the left image and RightOnly uses the right
                // image; without the setting, the left image is always used.
                if (ServiceManager.Resolve<ISettingsService>().Settings.EffectSettings.LoadIndividualImages)
                {
                    switch (applyOption)
                    {
                        case ApplyOptions.LeftOnly:
                            {
                                LeftImage.Source = img.LeftImage;
                                break;
                            }
                        case ApplyOptions.RightOnly:
                            {
                                LeftImage.Source = img.RightImage;
                                break;
                            }
                        case ApplyOptions.Both:
                            {
                                LeftImage.Source = img.LeftImage;
                                break;
                            }
                    }
                    return;
                }
                LeftImage.Source = img.LeftImage;
            }), DispatcherPriority.Render);

            Dispatcher.BeginInvoke((Action)(() =>
            {

                // For the right preview, LeftOnly puts the left image in, so both previews show
                // the same eye. RightOnly and Both use the right image, and without the setting
                // the right image is always used.
                if (ServiceManager.Resolve<ISettingsService>().Settings.EffectSettings.LoadIndividualImages)
                {
                    switch (applyOption)
                    {
                        case ApplyOptions.LeftOnly:
                            {
                                RightImage.Source = img.LeftImage;
                                break;
                            }
                        case ApplyOptions.RightOnly:
                            {
                                RightImage.Source = img.RightImage;
                                break;
                            }
                        case ApplyOptions.Both:
                            {
                                RightImage.Source = img.RightImage;
                                break;
                            }
                    }
                    return;
                }
                RightImage.Source = img.RightImage;
            }), DispatcherPriority.Render);
        }

        /// <summary>
        /// Switches the stereo cursor image to the hand while over the toggle; the null check
        /// covers events raised before the named element exists.
        /// </summary>
        private void Toggle_OnMouseEnter(object sender, MouseEventArgs e)
        {
            if (CursorImage != null)
                CursorImage.Source = StereoCursorService.HandCursor;
        }

        /// <summary>
        /// Shows the off template on both toggle buttons.
        /// </summary>
        private void ShowSourcePickingOff()
        {
            ToggleButton.ContentTemplate = (DataTemplate)this.Resources["BrushToggleOff"];
            ToggleButtonBottom.ContentTemplate = (DataTemplate)this.Resources["BrushToggleOff"];
        }

        /// <summary>
        /// Turning source picking on also sets both history buttons to their off template, in
        /// addition to switching the toggles on.
        /// </summary>
        private void ShowSourcePickingOn()
        {
            HistoryButton.ContentTemplate = (DataTemplate)this.Resources["OffRepair"];
            HistoryButtonBottom.ContentTemplate = (DataTemplate)this.Resources["OffRepair"];
            ToggleButton.ContentTemplate = (DataTemplate)this.Resources["BrushToggle"];
            ToggleButtonBottom.ContentTemplate = (DataTemplate)this.Resources["BrushToggle"];
        }

        private void Toggle_OnMouseLeave(object sender, MouseEventArgs e)
        {
            if (CursorImage != null)
                CursorImage.Source = StereoCursorService.ArrowCursor;
        }

        private void History_OnMouseEnter(object sender, MouseEventArgs e)
        {
            HistoryButton.ContentTemplate = (DataTemplate)this.Resources["OnRepair"];
            HistoryButtonBottom.ContentTemplate = (DataTemplate)this.Resources["OnRepair"];
            if (CursorImage != null)
                CursorImage.Source = StereoCursorService.HandCursor;
        }

        /// <summary>
        /// While the effects history is open the history buttons keep their on template after the
        /// pointer leaves.
        /// </summary>
        private void History_OnMouseLeave(object sender, MouseEventArgs e)
        {
            if (!_mViewModel.ShowEffectsHistory)
            {
                HistoryButton.ContentTemplate = (DataTemplate)this.Resources["OffRepair"];
                HistoryButtonBottom.ContentTemplate = (DataTemplate)this.Resources["OffRepair"];
            }
            if (CursorImage != null)
                CursorImage.Source = StereoCursorService.ArrowCursor;
        }

        private void Undo_OnMouseEnter(object sender, MouseEventArgs e)
        {
            UndoButton.ContentTemplate = (DataTemplate)this.Resources["OnHelp"];
            UndoButtonBottom.ContentTemplate = (DataTemplate)this.Resources["OnHelp"];
            if (CursorImage != null)
                CursorImage.Source = StereoCursorService.HandCursor;
        }

        private void UndoL_OnMouseLeave(object sender, MouseEventArgs e)
        {
            UndoButton.ContentTemplate = (DataTemplate)this.Resources["OffHelp"];
            UndoButtonBottom.ContentTemplate = (DataTemplate)this.Resources["OffHelp"];
            if (CursorImage != null)
                CursorImage.Source = StereoCursorService.ArrowCursor;
        }

        private void Apply_OnMouseEnter(object sender, MouseEventArgs e)
        {
            ApplyButton.ContentTemplate = (DataTemplate)this.Resources["OnApply"];
            ApplyButtonBottom.ContentTemplate = (DataTemplate)this.Resources["OnApply"];
            if (CursorImage != null)
                CursorImage.Source = StereoCursorService.HandCursor;
        }

        private void Apply_OnMouseLeave(object sender, MouseEventArgs e)
        {
            ApplyButton.ContentTemplate = (DataTemplate)this.Resources["OffApply"];
            ApplyButtonBottom.ContentTemplate = (DataTemplate)this.Resources["OffApply"];
            if (CursorImage != null)
                CursorImage.Source = StereoCursorService.ArrowCursor;
        }

        /// <summary>
        /// Hands the same scroll event to the scroll viewers of both the history and revert lists,
        /// so they receive the same scroll change.
        /// </summary>
        private void EffectsHistoryListBox_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (e == null) return;
            var scrollViewer = ViewSideUtilities.GetScrollViewer(HistoryListBox);
            ViewSideUtilities.ScrollIntoView(e, scrollViewer);
            scrollViewer = ViewSideUtilities.GetScrollViewer(RevertListBox);
            ViewSideUtilities.ScrollIntoView(e, scrollViewer);
        }

        /// <summary>
        /// Returns the index of the history item whose container is under the pointer, or -1 when
        /// there is none. Items without a generated container are skipped; if more than one
        /// matched, the last one wins.
        /// </summary>
        private int GetSelectedIndexHistory()
        {
            var returnVal = -1;
            foreach (var item in HistoryListBox.Items)
            {
                if (HistoryListBox.ItemContainerGenerator.ContainerFromItem(item) is ListBoxItem container)
                {
                    if (container.IsMouseOver)
                    {
                        returnVal = HistoryListBox.Items.IndexOf(item);
                    }
                }
            }
            return returnVal;
        }

        /// <summary>
        /// Highlights the hovered revert button, then the revert button in the row that matches the
        /// hovered history row. The lookup uses the history index in RevertListBox, so both lists
        /// must hold rows at matching indices.
        /// </summary>
        private void Revert_OnMouseEnter(object sender, MouseEventArgs e)
        {
            if (sender != null)
            {
                ((Button)sender).ContentTemplate = (DataTemplate)this.Resources["RevertToSelectedEffectDataTemplateOn"];
                var selectedIndex = GetSelectedIndexHistory();
                // Without a hovered history row there is no matching revert row to update, so the
                // method returns before the cursor is changed.
                if (selectedIndex == -1) return;
                var dataContext = RevertListBox.Items.GetItemAt(selectedIndex);
                if (RevertListBox.ItemContainerGenerator.ContainerFromItem(dataContext) is ListBoxItem container)
                {
                    var button = ViewSideUtilities.GetButton("RevertToEffectButton", container);
                    if (button != null)
                    {
                        button.ContentTemplate = (DataTemplate)this.Resources["RevertToSelectedEffectDataTemplateOn"];
                    }
                }
            }
            if (CursorImage != null)
                CursorImage.Source = StereoCursorService.HandCursor;
        }

        /// <summary>
        /// Resets the hover templates before running the command, with a synthetic mouse event for
        /// the primary device. The command receives the clicked button's DataContext, which is the
        /// row's item.
        /// </summary>
        private void Revert_OnClick(object sender, RoutedEventArgs e)
        {
            Revert_OnMouseLeave(sender, new MouseEventArgs(Mouse.PrimaryDevice, (int)DateTime.Now.Ticks));
            _mViewModel.RevertToEffectCommand.Execute(((Button)sender).DataContext);
        }

        /// <summary>
        /// Mirrors Revert_OnMouseEnter with the off template, and it also returns early when no
        /// history row is hovered.
        /// </summary>
        private void Revert_OnMouseLeave(object sender, MouseEventArgs e)
        {
            if (sender != null)
            {
                ((Button)sender).ContentTemplate = (DataTemplate)this.Resources["RevertToSelectedEffectDataTemplateOff"];
                var selectedIndex = GetSelectedIndexHistory();
                if (selectedIndex == -1) return;
                var dataContext = RevertListBox.Items.GetItemAt(selectedIndex);

                if (RevertListBox.ItemContainerGenerator.ContainerFromItem(dataContext) is ListBoxItem container)
                {
                    var button = ViewSideUtilities.GetButton("RevertToEffectButton", container);
                    if (button != null)
                    {
                        button.ContentTemplate = (DataTemplate)this.Resources["RevertToSelectedEffectDataTemplateOff"];
                    }
                }
            }
            if (CursorImage != null)
                CursorImage.Source = StereoCursorService.ArrowCursor;
        }

        /// <summary>
        /// Hovering a history row colors the revert row at the same index with opaque ARGB (255,
        /// 255, 230, 0); a row whose content is not found in HistoryListBox leaves the revert list
        /// unchanged.
        /// </summary>
        private void ListBoxItem_MouseEnter(object sender, MouseEventArgs e)
        {
            // Matches by the item content so the index lines up with RevertListBox, which is read
            // at the same position.
            var index = HistoryListBox.Items.IndexOf(((ListBoxItem)sender).Content);

            if (index != -1)
            {
                var contentString = RevertListBox.Items.GetItemAt(index);

                if (RevertListBox.ItemContainerGenerator.ContainerFromItem(contentString) is ListBoxItem container)
                {
                    ListBoxItem listBoxItem = container;
                    Color color = new Color();
                    color.A = byte.MaxValue;
                    color.R = byte.MaxValue;
                    color.G = (byte)230;
                    color.B = (byte)0;
                    listBoxItem.Foreground = (Brush)new SolidColorBrush(color);
                }
            }
        }

        /// <summary>
        /// Restores the matching revert row's text to opaque white. It also resets that row's
        /// revert button to its off template, since the pointer may leave the history row without
        /// passing through the button's own leave handler.
        /// </summary>
        private void ListBoxItem_MouseLeave(object sender, MouseEventArgs e)
        {
            var index = HistoryListBox.Items.IndexOf(((ListBoxItem)sender).Content);

            if (index != -1)
            {
                var contentString = RevertListBox.Items.GetItemAt(index);

                if (RevertListBox.ItemContainerGenerator.ContainerFromItem(contentString) is ListBoxItem container)
                {
                    var listBoxItem = container;
                    var color = new Color();
                    color.A = byte.MaxValue;
                    color.R = byte.MaxValue;
                    color.G = byte.MaxValue;
                    color.B = byte.MaxValue;
                    listBoxItem.Foreground = new SolidColorBrush(color);
                    var button = ViewSideUtilities.GetButton("RevertToEffectButton", container);
                    if (button != null)
                    {
                        button.ContentTemplate = (DataTemplate)this.Resources["RevertToSelectedEffectDataTemplateOff"];
                    }
                }
            }
        }
        #endregion Class Methods
    }
}
