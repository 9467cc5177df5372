/*
 * Code-behind for a window that shows a stereo image pair and draws its own pointer, CursorImage,
 * placed by the stereo cursor service, while the system cursor is swapped for a cursor resource.
 * The constructor builds the view model first, then sets up notifiers, parallax and the cursor,
 * shows the first image, and registers ViewerGrid and BottomGrid with the auto-hide service. Mouse
 * moves either hide the controls, when the smart-hide setting is on and the pointer is below half
 * the primary screen height, or bring back the cursor and ask the service to show them. Hover
 * handlers swap button templates and switch the pointer between arrow and hand.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MPO_Editor.Model.StereoImages;
using MPO_Editor.Services.AutoHide;
using MPO_Editor.Services.Notification;
using MPO_Editor.Services.Paralax;
using MPO_Editor.Services.ServiceManager;
using MPO_Editor.Services.Settings;
using MPO_Editor.Services.StereoCursor;
using MPO_Editor.ViewModels.Viewer;
using CommonServiceLocator;

namespace MPO_Editor.Views.Viewer
{
    /// <summary>
    /// Interaction logic for ViewerView.xaml
    /// </summary>
    public partial class ViewerView : Window
    {
        /// <summary>
        /// Assigned in InitalizeViewModel before anything else in the constructor reads it;
        /// ShowImage, the wheel handler and SlideShow_OnMouseLeave all depend on it being set.
        /// </summary>
        private ViewerViewModel _viewModel;

        public ViewerView(StereoImage current, string path)
        {
            InitializeComponent();
            // Must follow InitializeComponent, because it passes ImageView and sets DataContext,
            // and must precede ShowImage, which reads CurrentImage and NextImage from the view
            // model.
            InitalizeViewModel(current, path);
            var notifServ = ServiceManager.Resolve<INotificationService>();

            // RootGrid is passed by ref, so the service is able to reassign the field itself and
            // not only change the grid it refers to.
            notifServ.InitNotifiers(NotifierSource.VIEWER,ref RootGrid,3);
            var paralaxServ = ServiceManager.Resolve<IParalaxService>();
            paralaxServ.AdjustWindowParalax(ref RootGrid,1,2);
            // Cursor widths above 32 select the "NoneCursor" resource and all other widths select
            // "NoneCursor96"; ViewerView_OnMouseMove repeats this choice when it restores the
            // cursor.
            if (SystemParameters.CursorWidth > 32)
            {
                Cursor = ((FrameworkElement)Resources["NoneCursor"]).Cursor;
            }
            else
            {
                Cursor = ((FrameworkElement)Resources["NoneCursor96"]).Cursor;
            }
            // The visible pointer is this image, not the system cursor, and it starts as the
            // arrow.
            CursorImage.Source = StereoCursorService.ArrowCursor;
            ImageView.ShowImage(_viewModel.CurrentImage,  _viewModel.NextImage);
            var autoHide = ServiceManager.Resolve<IAutoHideService>();
            
            autoHide.Register(new GridPair(ViewType.Viewer,ref ViewerGrid, ref BottomGrid));
            // Invoke runs CanvasOnHide on the application dispatcher, so Cursor and CursorImage
            // are changed on the UI thread whichever thread raises Hide.
            EventHandler onHide = (sender, args) =>
            {
                Application.Current.Dispatcher.Invoke(() => CanvasOnHide(autoHide));
            };
            autoHide.Hide += onHide;
            // The handler captures this window; removing it on Closed stops a closed viewer from
            // still reacting to Hide through the service.
            Closed += (sender, args) => autoHide.Hide -= onHide;
        }

        /// <summary>
        /// Clears both pointers: the system cursor becomes Cursors.None and the image is hidden.
        /// ViewerView_OnMouseMove tests for Cursors.None to know it must restore them. The last
        /// position is stored on the service in RootGrid coordinates.
        /// </summary>
        private void CanvasOnHide(IAutoHideService service)
        {
            Cursor = Cursors.None;
            CursorImage.Visibility = Visibility.Hidden;
            service.PreviousMousePosition = Mouse.GetPosition(RootGrid);
        }

        private void InitalizeViewModel(StereoImage current, string path)
        {
            _viewModel = ServiceLocator.Current.GetInstance<ViewerViewModel>();
            // The view model gets the image control and three callbacks, so mouse positions it
            // receives through GetMousePosition are in RootGrid coordinates, the same space the
            // hide test and cursor placement use.
            _viewModel.Init(current, path, ImageView, MouseWheelActionEnd, GetMousePosition, HandleMouseMove);
            DataContext = _viewModel;
            // Removed again in CloseWindow just before the window closes.
            _viewModel.CloseView += CloseWindow;
        }

        /// <summary>
        /// The view model outlives the window, so CloseView is detached, or a later viewer's close
        /// would close this one again.
        /// </summary>
        private void CloseWindow(object sender, EventArgs args)
        {
            _viewModel.CloseView -= CloseWindow;
            Close();
        }

        private Point GetMousePosition(MouseEventArgs e) => e.GetPosition(RootGrid);

        /// <summary>
        /// Runs only the hide branch of ViewerView_OnMouseMove and never shows the controls. With a
        /// primary screen 1080 high the threshold is 540: Y = 700 hides the grids and moves the
        /// pointer image, while Y = 300, or a disabled setting, does nothing.
        /// </summary>
        private void HandleMouseMove(Point point)
        {
            if (ServiceManager.Resolve<ISettingsService>().Settings.EnviromentSettings.SmartViewerHideActive)
            {
                if (point.Y > SystemParameters.PrimaryScreenHeight / 2)
                {
                    var autoHideService = ServiceManager.Resolve<IAutoHideService>();

                    autoHideService.RequestGridHide();
                    Application.Current.Dispatcher.Invoke(() => CanvasOnHide(autoHideService));

                    // The pointer image is still moved while hidden, so its position is current
                    // when it is made visible again.
                    var stereoPoint = ServiceManager.Resolve<IStereoCursorService>().ManageStereoCursor(point);
                    
                    Canvas.SetLeft(CursorImage, stereoPoint.X);
                    Canvas.SetTop(CursorImage, stereoPoint.Y);
                }
            }
        }

        /// <summary>
        /// Casts to MouseWheelEventArgs, so any other EventArgs type throws InvalidCastException. A
        /// positive delta such as 120 shows the previous image; zero or a negative delta such as
        /// -120 shows the next one.
        /// </summary>
        private void MouseWheelActionEnd(EventArgs mouseEventArgs)
        {
            if (((MouseWheelEventArgs)mouseEventArgs).Delta > 0)
            {
                _viewModel.ShowPreviousImageCommand.Execute(null);
            }
            else
            {
                _viewModel.ShowNextImageCommand.Execute(null);
            }
        }

        /// <summary>
        /// Two paths: in the lower half with smart hide on, the controls are hidden and the method
        /// returns early so Show is not called; otherwise the pointer is restored if needed,
        /// placed, and the controls are asked to show.
        /// </summary>
        private void ViewerView_OnMouseMove(object sender, MouseEventArgs e)
        {
            var point = e.GetPosition(RootGrid);
            if (ServiceManager.Resolve<ISettingsService>().Settings.EnviromentSettings.SmartViewerHideActive)
            {
                if (point.Y > SystemParameters.PrimaryScreenHeight / 2)
                {
                    var autoHideService = ServiceManager.Resolve<IAutoHideService>();

                    autoHideService.RequestGridHide();
                    Application.Current.Dispatcher.Invoke(() => CanvasOnHide(autoHideService));
                    
                    var stereoPoint = ServiceManager.Resolve<IStereoCursorService>().ManageStereoCursor(point);
                    
                    Canvas.SetLeft(CursorImage, stereoPoint.X);
                    Canvas.SetTop(CursorImage, stereoPoint.Y);
                    
                    return;
                }
            }
            // Undoes what CanvasOnHide did, putting back the cursor resource chosen by width and
            // the arrow image.
            if (Cursor == Cursors.None)
            {
                if (SystemParameters.CursorWidth > 32)
                {
                    Cursor = ((FrameworkElement)Resources["NoneCursor"]).Cursor;
                }
                else
                {
                    Cursor = ((FrameworkElement)Resources["NoneCursor96"]).Cursor;
                }
                // Resets to the arrow even if a hover handler had set the hand before the hide.
                CursorImage.Source = StereoCursorService.ArrowCursor;
                CursorImage.Visibility = Visibility.Visible;
            }
            
            var stereoCursorPoint = ServiceManager.Resolve<IStereoCursorService>().ManageStereoCursor(point);

            Canvas.SetLeft(CursorImage, stereoCursorPoint.X);
            Canvas.SetTop(CursorImage, stereoCursorPoint.Y);

            // Called only on the non-hide path, after the pointer image has been placed.
            ServiceManager.Resolve<IAutoHideService>().Show(point);
        }

        /// <summary>
        /// Each Enter handler sets the text button and the icon button to the same active template
        /// and shows the hand; its Leave twin restores the image template and the arrow. The
        /// pointer is left untouched when CursorImage is null.
        /// </summary>
        private void Exit_OnMouseEnter(object sender, MouseEventArgs e)
        {
            ExitButton.ContentTemplate = (DataTemplate) Resources["ExitActiveTemplate"];
            ExitIconButton.ContentTemplate = (DataTemplate)Resources["ExitActiveTemplate"];
            if (CursorImage != null) CursorImage.Source = StereoCursorService.HandCursor;
        }

        private void Exit_OnMouseLeave(object sender, MouseEventArgs e)
        {
            ExitButton.ContentTemplate = (DataTemplate)Resources["ExitImageTemplate"];
            ExitIconButton.ContentTemplate = (DataTemplate)Resources["ExitImageTemplate"];
            if (CursorImage != null) CursorImage.Source = StereoCursorService.ArrowCursor;
        }

        private void EnterEditor_OnMouseEnter(object sender, MouseEventArgs e)
        {
            EnterEditorButton.ContentTemplate = (DataTemplate)Resources["EnterEditorActiveTemplate"];
            EnterEditorIconButton.ContentTemplate = (DataTemplate)Resources["EnterEditorActiveTemplate"];
            if (CursorImage != null) CursorImage.Source = StereoCursorService.HandCursor;
        }

        private void EnterEditor_OnMouseLeave(object sender, MouseEventArgs e)
        {
            EnterEditorButton.ContentTemplate = (DataTemplate)Resources["EnterEditorImageTemplate"];
            EnterEditorIconButton.ContentTemplate = (DataTemplate)Resources["EnterEditorImageTemplate"];
            if (CursorImage != null) CursorImage.Source = StereoCursorService.ArrowCursor;
        }

        private void Examine_OnMouseEnter(object sender, MouseEventArgs e)
        {
            ExamineButton.ContentTemplate = (DataTemplate)Resources["ExamineActiveTemplate"];
            ExamineIconButton.ContentTemplate = (DataTemplate)Resources["ExamineActiveTemplate"];
            if (CursorImage != null) CursorImage.Source = StereoCursorService.HandCursor;
        }

        private void Examine_OnMouseLeave(object sender, MouseEventArgs e)
        {
            ExamineButton.ContentTemplate = (DataTemplate)Resources["ExamineImageTemplate"];
            ExamineIconButton.ContentTemplate = (DataTemplate)Resources["ExamineImageTemplate"];
            if (CursorImage != null) CursorImage.Source = StereoCursorService.ArrowCursor;
        }

        private void Trash_OnMouseEnter(object sender, MouseEventArgs e)
        {
            TrashButton.ContentTemplate = (DataTemplate)Resources["TrashActiveTemplate"];
            TrashIconButton.ContentTemplate = (DataTemplate)Resources["TrashActiveTemplate"];
            if (CursorImage != null) CursorImage.Source = StereoCursorService.HandCursor;
        }

        private void Trash_OnMouseLeave(object sender, MouseEventArgs e)
        {
            TrashButton.ContentTemplate = (DataTemplate)Resources["TrashImageTemplate"];
            TrashIconButton.ContentTemplate = (DataTemplate)Resources["TrashImageTemplate"];
            if (CursorImage != null) CursorImage.Source = StereoCursorService.ArrowCursor;
        }

        private void Previous_OnMouseEnter(object sender, MouseEventArgs e)
        {
            PreviousButton.ContentTemplate = (DataTemplate)Resources["PreviousActiveTemplate"];
            PreviousIconButton.ContentTemplate = (DataTemplate)Resources["PreviousActiveTemplate"];
            if (CursorImage != null) CursorImage.Source = StereoCursorService.HandCursor;
        }

        private void Previous_OnMouseLeave(object sender, MouseEventArgs e)
        {
            PreviousButton.ContentTemplate = (DataTemplate)Resources["PreviousImageTemplate"];
            PreviousIconButton.ContentTemplate = (DataTemplate)Resources["PreviousImageTemplate"];
            if (CursorImage != null) CursorImage.Source = StereoCursorService.ArrowCursor;
        }

        private void Next_OnMouseEnter(object sender, MouseEventArgs e)
        {
            NextButton.ContentTemplate = (DataTemplate)Resources["NextActiveTemplate"];
            NextIconButton.ContentTemplate = (DataTemplate)Resources["NextActiveTemplate"];
            if (CursorImage != null) CursorImage.Source = StereoCursorService.HandCursor;
        }

        private void Next_OnMouseLeave(object sender, MouseEventArgs e)
        {
            NextButton.ContentTemplate = (DataTemplate)Resources["NextImageTemplate"];
            NextIconButton.ContentTemplate = (DataTemplate)Resources["NextImageTemplate"];
            if (CursorImage != null) CursorImage.Source = StereoCursorService.ArrowCursor;
        }

        private void SlideShow_OnMouseEnter(object sender, MouseEventArgs e)
        {
            SlideShowButton.ContentTemplate = (DataTemplate)Resources["SlideShowActiveTemplate"];
            SlideShowIconButton.ContentTemplate = (DataTemplate)Resources["SlideShowActiveTemplate"];
            if (CursorImage != null) CursorImage.Source = StereoCursorService.HandCursor;
        }

        private void SlideShow_OnMouseLeave(object sender, MouseEventArgs e)
        {
            // While a slide show runs the active template stays, so the button keeps its
            // highlighted look after the pointer leaves; the arrow is restored either way.
            if (!_viewModel.SlideShowIsRunning)
            {
                SlideShowButton.ContentTemplate = (DataTemplate) Resources["SlideShowImageTemplate"];
                SlideShowIconButton.ContentTemplate = (DataTemplate) Resources["SlideShowImageTemplate"];
            }
            if (CursorImage != null) CursorImage.Source = StereoCursorService.ArrowCursor;
        }
    }
}
