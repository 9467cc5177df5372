/*
 * Runs a crop window for a stereo image pair, in which the view model drives the workflow and this
 * code-behind supplies callbacks that need direct access to ImageView and the drawn cursor. The
 * constructor loads both eye images, registers this view's grids with the auto-hide service and
 * hands three callbacks to the view model. A crop command takes the selection from ImageView, cuts
 * both images with the same rectangle, resets the view and reports the new size; ApplyCropOnImages
 * then packages the current pair under the original name. A drawn cursor image follows the mouse,
 * is hidden when the auto-hide service raises Hide, and is restored on the next ManageStereoCursor
 * call.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using MPO_Editor.Model.StereoImages;
using MPO_Editor.Services.AutoHide;
using MPO_Editor.Services.Paralax;
using MPO_Editor.Services.ServiceManager;
using MPO_Editor.Services.StereoCursor;
using MPO_Editor.ViewModels.Editor.Effects;

namespace MPO_Editor.Views.Editor
{
    /// <summary>
    /// Interaction logic for SmartCropView.xaml
    /// </summary>
    public partial class SmartCropView
    {
        private readonly SmartCropViewModel _smartCropViewModel;

        public SmartCropView(StereoImage imageToCrop, SmartCropViewModel viewModel)
        {
            InitializeComponent();

            // Manage the paralax of the window.
            var paralaxService = ServiceManager.Resolve<IParalaxService>();

            paralaxService.AdjustWindowParalax(ref RootGrid, 1, 2);

            _smartCropViewModel = viewModel;
            DataContext = viewModel;

            // The model receives crop, result-building and cursor callbacks, so it decides when
            // they run while the image work stays here.
            viewModel.Init(imageToCrop, OnCropCommand, ApplyCropOnImages, ManageStereoCursor);

            viewModel.CloseView += (sender, args) =>
            {
                // This undoes the Register call below, keyed by ViewType.SmartCrop, before the
                // window closes.
                ServiceManager.Resolve<IAutoHideService>().UnRegister(ViewType.SmartCrop);
                Close();
            };


            //Manage images to crop.
            ImageView.LeftImage = imageToCrop.LeftImage;
            // Both eyes must share dimensions, because OnCropCommand cuts them with a single
            // rectangle.
            ImageView.RightImage = imageToCrop.RightImage;

            // Set cursors.
            if (SystemParameters.CursorWidth > 32)
            {
                Cursor = ((FrameworkElement) Resources["CustomCrosshairZoom"]).Cursor;
            }
            else
            {
                Cursor = ((FrameworkElement) Resources["CustomCrosshairZoom_LowRes"]).Cursor;
            }

            CursorImage.Source = StereoCursorService.ArrowCursor;


            //Manage auto-hide of stereo cursor

            var automaticCursorHideService = ServiceManager.Resolve<IAutoHideService>();

            automaticCursorHideService.Register(new GridPair(ViewType.SmartCrop, ref PanelGrid, ref OverlayGrid));
            void OnHide(object sender, EventArgs args)
            {
                // Dispatcher.Invoke moves the work onto the UI thread, so cursor and image can be
                // changed whatever thread raises Hide.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Cursor = Cursors.None;
                    CursorImage.Visibility = Visibility.Hidden;

                    // The hide-time mouse position is stored in RootGrid coordinates, the same
                    // space Show receives later.
                    automaticCursorHideService.PreviousMousePosition = Mouse.GetPosition(RootGrid);
                });
            }

            automaticCursorHideService.Hide += OnHide;
            // Detaching on Closed stops the service from calling into a closed window.
            Closed += (sender, args) => automaticCursorHideService.Hide -= OnHide;


        }


        private void ManageStereoCursor(MouseEventArgs mouseEventArgs)
        {
            // If it was hiden, Enable it
            if (Cursor == Cursors.None)
            {
                if (SystemParameters.CursorWidth > 32)
                {
                    Cursor = ((FrameworkElement) Resources["CustomCrosshairZoom"]).Cursor;
                }
                else
                {
                    Cursor = ((FrameworkElement) Resources["CustomCrosshairZoom_LowRes"]).Cursor;
                }
                
                CursorImage.Source = StereoCursorService.ArrowCursor;
                CursorImage.Visibility = Visibility.Visible;
            }

            // The service maps the RootGrid mouse position to the point where the drawn cursor
            // image is placed on its Canvas.
            var point = ServiceManager.Resolve<IStereoCursorService>().ManageStereoCursor(mouseEventArgs.GetPosition(RootGrid));

            Canvas.SetLeft(CursorImage, point.X);
            Canvas.SetTop(CursorImage, point.Y);

            ServiceManager.Resolve<IAutoHideService>().Show(mouseEventArgs.GetPosition(RootGrid));
        }

        private string OnCropCommand()
        {
            // The result is used as the pixel rectangle for CroppedBitmap on both eyes.
            var newCropRect = ImageView.ComputeRealDimensions();


            _smartCropViewModel.CroppedRect = newCropRect;

            // Crop images
            ImageView.LeftImage = new CroppedBitmap((BitmapSource)ImageView.LeftImage, newCropRect);
            // Each crop cuts the current image, so a second crop is relative to the previous
            // result, not the original pair.
            ImageView.RightImage = new CroppedBitmap((BitmapSource)ImageView.RightImage, newCropRect);

            ImageView.Reset();

            // A 1920 by 1080 rectangle yields "1920 x 1080".
            return $"{newCropRect.Width} x {newCropRect.Height}";
        }


        /// <summary>
        /// The original name is kept while the images are the current ones, so with no crop the
        /// untouched pair is returned.
        /// </summary>
        private StereoImage ApplyCropOnImages()
        {
            return
                new StereoImage(((SmartCropViewModel)DataContext).ImageToCrop.ImageName, (BitmapSource)ImageView.LeftImage,
                    (BitmapSource)ImageView.RightImage);
        }


        private void Cancel_OnMouseEnter(object sender, MouseEventArgs e)
        {
            CancelButton.ContentTemplate = (DataTemplate)Resources["CropButton_MouseEnter"];
            // Panel and overlay buttons get the same template so whichever grid is shown displays
            // the hover state.
            CancelOverlayButton.ContentTemplate = (DataTemplate)Resources["CropButton_MouseEnter"];

            if (CursorImage != null)
                CursorImage.Source = StereoCursorService.HandCursor;
        }

        private void Cancel_OnMouseLeave(object sender, MouseEventArgs e)
        {
            // Cancel restores its own leave template, distinct from the one Apply uses.
            CancelButton.ContentTemplate = (DataTemplate)Resources["CropButton_MouseLeaveCancel"];
            CancelOverlayButton.ContentTemplate = (DataTemplate)Resources["CropButton_MouseLeaveCancel"];

            if (CursorImage != null)
                CursorImage.Source = StereoCursorService.ArrowCursor;
        }

        private void Apply_OnMouseEnter(object sender, MouseEventArgs e)
        {
            ApplyButton.ContentTemplate = (DataTemplate)Resources["CropButton_MouseEnter"];
            ApplyOverlayButton.ContentTemplate = (DataTemplate)Resources["CropButton_MouseEnter"];

            if (CursorImage != null)
                CursorImage.Source = StereoCursorService.HandCursor;
        }

        private void ApplyR_OnMouseLeave(object sender, MouseEventArgs e)
        {
            ApplyButton.ContentTemplate = (DataTemplate)Resources["CropButton_MouseLeave"];
            ApplyOverlayButton.ContentTemplate = (DataTemplate)Resources["CropButton_MouseLeave"];

            if (CursorImage != null)
                CursorImage.Source = StereoCursorService.ArrowCursor;
        }


        private void SmartCropView_OnMouseMove(object sender, MouseEventArgs e)
        {
            // Every mouse move over the window is forwarded to the view model command with its
            // event args.
            _smartCropViewModel.AutoShowCommand.Execute(e);
        }
    }
}
