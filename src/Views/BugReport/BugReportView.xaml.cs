/*
 * Code-behind for the bug-report window. It builds the view model and closes the window when the
 * model raises CloseView. It gives the model two callbacks: one turns mouse events into positions
 * relative to RootGrid, and one sets the native cursor and moves the CursorImage overlay to that
 * position. Hover handlers swap the button templates and switch the overlay between hand and arrow
 * images. Mouse-move and key-down events are passed unchanged to view-model commands.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MPO_Editor.Resources.Library;
using MPO_Editor.Services.Paralax;
using MPO_Editor.Services.ServiceManager;
using MPO_Editor.Services.StereoCursor;
using MPO_Editor.ViewModels.BugReport;

namespace MPO_Editor.Views.BugReport
{
    /// <summary>
    /// Interakční logika pro BugReportView.xaml
    /// </summary>
    public partial class BugReportView : Window
    {
        /// <summary>
        /// Created in the constructor and shared with the input handlers, which forward events to
        /// its commands.
        /// </summary>
        private readonly BugReportViewModel _viewModel;
        
        public BugReportView()
        {
            _viewModel = new BugReportViewModel();
            _viewModel.CloseView += (sender, args) => Close();
            // The first callback measures positions against RootGrid, and the second receives such
            // a position and places CursorImage at it with Canvas.SetLeft and SetTop.
            _viewModel.Init(args => args.GetPosition(RootGrid), position =>
                {
                    // A cursor width of 32 or more picks the PNG arrow resource and a smaller one
                    // picks the BMP; the choice is made again on every position update.
                    if (SystemParameters.CursorWidth >= 32)
                    {
                        Cursor = ((FrameworkElement)Resources[ResourceNames.ARROW_CURSOR_PNG]).Cursor;
                    }
                    else
                    {
                        Cursor = ((FrameworkElement)Resources[ResourceNames.ARROW_CURSOR_BMP]).Cursor;
                    }

                    Canvas.SetLeft(CursorImage, position.X);
                    Canvas.SetTop(CursorImage, position.Y);
                });
            // Set before InitializeComponent so that bindings in the XAML find the view model as
            // soon as the elements are created.
            DataContext = _viewModel;

            InitializeComponent();
            // Must follow InitializeComponent, which assigns RootGrid. The service gets the field
            // by reference and so may replace it.
            ServiceManager.Resolve<IParalaxService>().AdjustWindowParalax(ref RootGrid);

            // The overlay starts as the arrow image; the hover handlers switch it to the hand and
            // back.
            CursorImage.Source = StereoCursorService.ArrowCursor;
        }

        #region Hover

        //back ff
        private void Back_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // The icon and text buttons get the same template so they change together; leaving the
            // button restores the matching non-hover template.
            BackButton.ContentTemplate = ((DataTemplate)Resources[ResourceNames.BUTTON_HEADER_HOVER_1]);
            BackTextButton.ContentTemplate = ((DataTemplate)Resources[ResourceNames.BUTTON_HEADER_HOVER_1]);
            if (CursorImage != null)
            {
                CursorImage.Source = StereoCursorService.HandCursor;
            }
        }

        private void Back_OnMouseLeave(object sender, MouseEventArgs e)
        {
            BackButton.ContentTemplate = ((DataTemplate)Resources[ResourceNames.BUTTON_HEADER_1]);
            BackTextButton.ContentTemplate = ((DataTemplate)Resources[ResourceNames.BUTTON_HEADER_1]);
            if (CursorImage != null)
            {
                CursorImage.Source = StereoCursorService.ArrowCursor;
            }
        }
        

        //send ff
        private void Send_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // The send button uses its own pair of templates, separate from the back button's
            // pair.
            SendButton.ContentTemplate = ((DataTemplate)Resources[ResourceNames.BUTTON_HEADER_1a]);
            SendTextButton.ContentTemplate = ((DataTemplate)Resources[ResourceNames.BUTTON_HEADER_1a]);
            if (CursorImage != null)
            {
                CursorImage.Source = StereoCursorService.HandCursor;
            }
        }

        private void Send_OnMouseLeave(object sender, MouseEventArgs e)
        {
            SendButton.ContentTemplate = ((DataTemplate)Resources[ResourceNames.BUTTON_HEADER_2a]);
            SendTextButton.ContentTemplate = ((DataTemplate)Resources[ResourceNames.BUTTON_HEADER_2a]);
            if (CursorImage != null)
            {
                CursorImage.Source = StereoCursorService.ArrowCursor;
            }
        }
        #endregion

        private void BugReportView_OnMouseMove(object sender, MouseEventArgs e)
        {
            // The raw event args go to the command; the view model can turn them into positions
            // with the callback given to Init.
            _viewModel.MouseMoveCommand.Execute(e);
        }

        private void BugReportView_OnKeyDown(object sender, KeyEventArgs e)
        {
            _viewModel.KeyPressedCommand.Execute(e);
        }
    }
}
