using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using GalaSoft.MvvmLight.Command;
using MPO_Editor.Model.Editor.Effects.FilterEffects;
using MPO_Editor.Model.Editor.Effects.RepairEffects;
using MPO_Editor.Model.Editor.History;
using MPO_Editor.Model.StereoImages;
using MPO_Editor.Services.AutoHide;
using MPO_Editor.Services.Effects.EffectsHistory;
using MPO_Editor.Services.ServiceManager;

namespace MPO_Editor.ViewModels.Editor
{
    /// <summary>
    /// Backs the repair dialog: the work area that the smart crop cut out is clone-brushed, each
    /// stroke is kept in the clone history, and Apply merges the result back through the
    /// RepairEffect. Sizes and points are in image pixels unless a name says points; the work
    /// area is shown uniformly scaled into half the primary screen, one half for each eye.
    /// </summary>
    public class RepairViewModel : BaseViewModel
    {
        #region Fields

        private ICloneHistoryService _cloneHistoryService;
        private RepairEffect _repairEffect;
        private bool _applied;

        // View callbacks, in the order Init receives them.
        private Action _cloneSizeChangedAction;
        private Action _imgParalaxChangedAction;
        private Action _cloneFeatherSizeChangedAction;
        private Func<bool> _isPointerOverHistoryFunc;
        private Func<object, Point> _getPositionOnImageFunc;
        private Action<StereoImage, ApplyOptions> _setPreviewSourceAction;
        private Action<bool> _showSourceCirclesAction;
        private Action<bool> _totalMaskSizeChangedAction;
        private Func<object, double> _wheelCloneSizeFunc;
        private Action _sourcePickingOnAction;
        private Action _sourcePickingOffAction;

        /// <summary>
        /// Image pixels per point on the canvases.
        /// </summary>
        private double _scale = 1;

        private double _cloneSize = 21;
        private double _cloneFeatherSize = 10;
        private double _totalMaskSize = 41;
        private double _imgParalax;
        private Point _imgDataSourcePoint;
        private Point _pickedSource;
        private bool _sourceIsSet;
        private bool _pickSource;
        private bool _showEffectsHistory;
        private ApplyOptions _applyOptions = ApplyOptions.Both;
        private List<AppliedRepair> _appliedRepairs = new List<AppliedRepair>();

        // The stroke in progress: the image as it was when the button went down (read from) and the
        // one being painted (written to), the source-to-destination offset and the last dab.
        private RawImageData _strokeLeft;
        private RawImageData _strokeRight;
        private RawImageData _paintedLeft;
        private RawImageData _paintedRight;
        private Vector _strokeOffset;
        private Point _lastDab;
        private string _imageName;

        private ICommand _toggleSourcePickingCommand;
        private ICommand _toggleHistoryCommand;
        private ICommand _undoCommand;
        private ICommand _applyCommand;
        private ICommand _revertToEffectCommand;
        private ICommand _beginRepairCommand;
        private ICommand _continueRepairCommand;
        private ICommand _endRepairCommand;
        private ICommand _wheelCommand;

        #endregion

        #region Init

        public RepairViewModel()
        {
            SourceOuterEllipse = CreateEllipse();
            SourceInnerEllipse = CreateEllipse();
            SourceOuterEllipse2 = CreateEllipse();
            SourceInnerEllipse2 = CreateEllipse();
            DestinationOuterEllipse = CreateEllipse(Color.FromArgb(48, 255, 255, 255));
            DestinationInnerEllipse = CreateEllipse(Color.FromArgb(96, 255, 255, 255));
            DestinationOuterEllipse2 = CreateEllipse(Color.FromArgb(48, 255, 255, 255));
            DestinationInnerEllipse2 = CreateEllipse(Color.FromArgb(96, 255, 255, 255));
        }

