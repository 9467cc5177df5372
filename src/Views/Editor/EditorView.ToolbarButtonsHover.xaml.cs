/*
 * Gives the editor toolbar its hover feedback: entering a control highlights it and leaving puts
 * it back. Each action has two button instances, a main one and a "Second" one, and every handler
 * updates both so the pair always shows the same state. Icon buttons swap their ContentTemplate
 * between "Red_" and "Black_" entries from this window's Resources, and slider-label buttons swap
 * Foreground between YellowBrush and WhiteBrush. Every handler also switches cursorImage between
 * StereoCursorService.HandCursor on enter and ArrowCursor on leave. The Histogram, History,
 * Discard and Save leave handlers check view-model or settings state before restoring the black
 * look.
 */
using System.Windows;
using System.Windows.Input;
using MPO_Editor.Services.ServiceManager;
using MPO_Editor.Services.Settings;
using MPO_Editor.Services.StereoCursor;

namespace MPO_Editor.Views.Editor
{
    public partial class EditorView : Window
    {
        #region Buttons Hover

        #region Main Menu Buttons

        /// <summary>
        /// Highlights both delete buttons and shows the hand cursor; Trash_OnMouseLeave undoes
        /// exactly these two changes.
        /// </summary>
        private void Trash_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // The Resources indexer searches only this window's dictionary and its merged
            // dictionaries, not application resources the way FindResource does, so every
            // "Red_"/"Black_" key used in this file must be defined at window level.
            DeleteButton.ContentTemplate = (DataTemplate)Resources["Red_DeleteButton"];
            DeleteSecondButton.ContentTemplate = (DataTemplate)Resources["Red_DeleteButton"];

            // cursorImage can be null here, so the guard skips the cursor swap and still applies
            // the template change above it; the same guard appears in every handler in this file.
            if (cursorImage != null)
            {
                cursorImage.Source = StereoCursorService.HandCursor;
            }
        }

        /// <summary>
        /// Restores the black delete template on both buttons unconditionally, whatever state the
        /// view is in.
        /// </summary>
        private void Trash_OnMouseLeave(object sender, MouseEventArgs e)
        {
            DeleteButton.ContentTemplate = (DataTemplate)Resources["Black_DeleteButton"];
            DeleteSecondButton.ContentTemplate = (DataTemplate)Resources["Black_DeleteButton"];

            if (cursorImage != null)
            {
                cursorImage.Source = StereoCursorService.ArrowCursor;
            }
        }

        /// <summary>
        /// Always turns both histogram buttons red on enter, even when the histogram is already
        /// shown and the buttons are already red.
        /// </summary>
        private void Histogram_OnMouseEnter(object sender, MouseEventArgs e)
        {
            HistogramButton.ContentTemplate = (DataTemplate)Resources["Red_HistogramButton"];
            HistogramSecondButton.ContentTemplate = (DataTemplate)Resources["Red_HistogramButton"];

            if (cursorImage != null)
            {
                cursorImage.Source = StereoCursorService.HandCursor;
            }
        }

        /// <summary>
        /// Leaves the buttons red while the histogram setting is on, so the red template doubles as
        /// an "active" marker; the cursor is still reset either way.
        /// </summary>
        private void Histogram_OnMouseLeave(object sender, MouseEventArgs e)
        {
            // The settings service is resolved on every leave rather than cached, so the check
            // always reads the current ShowHistogram value.
            var settingsService = ServiceManager.Resolve<ISettingsService>();

            // Example: with ShowHistogram true, enter sets red and this branch is skipped, so the
            // buttons stay red after the mouse leaves; with it false they go back to black.
            if (!settingsService.Settings.EnviromentSettings.ShowHistogram)
            {
                HistogramButton.ContentTemplate = (DataTemplate)Resources["Black_HistogramButton"];
                HistogramSecondButton.ContentTemplate = (DataTemplate)Resources["Black_HistogramButton"];
            }

            if (cursorImage != null)
            {
                cursorImage.Source = StereoCursorService.ArrowCursor;
            }
        }

