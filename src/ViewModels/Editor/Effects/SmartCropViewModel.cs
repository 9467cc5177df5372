/*
 * Runs the smart-crop dialog. The initiate command activates a SmartCropEffect and opens a modal
 * SmartCropView on the history's current image, passing this view model to it. Init must run
 * first, because it supplies the crop function, the current-image getter and the mouse handler
 * that Apply and AutoShow call later. Applying takes the crop as a string and records it through
 * the provider as SmartCropSettings. It then deactivates the effect, refreshes the history,
 * redraws the image and raises CloseView.
 */
using System;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using MPO_Editor.Model.Editor.Effects.SelectionEffects;
using MPO_Editor.Model.Editor.Settings.SelectionEffects;
using MPO_Editor.Model.StereoImages;
using MPO_Editor.Services.AutoHide;
using MPO_Editor.Services.Effects.EffectsHistory;
using MPO_Editor.Services.Effects.EffectsProvider;
using MPO_Editor.Services.ServiceManager;
using MPO_Editor.Services.Settings;
using MPO_Editor.ViewModels.Reference;
using MPO_Editor.Views.Editor;
using MPO_Editor.Views.Reference;

namespace MPO_Editor.ViewModels.Editor.Effects
{
    public class SmartCropViewModel : EffectViewModel
    {
        /// <summary>
        /// Both services are resolved once in the constructor and reused, while other services are
        /// resolved at each use.
        /// </summary>
        private readonly IEffectsHistoryService _effectsHistoryService;
        private readonly IEffectsProviderService _effectsProviderService;
        private StereoImage _imageToCrop;
        public Int32Rect CroppedRect;
        private string _cropXml;
        private bool _showZoomMessage;
        private bool _imgIsCropped;

        /// <summary>
        /// Set by Init and called by Apply to get the crop description; calling Apply before Init
        /// throws a NullReferenceException here.
        /// </summary>
        private Func<string> GetCropAction;
        private Func<StereoImage> _getCurrentImageAction;
        private readonly Action _updateEffectHistoryAction;
        private Action<MouseEventArgs> _autoShowAction;

        private ICommand _initiateSmartCropCommand;
        private ICommand _applyCommand;
        private ICommand _showSmartCropReferenceCommand;
        private ICommand _autoShowCommand;
        private ICommand _closeCommand;

        /// <summary>
        /// showMessage is pushed through the ShowZoomMessage setter, so a change is raised only
        /// when it is true, because the field starts out false.
        /// </summary>
        public SmartCropViewModel(Action displayImageAction, Action resetEffectAction, Action updateEffectsHistoryAction, bool showMessage = false)
            : base(displayImageAction, resetEffectAction)
        {
            _updateEffectHistoryAction = updateEffectsHistoryAction;
            _effectsHistoryService = ServiceManager.Resolve<IEffectsHistoryService>();
            _effectsProviderService = ServiceManager.Resolve<IEffectsProviderService>();
            ShowZoomMessage = showMessage;
        }

        public StereoImage ImageToCrop
        {
            get { return _imageToCrop; }
            private set { _imageToCrop = value; }
        }

        public bool ShowZoomMessage
        {
            get { return _showZoomMessage; }
            set
            {
                // Bindings are notified only on a real change; setting the same value twice raises
                // nothing.
                if (_showZoomMessage != value)
                {
                    _showZoomMessage = value;
                    RaisePropertyChanged("ShowZoomMessage");
                }
            }
        }

        public bool ImgIsCropped
        {
            get { return _imgIsCropped; }
            set
            {
                if (_imgIsCropped != value)
                {
                    _imgIsCropped = value;
                    RaisePropertyChanged("ImgIsCropped");
                }
            }
        }

        public bool ShowReference
        {
            get
            {
                // The value is read from settings on every get and is never raised as changed, so
                // a view sees a settings change only when it reads the property again.
                return ServiceManager.Resolve<ISettingsService>().Settings.AdvancedSettings.ShowReference;
            }
        }

        /// <summary>
        /// Init also clears ImgIsCropped, so each initialisation starts as uncropped even if this
        /// instance was applied before.
        /// </summary>
        public void Init(StereoImage img, Func<string> cropAction, Func<StereoImage> getCurrentImageAction, Action<MouseEventArgs> autoShowAction)
        {
            ImageToCrop = img;
            GetCropAction = cropAction;
            _getCurrentImageAction = getCurrentImageAction;

            ImgIsCropped = false;
            _autoShowAction = autoShowAction;
        }

        #region Public Commands
        public ICommand InitiateSmartCropCommand
        {
            get
            {
                return _initiateSmartCropCommand ??
                       (_initiateSmartCropCommand = new RelayCommand(InitiateSmartCrop));
            }
        }

        public ICommand ApplyCommand
        {
            get { return _applyCommand ?? (_applyCommand = new RelayCommand(Apply)); }
        }

        public ICommand ShowSmartCropReferenceCommand 
        {
            get
            {
                return _showSmartCropReferenceCommand ??
                       (_showSmartCropReferenceCommand =
                        new RelayCommand(() =>
                            {
                                var refView = new ReferenceView(ReferenceSection.Editor, 5);
                                // Opens the reference window modally; the call blocks until that
                                // window closes.
                                refView.ShowDialog();
                            }));
            }
        }

        public ICommand AutoShowCommand
        {
            get { return _autoShowCommand ?? (_autoShowCommand = new RelayCommand<MouseEventArgs>(AutoShow)); }
        }

        public ICommand CloseCommand
        {
            get { return _closeCommand ?? (_closeCommand = new RelayCommand(OnClosingView));}
        }

        public void OnClosingView()
        {
            if (CloseView != null)
            {
                // The sender is null rather than this instance, so handlers must not rely on it.
                CloseView(null, new EventArgs());
            }
        }

        public event EventHandler CloseView;

        #endregion

        #region Private Methods
        private void InitiateSmartCrop()
        {
            // The cursor redraw flag is set first. The effect is activated after the view is built
            // but before ShowDialog, which blocks until the crop window closes.
            ServiceManager.Resolve<IAutoHideService>().ForceCursorRedraw = true;
            var scw = new SmartCropView(_effectsHistoryService.GetCurrentImage(), this);
            _effectsProviderService.ActivateEffect<SmartCropEffect>();
            scw.ShowDialog();
        }

        private void Apply()
        {
            // The crop string is taken first and recorded against the image from
            // _getCurrentImageAction. The effect is deactivated before the history is refreshed
            // and the image redrawn, and the view is closed last through CloseView.
            _cropXml = GetCropAction();
            ImgIsCropped = true;
            _effectsProviderService.AddCurrentEffect(new SmartCropSettings(_cropXml), _getCurrentImageAction(), true);
            _effectsProviderService.DeactivateCurrentEffect();
            _updateEffectHistoryAction();
            DisplayImage();
            OnClosingView();
        }

        private void AutoShow(MouseEventArgs e)
        {
            // Passes the mouse event to the handler from Init; if Init has not run, this throws.
            _autoShowAction(e);
        }
        #endregion
    }
}