        /// <summary>
        /// Called by the view before its InitializeComponent, so no callback runs here. The first
        /// two are the stereo cursor's (position in the viewport, place the cursor); the label
        /// callbacks follow the sliders they describe.
        /// </summary>
        public void Init(StereoImage img, RepairEffect repairEffect,
            Func<MouseEventArgs, Point> getCursorPositionFunc, Action<Point> mouseMoveAction,
            Action cloneSizeChangedAction, Action imgParalaxChangedAction, Action cloneFeatherSizeChangedAction,
            Func<bool> isPointerOverHistoryFunc, Func<object, Point> getPositionOnImageFunc,
            Action<StereoImage, ApplyOptions> setPreviewSourceAction, Action<bool> showSourceCirclesAction,
            Action<bool> totalMaskSizeChangedAction, Func<object, double> wheelCloneSizeFunc,
            Action sourcePickingOnAction, Action sourcePickingOffAction)
        {
            // Every mouse move over the window also shows the auto-hidden toolbars again.
            InitBaseViewModel(e =>
            {
                var position = getCursorPositionFunc(e);
                ServiceManager.Resolve<IAutoHideService>().Show(position);
                return position;
            }, mouseMoveAction);
            _repairEffect = repairEffect;
            _cloneSizeChangedAction = cloneSizeChangedAction;
            _imgParalaxChangedAction = imgParalaxChangedAction;
            _cloneFeatherSizeChangedAction = cloneFeatherSizeChangedAction;
            _isPointerOverHistoryFunc = isPointerOverHistoryFunc;
            _getPositionOnImageFunc = getPositionOnImageFunc;
            _setPreviewSourceAction = setPreviewSourceAction;
            _showSourceCirclesAction = showSourceCirclesAction;
            _totalMaskSizeChangedAction = totalMaskSizeChangedAction;
            _wheelCloneSizeFunc = wheelCloneSizeFunc;
            _sourcePickingOnAction = sourcePickingOnAction;
            _sourcePickingOffAction = sourcePickingOffAction;
            _imageName = img.ImageName;

            // Uniform fit of the work area into one eye's half of the screen.
            _scale = Math.Max(img.LeftImage.PixelWidth / (SystemParameters.PrimaryScreenWidth / 2),
                img.LeftImage.PixelHeight / SystemParameters.PrimaryScreenHeight);
            UpdateEllipseSizes();

            _cloneHistoryService = ServiceManager.Resolve<ICloneHistoryService>();
            _cloneHistoryService.ApplyOptions = _applyOptions;
            _cloneHistoryService.InitializeHistory(img, setPreviewSourceAction, UpdateAppliedRepairs);
            UpdateAppliedRepairs();

            // Every way out but Apply (Escape, the close command) takes the work area's smart crop
            // out of the editor's history again. This runs before the view's own handler closes it.
            CloseView += (sender, args) =>
            {
                if (!_applied) _repairEffect.RemoveSmartCropEffect();
            };
        }

        #endregion

        #region Properties

        public Ellipse SourceOuterEllipse { get; private set; }
        public Ellipse SourceInnerEllipse { get; private set; }
        public Ellipse SourceOuterEllipse2 { get; private set; }
        public Ellipse SourceInnerEllipse2 { get; private set; }
        public Ellipse DestinationOuterEllipse { get; private set; }
        public Ellipse DestinationInnerEllipse { get; private set; }
        public Ellipse DestinationOuterEllipse2 { get; private set; }
        public Ellipse DestinationInnerEllipse2 { get; private set; }

        /// <summary>
        /// Which eye a stroke paints: the left image, the right one, or both.
        /// </summary>
        public ApplyOptions ApplyOptions
        {
            get { return _applyOptions; }
            set { _applyOptions = value; RaisePropertyChanged(() => ApplyOptions); }
        }

        /// <summary>
        /// True while the clone history lists are shown.
        /// </summary>
        public bool ShowEffectsHistory
        {
            get { return _showEffectsHistory; }
            set
            {
                if (_showEffectsHistory != value)
                {
                    _showEffectsHistory = value;
                    RaisePropertyChanged(() => ShowEffectsHistory);
                }
            }
        }

        /// <summary>
        /// Entries of the clone history, the original first.
        /// </summary>
        public List<AppliedRepair> AppliedRepairs
        {
            get { return _appliedRepairs; }
            private set { _appliedRepairs = value; RaisePropertyChanged(() => AppliedRepairs); }
        }

        /// <summary>
        /// Where the clone is taken from, in pixels of the left image.
        /// </summary>
        public Point ImgDataSourcePoint
        {
            get { return _imgDataSourcePoint; }
        }

