/*
 * Hover feedback for the editor's effect groups, plus templates for the discard and save buttons.
 * Each group's enter handler sets a header template and cursor taken from this view's resources,
 * and its leave handler sets the matching "Move" variants. Both handlers change the main and
 * second expander together, and apply the same cursor-image and auto-expand rules. The last two
 * methods give the discard and save buttons two opposite template pairings: one only when no
 * changes are recorded, the other always.
 */
using System.Windows;
using System.Windows.Input;
using MPO_Editor.Services.StereoCursor;
using MPO_Editor.ViewModels.Editor;

namespace MPO_Editor.Views.Editor
{
    /// <summary>
    /// Interaction logic for EditorView.xaml
    /// </summary>
    public partial class EditorView
    {
        /// <summary>
        /// Enter and leave handlers come in matched pairs, with the leave side using the same keys
        /// plus a "Move" suffix, so a key renamed on one side must be renamed on the other and in
        /// the resources.
        /// </summary>
        private void LGeometryExpander_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // Both the main and second expander get the same template, so the two copies of the
            // group header always show the same hover state.
            GeometryExpander.HeaderTemplate = (DataTemplate)(Resources["DashArrowRight"]);
            GeometrySecondExpander.HeaderTemplate = (DataTemplate)(Resources["DashArrowRight"]);
            // UseLargerCursor picks "UpCursor" over "RightCursor". Each resource is stored as a
            // FrameworkElement whose Cursor property is read, so the key must exist in this view's
            // own Resources dictionary or the cast result is unusable.
            if (viewModel.UseLargerCursor) Cursor = ((FrameworkElement)(Resources["UpCursor"])).Cursor;
            else Cursor = ((FrameworkElement)(Resources["RightCursor"])).Cursor;
            // cursorImage is optional; when it is null only the system cursor changes.
            if (cursorImage != null) cursorImage.Source = StereoCursorService.HandCursor;
            // Hover opens the expander only while AutoHideEffectGroups is on. With it off,
            // IsExpanded is left as the user set it.
            if (viewModel.AutoHideEffectGroups) GeometryExpander.IsExpanded = true;
        }

        private void LGeometryExpander_OnMouseLeave(object sender, MouseEventArgs e)
        {
            GeometryExpander.HeaderTemplate = (DataTemplate)(Resources["DashArrowRightMove"]);
            GeometrySecondExpander.HeaderTemplate = (DataTemplate)(Resources["DashArrowRightMove"]);
            if (viewModel.UseLargerCursor) Cursor = ((FrameworkElement)(Resources["UpCursorMove"])).Cursor;
            else Cursor = ((FrameworkElement)(Resources["RightCursorMove"])).Cursor;
            if (cursorImage != null) cursorImage.Source = StereoCursorService.ArrowCursor;
            // With AutoHideEffectGroups on, leaving collapses the group even if the user had
            // opened it by click.
            if (viewModel.AutoHideEffectGroups) GeometryExpander.IsExpanded = false;
        }

        /// <summary>
        /// Repair uses the same pattern as Geometry, but with its own header template keys.
        /// </summary>
        private void LRepairExpander_OnMouseEnter(object sender, MouseEventArgs e)
        {
            RepairExpander.HeaderTemplate = (DataTemplate)(Resources["RRightDashArrowRight"]);
            RepairSecondExpander.HeaderTemplate = (DataTemplate)(Resources["RRightDashArrowRight"]);
            if (viewModel.UseLargerCursor) Cursor = ((FrameworkElement)(Resources["UpCursor"])).Cursor;
            else Cursor = ((FrameworkElement)(Resources["RightCursor"])).Cursor;
            if (cursorImage != null) cursorImage.Source = StereoCursorService.HandCursor;
            if (viewModel.AutoHideEffectGroups) RepairExpander.IsExpanded = true;
        }

        private void LRepairExpander_OnMouseLeave(object sender, MouseEventArgs e)
        {
            RepairExpander.HeaderTemplate = (DataTemplate)(Resources["RRightDashArrowRightMove"]);
            RepairSecondExpander.HeaderTemplate = (DataTemplate)(Resources["RRightDashArrowRightMove"]);
            if (viewModel.UseLargerCursor) Cursor = ((FrameworkElement)(Resources["UpCursorMove"])).Cursor;
            else Cursor = ((FrameworkElement)(Resources["RightCursorMove"])).Cursor;
            if (cursorImage != null) cursorImage.Source = StereoCursorService.ArrowCursor;
            if (viewModel.AutoHideEffectGroups) RepairExpander.IsExpanded = false;
        }

