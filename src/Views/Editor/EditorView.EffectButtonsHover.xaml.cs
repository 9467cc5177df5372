/*
 * Handles hover and expand events for the editor's effect panel. Each effect has a main button and
 * a Second button that change color together: YellowBrush on enter and WhiteBrush on leave. When
 * cursorImage exists, its source also switches between the hand and arrow images. Each OnExpanded
 * handler calls CollapseEffectsHistory and then closes the other five effect groups, so the group
 * just opened is left as the only open one. The Light and Color headers also swap header templates
 * and set the window Cursor from named resources, using viewModel.UseLargerCursor to pick the
 * size. When viewModel.AutoHideEffectGroups is set, those two groups open on enter and close on
 * leave, so every leave handler has to undo exactly what its enter handler set.
 */
using System.Windows;
using System.Windows.Input;
using App.Casting;
using MPO_Editor.Services.StereoCursor;

namespace MPO_Editor.Views.Editor
{
	public partial class EditorView : Window
	{
        /// <summary>
        /// Both buttons of the effect are recolored in one step so they always show the same hover
        /// state. The matching leave handler must reset the same two buttons, or one of them keeps
        /// YellowBrush after the pointer has gone.
        /// </summary>
        private void Exposure_OnMouseEnter(object sender, MouseEventArgs e)
        {
            ExposureButton.Foreground = YellowBrush;
            ExposureSecondButton.Foreground = YellowBrush;
            // cursorImage may be null. In that case only the two button colors change and the
            // cursor image is left alone.
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.HandCursor;
        }

        /// <summary>
        /// Puts WhiteBrush back on both Exposure buttons and the arrow image, undoing every change
        /// that Exposure_OnMouseEnter made.
        /// </summary>
        private void Exposure_OnMouseLeave(object sender, MouseEventArgs e)
        {
            ExposureButton.Foreground = WhiteBrush;
            ExposureSecondButton.Foreground = WhiteBrush;
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.ArrowCursor;
        }

        private void FillLight_OnMouseEnter(object sender, MouseEventArgs e)
        {
            FillLightButton.Foreground = YellowBrush;
            FillLightSecondButton.Foreground = YellowBrush;
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.HandCursor;
        }

        private void FillLight_OnMouseLeave(object sender, MouseEventArgs e)
        {
            FillLightButton.Foreground = WhiteBrush;
            FillLightSecondButton.Foreground = WhiteBrush;
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.ArrowCursor;
        }

        private void Gamma_OnMouseEnter(object sender, MouseEventArgs e)
        {
            GammaButton.Foreground = YellowBrush;
            GammaSecondButton.Foreground = YellowBrush;
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.HandCursor;
        }

        private void Gamma_OnMouseLeave(object sender, MouseEventArgs e)
        {
            GammaButton.Foreground = WhiteBrush;
            GammaSecondButton.Foreground = WhiteBrush;
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.ArrowCursor;
        }

        /// <summary>
        /// Works like the Exposure pair: the RGBYBalance main button and its Second button are
        /// highlighted together.
        /// </summary>
        private void RGBYBalance_OnMouseEnter(object sender, MouseEventArgs e)
        {
            RGBYBalanceButton.Foreground = YellowBrush;
            RGBYBalanceSecondButton.Foreground = YellowBrush;
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.HandCursor;
        }

        private void RGBYBalance_OnMouseLeave(object sender, MouseEventArgs e)
        {
            RGBYBalanceButton.Foreground = WhiteBrush;
            RGBYBalanceSecondButton.Foreground = WhiteBrush;
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.ArrowCursor;
        }

        private void Crop_OnMouseEnter(object sender, MouseEventArgs e)
        {
            CropButton.Foreground = YellowBrush;
            CropSecondButton.Foreground = YellowBrush;
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.HandCursor;
        }

        private void Crop_OnMouseLeave(object sender, MouseEventArgs e)
        {
            CropButton.Foreground = WhiteBrush;
            CropSecondButton.Foreground = WhiteBrush;
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.ArrowCursor;
        }

        private void SmartCrop_OnMouseEnter(object sender, MouseEventArgs e)
        {
            SmartCropButton.Foreground = YellowBrush;
            SmartCropSecondButton.Foreground = YellowBrush;
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.HandCursor;
        }

