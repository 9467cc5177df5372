/*
 * Code-behind for a save dialog that shows a stereo image's file browser as two side-by-side
 * lists, left and right, and keeps them in step. Mouse-down picks the list under the pointer,
 * copies its selection to the other list and enters a chosen directory through the view model.
 * Scrolling either list moves both to the same offset. A separate cursor image is drawn at a
 * position computed by the stereo cursor service. The view model gets callbacks into this window
 * and reports back through its CloseView event.
 */
#region

using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MPO_Editor.Utils.ViewSideUtils;
using MPO_Editor.ViewModels.Editor;
using MPO_Editor.Services.Paralax;
using MPO_Editor.Services.StereoCursor;
using MPO_Editor.Services.ServiceManager;
using MPO_Editor.Model.StereoImages;
using System.Windows.Input;

#endregion

#pragma warning disable 1591

namespace MPO_Editor.Views.Editor
{
    public partial class SaveFileDialog : Window
    {
        #region private fields

        /// <summary>
        /// Created once in the constructor and used as the DataContext, so every binding and every
        /// handler below works on this same instance.
        /// </summary>
        private readonly SaveFileViewModel _saveFileViewModel;

        #endregion

        public SaveFileDialog(StereoImage stereoImage)
        {
            InitializeComponent();
            // Runs after InitializeComponent because rootGrid only exists once the XAML has
            // loaded, and the service receives it by ref.
            ServiceManager.Resolve<IParalaxService>().AdjustWindowParalax(ref rootGrid);
            // The view model receives delegates back into this window, so its commands can drive
            // mouse-down, mouse-move, scroll reset and create-directory button reset without
            // referencing the controls directly.
            _saveFileViewModel = new SaveFileViewModel(stereoImage,
                arg => Background_MouseDown(arg),
                arg => Mask_MouseMove(arg),
                () => RestoreScroll(),
                () => DeActivateCreateDirectoryBtns());


            _saveFileViewModel.CloseView += (sender, e) =>
            {
                // Setting DialogResult from SaveSuccesfull lets the caller of ShowDialog see
                // whether the save worked.
                DialogResult = _saveFileViewModel.SaveSuccesfull;
                Close();
            };
            this.DataContext = _saveFileViewModel;
            cursorImage.Source = StereoCursorService.ArrowCursor;
        }

        private void Background_MouseDown(object obj)
        {
            var e = obj as MouseButtonEventArgs;

            if (e == null)
                return;

            // A click to the right of half the primary screen width is treated as a click on the
            // right list, and any other click as a click on the left list. With a 1920-pixel
            // screen, X = 1000 goes to the right branch and X = 900 to the left.
            if (e.GetPosition(rootGrid).X > SystemParameters.PrimaryScreenWidth / 2)
            {
                if (rightBrowserList.SelectedItem == null) return;

                // The selection is mirrored so both lists show the same item before any directory
                // change.
                leftBrowserList.SelectedItem = rightBrowserList.SelectedItem;
                var directoryItem = leftBrowserList.SelectedItem as MPO_Editor.Model.Browser.DisplayedItem;

                if (!directoryItem.ItemIsDirectory)
                    return;

                // Only the last path segment is passed to the command. A FullName of
                // C:\Photos\Trip sends Trip.
                _saveFileViewModel.EnterDirectoryCommand.Execute(directoryItem.FullName.Split('\\').Last());
                // The new directory's contents start at the top of both lists.
                RestoreScroll();
                return;
            }

            if (leftBrowserList.SelectedItem == null) return;

            rightBrowserList.SelectedItem = leftBrowserList.SelectedItem;
            var directoryItemR = rightBrowserList.SelectedItem as MPO_Editor.Model.Browser.DisplayedItem;
            if (!directoryItemR.ItemIsDirectory)
                return;

            _saveFileViewModel.EnterDirectoryCommand.Execute(directoryItemR.FullName.Split('\\').Last());
            RestoreScroll();
        }

        private void Mask_MouseMove(object obj)
        {
            var e = obj as MouseEventArgs;

            if (e == null)
                return;

            // The pointer position relative to rootGrid is converted by the service, and the
            // result becomes the Canvas position of cursorImage.
            var convertedPoint = ServiceManager.Resolve<IStereoCursorService>().ManageStereoCursor(e.GetPosition(rootGrid));
            Canvas.SetLeft(cursorImage, convertedPoint.X);
            Canvas.SetTop(cursorImage, convertedPoint.Y);
        }

        /// <summary>
        /// Scrolls both lists back to offset 0. A list whose ScrollViewer cannot be found is
        /// skipped.
        /// </summary>
        private void RestoreScroll()
        {
            var scrollViewer = ViewSideUtilities.GetScrollViewer(leftBrowserList);
            if (scrollViewer != null)
                scrollViewer.ScrollToVerticalOffset(0);

            scrollViewer = ViewSideUtilities.GetScrollViewer(rightBrowserList);
            if (scrollViewer != null)
                scrollViewer.ScrollToVerticalOffset(0);
        }