        /// <summary>
        /// Diameter of the part that is copied at full strength.
        /// </summary>
        public double CloneSize
        {
            get { return _cloneSize; }
            set
            {
                if (_cloneSize != value)
                {
                    _cloneSize = value;
                    RaisePropertyChanged(() => CloneSize);
                    SizeChanged(_cloneSizeChangedAction);
                }
            }
        }

        /// <summary>
        /// Width of the fade at the edge of the mask: the copy fades out over this many pixels
        /// inside the mask's rim.
        /// </summary>
        public double CloneFeatherSize
        {
            get { return _cloneFeatherSize; }
            set
            {
                if (_cloneFeatherSize != value)
                {
                    _cloneFeatherSize = value;
                    RaisePropertyChanged(() => CloneFeatherSize);
                    SizeChanged(_cloneFeatherSizeChangedAction);
                }
            }
        }

        /// <summary>
        /// Diameter of the whole mask; nothing outside it is touched.
        /// </summary>
        public double TotalMaskSize
        {
            get { return _totalMaskSize; }
            set
            {
                if (_totalMaskSize != value)
                {
                    _totalMaskSize = value;
                    RaisePropertyChanged(() => TotalMaskSize);
                    SizeChanged(null);
                }
            }
        }

        /// <summary>
        /// Horizontal shift, in pixels, of the right eye's brush against the left eye's: the same
        /// detail stands further right in the right image by this much.
        /// </summary>
        public double ImgParalax
        {
            get { return _imgParalax; }
            set
            {
                if (_imgParalax != value)
                {
                    _imgParalax = value;
                    RaisePropertyChanged(() => ImgParalax);
                    _imgParalaxChangedAction?.Invoke();
                    _showSourceCirclesAction?.Invoke(true);
                }
            }
        }

        #endregion

        #region Conversions

        public Point GetPositionInPixels(Point positionInPoints)
        {
            return new Point(positionInPoints.X * _scale, positionInPoints.Y * _scale);
        }

        public Point GetPositionInPoints(Point positionInPixels)
        {
            return new Point(positionInPixels.X / _scale, positionInPixels.Y / _scale);
        }

        #endregion

        #region Commands

        /// <summary>
        /// The toggle button: the next click on the image picks the source.
        /// </summary>
        public ICommand ToggleSourcePickingCommand
        {
            get
            {
                return _toggleSourcePickingCommand ?? (_toggleSourcePickingCommand = new RelayCommand(() =>
                {
                    _pickSource = !_pickSource;
                    if (_pickSource)
                    {
                        ShowEffectsHistory = false;
                        _sourcePickingOnAction();
                    }
                    else
                    {
                        _sourcePickingOffAction();
                    }
                }));
            }
        }

        public ICommand ToggleHistoryCommand
        {
            get
            {
                return _toggleHistoryCommand ?? (_toggleHistoryCommand = new RelayCommand(() =>
                {
                    ShowEffectsHistory = !ShowEffectsHistory;
                    if (ShowEffectsHistory && _pickSource)
                    {
                        _pickSource = false;
                        _sourcePickingOffAction();
                    }
                }));
            }
        }

        /// <summary>
        /// Takes the last stroke back; the original stays.
        /// </summary>
        public ICommand UndoCommand
        {
            get
            {
                return _undoCommand ?? (_undoCommand = new RelayCommand(() =>
                    _cloneHistoryService.RevertChangesToEffect(_cloneHistoryService.ListAllAppliedEffects().Count - 1)));
            }
        }

        /// <summary>
        /// Merges the current work area back into the picture as one history entry and closes.
        /// </summary>
        public ICommand ApplyCommand
        {
            get
            {
                return _applyCommand ?? (_applyCommand = new RelayCommand(() =>
                {
                    _applied = true;
                    _repairEffect.SaveEffect(_cloneHistoryService.GetCurrentImage());
                    OnClosingView();
                }));
            }
        }

        /// <summary>
        /// Parameter: the AppliedRepair of the row whose revert button was clicked.
        /// </summary>
        public ICommand RevertToEffectCommand
        {
            get
            {
                return _revertToEffectCommand ?? (_revertToEffectCommand = new RelayCommand<object>(o =>
                {
                    var appliedRepair = o as AppliedRepair;
                    if (appliedRepair != null) appliedRepair.RevertCommand.Execute(null);
                }));
            }
        }

