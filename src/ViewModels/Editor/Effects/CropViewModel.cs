using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using GalaSoft.MvvmLight.Command;
using MPO_Editor.Model.Editor.Effects.SelectionEffects;
using MPO_Editor.Model.Editor.Settings.SelectionEffects;
using MPO_Editor.Services.Effects.EffectsProvider;
using MPO_Editor.Services.ServiceManager;

namespace MPO_Editor.ViewModels.Editor.Effects
{
    /// <summary>
    /// Crop panel. The selection is drawn on the left image by the view and kept by the current
    /// CropEffect. Apply cuts it out of both halves; leaving the effect takes the crop layout down.
    /// </summary>
    public class CropViewModel : EffectViewModel
    {
        private readonly IEffectsProviderService _effectsProviderService;
        private readonly Action _initiateCropAction;
        private readonly Action<object> _beginSelectionAction;
        private readonly Action _endSelectionAction;
        private readonly Action<object> _dragSelectionAction;
        private readonly Action _applyCropAction;
        private readonly Action _cancelSelectionAction;
        private readonly Action _cancelCropAction;
        private ICommand _initiateCropCommand;
        private ICommand _beginSelectionCommand;
        private ICommand _endSelectionCommand;
        private ICommand _dragSelectionCommand;

        /// <summary>
        /// The apply action runs after the crop is cut out, the cancel crop action whenever the
        /// crop effect ends.
        /// </summary>
        public CropViewModel(Action updateImageAction, Action initiateCropAction, Action<object> beginSelectionAction,
            Action endSelectionAction, Action<object> dragSelectionAction, Action applyCropAction,
            Action cancelSelectionAction, Action cancelCropAction)
            : base(updateImageAction, null)
        {
            _initiateCropAction = initiateCropAction;
            _beginSelectionAction = beginSelectionAction;
            _endSelectionAction = endSelectionAction;
            _dragSelectionAction = dragSelectionAction;
            _applyCropAction = applyCropAction;
            _cancelSelectionAction = cancelSelectionAction;
            _cancelCropAction = cancelCropAction;
            _effectsProviderService = ServiceManager.Resolve<IEffectsProviderService>();
            // The provider raises this before it lets go of the effect, so the crop is still current.
            _effectsProviderService.EffectDeactivated += OnCropDeactivated;
        }

        #region Public Properties
        public ICommand InitiateCropCommand
        {
            get { return _initiateCropCommand ?? (_initiateCropCommand = new RelayCommand(InitiateCropEffect)); }
        }

        /// <summary>
        /// The parameter must be the mouse button event arguments of the press.
        /// </summary>
        public ICommand BeginSelectionCommand
        {
            get { return _beginSelectionCommand ?? (_beginSelectionCommand = new RelayCommand<object>(_beginSelectionAction)); }
        }

        public ICommand EndSelectionCommand
        {
            get { return _endSelectionCommand ?? (_endSelectionCommand = new RelayCommand(_endSelectionAction)); }
        }

        /// <summary>
        /// The parameter must be the mouse event arguments of the move.
        /// </summary>
        public ICommand DragSelectionCommand
        {
            get { return _dragSelectionCommand ?? (_dragSelectionCommand = new RelayCommand<object>(_dragSelectionAction)); }
        }

        private CropEffect CurrentCrop
        {
            get { return _effectsProviderService.CurrentEffect as CropEffect; }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Turns on selection making. False when there is no crop or a selection is being adjusted.
        /// </summary>
        public bool InitiateCrop()
        {
            var crop = CurrentCrop;
            return crop != null && crop.EffectInitialization();
        }

        /// <summary>
        /// Gives the crop the rectangle that the view shows and the drag sizes.
        /// </summary>
        public void CreateSelectionRectangle()
        {
            var crop = CurrentCrop;
            if (crop != null)
            {
                crop.selectionRectangle = new Rectangle { Stroke = Brushes.White, StrokeThickness = 1, Width = 0, Height = 0 };
            }
        }

        /// <summary>
        /// Moves or resizes the selection. Returns the crop's code: -1 rejected, 0 or 1 moved, 4
        /// resized.
        /// </summary>
        public int AdjustSelection(Point position, string ratio)
        {
            var crop = CurrentCrop;
            return crop == null ? -1 : crop.Adjustments(position, ratio, crop.selectedSide);
        }

        /// <summary>
        /// Sizes the shown rectangle to the selection. A selection that grew too big first goes
        /// back to its starting width for the ratio.
        /// </summary>
        public void SetDimensions(string ratio, bool tooBig)
        {
            var crop = CurrentCrop;
            if (crop == null || crop.selectionRectangle == null)
                return;

            if (tooBig)
                crop.ResetDimensions(ratio);

            crop.selectionRectangle.Width = crop.GetDimensions("width");
            crop.selectionRectangle.Height = crop.GetDimensions("height");
        }

        /// <summary>
        /// Drops the selection once the view has taken it down, ready for a new one.
        /// </summary>
        public void CancelSelection()
        {
            var crop = CurrentCrop;
            if (crop == null)
                return;

            crop.CancelSelection();
            crop.selectionRectangle = null;
            crop.AdjustSelection = false;
            crop.EffectInitialization();
        }

        /// <summary>
        /// Clears the selection in the view.
        /// </summary>
        public void CancelCropSelection()
        {
            _cancelSelectionAction();
        }

        /// <summary>
        /// Cuts the selection out of both halves; the result stands as the pending effect. Without a
        /// selection nothing is cut.
        /// </summary>
        public void ApplyCrop()
        {
            var crop = CurrentCrop;
            if (crop != null)
            {
                _effectsProviderService.ApplyCurrentEffect(new CropSettings(crop.Dimensions), false);
            }
        }
        #endregion

        #region Private methods
        private void InitiateCropEffect()
        {
            _effectsProviderService.ActivateEffect<CropEffect>();
            CurrentCrop.Init(_applyCropAction);
            IsEffectActive = true;
            _initiateCropAction();
        }

        private void OnCropDeactivated(object sender, EventArgs e)
        {
            if (CurrentCrop != null)
            {
                _cancelCropAction();
            }
        }
        #endregion
    }
}
