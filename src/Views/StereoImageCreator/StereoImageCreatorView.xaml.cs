/*
 * Code-behind for a window that shows two side-by-side copies of the same file browser and
 * buttons, one for each eye, so the screen can be viewed as a stereo pair. The constructor
 * resolves the view model and hands it callbacks into this view: browser double-click, scroll
 * reset, thumbnail loading, mouse position capture, cursor movement and create-directory reset.
 * Hover handlers copy the highlight from a control on one half to its twin on the other half, and
 * switch a drawn cursor image between hand and arrow. Scrolling either browser list moves both
 * lists to the same offset, so the two halves stay aligned row for row.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CommonServiceLocator;
using MPO_Editor.Model.Browser;
using MPO_Editor.Model.Editor.Effects.FilterEffects;
using MPO_Editor.Model.StereoImages;
using MPO_Editor.Services.Notification;
using MPO_Editor.Services.Paralax;
using MPO_Editor.Services.ServiceManager;
using MPO_Editor.Services.StereoCursor;
using MPO_Editor.Utils.ViewSideUtils;
using MPO_Editor.ViewModels.StereoImageCreator;

namespace MPO_Editor.Views.StereoImageCreator
{
    public partial class StereoImageCreatorView : Window
    {
        /// <summary>
        /// Resolved once in the constructor; commands and thumbnails go through it, and it calls
        /// back into this view through the delegates passed to Init.
        /// </summary>
        private readonly StereoImageCreatorViewModel _viewModel;
        
        /// <summary>
        /// Cached brushes for the Create buttons' text, used when the pointer enters and leaves
        /// those buttons.
        /// </summary>
        private readonly SolidColorBrush _brushForSelectedFoldersTextBlocks = new SolidColorBrush(Color.FromRgb(255, 230, 0));
        private readonly SolidColorBrush _brushForNotSelectedFoldersTextBlocks = new SolidColorBrush(Color.FromRgb(255, 255, 255));
        private readonly SolidColorBrush _brushForDisabled = new SolidColorBrush(Color.FromRgb(192, 192, 192));

        /// <summary>
        /// The path argument is passed unchanged to the view model's Init.
        /// </summary>
        public StereoImageCreatorView(string path = "")
        {
            _viewModel = ServiceLocator.Current.GetInstance<StereoImageCreatorViewModel>();
            
            _viewModel.CloseView += (sender, args) => Close();
            
            // Several of these callbacks use named elements such as RootGrid and the browser list
            // boxes, and those elements only exist after InitializeComponent below.
            _viewModel.Init(new Action<object>(BrowserItemDoubleClick), new Action(ResetBrowserScrolls),
                           new Action<StereoImage, ApplyOptions>(OnLoadSavedImageCommand), path,
                           new Func<MouseEventArgs, Point>(DisplayMouseCoordinates), new Action<Point>(MoveArrowCursorOnScreen),
                           new Action(DeActivateCreateDirectoryBtns));
            
            // The DataContext is set before InitializeComponent, so bindings declared in XAML find
            // the view model as soon as the markup loads.
            DataContext = _viewModel;
            
            InitializeComponent();
            
            // On systems that report cursors wider than 32 pixels, the larger cursor is taken from
            // a FrameworkElement resource; otherwise the default-size one is used.
            if (SystemParameters.CursorWidth > 32)
                Cursor = ((FrameworkElement)Resources["LoadLeft"]).Cursor;
            else
                Cursor = ((FrameworkElement)Resources["LoadLeftDefault"]).Cursor;
            
            // CursorImage is the drawn cursor that MoveArrowCursorOnScreen positions; it starts as
            // the arrow.
            CursorImage.Source = StereoCursorService.ArrowCursor;
            
            // Called after InitializeComponent because RootGrid is created by the XAML load.
            ServiceManager.Resolve<IParalaxService>().AdjustWindowParalax(ref RootGrid);
            ServiceManager.Resolve<INotificationService>().InitNotifiers(NotifierSource.STEREO_IMAGE_CREATOR, ref RootGrid, 3);
        }

        /// <summary>
        /// The view model calls this after loading a saved image. The value of applyOptions decides
        /// which eye's thumbnail is replaced, and any other value leaves both thumbnails unchanged.
        /// </summary>
        private void OnLoadSavedImageCommand(StereoImage loadedImage, ApplyOptions applyOptions)
        {
            if (loadedImage == null) return;

            switch (applyOptions)
            {
                default:
                    break;
                case ApplyOptions.Both:
                    LoadLeftThreeDSideImage(loadedImage);
                    LoadRightThreeDSideImage(loadedImage);
                    break;
                case ApplyOptions.LeftOnly:
                    LoadLeftThreeDSideImage(loadedImage);
                    break;
                case ApplyOptions.RightOnly:
                    LoadRightThreeDSideImage(loadedImage);
                    break;
            }
        }

        private void LoadLeftThreeDSideImage(StereoImage loadedImage)
        {
            if (loadedImage.LeftImage == null)
                return;

            // Scales the eye image to 20% on each axis, so a 4000×3000 image gives an 800×600
            // thumbnail.
            var leftEyeTumbnail = new TransformedBitmap(loadedImage.LeftImage, new ScaleTransform(0.2, 0.2));
            
            // Freezing makes the bitmap immutable, which lets WPF share it across threads and skip
            // change tracking.
            leftEyeTumbnail.Freeze();
            
            _viewModel.LeftThumbnail = leftEyeTumbnail;
        }
        
        private void LoadRightThreeDSideImage(StereoImage loadedImage)
        {
            if (loadedImage.RightImage == null)
                return;

            // Same 0.2 scale as the left thumbnail, so both eyes' previews keep matching sizes.
            var rightEyeThumbnail = new TransformedBitmap(loadedImage.RightImage, new ScaleTransform(0.2, 0.2));
            
            rightEyeThumbnail.Freeze();
            
            _viewModel.RightThumbnail = rightEyeThumbnail;
        }

        #region BROWSER

        /// <summary>
        /// There are two scenarios regarding double mouse click on an item from browser:
        /// One from the right side, in which case the selection is copied to the left list and
        /// second from the left side which copies the selection to the right list.
        /// A selected directory is entered in both cases.
        /// </summary>
        /// <param name="clickEvent"></param>
        private void BrowserItemDoubleClick(object clickEvent)
        {
            // The event arrives as an untyped command parameter; anything other than a
            // mouse-button event is ignored.
            var mouseClickEvent = clickEvent as MouseButtonEventArgs;

            if (mouseClickEvent == null) return;

            // The side is chosen by comparing the X position relative to RootGrid with half the
            // primary screen width. For example, on a 1920-pixel-wide screen a click at X = 1200
            // counts as the right half.
            if (mouseClickEvent.GetPosition(RootGrid).X > SystemParameters.PrimaryScreenWidth / 2)
            {
                if (RightBrowserListBox.SelectedItem == null) return;

                LeftBrowserListBox.SelectedItem = RightBrowserListBox.SelectedItem;

                // The cast assumes the list's items are DisplayedItem and throws for any other
                // item type.
                var item = (DisplayedItem)LeftBrowserListBox.SelectedItem;

                if (item.ItemIsDirectory)
                {
                    // Only the last segment after splitting on backslashes is passed, so
                    // "C:\Photos\Trip" enters "Trip".
                    _viewModel.EnterDirectoryCommand.Execute(item.FullName.Split('\\').Last());

                    // Both lists scroll back to the top so the new directory listing starts at its
                    // first row in each half.
                    ResetBrowserScrolls();
                }
            }
            else
            {
                if (LeftBrowserListBox.SelectedItem == null) return;

                RightBrowserListBox.SelectedItem = LeftBrowserListBox.SelectedItem;

                var item = (DisplayedItem)RightBrowserListBox.SelectedItem;

                if (item.ItemIsDirectory)
                {
                    _viewModel.EnterDirectoryCommand.Execute(item.FullName.Split('\\').Last());

                    ResetBrowserScrolls();
                }
            }
        }

        #region DRIVE BOX

        /// <summary>
        /// Hovering a drive in the left drive list highlights the drive at the same index in the
        /// right list. The sender is the Grid in the item template, and its DataContext is the
        /// drive item.
        /// </summary>
        private void DriveBox_OnMouseEnter(object sender, MouseEventArgs e)
        {
            var index = DriveListBox.Items.IndexOf(((Grid)sender).DataContext);

            if (index == -1) return;
            
            // Assumes the two drive lists hold the same items in the same order; the index found
            // in the left list is looked up in the right list.
            var item = RightDriveListBox.Items.GetItemAt(index);
            
            // ContainerFromItem returns null when no ListBoxItem has been generated for the item,
            // for example when it is virtualized, and the handler then does nothing.
            if (!(RightDriveListBox.ItemContainerGenerator.ContainerFromItem(item) is ListBoxItem itemFromRightList))
                return;
            
            // A new brush is created on each hover instead of reusing the cached fields above.
            itemFromRightList.Foreground = new SolidColorBrush(Color.FromArgb(255, 255, 230, 0));
        }
        
        private void DriveBox_OnMouseLeave(object sender, MouseEventArgs e)
        {
            var index = DriveListBox.Items.IndexOf(((Grid)sender).DataContext);
            
            if (index == -1) return;
            
            var item = RightDriveListBox.Items.GetItemAt(index);

            if (!(RightDriveListBox.ItemContainerGenerator.ContainerFromItem(item) is ListBoxItem itemFromRightList))
                return;
            
            itemFromRightList.Foreground = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
        }
        #endregion
        
        /// <summary>
        /// GetScrollViewer may return null, for example before the list template is applied, and
        /// the null-conditional call then skips the scroll.
        /// </summary>
        private void ResetBrowserScrolls()
        {
            ViewSideUtilities.GetScrollViewer(LeftBrowserListBox)?.ScrollToVerticalOffset(0);
            ViewSideUtilities.GetScrollViewer(RightBrowserListBox)?.ScrollToVerticalOffset(0);
        }

        /// <summary>
        /// Whichever list scrolls, both are set to its vertical offset, so the halves show the same
        /// rows.
        /// </summary>
        private void Browser_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (e == null) return;

            ViewSideUtilities.GetScrollViewer(LeftBrowserListBox)?.ScrollToVerticalOffset(e.VerticalOffset);
            ViewSideUtilities.GetScrollViewer(RightBrowserListBox)?.ScrollToVerticalOffset(e.VerticalOffset);
        }
        
        private void LoadLeft_OnMouseEnter(object sender, MouseEventArgs e)
        {
            if (CursorImage != null) CursorImage.Source = StereoCursorService.HandCursor;
        }

        private void LoadLeft_OnMouseLeave(object sender, MouseEventArgs e)
        {
            if (CursorImage != null) CursorImage.Source = StereoCursorService.ArrowCursor;
        }
        
        private void LoadRight_OnMouseEnter(object sender, MouseEventArgs e)
        {
            if (CursorImage != null) CursorImage.Source = StereoCursorService.HandCursor;
        }

        private void LoadRight_OnMouseLeave(object sender, MouseEventArgs e)
        {
            if (CursorImage != null) CursorImage.Source = StereoCursorService.ArrowCursor;
        }
        
        /// <summary>
        /// Same mirroring as the drive box, but for browser rows; the sender's Content is the data
        /// item used to find the index.
        /// </summary>
        private void ListBoxItem_MouseEnter(object sender, MouseEventArgs e)
        {
            var index = LeftBrowserListBox.Items.IndexOf(((ListBoxItem)sender).Content);

            if (index == -1) return;
            
            var item = RightBrowserListBox.Items.GetItemAt(index);
            
            // Rows that are scrolled out of view may have no container, and then no highlight is
            // applied.
            if (!(RightBrowserListBox.ItemContainerGenerator.ContainerFromItem(item) is ListBoxItem itemFromRightList))
                return;
            
            itemFromRightList.Foreground = new SolidColorBrush(Color.FromArgb(255, 255, 230, 0));
        }
        
        private void ListBoxItem_MouseLeave(object sender, MouseEventArgs e)
        {
            var index = LeftBrowserListBox.Items.IndexOf(((ListBoxItem)sender).Content);
            
            if (index == -1) return;
            
            var item = RightBrowserListBox.Items.GetItemAt(index);

            if (!(RightBrowserListBox.ItemContainerGenerator.ContainerFromItem(item) is ListBoxItem itemFromRightList))
                return;
            
            itemFromRightList.Foreground = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
        }
        
        /// <summary>
        /// Both copies of the button get the same template, so the hover state looks identical in
        /// the left and right halves.
        /// </summary>
        private void ToUpper_OnMouseEnter(object sender, MouseEventArgs e)
        {
            ToUpperButton.ContentTemplate = (DataTemplate)Resources["MouseOverArrow"];
            ToUpperButtonSecondary.ContentTemplate = (DataTemplate)Resources["MouseOverArrow"];
            
            if (CursorImage != null) CursorImage.Source = StereoCursorService.HandCursor;
        }
        
        private void ToUpper_OnMouseLeave(object sender, MouseEventArgs e)
        {
            ToUpperButton.ContentTemplate = (DataTemplate)Resources["ShapeToUpper"];
            ToUpperButtonSecondary.ContentTemplate = (DataTemplate)Resources["ShapeToUpper"];
            
            if (CursorImage != null) CursorImage.Source = StereoCursorService.ArrowCursor;
        }
           
        private void Back_OnMouseEnter(object sender, MouseEventArgs e)
        {
            BackButton.ContentTemplate = (DataTemplate)Resources["MouseOverBack"];
            BackButtonSecondary.ContentTemplate = (DataTemplate)Resources["MouseOverBack"];
            
            if (CursorImage != null) CursorImage.Source = StereoCursorService.HandCursor;
        }
        
        private void Back_OnMouseLeave(object sender, MouseEventArgs e)
        {
            BackButton.ContentTemplate = (DataTemplate)Resources["ShapeBack"];
            BackButtonSecondary.ContentTemplate = (DataTemplate)Resources["ShapeBack"];
            
            if (CursorImage != null) CursorImage.Source = StereoCursorService.ArrowCursor;
        }
        
        private void Save_OnMouseEnter(object sender, MouseEventArgs e)
        {
            SaveButton.ContentTemplate = (DataTemplate)Resources["MouseOverSave"];
            SaveButtonSecondary.ContentTemplate = (DataTemplate)Resources["MouseOverSave"];
            
            if (CursorImage != null) CursorImage.Source = StereoCursorService.HandCursor;
        }
        
        private void Save_OnMouseLeave(object sender, MouseEventArgs e)
        {
            SaveButton.ContentTemplate = (DataTemplate)Resources["ShapeSave"];
            SaveButtonSecondary.ContentTemplate = (DataTemplate)Resources["ShapeSave"];
            
            if (CursorImage != null) CursorImage.Source = StereoCursorService.ArrowCursor;
        }
        
        private void CreateDirectory_OnMouseEnter(object sender, MouseEventArgs e)
        {
            CreateDirectoryButton.ContentTemplate = (DataTemplate)Resources["MouseOverCreateDirectory"];
            CreateDirectoryButtonSecondary.ContentTemplate = (DataTemplate)Resources["MouseOverCreateDirectory"];
            
            if (CursorImage != null) CursorImage.Source = StereoCursorService.HandCursor;
        }
        
        private void CreateDirectory_OnMouseLeave(object sender, MouseEventArgs e)
        { 
            // While the view model is in folder-creation mode the highlighted icon is kept;
            // DeActivateCreateDirectoryBtns resets it later.
            if (!_viewModel.CreateNewFolderMode)
            {
                CreateDirectoryButton.ContentTemplate = (DataTemplate)Resources["ShapePlus"];
                CreateDirectoryButtonSecondary.ContentTemplate = (DataTemplate)Resources["ShapePlus"];
            }
            
            if (CursorImage != null) CursorImage.Source = StereoCursorService.ArrowCursor;
        }
        
        private void Create_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // Both Create buttons change together so the two halves match.
            CreateButton.Foreground = _brushForSelectedFoldersTextBlocks;
            CreateButtonSecondary.Foreground = _brushForSelectedFoldersTextBlocks;
            
            if (CursorImage != null) CursorImage.Source = StereoCursorService.HandCursor;
        }
        
        private void Create_OnMouseLeave(object sender, MouseEventArgs e)
        {
            CreateButton.Foreground = _brushForNotSelectedFoldersTextBlocks;
            CreateButtonSecondary.Foreground = _brushForNotSelectedFoldersTextBlocks;
            
            if (CursorImage != null) CursorImage.Source = StereoCursorService.ArrowCursor;
        }

        /// <summary>
        /// Passed to the view model in Init, so the view model can restore the plus icon on both
        /// copies and the arrow cursor once folder creation ends.
        /// </summary>
        public void DeActivateCreateDirectoryBtns()
        {
            CreateDirectoryButton.ContentTemplate = (DataTemplate)Resources["ShapePlus"];
            CreateDirectoryButtonSecondary.ContentTemplate = (DataTemplate)Resources["ShapePlus"];

            if (CursorImage != null) CursorImage.Source = StereoCursorService.ArrowCursor;
        }
        #endregion
        
        #region 3D EFFECT

        /// <summary>
        /// Passed to the view model so it receives mouse positions relative to RootGrid rather than
        /// to whichever element raised the event.
        /// </summary>
        private Point DisplayMouseCoordinates(MouseEventArgs e)
        {
            return e.GetPosition(RootGrid);
        }
        
        /// <summary>
        /// Displays 3D Cursor on wanted position on screen
        /// </summary>
        /// <param name="position"></param>
        private void MoveArrowCursorOnScreen(Point position)
        {
            // The Canvas attached properties only move the image when its parent is a Canvas; the
            // point becomes the image's top-left corner.
            Canvas.SetLeft(CursorImage, position.X);
            Canvas.SetTop(CursorImage, position.Y);
        }
        #endregion
    }
}