        /// <summary>
        /// Button down on the left image: picks the source, or starts a stroke from it.
        /// </summary>
        public ICommand BeginRepairCommand
        {
            get { return _beginRepairCommand ?? (_beginRepairCommand = new RelayCommand<MouseEventArgs>(BeginRepair)); }
        }

        public ICommand ContinueRepairCommand
        {
            get
            {
                return _continueRepairCommand ?? (_continueRepairCommand = new RelayCommand<MouseEventArgs>(e =>
                {
                    if (_strokeLeft == null) return;
                    // A button let go outside the image ends the stroke at the next move.
                    if (e.LeftButton != MouseButtonState.Pressed)
                    {
                        EndRepair();
                        return;
                    }
                    var position = GetPositionInPixels(_getPositionOnImageFunc(e));
                    if ((position - _lastDab).Length < Math.Max(1, CloneSize / 4)) return;
                    Dab(position);
                }));
            }
        }

        /// <summary>
        /// Button up: the painted stroke becomes one entry of the clone history.
        /// </summary>
        public ICommand EndRepairCommand
        {
            get
            {
                return _endRepairCommand ?? (_endRepairCommand = new RelayCommand(EndRepair));
            }
        }

        /// <summary>
        /// The wheel sets the clone size through the view's slider.
        /// </summary>
        public ICommand WheelCommand
        {
            get { return _wheelCommand ?? (_wheelCommand = new RelayCommand<MouseWheelEventArgs>(e => _wheelCloneSizeFunc(e))); }
        }

        #endregion

        #region Private Methods

        private void BeginRepair(MouseEventArgs e)
        {
            if (_isPointerOverHistoryFunc()) return;
            var position = GetPositionInPixels(_getPositionOnImageFunc(e));
            if (_pickSource || !_sourceIsSet)
            {
                _imgDataSourcePoint = _pickedSource = position;
                _sourceIsSet = true;
                if (_pickSource)
                {
                    _pickSource = false;
                    _sourcePickingOffAction();
                }
                _showSourceCirclesAction(false);
                return;
            }
            var current = _cloneHistoryService.GetCurrentImage();
            _strokeLeft = new RawImageData(current.LeftImage);
            _strokeRight = new RawImageData(current.RightImage);
            _paintedLeft = Copy(_strokeLeft);
            _paintedRight = Copy(_strokeRight);
            _strokeOffset = _imgDataSourcePoint - position;
            Dab(position);
        }

        private void EndRepair()
        {
            if (_strokeLeft == null) return;
            var repaired = new StereoImage(_imageName, _paintedLeft.GetBitmap(), _paintedRight.GetBitmap());
            _cloneHistoryService.AddRepair(repaired, RepairType.Clone);
            UpdateAppliedRepairs();
            // Each stroke starts from the picked source again.
            _imgDataSourcePoint = _pickedSource;
            _strokeLeft = _strokeRight = _paintedLeft = _paintedRight = null;
        }

        /// <summary>
        /// Copies one mask from the source (destination plus the stroke's offset) onto the
        /// destination, in the eyes that ApplyOptions names; the right eye's pair is shifted by
        /// ImgParalax. The source circles follow, and the preview shows the painted image.
        /// </summary>
        private void Dab(Point destination)
        {
            _lastDab = destination;
            var source = destination + _strokeOffset;
            _imgDataSourcePoint = source;
            int dx = (int)Math.Round(destination.X);
            int dy = (int)Math.Round(destination.Y);
            int sx = (int)Math.Round(source.X);
            int sy = (int)Math.Round(source.Y);
            int shift = (int)Math.Round(ImgParalax);
            if (ApplyOptions != ApplyOptions.RightOnly)
            {
                CloneMask(_strokeLeft, _paintedLeft, sx, sy, dx, dy, CloneSize, TotalMaskSize, CloneFeatherSize);
            }
            if (ApplyOptions != ApplyOptions.LeftOnly)
            {
                CloneMask(_strokeRight, _paintedRight, sx + shift, sy, dx + shift, dy, CloneSize, TotalMaskSize, CloneFeatherSize);
            }
            _setPreviewSourceAction(new StereoImage(_imageName, _paintedLeft.GetBitmap(), _paintedRight.GetBitmap()), ApplyOptions);
            _showSourceCirclesAction(false);
        }