        /// <summary>
        /// Filters uses the same pattern, again with its own header template keys.
        /// </summary>
        private void LFiltersExpander_OnMouseEnter(object sender, MouseEventArgs e)
        {
            FiltersExpander.HeaderTemplate = (DataTemplate)(Resources["RRRRightDashArrowRight"]);
            FiltersSecondExpander.HeaderTemplate = (DataTemplate)(Resources["RRRRightDashArrowRight"]);
            if (viewModel.UseLargerCursor) Cursor = ((FrameworkElement)(Resources["UpCursor"])).Cursor;
            else Cursor = ((FrameworkElement)(Resources["RightCursor"])).Cursor;
            if (cursorImage != null) cursorImage.Source = StereoCursorService.HandCursor;
            if (viewModel.AutoHideEffectGroups) FiltersExpander.IsExpanded = true;
        }

        private void LFiltersExpander_OnMouseLeave(object sender, MouseEventArgs e)
        {
            FiltersExpander.HeaderTemplate = (DataTemplate)(Resources["RRRRightDashArrowRightMove"]);
            FiltersSecondExpander.HeaderTemplate = (DataTemplate)(Resources["RRRRightDashArrowRightMove"]);
            if (viewModel.UseLargerCursor) Cursor = ((FrameworkElement)(Resources["UpCursorMove"])).Cursor;
            else Cursor = ((FrameworkElement)(Resources["RightCursorMove"])).Cursor;
            if (cursorImage != null) cursorImage.Source = StereoCursorService.ArrowCursor;
            if (viewModel.AutoHideEffectGroups) FiltersExpander.IsExpanded = false;
        }

        /// <summary>
        /// 3D uses the same pattern, with its own template keys, and targets the ThreeDExpander
        /// pair.
        /// </summary>
        private void L3DExpander_OnMouseEnter(object sender, MouseEventArgs e)
        {
            ThreeDExpander.HeaderTemplate = (DataTemplate)(Resources["RRRRRightDashArrowRight"]);
            ThreeDSecondExpander.HeaderTemplate = (DataTemplate)(Resources["RRRRRightDashArrowRight"]);
            if (viewModel.UseLargerCursor) Cursor = ((FrameworkElement)(Resources["UpCursor"])).Cursor;
            else Cursor = ((FrameworkElement)(Resources["RightCursor"])).Cursor;
            if (cursorImage != null) cursorImage.Source = StereoCursorService.HandCursor;
            if (viewModel.AutoHideEffectGroups) ThreeDExpander.IsExpanded = true;
        }

        private void L3DExpander_OnMouseLeave(object sender, MouseEventArgs e)
        {
            ThreeDExpander.HeaderTemplate = (DataTemplate)(Resources["RRRRRightDashArrowRightMove"]);
            ThreeDSecondExpander.HeaderTemplate = (DataTemplate)(Resources["RRRRRightDashArrowRightMove"]);
            if (viewModel.UseLargerCursor) Cursor = ((FrameworkElement)(Resources["UpCursorMove"])).Cursor;
            else Cursor = ((FrameworkElement)(Resources["RightCursorMove"])).Cursor;
            if (cursorImage != null) cursorImage.Source = StereoCursorService.ArrowCursor;
            if (viewModel.AutoHideEffectGroups) ThreeDExpander.IsExpanded = false;
        }

        /// <summary>
        /// Runs only when ChangesWereMade is false; otherwise the buttons keep whatever templates
        /// they already had.
        /// </summary>
        private void ApplyContentTemplatesIfUnchanged()
        {
            if (viewModel.ChangesWereMade == false)
            {
                // Here Discard shows the plain "Undo" template and Save As shows the red one. This
                // is the reverse of the pairing in ApplyDefaultContentTemplates.
                DiscardButton.ContentTemplate = (DataTemplate)(Resources["Undo"]);
                DiscardSecondButton.ContentTemplate = (DataTemplate)(Resources["Undo"]);
                SaveImageAsButton.ContentTemplate = (DataTemplate)(Resources["UndoRed"]);
                SaveImageAsSecondButton.ContentTemplate = (DataTemplate)(Resources["UndoRed"]);
            }
        }

        /// <summary>
        /// Unlike ApplyContentTemplatesIfUnchanged, this applies its templates with no condition.
        /// Calling it after the other method therefore overrides that method's result.
        /// </summary>
        private void ApplyDefaultContentTemplates()
        {
            // In this pairing the red template goes to Discard ("RedoRed") and the plain one to
            // Save As ("Redo"), with both copies of each button kept in step.
            DiscardButton.ContentTemplate = (DataTemplate)(Resources["RedoRed"]);
            DiscardSecondButton.ContentTemplate = (DataTemplate)(Resources["RedoRed"]);
            SaveImageAsButton.ContentTemplate = (DataTemplate)(Resources["Redo"]);
            SaveImageAsSecondButton.ContentTemplate = (DataTemplate)(Resources["Redo"]);
        }
    }
}