        /// <summary>
        /// Highlights both effects-history buttons; the matching leave handler decides whether the
        /// highlight stays.
        /// </summary>
        private void History_OnMouseEnter(object sender, MouseEventArgs e)
        {
            EffectsHistoryButton.ContentTemplate = (DataTemplate)Resources["Red_ShowEditsHistoriesButton"];
            EffectsHistorySecondButton.ContentTemplate = (DataTemplate)Resources["Red_ShowEditsHistoriesButton"];

            if (cursorImage != null)
            {
                cursorImage.Source = StereoCursorService.HandCursor;
            }
        }

        /// <summary>
        /// Same pattern as the histogram leave, but the flag comes from
        /// viewModel.ShowEffectsHistory instead of the settings service.
        /// </summary>
        private void History_OnMouseLeave(object sender, MouseEventArgs e)
        {
            // While the effects history is shown the red template is kept, so the button stays
            // highlighted after the pointer leaves.
            if (!viewModel.ShowEffectsHistory)
            {
                EffectsHistoryButton.ContentTemplate = (DataTemplate)Resources["Black_ShowEditsHistoriesButton"];
                EffectsHistorySecondButton.ContentTemplate = (DataTemplate)Resources["Black_ShowEditsHistoriesButton"];
            }

            if (cursorImage != null)
            {
                cursorImage.Source = StereoCursorService.ArrowCursor;
            }
        }

        /// <summary>
        /// Plain enter/leave pair with no state check: red on enter, black on leave.
        /// </summary>
        private void Examine_OnMouseEnter(object sender, MouseEventArgs e)
        {
            ExamineImageButton.ContentTemplate = (DataTemplate)Resources["Red_ExamineButton"];
            ExamineImageSecondButton.ContentTemplate = (DataTemplate)Resources["Red_ExamineButton"];

            if (cursorImage != null)
            {
                cursorImage.Source = StereoCursorService.HandCursor;
            }
        }

        private void Examine_OnMouseLeave(object sender, MouseEventArgs e)
        {
            ExamineImageButton.ContentTemplate = (DataTemplate)Resources["Black_ExamineButton"];
            ExamineImageSecondButton.ContentTemplate = (DataTemplate)Resources["Black_ExamineButton"];

            if (cursorImage != null)
            {
                cursorImage.Source = StereoCursorService.ArrowCursor;
            }
        }

        /// <summary>
        /// Pairs with UndoL_OnMouseLeave below; both names must stay wired to the same buttons in
        /// the markup.
        /// </summary>
        private void Undo_OnMouseEnter(object sender, MouseEventArgs e)
        {
            UndoEffectButton.ContentTemplate = (DataTemplate)Resources["Red_Undo_Button"];
            UndoEffectSecondButton.ContentTemplate = (DataTemplate)Resources["Red_Undo_Button"];

            if (cursorImage != null)
            {
                cursorImage.Source = StereoCursorService.HandCursor;
            }
        }

        /// <summary>
        /// Restores the black undo template on both undo buttons unconditionally.
        /// </summary>
        private void UndoL_OnMouseLeave(object sender, MouseEventArgs e)
        {
            UndoEffectButton.ContentTemplate = (DataTemplate)Resources["Black_Undo_Button"];
            UndoEffectSecondButton.ContentTemplate = (DataTemplate)Resources["Black_Undo_Button"];

            if (cursorImage != null)
            {
                cursorImage.Source = StereoCursorService.ArrowCursor;
            }
        }

