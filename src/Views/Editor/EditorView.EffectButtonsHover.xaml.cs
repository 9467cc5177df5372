using System.Windows;
using System.Windows.Input;
using App.Casting;
using MPO_Editor.Services.StereoCursor;

namespace MPO_Editor.Views.Editor
{
	public partial class EditorView : Window
	{
        /// <summary>
        /// Both buttons of the Exposure pair turn yellow together, so the effect and its caption
        /// light up as one. Exposure_OnMouseLeave must restore the same two buttons.
        /// </summary>
        private void Exposure_OnMouseEnter(object sender, MouseEventArgs e)
        {
            EleventhButton.Foreground = YellowBrush;
            FortySecondButton.Foreground = YellowBrush;
            // cursorImage may be null. Then only the button colours change, and the hand image is
            // not shown.
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.HandCursor;
        }

        /// <summary>
        /// Undoes Exposure_OnMouseEnter: the same two buttons go back to white and the arrow image
        /// returns. If one button is missed here, it stays yellow after the pointer leaves.
        /// </summary>
        private void Exposure_OnMouseLeave(object sender, MouseEventArgs e)
        {
            EleventhButton.Foreground = WhiteBrush;
            FortySecondButton.Foreground = WhiteBrush;
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.ArrowCursor;
        }

        /// <summary>
        /// Each effect handler below follows the same pattern. In every pair used here, the second
        /// button's ordinal name is 31 higher than the first, e.g. Twelfth and FortyThird.
        /// </summary>
        private void FillLight_OnMouseEnter(object sender, MouseEventArgs e)
        {
            TwelfthButton.Foreground = YellowBrush;
            FortyThirdButton.Foreground = YellowBrush;
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.HandCursor;
        }

        private void FillLight_OnMouseLeave(object sender, MouseEventArgs e)
        {
            TwelfthButton.Foreground = WhiteBrush;
            FortyThirdButton.Foreground = WhiteBrush;
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.ArrowCursor;
        }

        private void Gamma_OnMouseEnter(object sender, MouseEventArgs e)
        {
            FifteenthButton.Foreground = YellowBrush;
            FortySixthButton.Foreground = YellowBrush;
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.HandCursor;
        }

        private void Gamma_OnMouseLeave(object sender, MouseEventArgs e)
        {
            FifteenthButton.Foreground = WhiteBrush;
            FortySixthButton.Foreground = WhiteBrush;
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.ArrowCursor;
        }

        private void RGBYBalance_OnMouseEnter(object sender, MouseEventArgs e)
        {
            SixteenthButton.Foreground = YellowBrush;
            FortySeventhButton.Foreground = YellowBrush;
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.HandCursor;
        }

        private void RGBYBalance_OnMouseLeave(object sender, MouseEventArgs e)
        {
            SixteenthButton.Foreground = WhiteBrush;
            FortySeventhButton.Foreground = WhiteBrush;
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.ArrowCursor;
        }

        private void Crop_OnMouseEnter(object sender, MouseEventArgs e)
        {
            SeventeenthButton.Foreground = YellowBrush;
            FortyEighthButton.Foreground = YellowBrush;
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.HandCursor;
        }

        private void Crop_OnMouseLeave(object sender, MouseEventArgs e)
        {
            SeventeenthButton.Foreground = WhiteBrush;
            FortyEighthButton.Foreground = WhiteBrush;
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.ArrowCursor;
        }

        private void SmartCrop_OnMouseEnter(object sender, MouseEventArgs e)
        {
            EighteenthButton.Foreground = YellowBrush;
            FortyNinthButton.Foreground = YellowBrush;
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.HandCursor;
        }

        private void SmartCrop_OnMouseLeave(object sender, MouseEventArgs e)
        {
            EighteenthButton.Foreground = WhiteBrush;
            FortyNinthButton.Foreground = WhiteBrush;
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.ArrowCursor;
        }

        private void Rotate_OnMouseEnter(object sender, MouseEventArgs e)
        {
            NineteenthButton.Foreground = YellowBrush;
            FiftiethButton.Foreground = YellowBrush;
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.HandCursor;
        }

        private void Rotate_OnMouseLeave(object sender, MouseEventArgs e)
        {
            NineteenthButton.Foreground = WhiteBrush;
            FiftiethButton.Foreground = WhiteBrush;
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.ArrowCursor;
        }

        private void Sharpen_OnMouseEnter(object sender, MouseEventArgs e)
        {
            TwentiethButton.Foreground = YellowBrush;
            FiftyFirstButton.Foreground = YellowBrush;
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.HandCursor;
        }

        /// <summary>
        /// This is the leave handler for the buttons that Sharpen_OnMouseEnter lights, despite the
        /// different name. Changing its button list apart from that handler leaves a button yellow.
        /// </summary>
        private void SharpenR_OnMouseLeave(object sender, MouseEventArgs e)
        {
            TwentiethButton.Foreground = WhiteBrush;
            FiftyFirstButton.Foreground = WhiteBrush;
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.ArrowCursor;
        }

