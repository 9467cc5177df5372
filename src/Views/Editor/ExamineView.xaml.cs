using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using MPO_Editor.Model.Editor.Effects.FilterEffects;
using MPO_Editor.Model.StereoImages;
using MPO_Editor.Services.AutoHide;
using MPO_Editor.Services.Paralax;
using MPO_Editor.Services.ServiceManager;
using MPO_Editor.Services.Settings;
using MPO_Editor.Services.StereoCursor;
using MPO_Editor.Utils.UserControls;
using MPO_Editor.ViewModels.Reference;
using MPO_Editor.Views.Reference;

namespace MPO_Editor.Views.Editor
{
    /// <summary>
    /// Allows the user to zoom the image; a common gallery feature.
    /// Utilizes the IAutoHide service to animate a button panel
    /// change in and out of view.
    /// </summary>
    public partial class ExamineView : Window
    {
        // maintain reference to the underlying mpo at all times
        private readonly StereoImage _mpoImage;

        // cache loaded images for caching Options speedup
        private StereoImage _originalImageCrop;
        private StereoImage _originalImageMask;
        
        /// <summary>
        ///     the amt to crop this view to adjust for any bitmap offsetting due to aliased filter effects
        /// </summary>
        public const int Compensation = 162;

        public ExamineView(StereoImage mpoImage)
        {
            InitializeComponent();

            (ServiceManager.Resolve<IParalaxService>()).AdjustWindowParalax(ref contentGrid, 1, 2);

            // open image examine view from the mpo in this view
            _mpoImage = mpoImage;
            ResizeImage();

            // register the Options click handlers in this view
            leftApplySelector.OnApplyOptionsChanged += ApplyOptionsSelector_OnApplyOptionsChanged;
            rightApplySelector.OnApplyOptionsChanged += ApplyOptionsSelector_OnApplyOptionsChanged;

            // pick the cursor matching the system cursor size
            if (SystemParameters.CursorWidth > 32)
            {
                Cursor = ((FrameworkElement) Resources["KinectCursor"]).Cursor;
            }
            else
            {
                Cursor = ((FrameworkElement) Resources["DefaultCursor"]).Cursor;
            }

            // set default cursor state
            stereoCursorImage.Source = StereoCursorService.ArrowCursor;

            // attaches the AutoHide service
            var autoHideService = ServiceManager.Resolve<IAutoHideService>();
            // Paired with UnRegister in BackBtn_OnClick. Every close path through that handler,
            // Escape included, releases the registration.
            autoHideService.Register(new GridPair(ViewType.Examine, ref autoHideGridFirst, ref autoHideGridSecond));
            
            // register for the message indicating AutoHide has timed out
            EventHandler onHide = delegate
            {
                // Invoke runs this on the application's UI thread, where WPF elements must be
                // touched, whatever thread raises Hide.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // The system cursor and the drawn stereo cursor are both hidden on timeout.
                    // ExamineView_OnMouseMove restores both.
                    Cursor = Cursors.None;
                    stereoCursorImage.Visibility = Visibility.Hidden;
                    autoHideService.PreviousMousePosition = Mouse.GetPosition(contentGrid);
                });
            };
            autoHideService.Hide += onHide;
            Closed += (sender, args) => autoHideService.Hide -= onHide;
            