        /// <summary>
        /// The discard buttons use the same "Red_Undo_Button" and "Black_Undo_Button" keys as the
        /// undo buttons, so editing those templates changes both.
        /// </summary>
        private void Discard_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // The red highlight is applied only when the view model reports edits; otherwise the
            // highlight is skipped and ApplyContentTemplatesIfUnchanged sets the templates
            // instead.
            if (viewModel.ChangesWereMade)
            {
                DiscardButton.ContentTemplate = (DataTemplate)Resources["Red_Undo_Button"];
                DiscardSecondButton.ContentTemplate = (DataTemplate)Resources["Red_Undo_Button"];
            }
            else
            {
                // Called on both enter and leave for Discard and Save whenever there are no
                // changes, so hovering gives the same look as not hovering in that state.
                ApplyContentTemplatesIfUnchanged();
            }
            if (cursorImage != null)
            {
                cursorImage.Source = StereoCursorService.HandCursor;
            }
        }

        /// <summary>
        /// Mirrors the enter handler: black only when edits exist, otherwise the same
        /// ApplyContentTemplatesIfUnchanged call, with the cursor reset in both cases.
        /// </summary>
        private void Discard_OnMouseLeave(object sender, MouseEventArgs e)
        {
            if (viewModel.ChangesWereMade)
            {
                DiscardButton.ContentTemplate = (DataTemplate)Resources["Black_Undo_Button"];
                DiscardSecondButton.ContentTemplate = (DataTemplate)Resources["Black_Undo_Button"];
            }
            else
            {
                ApplyContentTemplatesIfUnchanged();
            }
            if (cursorImage != null)
            {
                cursorImage.Source = StereoCursorService.ArrowCursor;
            }
        }

        /// <summary>
        /// Follows the discard pattern with the save-as templates: the red and black swap runs only
        /// when ChangesWereMade is true.
        /// </summary>
        private void Save_OnMouseEnter(object sender, MouseEventArgs e)
        {
            if (viewModel.ChangesWereMade)
            {
                SaveImageAsButton.ContentTemplate = (DataTemplate)Resources["Red_SaveAs_Button"];
                SaveImageAsSecondButton.ContentTemplate = (DataTemplate)Resources["Red_SaveAs_Button"];
            }
            else
            {
                // With no changes, this call replaces the red highlight, so save-as does not light
                // up on hover.
                ApplyContentTemplatesIfUnchanged();
            }
            if (cursorImage != null)
            {
                cursorImage.Source = StereoCursorService.HandCursor;
            }
        }

        /// <summary>
        /// Both branches still restore the arrow cursor, so the cursor change does not depend on
        /// ChangesWereMade.
        /// </summary>
        private void Save_OnMouseLeave(object sender, MouseEventArgs e)
        {
            if (viewModel.ChangesWereMade)
            {
                SaveImageAsButton.ContentTemplate = (DataTemplate)Resources["Black_SaveAs_Button"];
                SaveImageAsSecondButton.ContentTemplate = (DataTemplate)Resources["Black_SaveAs_Button"];
            }
            else
            {
                ApplyContentTemplatesIfUnchanged();
            }
            if (cursorImage != null)
            {
                cursorImage.Source = StereoCursorService.ArrowCursor;
            }
        }

        /// <summary>
        /// Unconditional red on enter and black on leave for both reset buttons.
        /// </summary>
        private void Reset_OnMouseEnter(object sender, MouseEventArgs e)
        {
            ResetEffectButton.ContentTemplate = (DataTemplate)Resources["Red_Reset_Button"];
            ResetEffectSecondButton.ContentTemplate = (DataTemplate)Resources["Red_Reset_Button"];

            if (cursorImage != null)
            {
                cursorImage.Source = StereoCursorService.HandCursor;
            }
        }

        private void Reset_OnMouseLeave(object sender, MouseEventArgs e)
        {
            ResetEffectButton.ContentTemplate = (DataTemplate)Resources["Black_Reset_Button"];
            ResetEffectSecondButton.ContentTemplate = (DataTemplate)Resources["Black_Reset_Button"];

            if (cursorImage != null)
            {
                cursorImage.Source = StereoCursorService.ArrowCursor;
            }
        }

        /// <summary>
        /// Unconditional red and black swap for both favorite-effect buttons, with no check of the
        /// effect's favorite state.
        /// </summary>
        private void FavoriteEffect_OnMouseEnter(object sender, MouseEventArgs e)
        {
            FavoriteEffectButton.ContentTemplate = (DataTemplate)Resources["Red_FavoriteEffect_Button"];
            FavoriteEffectSecondButton.ContentTemplate = (DataTemplate)Resources["Red_FavoriteEffect_Button"];

            if (cursorImage != null)
            {
                cursorImage.Source = StereoCursorService.HandCursor;
            }
        }

        private void FavoriteEffect_OnMouseLeave(object sender, MouseEventArgs e)
        {
            FavoriteEffectButton.ContentTemplate = (DataTemplate)Resources["Black_FavoriteEffect_Button"];
            FavoriteEffectSecondButton.ContentTemplate = (DataTemplate)Resources["Black_FavoriteEffect_Button"];

            if (cursorImage != null)
            {
                cursorImage.Source = StereoCursorService.ArrowCursor;
            }
        }
        #endregion

        #region Histogram Controller

        /// <summary>
        /// Apply buttons follow the plain pattern: red on enter, black on leave, hand and arrow
        /// cursor.
        /// </summary>
        private void Apply_OnMouseEnter(object sender, MouseEventArgs e)
        {
            ApplyEffectButton.ContentTemplate = (DataTemplate)Resources["Red_Apply_Button"];
            ApplyEffectSecondButton.ContentTemplate = (DataTemplate)Resources["Red_Apply_Button"];

            if (cursorImage != null)
            {
                cursorImage.Source = StereoCursorService.HandCursor;
            }
        }

        private void Apply_OnMouseLeave(object sender, MouseEventArgs e)
        {
            ApplyEffectButton.ContentTemplate = (DataTemplate)Resources["Black_Apply_Button"];
            ApplyEffectSecondButton.ContentTemplate = (DataTemplate)Resources["Black_Apply_Button"];

            if (cursorImage != null)
            {
                cursorImage.Source = StereoCursorService.ArrowCursor;
            }
        }
        #endregion

        #region Histogram wiev

        /// <summary>
        /// Only resets the cursor to the arrow and has no leave handler, so whatever cursor a
        /// neighbouring control set is replaced while over the ratio box.
        /// </summary>
        private void RatioBox_OnMouseEnter(object sender, MouseEventArgs e)
        {
            if (cursorImage != null)
            {
                cursorImage.Source = StereoCursorService.ArrowCursor;
            }
        }

        #endregion

        #region Image Viewer Previous/Next Arrows

        /// <summary>
        /// Previous and next arrows use the plain red and black swap on both instances.
        /// </summary>
        private void Previous_OnMouseEnter(object sender, MouseEventArgs e)
        {
            PreviousImageButton.ContentTemplate = (DataTemplate)Resources["Red_PrevButton"];
            PreviousImageSecondButton.ContentTemplate = (DataTemplate)Resources["Red_PrevButton"];

            if (cursorImage != null)
            {
                cursorImage.Source = StereoCursorService.HandCursor;
            }
        }

        private void Previous_OnMouseLeave(object sender, MouseEventArgs e)
        {
            PreviousImageButton.ContentTemplate = (DataTemplate)Resources["Black_PrevButton"];
            PreviousImageSecondButton.ContentTemplate = (DataTemplate)Resources["Black_PrevButton"];

            if (cursorImage != null)
            {
                cursorImage.Source = StereoCursorService.ArrowCursor;
            }
        }

        /// <summary>
        /// Same swap for the next-image arrow pair.
        /// </summary>
        private void Next_OnMouseEnter(object sender, MouseEventArgs e)
        {
            NextImageButton.ContentTemplate = (DataTemplate)Resources["Red_NextButton"];
            NextImageSecondButton.ContentTemplate = (DataTemplate)Resources["Red_NextButton"];

            if (cursorImage != null)
            {
                cursorImage.Source = StereoCursorService.HandCursor;
            }
        }

        private void Next_OnMouseLeave(object sender, MouseEventArgs e)
        {
            NextImageButton.ContentTemplate = (DataTemplate)Resources["Black_NextButton"];
            NextImageSecondButton.ContentTemplate = (DataTemplate)Resources["Black_NextButton"];

            if (cursorImage != null)
            {
                cursorImage.Source = StereoCursorService.ArrowCursor;
            }
        }

        #endregion

        #region Effects

        #region Brightness Slider Control

        /// <summary>
        /// Slider-label buttons change Foreground brushes instead of templates: yellow on enter,
        /// white on leave.
        /// </summary>
        private void Brightnes_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // Both instances get the same brush object, so they stay in step, and the leave
            // handler sets them back to WhiteBrush.
            BrightnessButton.Foreground = YellowBrush;
            BrightnessSecondButton.Foreground = YellowBrush;
            if (cursorImage != null)
            {
                cursorImage.Source = StereoCursorService.HandCursor;
            }
        }

        private void Brightnes_OnMouseLeave(object sender, MouseEventArgs e)
        {
            BrightnessButton.Foreground = WhiteBrush;
            BrightnessSecondButton.Foreground = WhiteBrush;
            if (cursorImage != null)
            {
                cursorImage.Source = StereoCursorService.ArrowCursor;
            }
        }

        #endregion

        #region Contrast Slider Control

        /// <summary>
        /// Contrast uses the same yellow and white brush swap as brightness.
        /// </summary>
        private void Contrast_OnMouseEnter(object sender, MouseEventArgs e)
        {
            ContrastButton.Foreground = YellowBrush;
            ContrastSecondButton.Foreground = YellowBrush;
            if (cursorImage != null)
            {
                cursorImage.Source = StereoCursorService.HandCursor;
            }
        }

        private void Contrast_OnMouseLeave(object sender, MouseEventArgs e)
        {
            ContrastButton.Foreground = WhiteBrush;
            ContrastSecondButton.Foreground = WhiteBrush;
            if (cursorImage != null)
            {
                cursorImage.Source = StereoCursorService.ArrowCursor;
            }
        }
        #endregion

        #region Saturation Slider Control

        /// <summary>
        /// Saturation uses the same yellow and white brush swap.
        /// </summary>
        private void Saturation_OnMouseEnter(object sender, MouseEventArgs e)
        {
            SaturationButton.Foreground = YellowBrush;
            SaturationSecondButton.Foreground = YellowBrush;
            if (cursorImage != null)
            {
                cursorImage.Source = StereoCursorService.HandCursor;
            }
        }

        private void Saturation_OnMouseLeave(object sender, MouseEventArgs e)
        {
            SaturationButton.Foreground = WhiteBrush;
            SaturationSecondButton.Foreground = WhiteBrush;
            if (cursorImage != null)
            {
                cursorImage.Source = StereoCursorService.ArrowCursor;
            }
        }
        #endregion

        #region Vibrance Sliders Control

        /// <summary>
        /// Vibrance uses the same brush swap as the other slider labels.
        /// </summary>
        private void Vibrance_OnMouseEnter(object sender, MouseEventArgs e)
        {
            VibranceButton.Foreground = YellowBrush;
            VibranceSecondButton.Foreground = YellowBrush;
            if (cursorImage != null)
            {
                cursorImage.Source = StereoCursorService.HandCursor;
            }
        }

        /// <summary>
        /// Resets both vibrance labels to WhiteBrush and the cursor to the arrow with no state
        /// check, so any other colour set on these labels is overwritten on leave.
        /// </summary>
        private void Vibrance_OnMouseLeave(object sender, MouseEventArgs e)
        {
            VibranceButton.Foreground = WhiteBrush;
            VibranceSecondButton.Foreground = WhiteBrush;
            if (cursorImage != null)
            {
                cursorImage.Source = StereoCursorService.ArrowCursor;
            }
        }
        #endregion

        #endregion
        #endregion
    }
}