        /// <summary>
        /// Blends the disc around (sourceX, sourceY) of <paramref name="from"/> into the disc
        /// around (destinationX, destinationY) of <paramref name="to"/>. The weight is 1 inside
        /// cloneSize, falls to 0 over the last featherSize pixels before the rim of totalMaskSize,
        /// and is 0 outside it. Pixels whose source or destination lies outside the image are
        /// skipped.
        /// </summary>
        private static void CloneMask(RawImageData from, RawImageData to, int sourceX, int sourceY, int destinationX, int destinationY,
            double cloneSize, double totalMaskSize, double featherSize)
        {
            var core = cloneSize / 2;
            var rim = Math.Max(core, totalMaskSize / 2);
            var feather = Math.Max(1, featherSize);
            var reach = (int)Math.Ceiling(rim);
            for (var y = -reach; y <= reach; y++)
            {
                for (var x = -reach; x <= reach; x++)
                {
                    var distance = Math.Sqrt(x * x + y * y);
                    var weight = distance <= core ? 1 : Math.Min(1, (rim - distance) / feather);
                    if (weight <= 0) continue;
                    int tx = destinationX + x;
                    int ty = destinationY + y;
                    int fx = sourceX + x;
                    int fy = sourceY + y;
                    if (tx < 0 || ty < 0 || fx < 0 || fy < 0 || tx >= to.NumberOfColums || fx >= from.NumberOfColums
                        || ty >= to.NumberOfRows || fy >= from.NumberOfRows) continue;
                    int target = ty * to.NumberOfColums + tx;
                    int origin = fy * from.NumberOfColums + fx;
                    to.Red[target] = Blend(to.Red[target], from.Red[origin], weight);
                    to.Green[target] = Blend(to.Green[target], from.Green[origin], weight);
                    to.Blue[target] = Blend(to.Blue[target], from.Blue[origin], weight);
                }
            }
        }

        private static byte Blend(byte below, byte above, double weight)
        {
            return (byte)Math.Round(below + (above - below) * weight);
        }

        private static RawImageData Copy(RawImageData image)
        {
            return new RawImageData(image.BytesPerPixel, image.NumberOfRows, image.NumberOfColums,
                (byte[])image.Red.Clone(), (byte[])image.Green.Clone(), (byte[])image.Blue.Clone());
        }

        /// <summary>
        /// Called by the clone history whenever it pops entries, and after each stroke.
        /// </summary>
        private void UpdateAppliedRepairs()
        {
            AppliedRepairs = _cloneHistoryService.ListAllAppliedEffects();
        }

        private void SizeChanged(Action labelAction)
        {
            UpdateEllipseSizes();
            labelAction?.Invoke();
            _totalMaskSizeChangedAction?.Invoke(true);
            _showSourceCirclesAction?.Invoke(true);
        }

        private void UpdateEllipseSizes()
        {
            foreach (var ellipse in new[] { SourceOuterEllipse, SourceOuterEllipse2, DestinationOuterEllipse, DestinationOuterEllipse2 })
            {
                ellipse.Width = ellipse.Height = TotalMaskSize / _scale;
            }
            // The view sets the inner ones CloneFeatherSize/16 further left than half the clone
            // size, so they are that much wider on each side and stay centred.
            foreach (var ellipse in new[] { SourceInnerEllipse, SourceInnerEllipse2, DestinationInnerEllipse, DestinationInnerEllipse2 })
            {
                ellipse.Width = (CloneSize + CloneFeatherSize / 8) / _scale;
                ellipse.Height = CloneSize / _scale;
            }
        }

        private static Ellipse CreateEllipse(Color? fill = null)
        {
            return new Ellipse
            {
                IsHitTestVisible = false,
                Stroke = Brushes.White,
                StrokeThickness = 1,
                Fill = fill.HasValue ? new SolidColorBrush(fill.Value) : null
            };
        }

        #endregion
    }
}