        private void SmartCrop_OnMouseLeave(object sender, MouseEventArgs e)
        {
            SmartCropButton.Foreground = WhiteBrush;
            SmartCropSecondButton.Foreground = WhiteBrush;
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.ArrowCursor;
        }

        private void Rotate_OnMouseEnter(object sender, MouseEventArgs e)
        {
            RotateButton.Foreground = YellowBrush;
            RotateSecondButton.Foreground = YellowBrush;
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.HandCursor;
        }

        private void Rotate_OnMouseLeave(object sender, MouseEventArgs e)
        {
            RotateButton.Foreground = WhiteBrush;
            RotateSecondButton.Foreground = WhiteBrush;
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.ArrowCursor;
        }

        /// <summary>
        /// Pairs with SharpenR_OnMouseLeave below, which resets these same two Sharpen buttons.
        /// </summary>
        private void Sharpen_OnMouseEnter(object sender, MouseEventArgs e)
        {
            SharpenButton.Foreground = YellowBrush;
            SharpenSecondButton.Foreground = YellowBrush;
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.HandCursor;
        }

        private void SharpenR_OnMouseLeave(object sender, MouseEventArgs e)
        {
            SharpenButton.Foreground = WhiteBrush;
            SharpenSecondButton.Foreground = WhiteBrush;
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.ArrowCursor;
        }

        /// <summary>
        /// Pairs with DeblurR_OnMouseLeave, which resets both Deblur buttons to WhiteBrush.
        /// </summary>
        private void Deblur_OnMouseEnter(object sender, MouseEventArgs e)
        {
            DeblurButton.Foreground = YellowBrush;
            DeblurSecondButton.Foreground = YellowBrush;
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.HandCursor;
        }

        private void DeblurR_OnMouseLeave(object sender, MouseEventArgs e)
        {
            DeblurButton.Foreground = WhiteBrush;
            DeblurSecondButton.Foreground = WhiteBrush;
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.ArrowCursor;
        }

        private void RemoveNoise_OnMouseEnter(object sender, MouseEventArgs e)
        {
            RemoveNoiseButton.Foreground = YellowBrush;
            RemoveNoiseSecondButton.Foreground = YellowBrush;
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.HandCursor;
        }

        private void RemoveNoise_OnMouseLeave(object sender, MouseEventArgs e)
        {
            RemoveNoiseButton.Foreground = WhiteBrush;
            RemoveNoiseSecondButton.Foreground = WhiteBrush;
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.ArrowCursor;
        }

        private void Depth_OnMouseEnter(object sender, MouseEventArgs e)
        {
            DepthButton.Foreground = YellowBrush;
            DepthSecondButton.Foreground = YellowBrush;
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.HandCursor;
        }

        private void Depth_OnMouseLeave(object sender, MouseEventArgs e)
        {
            DepthButton.Foreground = WhiteBrush;
            DepthSecondButton.Foreground = WhiteBrush;
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.ArrowCursor;
        }

        /// <summary>
        /// Highlights VerticalFixButton and VerticalFixSecondButton. HorizontalFix_OnMouseLeave
        /// resets this same pair, so enter and leave stay balanced.
        /// </summary>
        private void HorizontalFix_OnMouseEnter(object sender, MouseEventArgs e)
        {
            VerticalFixButton.Foreground = YellowBrush;
            VerticalFixSecondButton.Foreground = YellowBrush;
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.HandCursor;
        }

        private void HorizontalFix_OnMouseLeave(object sender, MouseEventArgs e)
        {
            VerticalFixButton.Foreground = WhiteBrush;
            VerticalFixSecondButton.Foreground = WhiteBrush;
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.ArrowCursor;
        }

        private void Repair_OnMouseEnter(object sender, MouseEventArgs e)
        {
            RepairButton.Foreground = YellowBrush;
            RepairSecondButton.Foreground = YellowBrush;
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.HandCursor;
        }

        private void Repair_OnMouseLeave(object sender, MouseEventArgs e)
        {
            RepairButton.Foreground = WhiteBrush;
            RepairSecondButton.Foreground = WhiteBrush;
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.ArrowCursor;
        }

