/*
 * Hosts the About window. The constructor gives a new AboutViewModel a function that reads a mouse
 * position relative to rootGrid and MoveCursor as a callback, subscribes to its CloseView event to
 * close the window, and sets it as the DataContext. Key presses and mouse moves are not handled
 * here but passed to the view model's commands, so what a key or move does is decided there.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MPO_Editor.Services.Paralax;
using MPO_Editor.Services.ServiceManager;
using MPO_Editor.Services.StereoCursor;
using MPO_Editor.ViewModels.About;

namespace MPO_Editor.Views.About
{
    /// <summary>
    /// The About window, opened from Home. It closes through its close buttons or Escape, and draws
    /// the stereo cursor like the Welcome window.
    /// </summary>
    public partial class AboutView : Window
    {
        private readonly AboutViewModel _aboutVm;

        public AboutView()
        {
            InitializeComponent();
            _aboutVm = new AboutViewModel();
            // The lambda fixes rootGrid as the reference element, so every position the view model
            // gets is measured from that grid's top-left corner.
            _aboutVm.InitAboutViewModel(e => e.GetPosition(rootGrid), MoveCursor);
            _aboutVm.CloseView += (sender, args) => Close();
            DataContext = _aboutVm;
            ServiceManager.Resolve<IParalaxService>().AdjustWindowParalax(ref rootGrid);
            cursorImage.Source = StereoCursorService.ArrowCursor;
        }

        private void MoveCursor(Point point)
        {
            // SetLeft and SetTop only move the image if its parent is a Canvas; they place its
            // top-left corner at the point.
            Canvas.SetLeft(cursorImage, point.X);
            Canvas.SetTop(cursorImage, point.Y);
        }

        private void CloseButton_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // Both close buttons get the same template, so they always show the same text, and the
            // hand cursor marks them as clickable.
            closeButton.ContentTemplate = (DataTemplate)Resources["CloseHoverText"];
            closeButtonAlt.ContentTemplate = (DataTemplate)Resources["CloseHoverText"];
            cursorImage.Source = StereoCursorService.HandCursor;
        }

        private void CloseButton_OnMouseLeave(object sender, MouseEventArgs e)
        {
            closeButton.ContentTemplate = (DataTemplate)Resources["CloseText"];
            closeButtonAlt.ContentTemplate = (DataTemplate)Resources["CloseText"];
            cursorImage.Source = StereoCursorService.ArrowCursor;
        }

        private void AboutView_OnKeyDown(object sender, KeyEventArgs e)
        {
            _aboutVm.KeyPressedCommand.Execute(e);
        }

        private void AboutView_OnMouseMove(object sender, MouseEventArgs e)
        {
            _aboutVm.MouseMoveCommand.Execute(e);
        }
    }
}