        private void Deblur_OnMouseEnter(object sender, MouseEventArgs e)
        {
            TwentyFirstButton.Foreground = YellowBrush;
            FiftySecondButton.Foreground = YellowBrush;
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.HandCursor;
        }

        /// <summary>
        /// This is the counterpart of Deblur_OnMouseEnter. Both must name the same two buttons.
        /// </summary>
        private void DeblurR_OnMouseLeave(object sender, MouseEventArgs e)
        {
            TwentyFirstButton.Foreground = WhiteBrush;
            FiftySecondButton.Foreground = WhiteBrush;
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.ArrowCursor;
        }

        private void RemoveNoise_OnMouseEnter(object sender, MouseEventArgs e)
        {
            TwentySecondButton.Foreground = YellowBrush;
            FiftyThirdButton.Foreground = YellowBrush;
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.HandCursor;
        }

        private void RemoveNoise_OnMouseLeave(object sender, MouseEventArgs e)
        {
            TwentySecondButton.Foreground = WhiteBrush;
            FiftyThirdButton.Foreground = WhiteBrush;
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.ArrowCursor;
        }

        private void Depth_OnMouseEnter(object sender, MouseEventArgs e)
        {
            TwentyThirdButton.Foreground = YellowBrush;
            FiftyFourthButton.Foreground = YellowBrush;
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.HandCursor;
        }

        private void Depth_OnMouseLeave(object sender, MouseEventArgs e)
        {
            TwentyThirdButton.Foreground = WhiteBrush;
            FiftyFourthButton.Foreground = WhiteBrush;
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.ArrowCursor;
        }

        private void HorizontalFix_OnMouseEnter(object sender, MouseEventArgs e)
        {
            TwentyFourthButton.Foreground = YellowBrush;
            FiftyFifthButton.Foreground = YellowBrush;
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.HandCursor;
        }

        private void HorizontalFix_OnMouseLeave(object sender, MouseEventArgs e)
        {
            TwentyFourthButton.Foreground = WhiteBrush;
            FiftyFifthButton.Foreground = WhiteBrush;
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.ArrowCursor;
        }

        private void Repair_OnMouseEnter(object sender, MouseEventArgs e)
        {
            TwentySixthButton.Foreground = YellowBrush;
            FiftySeventhButton.Foreground = YellowBrush;
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.HandCursor;
        }

        private void Repair_OnMouseLeave(object sender, MouseEventArgs e)
        {
            TwentySixthButton.Foreground = WhiteBrush;
            FiftySeventhButton.Foreground = WhiteBrush;
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.ArrowCursor;
        }

        /// <summary>
        /// The doubled suffix in this name is as it stands. Renaming this handler means renaming
        /// every place that refers to it.
        /// </summary>
        private void SwapL_OnMouseEnter_OnMouseEnter(object sender, MouseEventArgs e)
        {
            TwentyFifthButton.Foreground = YellowBrush;
            FiftySixthButton.Foreground = YellowBrush;
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.HandCursor;
        }

        private void SwapL_OnMouseLeave_OnMouseLeave(object sender, MouseEventArgs e)
        {
            TwentyFifthButton.Foreground = WhiteBrush;
            FiftySixthButton.Foreground = WhiteBrush;
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.ArrowCursor;
        }

        /// <summary>
        /// Only one group stays open. CollapseEffectsHistory runs first, then every group except
        /// SecondExpander is closed. Setting IsExpanded to false raises Collapsed, not Expanded, so
        /// this does not re-enter the other OnExpanded handlers.
        /// </summary>
        private void ColorExpander_OnExpanded(object sender, RoutedEventArgs e)
        {
            CollapseEffectsHistory();
            FirstExpander.IsExpanded = false;
            ThirdExpander.IsExpanded = false;
            FourthExpander.IsExpanded = false;
            FifthExpander.IsExpanded = false;
            SixthExpander.IsExpanded = false;
        }

        /// <summary>
        /// Keeps FirstExpander open and closes SecondExpander through SixthExpander.
        /// </summary>
        private void LightExpander_OnExpanded(object sender, RoutedEventArgs e)
        {
            CollapseEffectsHistory();
            SecondExpander.IsExpanded = false;
            ThirdExpander.IsExpanded = false;
            FourthExpander.IsExpanded = false;
            FifthExpander.IsExpanded = false;
            SixthExpander.IsExpanded = false;
        }

        /// <summary>
        /// Keeps ThirdExpander open and closes the other five.
        /// </summary>
        private void GeometryExpander_OnExpanded(object sender, RoutedEventArgs e)
        {
            CollapseEffectsHistory();
            SecondExpander.IsExpanded = false;
            FirstExpander.IsExpanded = false;
            FourthExpander.IsExpanded = false;
            FifthExpander.IsExpanded = false;
            SixthExpander.IsExpanded = false;
        }

        /// <summary>
        /// Keeps SixthExpander open. This is the only list here that closes FifthExpander while
        /// leaving SixthExpander open.
        /// </summary>
        private void RepairExpander_OnExpanded(object sender, RoutedEventArgs e)
        {
            CollapseEffectsHistory();
            SecondExpander.IsExpanded = false;
            FirstExpander.IsExpanded = false;
            FourthExpander.IsExpanded = false;
            ThirdExpander.IsExpanded = false;
            FifthExpander.IsExpanded = false;
        }