        /// <summary>
        /// Whichever list raised the event, both lists are set to its vertical offset, so the left
        /// and right views stay in line.
        /// </summary>
        private void Browser_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (e == null)
                return;

            var scrollViewer = ViewSideUtilities.GetScrollViewer(leftBrowserList);
            if (scrollViewer != null)
                scrollViewer.ScrollToVerticalOffset(e.VerticalOffset);

            scrollViewer = ViewSideUtilities.GetScrollViewer(rightBrowserList);
            if (scrollViewer != null)
                scrollViewer.ScrollToVerticalOffset(e.VerticalOffset);
        }

        #region Buttons

        /// <summary>
        /// Hover handlers for the button pairs follow one pattern: on enter the label and icon
        /// switch to the AccentButtonStyle template and the cursor becomes the hand image. On leave
        /// they switch back to ButtonStyle and the cursor becomes the arrow.
        /// </summary>
        private void ToUpper_OnMouseEnter(object sender, MouseEventArgs e)
        {
            toUpButton.ContentTemplate = (DataTemplate)Resources["AccentButtonStyle"];
            upIconButton.ContentTemplate = (DataTemplate)Resources["AccentButtonStyle"];
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.HandCursor;
        }

        private void ToUpper_OnMouseLeave(object sender, MouseEventArgs e)
        {
            toUpButton.ContentTemplate = (DataTemplate)Resources["ButtonStyle"];
            upIconButton.ContentTemplate = (DataTemplate)Resources["ButtonStyle"];
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.ArrowCursor;
        }

        private void Back_OnMouseEnter(object sender, MouseEventArgs e)
        {
            backButton.ContentTemplate = (DataTemplate)Resources["AccentButtonStyle"];
            backIconButton.ContentTemplate = (DataTemplate)Resources["AccentButtonStyle"];
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.HandCursor;
        }

        private void Back_OnMouseLeave(object sender, MouseEventArgs e)
        {
            backButton.ContentTemplate = (DataTemplate)Resources["ButtonStyle"];
            backIconButton.ContentTemplate = (DataTemplate)Resources["ButtonStyle"];
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.ArrowCursor;
        }

        private void Save_OnMouseEnter(object sender, MouseEventArgs e)
        {
            saveButton.ContentTemplate = (DataTemplate)Resources["AccentButtonStyle"];
            saveIconButton.ContentTemplate = (DataTemplate)Resources["AccentButtonStyle"];
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.HandCursor;
        }

        private void Save_OnMouseLeave(object sender, MouseEventArgs e)
        {
            saveButton.ContentTemplate = (DataTemplate)Resources["ButtonStyle"];
            saveIconButton.ContentTemplate = (DataTemplate)Resources["ButtonStyle"];
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.ArrowCursor;
        }

        private void CreateDirectory_OnMouseEnter(object sender, MouseEventArgs e)
        {
            createDirectoryButton.ContentTemplate = (DataTemplate)Resources["AccentButtonStyle"];
            createDirectoryIconButton.ContentTemplate = (DataTemplate)Resources["AccentButtonStyle"];
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.HandCursor;
        }

        private void CreateDirectory_OnMouseLeave(object sender, MouseEventArgs e)
        {
            // While the view model is in new-folder mode, the create-directory buttons keep their
            // accent template after the pointer leaves. DeActivateCreateDirectoryBtns resets them
            // later.
            if (!_saveFileViewModel.CreateNewFolderMode)
            {
                createDirectoryButton.ContentTemplate = (DataTemplate)Resources["ButtonStyle"];
                createDirectoryIconButton.ContentTemplate = (DataTemplate)Resources["ButtonStyle"];
            }
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.ArrowCursor;
        }

        /// <summary>
        /// _brush colours the create button on hover, and _brushGrey restores it on leave.
        /// </summary>
        private readonly SolidColorBrush _brush = new SolidColorBrush(Color.FromRgb(255, 230, 0));
        private readonly SolidColorBrush _brushGrey = new SolidColorBrush(Color.FromRgb(255, 255, 255));
        private readonly SolidColorBrush _confirmBrush = new SolidColorBrush(Color.FromRgb(192, 192, 192));

        private void Create_OnMouseEnter(object sender, MouseEventArgs e)
        {
            createLabelButton.Foreground = _brush;
            createIconButton.Foreground = _brush;
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.HandCursor;
        }

        private void Create_OnMouseLeave(object sender, MouseEventArgs e)
        {
            createLabelButton.Foreground = _brushGrey;
            createIconButton.Foreground = _brushGrey;
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.ArrowCursor;
        }
        /// <summary>
        /// Passed to the view model as a callback, so the view model can clear the create-directory
        /// highlight that CreateDirectory_OnMouseLeave leaves in place during new-folder mode.
        /// </summary>
        public void DeActivateCreateDirectoryBtns()
        {
            createDirectoryButton.ContentTemplate = (DataTemplate)Resources["ButtonStyle"];
            createDirectoryIconButton.ContentTemplate = (DataTemplate)Resources["ButtonStyle"];
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.ArrowCursor;
        }

        #endregion
    }
}

#pragma warning restore 1591