        /// <summary>
        /// Highlights SwapButton and SwapSecondButton. SwapL_OnMouseLeave_OnMouseLeave undoes both
        /// changes.
        /// </summary>
        private void SwapL_OnMouseEnter_OnMouseEnter(object sender, MouseEventArgs e)
        {
            SwapButton.Foreground = YellowBrush;
            SwapSecondButton.Foreground = YellowBrush;
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.HandCursor;
        }

        private void SwapL_OnMouseLeave_OnMouseLeave(object sender, MouseEventArgs e)
        {
            SwapButton.Foreground = WhiteBrush;
            SwapSecondButton.Foreground = WhiteBrush;
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.ArrowCursor;
        }

        /// <summary>
        /// Only one group stays open. CollapseEffectsHistory runs first, then every group except
        /// ColorExpander is closed. Setting IsExpanded to false raises Collapsed, not Expanded, so
        /// this does not re-enter the other OnExpanded handlers.
        /// </summary>
        private void ColorExpander_OnExpanded(object sender, RoutedEventArgs e)
        {
            // The history is collapsed before any group is closed, so it is already shut when the
            // group changes.
            CollapseEffectsHistory();
            LightExpander.IsExpanded = false;
            GeometryExpander.IsExpanded = false;
            FiltersExpander.IsExpanded = false;
            ThreeDExpander.IsExpanded = false;
            RepairExpander.IsExpanded = false;
        }

        /// <summary>
        /// Keeps LightExpander open and closes ColorExpander through RepairExpander.
        /// </summary>
        private void LightExpander_OnExpanded(object sender, RoutedEventArgs e)
        {
            CollapseEffectsHistory();
            ColorExpander.IsExpanded = false;
            GeometryExpander.IsExpanded = false;
            FiltersExpander.IsExpanded = false;
            ThreeDExpander.IsExpanded = false;
            RepairExpander.IsExpanded = false;
        }

        /// <summary>
        /// Keeps GeometryExpander open and closes the other five.
        /// </summary>
        private void GeometryExpander_OnExpanded(object sender, RoutedEventArgs e)
        {
            CollapseEffectsHistory();
            ColorExpander.IsExpanded = false;
            LightExpander.IsExpanded = false;
            FiltersExpander.IsExpanded = false;
            ThreeDExpander.IsExpanded = false;
            RepairExpander.IsExpanded = false;
        }

        /// <summary>
        /// Keeps RepairExpander open. This is the only list here that closes ThreeDExpander while
        /// leaving RepairExpander open.
        /// </summary>
        private void RepairExpander_OnExpanded(object sender, RoutedEventArgs e)
        {
            CollapseEffectsHistory();
            // The list leaves out RepairExpander, the group that raised this event. Closing it
            // here would shut the group that was just opened.
            ColorExpander.IsExpanded = false;
            LightExpander.IsExpanded = false;
            FiltersExpander.IsExpanded = false;
            GeometryExpander.IsExpanded = false;
            ThreeDExpander.IsExpanded = false;
        }

        /// <summary>
        /// Keeps FiltersExpander open and closes the other five.
        /// </summary>
        private void FiltersExpander_OnExpanded(object sender, RoutedEventArgs e)
        {
            CollapseEffectsHistory();
            ColorExpander.IsExpanded = false;
            LightExpander.IsExpanded = false;
            GeometryExpander.IsExpanded = false;
            ThreeDExpander.IsExpanded = false;
            RepairExpander.IsExpanded = false;
        }

        /// <summary>
        /// Keeps ThreeDExpander open and closes the other five.
        /// </summary>
        private void _3DExpander_OnExpanded(object sender, RoutedEventArgs e)
        {
            CollapseEffectsHistory();
            ColorExpander.IsExpanded = false;
            LightExpander.IsExpanded = false;
            GeometryExpander.IsExpanded = false;
            FiltersExpander.IsExpanded = false;
            RepairExpander.IsExpanded = false;
        }

        /// <summary>
        /// LightExpander and LightSecondExpander share one hover look, so both get the same header
        /// template. A missing resource key yields a null template and not an exception.
        /// </summary>
        private void LightExpander_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // ReadResourceString turns the number into a key, and the key is looked up only in
            // this window's Resources. If the entry exists but is not a DataTemplate, the cast
            // throws.
            LightExpander.HeaderTemplate = (DataTemplate)Resources[ResourceStrings.ReadResourceString(9469)];
            LightSecondExpander.HeaderTemplate = (DataTemplate)Resources[ResourceStrings.ReadResourceString(9469)];