        /// <summary>
        /// Keeps FourthExpander open and closes the other five.
        /// </summary>
        private void FiltersExpander_OnExpanded(object sender, RoutedEventArgs e)
        {
            CollapseEffectsHistory();
            SecondExpander.IsExpanded = false;
            FirstExpander.IsExpanded = false;
            ThirdExpander.IsExpanded = false;
            FifthExpander.IsExpanded = false;
            SixthExpander.IsExpanded = false;
        }

        /// <summary>
        /// Keeps FifthExpander open and closes the other five.
        /// </summary>
        private void _3DExpander_OnExpanded(object sender, RoutedEventArgs e)
        {
            CollapseEffectsHistory();
            SecondExpander.IsExpanded = false;
            FirstExpander.IsExpanded = false;
            ThirdExpander.IsExpanded = false;
            FourthExpander.IsExpanded = false;
            SixthExpander.IsExpanded = false;
        }

        /// <summary>
        /// FirstExpander and SeventhExpander share one hover look, so both get the same header
        /// template. A missing resource key yields a null template and not an exception.
        /// </summary>
        private void LightExpander_OnMouseEnter(object sender, MouseEventArgs e)
        {
            FirstExpander.HeaderTemplate = (DataTemplate)Resources[ResourceStrings.ReadResourceString(9469)];
            SeventhExpander.HeaderTemplate = (DataTemplate)Resources[ResourceStrings.ReadResourceString(9469)];

            // Window.Cursor applies to the whole window, so LightExpander_OnMouseLeave has to set
            // it back. The Hand170 and Hand100 resources must exist and be FrameworkElements, or
            // the cast and .Cursor access throw.
            if (viewModel.UseLargerCursor)
                Cursor = ((FrameworkElement)Resources["Hand170"]).Cursor;
            else
                Cursor = ((FrameworkElement)Resources["Hand100"]).Cursor;
            
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.HandCursor;

            // When auto-hide is on, hovering opens the group and LightExpander_OnMouseLeave closes
            // it again. The group is open only while the pointer is over it.
            if (viewModel.AutoHideEffectGroups)
                FirstExpander.IsExpanded = true;
        }

        /// <summary>
        /// Uses the same UseLargerCursor test as the enter handler, so the pointer returns at the
        /// size it was raised from: Pointer20 pairs with Hand170, and Pointer10 with Hand100.
        /// </summary>
        private void LightExpander_OnMouseLeave(object sender, MouseEventArgs e)
        {
            FirstExpander.HeaderTemplate = (DataTemplate)Resources[ResourceStrings.ReadResourceString(9566)];
            SeventhExpander.HeaderTemplate = (DataTemplate)Resources[ResourceStrings.ReadResourceString(9566)];

            if (viewModel.UseLargerCursor)
                Cursor = ((FrameworkElement)Resources["Pointer20"]).Cursor;
            else
                Cursor = ((FrameworkElement)Resources["Pointer10"]).Cursor;
            
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.ArrowCursor;

            // Closes only when auto-hide is on. A group the user opened with auto-hide off stays
            // open after the pointer leaves.
            if (viewModel.AutoHideEffectGroups)
                FirstExpander.IsExpanded = false;
        }

        /// <summary>
        /// Same pattern as LightExpander_OnMouseEnter, for the SecondExpander and EighthExpander
        /// headers.
        /// </summary>
        private void LColorExpander_OnMouseEnter(object sender, MouseEventArgs e)
        {
            SecondExpander.HeaderTemplate = (DataTemplate)Resources[ResourceStrings.ReadResourceString(9605)];
            EighthExpander.HeaderTemplate = (DataTemplate)Resources[ResourceStrings.ReadResourceString(9605)];

            if (viewModel.UseLargerCursor)
                Cursor = ((FrameworkElement)Resources["Hand170"]).Cursor;
            else
                Cursor = ((FrameworkElement)Resources["Hand100"]).Cursor;

            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.HandCursor;
            // Setting IsExpanded to true raises this expander's Expanded event, so any handler
            // attached to it runs as well.
            if (viewModel.AutoHideEffectGroups)
                SecondExpander.IsExpanded = true;
        }

        /// <summary>
        /// Must mirror LColorExpander_OnMouseEnter for both headers, or EighthExpander keeps its
        /// hover template.
        /// </summary>
        private void LColorExpander_OnMouseLeave(object sender, MouseEventArgs e)
        {
            SecondExpander.HeaderTemplate = (DataTemplate)Resources[ResourceStrings.ReadResourceString(9656)];
            EighthExpander.HeaderTemplate = (DataTemplate)Resources[ResourceStrings.ReadResourceString(9656)];

            if (viewModel.UseLargerCursor)
                Cursor = ((FrameworkElement)Resources["Pointer20"]).Cursor;
            else
                Cursor = ((FrameworkElement)Resources["Pointer10"]).Cursor;

            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.ArrowCursor;

            if (viewModel.AutoHideEffectGroups)
                SecondExpander.IsExpanded = false;
        }
    }
}
