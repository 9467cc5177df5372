/*
 * Handles the view side of several adjustment effects and of the effects-history lists, for an
 * editor window that shows each control twice, on a first and a second panel. Value-changed
 * handlers mirror a slider or stepper value into the labels of both panels. Reset methods act only
 * when the effects provider's current effect has the matching type, then zero the controls; most
 * of them then re-apply through that effect's selector handler with ApplyOptions.Both. Most
 * handlers return early until viewModel.EffectIsInitialized() is true. The history part keeps
 * EffectsHistoryListBox and EffectsHistorySecondListBox in step by index for scrolling, hover
 * highlighting and revert buttons, and switches the stereo cursor image between hand and arrow.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using MPO_Editor.Model.Editor.Effects.ColorEffects;
using MPO_Editor.Model.Editor.Effects.FilterEffects;
using MPO_Editor.Model.Editor.Effects.SelectionEffects;
using MPO_Editor.Model.Editor.Settings.ColorEffects.RGBY;
using MPO_Editor.Services;
using MPO_Editor.Services.Effects.EffectsHistory;
using MPO_Editor.Services.Effects.EffectsProvider;
using MPO_Editor.Services.ServiceManager;
using MPO_Editor.Services.StereoCursor;
using MPO_Editor.Utils;
using MPO_Editor.Utils.UserControls;
using MPO_Editor.Utils.ViewSideUtils;

namespace MPO_Editor.Views.Editor
{
    /// <summary>
    ///     Interaction logic for EditorView.xaml
    /// </summary>
    public partial class EditorView : Window
    {
        /// <summary>
        /// Only the yellow value is mirrored here, into both yellow labels. The cast truncates
        /// toward zero, so 12.9 shows "12" and -3.7 shows "-3".
        /// </summary>
        private void RGBYPreviewChanged()
        {
            if (!viewModel.EffectIsInitialized())
                return;

            int val = (int)YellowSlider.Value;
            YellowLabel.Content = val.ToString();
            YellowSecondLabel.Content = val.ToString();
        }

        /// <summary>
        /// Returns null until the effect is initialized, so callers must handle null. Otherwise it
        /// builds the settings from the first-panel sliders only, in the order blue, red, green,
        /// yellow.
        /// </summary>
        private CumulativeRGBYSettings GetNewRGBYSettings(ApplyOptions applyOption)
        {
            if (!viewModel.EffectIsInitialized())
                return null;

            ServiceManager.Resolve<IEffectsProviderService>();
            // When all four first-panel sliders are within 0.001 of zero, the current effect is
            // reverted in history. A settings object is still built and returned afterwards, and
            // it holds no values.
            if (Math.Abs(RedSlider.Value) < 0.001)
                if (Math.Abs(GreenSlider.Value) < 0.001)
                    if (Math.Abs(BlueSlider.Value) < 0.001)
                        if (Math.Abs(YellowSlider.Value) < 0.001)
                        {
                            var historyService = ServiceManager.Resolve<IEffectsHistoryService>();
                            historyService.RevertCurrentEffect();
                        }

            var result = new CumulativeRGBYSettings(applyOption);

            // Truncation means any value strictly between -1 and 1 adds nothing. For example, 0.5
            // is not close enough to zero to trigger the revert above, yet it becomes 0 here and
            // is skipped, while 1.4 adds 1.
            int val = (int) BlueSlider.Value;
            if (val != 0)
                result.AddValue(val, ColorType.Blue);

            val = (int) RedSlider.Value;
            if (val != 0)
                result.AddValue(val, ColorType.Red);

            val = (int) GreenSlider.Value;
            if (val != 0)
                result.AddValue(val, ColorType.Green);

            val = (int) YellowSlider.Value;
            if (val != 0)
                result.AddValue(val, ColorType.Yellow);

            return result;
        }

        /// <summary>
        /// Acts only when the current effect is the RGBY adjuster. It zeroes all eight sliders and
        /// their labels, then re-applies the effect to both images.
        /// </summary>
        private void ResetFlatChangeSettings()
        {
            var effectService = ServiceManager.Resolve<IEffectsProviderService>();
            if (!(effectService.CurrentEffect is RGBYAdjuster))
                return;
            // Each label is read back from Value after assignment, so it shows the value as the
            // slider coerced it to its Minimum/Maximum range.
            RedSlider.Value = 0;
            RedLabel.Content = RedSlider.Value.ToString();

            GreenSlider.Value = 0;
            GreenLabel.Content = GreenSlider.Value.ToString();

            BlueSlider.Value = 0;
            BlueLabel.Content = BlueSlider.Value.ToString();

            YellowSlider.Value = 0;
            YellowLabel.Content = YellowSlider.Value.ToString();

            RedSecondSlider.Value = 0;
            RedSecondLabel.Content = RedSecondSlider.Value.ToString();

            GreenSecondSlider.Value = 0;
            GreenSecondLabel.Content = GreenSecondSlider.Value.ToString();

            BlueSecondSlider.Value = 0;
            BlueSecondLabel.Content = BlueSecondSlider.Value.ToString();

            YellowSecondSlider.Value = 0;
            YellowSecondLabel.Content = YellowSecondSlider.Value.ToString();

            RGBYSelector_OnApplyOptionsChanged(null,
               new ApplyOptionsEventArgs { Option = ApplyOptions.Both });
        }

        /// <summary>
        /// Once the effect is initialized, every rotation change re-applies the rotation to both
        /// images.
        /// </summary>
        private void RotationValueChanged()
        {
            if (!viewModel.EffectIsInitialized())
                return;
            RotationSelector_OnApplyOptionsChanged(null,
                new ApplyOptionsEventArgs { Option = ApplyOptions.Both });
        }

        /// <summary>
        /// Copies the first stepper's value to the second, so both panels show the same angle. It
        /// applies nothing.
        /// </summary>
        private void RotationValueChanged2()
        {
            if (!viewModel.EffectIsInitialized())
                return;
            SecondStepper.CurrentValue = FirstStepper.CurrentValue;
        }

        /// <summary>
        /// Acts only when the current effect is the rotation.
        /// </summary>
        private void ResetRectanglesPositions()
        {
            var effectService = ServiceManager.Resolve<IEffectsProviderService>();
            if (!(effectService.CurrentEffect is RotateEffect))
                return;
            RotationSlider.Value = 0;
            FirstStepper.CurrentValue = 0;
            // The stepper labels are written directly as Prefix, 0 and Suffix joined, next to the
            // CurrentValue reset.
            FirstStepper.valueLabel.Content = string.Format("{0}{1}{2}", FirstStepper.Prefix, 0, FirstStepper.Suffix);
            SecondStepper.CurrentValue = 0;
            SecondStepper.valueLabel.Content = string.Format("{0}{1}{2}", SecondStepper.Prefix, 0, SecondStepper.Suffix);

            RotationSelector_OnApplyOptionsChanged(null, new ApplyOptionsEventArgs { Option = ApplyOptions.Both });
        }

        /// <summary>
        /// Clears both check boxes and does nothing else.
        /// </summary>
        private void SharpnessEffect_Click()
        {
            FirstCheckBox.IsChecked = false;
            SecondCheckBox.IsChecked = false;
        }

        private void ApplySharpness()
        {
            if (!viewModel.EffectIsInitialized())
                return;
            SharpnessSelector_OnApplyOptionsChanged(null,
                new ApplyOptionsEventArgs { Option = ApplyOptions.Both });
        }

        private void SharpnessValueChanged()
        {
            if (!viewModel.EffectIsInitialized())
                return;

            // The slider value is scaled by 100 and truncated, and the label shows it as "NxN".
            // For example, 0.05 gives "5x5" and 0.129 gives "12x12".
            int val = (int)(SharpnessSlider.Value * 100);

            SharpnessLabel.Content = string.Format("{0}x{0}", val);
            SharpnessSecondLabel.Content = string.Format("{0}x{0}", val);
        }

        private void ResetSharpnessSettings()
        {
            var effectService = ServiceManager.Resolve<IEffectsProviderService>();
            if (!(effectService.CurrentEffect is SharpnessAdjuster))
                return;
            SharpnessSlider.Value = 0;
            // Both labels get the fixed text "10x10" and are not derived from the zeroed slider
            // through the scaling above.
            SharpnessLabel.Content = "10x10";

            SharpnessSecondSlider.Value = 0;
            SharpnessSecondLabel.Content = "10x10";

            SharpnessSelector_OnApplyOptionsChanged(null,
                new ApplyOptionsEventArgs { Option = ApplyOptions.Both });
        }

        /// <summary>
        /// Once initialized, re-applies deblur to both images through its selector handler.
        /// </summary>
        private void ApplyDeblur()
        {
            if (!viewModel.EffectIsInitialized())
                return;
            DeblurSelector_OnApplyOptionsChanged(null,
                new ApplyOptionsEventArgs { Option = ApplyOptions.Both });
        }

        private void DeblurValueChanged()
        {
            if (!viewModel.EffectIsInitialized())
                return;

            // Same scaling as sharpness: 0.2 gives 20, shown as "20x20" on both panels.
            int val = (int)(DeblurSlider.Value *100);

            DeblurLabel.Content = string.Format("{0}x{0}", val);
            DeblurSecondLabel.Content = string.Format("{0}x{0}", val);
        }

        private void ResetDeblurSettings()
        {
            var effectService = ServiceManager.Resolve<IEffectsProviderService>();
            if (!(effectService.CurrentEffect is DeblurAdjuster))
                return;
            DeblurSlider.Value = 0;
            // As with sharpness, the labels get fixed text here rather than going through
            // DeblurValueChanged.
            DeblurLabel.Content = "10x10";

            DeblurSecondSlider.Value = 0;
            DeblurSecondLabel.Content = "10x10";

            DeblurSelector_OnApplyOptionsChanged(null,
                new ApplyOptionsEventArgs { Option = ApplyOptions.Both });
        }

        /// <summary>
        /// Once initialized, re-applies noise cancelation to both images through its selector
        /// handler.
        /// </summary>
        private void ApplyNoiseCancelation()
        {
            if (!viewModel.EffectIsInitialized())
                return;
            NoiseCancelationSelector_OnApplyOptionsChanged(null,
                new ApplyOptionsEventArgs { Option = ApplyOptions.Both });
        }

        private void NoiseCancelationValueChanged()
        {
            if (!viewModel.EffectIsInitialized())
                return;

            // A value of 0.07 gives 7, shown as "7x7".
            int val = (int)(NoiseCancelationSlider.Value * 100);

            NoiseCancelationLabel.Content = string.Format("{0}x{0}", val);
            NoiseCancelationSecondLabel.Content = string.Format("{0}x{0}", val);
        }

        private void ResetDenoiseSettings()
        {
            var effectService = ServiceManager.Resolve<IEffectsProviderService>();
            if (!(effectService.CurrentEffect is NoiseCancelingAdjuster))
                return;
            NoiseCancelationSlider.Value = 0;
            // Here the fixed text "0x0" matches what the scaling gives for 0.
            NoiseCancelationLabel.Content = "0x0";

            NoiseCancelationSecondSlider.Value = 0;
            NoiseCancelationSecondLabel.Content = "0x0";

            NoiseCancelationSelector_OnApplyOptionsChanged(null,
                new ApplyOptionsEventArgs { Option = ApplyOptions.Both });
        }

        private void ColorCorrectionPreviewChanged()
        {
            if (!viewModel.EffectIsInitialized())
                return;

            // No scaling is applied, only truncation: 37.8 shows "37%".
            int val = (int)DepthSlider.Value;
            DepthLabel.Content = string.Format("{0}%", val);
            DepthSecondLabel.Content = string.Format("{0}%", val);
        }

        private void ResetColorCorrectionSettings()
        {
            var effectService = ServiceManager.Resolve<IEffectsProviderService>();
            if (!(effectService.CurrentEffect is DepthEffect))
                return;
            // The labels are refreshed through the preview handler, which does nothing before
            // initialization, so the old label text can remain. Unlike the RGBY, rotation and
            // filter resets, this does not call a selector apply handler.
            DepthSlider.Value = 0;
            ColorCorrectionPreviewChanged();
        }

        /// <summary>
        /// Mirrors the vertical-fix value as a truncated percentage into both labels.
        /// </summary>
        private void DebayerPreviewChanged()
        {
            if (!viewModel.EffectIsInitialized())
                return;

            int val = (int)VerticalFixSlider.Value;

            VerticalFixLabel.Content = string.Format("{0}%", val);
            VerticalFixSecondLabel.Content = string.Format("{0}%", val);
        }

        private void ResetDebayerSettings()
        {
            var effectService = ServiceManager.Resolve<IEffectsProviderService>();
            if (!(effectService.CurrentEffect is VerticalParalaxFixEffect))
                return;
            // Same pattern as the color correction reset: the slider is zeroed, the labels are
            // refreshed, and no apply handler is called.
            VerticalFixSlider.Value = 0;
            DebayerPreviewChanged();
        }

        private void EffectsHistoryListBox_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // A null event is ignored. Otherwise the scroll viewer of each list box is looked up
            // on every event and given the same event args, including the list that raised it.
            if (e == null)
                return;
            ScrollViewer scroll = ViewSideUtilities.GetScrollViewer(EffectsHistoryListBox);
            ViewSideUtilities.ScrollIntoView(e, scroll);
            scroll = ViewSideUtilities.GetScrollViewer(EffectsHistorySecondListBox);
            ViewSideUtilities.ScrollIntoView(e, scroll);
        }

        /// <summary>
        /// Returns the index of the hovered row in EffectsHistoryListBox, or -1. Rows without a generated
        /// container give null here and are never matched. If several rows report hover, the last
        /// one wins.
        /// </summary>
        private int GetIndexMouseOnEffect()
        {
            int index = -1;
            foreach (var item in EffectsHistoryListBox.Items)
            {
                var listBoxItem =
                    EffectsHistoryListBox.ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;
                if (listBoxItem != null && listBoxItem.IsMouseOver)
                    index = EffectsHistoryListBox.Items.IndexOf(item);
            }
            return index;
        }

        private void Revert_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // With a null sender the template swap is skipped, but the cursor below still changes.
            if (sender != null)
            {
                ((Button)sender).ContentTemplate = (DataTemplate)Resources["HistoryEffectRevertControlDisplayTemplate"];

                // The index found in EffectsHistoryListBox is used in EffectsHistorySecondListBox, so both lists must
                // hold their items in the same order and count.
                int index = GetIndexMouseOnEffect();
                // If no row reports hover, the method returns before the cursor is set to the
                // hand.
                if (index == -1)
                    return;
                // GetItemAt throws if the second list has fewer items than the first list's index.
                object item = EffectsHistorySecondListBox.Items.GetItemAt(index);
                var listBoxItem =
                    EffectsHistorySecondListBox.ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;
                if (listBoxItem != null)
                {
                    var button = ViewSideUtilities.GetButton("IconButton", listBoxItem);
                    if (button != null)
                        button.ContentTemplate =
                            (DataTemplate)Resources["HistoryEffectRevertControlDisplayTemplate"];
                }
            }
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.HandCursor;
        }

        /// <summary>
        /// Restores the normal templates and cursor first by calling the leave handler with null
        /// args. It then runs the revert command with the button's DataContext, the history entry
        /// bound to that row.
        /// </summary>
        private void Revert_OnClick(object sender, RoutedEventArgs e)
        {
            Revert_OnMouseLeave(sender, null);
            viewModel.RevertToEffectCommand.Execute(((Button)sender).DataContext);
        }

        /// <summary>
        /// Mirrors Revert_OnMouseEnter with the normal display template and the arrow cursor.
        /// </summary>
        private void Revert_OnMouseLeave(object sender, MouseEventArgs e)
        {
            if (sender != null)
            {
                ((Button)sender).ContentTemplate = (DataTemplate)Resources["HistoryEffectDisplayTemplate"];

                int index = GetIndexMouseOnEffect();
                // As in the enter handler, an unhovered list returns here, and the cursor is not
                // reset to the arrow.
                if (index == -1)
                    return;
                object item = EffectsHistorySecondListBox.Items.GetItemAt(index);
                var listBoxItem =
                    EffectsHistorySecondListBox.ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;
                if (listBoxItem != null)
                {
                    var button = ViewSideUtilities.GetButton("IconButton", listBoxItem);
                    if (button != null)
                        button.ContentTemplate =
                            (DataTemplate)Resources["HistoryEffectDisplayTemplate"];
                }
            }


            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.ArrowCursor;
        }

        private void ListBoxItem_MouseEnter(object sender, MouseEventArgs e)
        {
            // Rows are matched by content in EffectsHistoryListBox and by position in EffectsHistorySecondListBox.
            // GetItemAt throws if EffectsHistorySecondListBox has fewer items than that index.
            int index =
                EffectsHistoryListBox.Items.IndexOf(((ListBoxItem)sender).Content);
            if (index != -1)
            {
                object item = EffectsHistorySecondListBox.Items.GetItemAt(index);
                var listBoxItem = EffectsHistorySecondListBox.ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;
                if (listBoxItem != null)
                {
                    ListBoxItem parentItem = listBoxItem;
                    // The highlight is opaque red 255, green 230, blue 0. It is set only on the
                    // mirrored row in the second list, and this handler never changes the first
                    // list's row.
                    var color = new Color();

                    unchecked
                    {
                        color.A = (byte)255;
                        color.R = (byte)255;
                        color.G = (byte)230;
                        color.B = (byte)0;
                    }

                    parentItem.Foreground = new SolidColorBrush(color);
                }
            }
        }

        private void ListBoxItem_MouseLeave(object sender, MouseEventArgs e)
        {
            int index =
                EffectsHistoryListBox.Items.IndexOf(((ListBoxItem)sender).Content);
            if (index != -1)
            {
                object item = EffectsHistorySecondListBox.Items.GetItemAt(index);
                var listBoxItem =
                    EffectsHistorySecondListBox.ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;
                if (listBoxItem != null)
                {
                    // Restores an opaque white foreground on the mirrored row. It also resets that
                    // row's IconButton to the normal template, in case the pointer left without
                    // Revert_OnMouseLeave restoring it.
                    ListBoxItem parentItem = listBoxItem;

                    var color = new Color();

                    unchecked
                    {
                        color.A = (byte)255;

                        color.R = (byte)255;
                        color.G = (byte)255;
                        color.B = (byte)255;
                    }

                    parentItem.Foreground = new SolidColorBrush(color);

                    var button = ViewSideUtilities.GetButton("IconButton", listBoxItem);
                    if (button != null)
                        button.ContentTemplate =
                            (DataTemplate)Resources["HistoryEffectDisplayTemplate"];
                }
            }
        }

        /// <summary>
        /// Both exit buttons switch template together so the two views match, and the stereo cursor
        /// shows the hand.
        /// </summary>
        private void Exit_OnMouseEnter(object sender, MouseEventArgs e)
        {
            ExitEditorButton.ContentTemplate =
                (DataTemplate)Resources["VisibilityTrue"];
            ExitEditorSecondButton.ContentTemplate =
                (DataTemplate)Resources["VisibilityTrue"];
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.HandCursor;
        }

        /// <summary>
        /// Reverses Exit_OnMouseEnter on both buttons and restores the arrow cursor.
        /// </summary>
        private void Exit_OnMouseLeave(object sender, MouseEventArgs e)
        {
            ExitEditorButton.ContentTemplate =
                (DataTemplate)Resources["VisibilityFalse"];
            ExitEditorSecondButton.ContentTemplate =
                (DataTemplate)Resources["VisibilityFalse"];
            if (cursorImage != null)
                cursorImage.Source = StereoCursorService.ArrowCursor;
        }
    }
}