            // The window Cursor is read from the Cursor property of a FrameworkElement stored in
            // Resources. UseLargerCursor picks "Hand170" over "Hand100". Both keys must exist and
            // hold FrameworkElements; otherwise the cast or the Cursor read throws.
            if (viewModel.UseLargerCursor)
                Cursor = ((FrameworkElement)Resources["Hand170"]).Cursor;
            else
                Cursor = ((FrameworkElement)Resources["Hand100"]).Cursor;
            
            // The hand image is set even when the window Cursor has already changed. Both kinds of
            // pointer then show the hand while over the header.
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.HandCursor;

            // With auto-hide on, hovering opens the group. Going from false to true raises
            // Expanded, so any OnExpanded handler attached to LightExpander also runs and closes
            // the other groups.
            if (viewModel.AutoHideEffectGroups)
                LightExpander.IsExpanded = true;
        }

        private void LightExpander_OnMouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving sets both headers to the template under a different key from the one used on
            // enter, which restores the header's resting look.
            LightExpander.HeaderTemplate = (DataTemplate)Resources[ResourceStrings.ReadResourceString(9566)];
            LightSecondExpander.HeaderTemplate = (DataTemplate)Resources[ResourceStrings.ReadResourceString(9566)];

            // Pointer20 and Pointer10 mirror Hand170 and Hand100. The same UseLargerCursor flag
            // picks the size, so the pointer keeps one size between enter and leave.
            if (viewModel.UseLargerCursor)
                Cursor = ((FrameworkElement)Resources["Pointer20"]).Cursor;
            else
                Cursor = ((FrameworkElement)Resources["Pointer10"]).Cursor;
            
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.ArrowCursor;

            // Closing on leave pairs with opening on enter. If AutoHideEffectGroups is turned off
            // between the two events, a group opened on enter stays open.
            if (viewModel.AutoHideEffectGroups)
                LightExpander.IsExpanded = false;
        }

        /// <summary>
        /// Same pattern as LightExpander_OnMouseEnter, for the ColorExpander and ColorSecondExpander
        /// headers.
        /// </summary>
        private void LColorExpander_OnMouseEnter(object sender, MouseEventArgs e)
        {
            ColorExpander.HeaderTemplate = (DataTemplate)Resources[ResourceStrings.ReadResourceString(9605)];
            ColorSecondExpander.HeaderTemplate = (DataTemplate)Resources[ResourceStrings.ReadResourceString(9605)];

            // Same cursor choice as the Light header. Any change to the Hand keys must be made in
            // both enter handlers.
            if (viewModel.UseLargerCursor)
                Cursor = ((FrameworkElement)Resources["Hand170"]).Cursor;
            else
                Cursor = ((FrameworkElement)Resources["Hand100"]).Cursor;

            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.HandCursor;
            // With auto-hide on, this opens ColorExpander. Raising Expanded here can close the
            // other groups in the same way as the Light header.
            if (viewModel.AutoHideEffectGroups)
                ColorExpander.IsExpanded = true;
        }

        /// <summary>
        /// Must mirror LColorExpander_OnMouseEnter for both headers, or ColorSecondExpander keeps its
        /// hover template.
        /// </summary>
        private void LColorExpander_OnMouseLeave(object sender, MouseEventArgs e)
        {
            // Uses the leave key for both Color headers, the counterpart of the key that
            // LColorExpander_OnMouseEnter applied.
            ColorExpander.HeaderTemplate = (DataTemplate)Resources[ResourceStrings.ReadResourceString(9656)];
            ColorSecondExpander.HeaderTemplate = (DataTemplate)Resources[ResourceStrings.ReadResourceString(9656)];

            if (viewModel.UseLargerCursor)
                Cursor = ((FrameworkElement)Resources["Pointer20"]).Cursor;
            else
                Cursor = ((FrameworkElement)Resources["Pointer10"]).Cursor;

            // Goes back to the arrow image only when a cursorImage exists, as in every other leave
            // handler in this class.
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.ArrowCursor;

            // Undoes the automatic open from LColorExpander_OnMouseEnter, so with auto-hide on the
            // Color group stays open only while the pointer is over its header.
            if (viewModel.AutoHideEffectGroups)
                ColorExpander.IsExpanded = false;
        }
    }
}