            // see if we need to hide the Reference Library 
            var settingsService = ServiceManager.Resolve<ISettingsService>();
            if (!settingsService.Settings.AdvancedSettings.ShowReference)
            {
                // Both panels carry a Help button, so both are collapsed together.
                helpButton.Visibility = secondaryHelpButton.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// deduce orientation and set bitmap accordingly
        /// </summary>
        private void ResizeImage()
        {
            // Height over width of the left image, which is used to size both halves. For a
            // 4000x3000 image the ratio is 0.75.
            var ratio = ((double) _mpoImage.LeftImage.PixelHeight)/_mpoImage.LeftImage.PixelWidth;

            // compare screen dims with image dims
            if (SystemParameters.PrimaryScreenHeight/SystemParameters.PrimaryScreenWidth >= ratio)
            {
                zoomableView.ChangeHeight((int) (SystemParameters.PrimaryScreenWidth*ratio));
                zoomableView.ChangeWidth((int) (SystemParameters.PrimaryScreenWidth/2));
            }
            else
            {
                // Each image gets half the screen width, hence the /2. In the 0.75 example this
                // gives 1080 / 0.75 / 2 = 720 wide and 1080 high.
                zoomableView.ChangeWidth((int) (SystemParameters.PrimaryScreenHeight*(1.0/ratio)/2));
                zoomableView.ChangeHeight((int) SystemParameters.PrimaryScreenHeight);
            }

            // (re)load image(s)
            zoomableView.LeftImage = _mpoImage.LeftImage;
            zoomableView.RightImage = _mpoImage.RightImage;
        }

        /// <summary>
        /// handle when the user applies any option to both images
        /// </summary>
        private void ApplyOptionsSelector_OnApplyOptionsChanged(object sender, ApplyOptionsEventArgs args)
        {
            ApplyOptionsSelector selector;
            if (sender as ApplyOptionsSelector != null)
            {
                selector = (ApplyOptionsSelector) sender;
            }
            else
            {
                return;
            }

            // sync the buttons
            if (selector.Name.Equals(leftApplySelector.Name))
            {
                rightApplySelector.Sync(args.Option);
            }
            else
            {
                leftApplySelector.Sync(args.Option);
            }

            // apply selected option
            switch (args.Option)
            {
                case ApplyOptions.Both:
                    ApplyToBoth();
                    break;
                case ApplyOptions.LeftOnly:
                    ApplyToLeftOnly();
                    break;
                case ApplyOptions.RightOnly:
                    ApplyToRightOnly();
                    break;
            }
        }

        /// <summary>
        ///     apply changes to left and right images unfiltered
        /// </summary>
        private void ApplyToBoth()
        {
            if (_mpoImage != null)
            {
                zoomableView.LeftImage = _mpoImage.LeftImage;
                zoomableView.RightImage = _mpoImage.RightImage;
            }
        }

        /// <summary>
        ///     apply changes to left image only unfiltered
        /// </summary>
        private void ApplyToLeftOnly()
        {
            // The crop rectangles below are PixelWidth - Compensation wide. Narrower images are
            // left as they are rather than given a negative width.
            if (_mpoImage == null || (_mpoImage != null && _mpoImage.LeftImage.PixelWidth < Compensation)) return;

            // Built once and reused. _mpoImage is readonly, so the cached crops never go stale.
            if (_originalImageCrop == null)
            {
                // crop offset copies of the left image
                _originalImageCrop = new StereoImage("Image_Copy",
                    new CroppedBitmap(_mpoImage.LeftImage,
                        new Int32Rect(Compensation, 0, _mpoImage.LeftImage.PixelWidth - Compensation,
                            _mpoImage.LeftImage.PixelHeight)), new CroppedBitmap(_mpoImage.LeftImage,
                                new Int32Rect(0, 0, _mpoImage.LeftImage.PixelWidth - Compensation,
                                    _mpoImage.LeftImage.PixelHeight)));
            }
            zoomableView.LeftImage = _originalImageCrop.LeftImage;
            zoomableView.RightImage = _originalImageCrop.RightImage;
        }

        /// <summary>
        ///     apply changes to right image only unfiltered
        /// </summary>
        private void ApplyToRightOnly()
        {
            if (_mpoImage == null || (_mpoImage != null && _mpoImage.RightImage.PixelWidth < Compensation)) return;


            if (_originalImageMask == null)
            {
                // crop offset copies of the right image
                _originalImageMask = new StereoImage("Image_Copy",
                    new CroppedBitmap(_mpoImage.RightImage,
                        new Int32Rect(Compensation, 0, _mpoImage.RightImage.PixelWidth - Compensation,
                            _mpoImage.RightImage.PixelHeight)), new CroppedBitmap(_mpoImage.RightImage,
                                new Int32Rect(0, 0, _mpoImage.RightImage.PixelWidth - Compensation,
                                    _mpoImage.RightImage.PixelHeight)));
            }

            zoomableView.LeftImage = _originalImageMask.LeftImage;
            zoomableView.RightImage = _originalImageMask.RightImage;
        }

        // Pressing Escape key will close ExamineView.
        private void KeyPressed(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Escape goes through the Back handler so the auto-hide unregister is never
                // skipped.
                BackBtn_OnClick(sender, new RoutedEventArgs());
            }
        }
        
