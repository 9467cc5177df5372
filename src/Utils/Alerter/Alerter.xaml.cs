/*
 * A stereo-aware replacement for a message box: a WPF window that shows a caption, a message, an
 * icon and a set of buttons, and reports the user's choice through DialogResult. Every visible
 * text and button has a Shadow twin that is kept in step. Both constructors start with all buttons
 * and icons present and then hide the ones the chosen MessageBoxButton and icon flag don't need. A
 * custom cursor image is moved by the stereo cursor service on mouse moves, and hover handlers
 * recolour a button and its shadow.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using MPO_Editor.Model.StereoImages;
using MPO_Editor.Services.Alerter;
using MPO_Editor.Services.Paralax;
using MPO_Editor.Services.ServiceManager;
using MPO_Editor.Services.StereoCursor;

namespace MPO_Editor.Utils.Alerter
{
    /// <summary>
    /// Interaction logic for Alerter.xaml
    /// </summary>
    public partial class Alerter
    {
        /// <summary>
        /// Static and shared by every Alerter: white is the normal button text colour and gold (RGB
        /// 255, 230, 0) is the hover colour.
        /// </summary>
        public static readonly SolidColorBrush whiteBrush = new SolidColorBrush(Color.FromRgb(255, 255, 255));
        public static readonly SolidColorBrush goldBrush = new SolidColorBrush(Color.FromRgb(255, 230, 0));

        /// <summary>
        /// Callers that pass no background image get this overload, so the window keeps whatever
        /// background its markup sets.
        /// </summary>
        public Alerter(string message, string caption, MessageBoxButton btns = MessageBoxButton.OK, bool useInfoIcon = false)
        {
            InitializeComponent();

            // Adjusting for stereo
            ServiceManager.Resolve<IParalaxService>().AdjustWindowParalax(ref ContentGrid, 2, 3);

            // Stereo cursor
            CursorImage.Source = StereoCursorService.ArrowCursor;

            MessageText.Text = message;
            MessageTextShadow.Text = message;
            CaptionText.Text = caption;
            CaptionTextShadow.Text = caption;

            // Each case hides the buttons it doesn't need. The OK and YesNo layouts also move the
            // remaining buttons to the right edge.
            switch (btns)
            {
                case MessageBoxButton.OK: SetUpOKBtn(); break;
                case MessageBoxButton.OKCancel: SetUpOKCancelBtns(); break;
                case MessageBoxButton.YesNo: SetUpYesNoBtns(); break;
                case MessageBoxButton.YesNoCancel: SetUpYesNoCancelBtns(); break;
            }

            // Hiding is the only visibility change made. With useInfoIcon true, InfoIcon and its
            // shadow are hidden and the Default icon stays visible. With useInfoIcon false, the
            // Default icon is hidden instead.
            if (useInfoIcon)
                ChangeControlsVisibility(new List<UIElement> { InfoIcon, InfoIconShadow });
            else
                ChangeControlsVisibility(new List<UIElement> { DefaultIcon, DefaultIconShadow });
        }

        /// <summary>
        /// Same setup as the first constructor, plus an optional stereo background.
        /// </summary>
        public Alerter(string message, string caption, MessageBoxButton btns = MessageBoxButton.OK, bool useInfoIcon = false, StereoImage bgImg = null)
        {
            InitializeComponent();

            // Adjusting for stereo
            ServiceManager.Resolve<IParalaxService>().AdjustWindowParalax(ref ContentGrid, 2, 3);

            // Stereo cursor
            CursorImage.Source = StereoCursorService.ArrowCursor;

            MessageText.Text = message;
            MessageTextShadow.Text = message;
            CaptionText.Text = caption;
            CaptionTextShadow.Text = caption;

            switch (btns)
            {
                case MessageBoxButton.OK: SetUpOKBtn(); break;
                case MessageBoxButton.OKCancel: SetUpOKCancelBtns(); break;
                case MessageBoxButton.YesNo: SetUpYesNoBtns(); break;
                case MessageBoxButton.YesNoCancel: SetUpYesNoCancelBtns(); break;
            }

            if (useInfoIcon)
                ChangeControlsVisibility(new List<UIElement> { InfoIcon, InfoIconShadow });
            else
                ChangeControlsVisibility(new List<UIElement> { DefaultIcon, DefaultIconShadow });

            // The left and right halves of the stereo pair go to separate image elements. A null
            // image leaves the markup's background unchanged.
            if (bgImg != null)
            {
                BackgroundLeftImage.Source = bgImg.LeftImage;
                BackgroundRightImage.Source = bgImg.RightImage;
            }
        }

        /// <summary>
        /// Yes, No and Cancel stay in their markup positions, so only OK and its shadow are hidden.
        /// </summary>
        private void SetUpYesNoCancelBtns()
        {
            ChangeControlsVisibility(new List<UIElement> { OkButton, OkButtonShadow });
        }

        private void SetUpYesNoBtns()
        {
            // With Cancel hidden, No takes the rightmost slot (30 from the right) and Yes sits 90
            // units to its left (120). Each shadow gets the same offset so it stays aligned with
            // its button.
            ChangeControlsVisibility(new List<UIElement> { OkButton, OkButtonShadow, CancelButton, CancelButtonShadow });

            Canvas.SetRight(NoButton, 30);
            Canvas.SetRight(YesButton, 120);

            Canvas.SetRight(NoButtonShadow, 30);
            Canvas.SetRight(YesButtonShadow, 120);
        }

        /// <summary>
        /// OK and Cancel keep their markup positions.
        /// </summary>
        private void SetUpOKCancelBtns()
        {
            ChangeControlsVisibility(new List<UIElement> { NoButton, YesButton, NoButtonShadow, YesButtonShadow });
        }

        private void SetUpOKBtn()
        {
            ChangeControlsVisibility(new List<UIElement> { NoButton, YesButton, CancelButton, NoButtonShadow, YesButtonShadow, CancelButtonShadow });

            // OK alone is pinned 30 from the right, the same slot No uses in the YesNo layout.
            Canvas.SetRight(OkButton, 30);
            Canvas.SetRight(OkButtonShadow, 30);
        }

        /// <summary>
        /// Uses Hidden, not Collapsed, so hidden controls still keep their layout space.
        /// </summary>
        private void ChangeControlsVisibility(List<UIElement> controlList)
        {
            foreach (var control in controlList) 
                control.Visibility = Visibility.Hidden;

        }

        /// <summary>
        /// A true result means OK or Yes, whichever button this handler is attached to.
        /// </summary>
        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void NoBtn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// DialogResult null alone is shared with closing the window by other means. Setting
        /// CancelSelected on the alerter service lets the caller tell an explicit Cancel apart from
        /// No (false).
        /// </summary>
        private void CancelSelectionBtn_Click(object sender, RoutedEventArgs e)
        {
            bool? newResult = null;

            DialogResult = newResult;
            ServiceManager.Resolve<IAlerterService>().CancelSelected = true;

            Close();
        }

        private void Alerter_OnMouseMove(object sender, MouseEventArgs e)
        {
            // The pointer position is taken relative to ContentGrid. The service returns the point
            // where the cursor image should go, and that point is applied as its Canvas left and
            // top.
            var position = ServiceManager.Resolve<IStereoCursorService>().ManageStereoCursor(e.GetPosition(ContentGrid));
            Canvas.SetLeft(CursorImage, position.X);
            Canvas.SetTop(CursorImage, position.Y);
        }

        /// <summary>
        /// Hover handlers come in enter/leave pairs per button. Enter paints the button and its
        /// shadow gold, leave paints them white again. Each one also resets the cursor image to the
        /// arrow, skipping that step when CursorImage is null.
        /// </summary>
        private void CancelBtn_OnMouseEnter(object sender, MouseEventArgs e)
        {
            CancelButton.Foreground = goldBrush;
            CancelButtonShadow.Foreground = goldBrush;
            if (CursorImage != null)
                CursorImage.Source = StereoCursorService.ArrowCursor;
        }
        private void CancelBtn_OnMouseLeave(object sender, MouseEventArgs e)
        {
            CancelButton.Foreground = whiteBrush;
            CancelButtonShadow.Foreground = whiteBrush;
            if (CursorImage != null)
                CursorImage.Source = StereoCursorService.ArrowCursor;
        }
        private void OkBtn_OnMouseEnter(object sender, MouseEventArgs e)
        {
            OkButton.Foreground = goldBrush;
            OkButtonShadow.Foreground = goldBrush;
            if (CursorImage != null)
                CursorImage.Source = StereoCursorService.ArrowCursor;
        }
        private void OkBtn_OnMouseLeave(object sender, MouseEventArgs e)
        {
            OkButton.Foreground = whiteBrush;
            OkButtonShadow.Foreground = whiteBrush;
            if (CursorImage != null)
                CursorImage.Source = StereoCursorService.ArrowCursor;
        }
        private void YesBtn_OnMouseEnter(object sender, MouseEventArgs e)
        {
            YesButton.Foreground = goldBrush;
            YesButtonShadow.Foreground = goldBrush;
            if (CursorImage != null)
                CursorImage.Source = StereoCursorService.ArrowCursor;
        }
        private void YesBtn_OnMouseLeave(object sender, MouseEventArgs e)
        {
            YesButton.Foreground = whiteBrush;
            YesButtonShadow.Foreground = whiteBrush;
            if (CursorImage != null)
                CursorImage.Source = StereoCursorService.ArrowCursor;
        }
        private void NoBtn_OnMouseEnter(object sender, MouseEventArgs e)
        {
            NoButton.Foreground = goldBrush;
            NoButtonShadow.Foreground = goldBrush;
            if (CursorImage != null)
                CursorImage.Source = StereoCursorService.ArrowCursor;
        }
        private void NoBtn_OnMouseLeave(object sender, MouseEventArgs e)
        {
            NoButton.Foreground = whiteBrush;
            NoButtonShadow.Foreground = whiteBrush;
            if (CursorImage != null)
                CursorImage.Source = StereoCursorService.ArrowCursor;
        }
    }
}