        /// <summary>
        /// when user goes back to the editor
        /// </summary>
        private void BackBtn_OnClick(object sender, RoutedEventArgs e)
        {
            // unhook delegates
            ServiceManager.Resolve<IAutoHideService>().UnRegister(ViewType.Examine);
            // UnRegister must come before Close so the service drops this view's grids first.
            Close();
        }

        /// <summary>
        /// when mouse over/out are tripped set cursor state
        /// </summary>
        private void ExamineView_OnMouseMove(object sender, MouseEventArgs e)
        {
            // Any movement undoes the Hide timeout. It reapplies the size-matched cursor that Hide
            // replaced with None.
            if (SystemParameters.CursorWidth > 32)
            {
                Cursor = ((FrameworkElement) Resources["KinectCursor"]).Cursor;
            }
            else
            {
                Cursor = ((FrameworkElement) Resources["DefaultCursor"]).Cursor;
            }
            // Source was set in the constructor, so it is not null here.
            if (stereoCursorImage.Source.Equals(StereoCursorService.HandCursor))
            {
                stereoCursorImage.Source = StereoCursorService.ArrowCursor;
            }

            stereoCursorImage.Visibility = Visibility.Visible;
            var cursorPosition = ServiceManager.Resolve<IStereoCursorService>()
                .ManageStereoCursor(e.GetPosition(contentGrid));
            Canvas.SetLeft(stereoCursorImage, cursorPosition.X);
            Canvas.SetTop(stereoCursorImage, cursorPosition.Y);
            // Passes the new position to the auto-hide service, which brings the control panels
            // back.
            ServiceManager.Resolve<IAutoHideService>().Show(e.GetPosition(contentGrid));
        }

        /// <summary>
        /// indicate cursor is over selectable option
        /// </summary>
        private void Apply_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // loads alternate version of styling to show highlight state
            backButton.ContentTemplate = (DataTemplate) Resources["BackBtnOver"];
            // Both Back buttons are highlighted together, whichever one the mouse entered, so the
            // two halves look the same.
            secondaryBackButton.ContentTemplate = (DataTemplate) Resources["BackBtnOver"];

            if (stereoCursorImage != null)
            {
                stereoCursorImage.Source = StereoCursorService.HandCursor;
            }
        }

        /// <summary>
        /// indicate cursor is leaving a selectable option
        /// </summary>
        private void Apply_OnMouseLeave(object sender, MouseEventArgs e)
        {
            // loads alternate version of styling to highlight state
            backButton.ContentTemplate = (DataTemplate) Resources["BackBtnNormal"];
            secondaryBackButton.ContentTemplate = (DataTemplate) Resources["BackBtnNormal"];

            if (stereoCursorImage != null)
            {
                stereoCursorImage.Source = StereoCursorService.ArrowCursor;
            }
        }

        /// <summary>
        /// goes in side helper to view information based on current screen
        /// </summary>
        private void HelpBtn_OnClick(object sender, RoutedEventArgs e)
        {
            // show specific view keyed on which screen we are on
            new ReferenceView(ReferenceSection.Editor, 4).ShowDialog();
        }
    }
}
