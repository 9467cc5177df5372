/*
 * Code-behind for a settings window that shows each control twice, as a main copy and a "Command"
 * copy, and keeps each pair in step. The constructor takes the view model from the service
 * locator. It gives the view model a function that turns mouse events into positions relative to
 * ParalaxGrid, and a callback that places CursorImage on its canvas; SettingsView_OnMouseMove
 * forwards mouse moves, so the drawn cursor follows the pointer. Button clicks run view model
 * commands, then re-sync the Paralax preview and the time steppers. Hover handlers swap button
 * templates between full, "_LQ" and "_DISABLED" resources and switch the drawn cursor between the
 * arrow and hand images.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using CommonServiceLocator;
using MPO_Editor.Services;
using MPO_Editor.Services.Alerter;
using MPO_Editor.Services.Paralax;
using MPO_Editor.Services.ServiceManager;
using MPO_Editor.Services.Settings;
using MPO_Editor.Services.StereoCursor;
using MPO_Editor.Utils.UserControls;
using MPO_Editor.ViewModels.Settings;
using Point = System.Windows.Point;

namespace MPO_Editor.Views.Settings
{
    /// <summary>
    /// Interaction logic for SettingsView.xaml
    /// </summary>
    public partial class SettingsView
    {
        /// <summary>
        /// The four limits are read from IParalaxService once, in the static initializer, so that
        /// service must be registered with ServiceManager before the type is first used; later
        /// changes in the service are not seen here.
        /// </summary>
        public static readonly double MinimalParalax =
            ServiceManager.Resolve<IParalaxService>().MinimalParalax;

        public static readonly double MaximalParalax =
            ServiceManager.Resolve<IParalaxService>().MaximalParalax;

        public static readonly double MinimalCursorParalax =
            ServiceManager.Resolve<IParalaxService>().MinimalCursorParalax;

        public static readonly double MaximalCursorParalax =
            ServiceManager.Resolve<IParalaxService>().MaximalCursorParalax;

        /// <summary>
        /// Shared by every handler below. Commands, the SettingsChanged flag and EnviromentSettings
        /// are all read through this one instance.
        /// </summary>
        private readonly SettingsViewModel _vm;

        public SettingsView()
        {
            // The view model is wired before InitializeComponent. The two lambdas read ParalaxGrid
            // and CursorImage only when invoked, and those named elements exist only once
            // InitializeComponent has run.
            _vm = ServiceLocator.Current.GetInstance<SettingsViewModel>();
            _vm.CloseView += (sender, args) => Close();
            // The first function maps mouse event args to a point relative to ParalaxGrid. The
            // second receives such a point and moves CursorImage to it by setting its Canvas.Left
            // and Canvas.Top.
            _vm.Init(e => e.GetPosition(ParalaxGrid),
                position =>
                {
                    Canvas.SetLeft(CursorImage, position.X);
                    Canvas.SetTop(CursorImage, position.Y);
                });
            // DataContext is set before the XAML loads, so its bindings resolve against the view
            // model from the start.
            DataContext = _vm;
            InitializeComponent();

            // The system cursor width picks the cursor resource: a width of 48 takes the big one,
            // while 32 or less takes the small one. The lookup must follow InitializeComponent
            // because these resources are defined in the XAML.
            if (SystemParameters.CursorWidth > 32)
            {
                Cursor = ((FrameworkElement)Resources["BigCursorStibeGeometry"]).Cursor;
            }
            else
            {
                Cursor = ((FrameworkElement)Resources["SmallCursorStibeGeometry"]).Cursor;
            }

            CursorImage.Source = StereoCursorService.ArrowCursor;
            // ParalaxGrid is passed by ref, so the service can adjust it or replace the field's
            // reference.
            ServiceManager.Resolve<IParalaxService>()
                    .AdjustWindowParalax(ref ParalaxGrid);
        }

        private void HomeBtn_Click(object sender, RoutedEventArgs e)
        {
            // A prompt appears only when SettingsChanged is true. Only a Yes answer applies the
            // changes; any other result closes the window without applying.
            if (_vm.SettingsChanged)
            {
                if (ServiceManager.Resolve<IAlerterService>()
                        .ShowAlert(
                            "Настройки были изменены.\r\nСохранить внесённые изменения?",
                            "Выход из окна настроек.",
                            MessageBoxButton.YesNo,
                            true,
                            MessageBoxImage.Information) == MessageBoxResult.Yes)
                {
                    _vm.ApplySettingsCommand.Execute(null);
                }
            }
            // The window closes on every path, whether or not the changes were saved.
            Close();
        }

        /// <summary>
        /// After the command resets the view model, the Paralax preview and the four time steppers
        /// are refreshed from the new values.
        /// </summary>
        private void ResetButton_OnClick(object sender, RoutedEventArgs e)
        {
            _vm.ResetSettingsCommand.Execute(null);
            OnSettingsChanged();
            OnTimeSettingsChanged();
        }

        private void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            _vm.CancelSettingsCommand.Execute(null);
            OnSettingsChanged();
            OnTimeSettingsChanged();
        }

        /// <summary>
        /// SettingsChanged is cleared here, after the command runs, so the Apply and Undo buttons
        /// show their disabled templates on the next refresh. Only the Paralax preview is
        /// refreshed; the steppers keep their current values.
        /// </summary>
        private void ApplyButton_OnClick(object sender, RoutedEventArgs e)
        {
            _vm.ApplySettingsCommand.Execute(null);
            _vm.SettingsChanged = false;
            OnSettingsChanged();
        }

        /// <summary>
        /// The slider handlers below draw the preview image at an offset from the stored Paralax.
        /// Resetting the margin to zero makes the preview match the value that is now stored.
        /// </summary>
        private void OnSettingsChanged()
        {
            ServiceManager.Resolve<IParalaxService>()
                    .AdjustWindowParalax(ref ParalaxGrid);
            
            ParalaxImage.Margin = new Thickness(0,0,0,0);
        }

        private void ParalaxSlider_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // ValueChanged can fire while the XAML is still loading, before ParalaxImage is
            // assigned; the null check skips that case.
            if (ParalaxImage != null)
            {
                var currentSettingsParalax = ServiceManager
                    .Resolve<ISettingsService>()
                    .Settings.EnviromentSettings.Paralax;

                // The preview shifts by the slider's distance from the stored setting. For
                // example, slider 15 with stored 10 gives a left margin of 5, while slider 7 gives
                // -3 and moves the image left.
                ParalaxImage.Margin = new Thickness(e.NewValue - currentSettingsParalax, 0, 0, 0);
            }
        }

        private void CursorParalaxSlider_OnValueChanged(object sender,
            RoutedPropertyChangedEventArgs<double> e)
        {
            if (CursorParalaxImage != null)
            {
                var currentSettingsParalax = ServiceManager
                    .Resolve<ISettingsService>()
                    .Settings.EnviromentSettings.CursorParalax;

                // Same offset rule as the Paralax slider, but measured against the stored
                // CursorParalax.
                CursorParalaxImage.Margin = new Thickness(e.NewValue - currentSettingsParalax, 0, 0, 0);
            }
        }

        private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Both tab controls are checked for null because selection can change during loading,
            // before both are assigned.
            if (MainTabs != null)
            {
                if (CommandTabs != null)
                {
                    // The index of whichever tab control raised the event is copied to both,
                    // keeping the main and command tab sets on the same page. Setting a control to
                    // the index it already holds leaves its selection unchanged.
                    var newIndex = ((TabControl) sender).SelectedIndex;

                    MainTabs.SelectedIndex =
                        newIndex;
                    CommandTabs.SelectedIndex =
                        newIndex;
                }
            }
        }

        /// <summary>
        /// Pushes the view model's durations into both copies of each stepper. It is called after
        /// reset and cancel, so the controls show the values those commands restored.
        /// </summary>
        private void OnTimeSettingsChanged()
        {
            // ReSharper disable once PossibleNullReferenceException
            AutoHidePeriodStepper.CurrentValue = 
                _vm.EnviromentSettings.AutoHideDuration;
            CommandAutoHidePeriodStepper.CurrentValue = 
                _vm.EnviromentSettings.AutoHideDuration;
            MessageVisibilityDurationStepper.CurrentValue = 
                _vm.EnviromentSettings.MessageVisibilityDuration;
            CommandMessageVisibilityDurationStepper.CurrentValue = 
                _vm.EnviromentSettings.MessageVisibilityDuration;
        }

        [Obsolete]
        private void AutoHidePeriodStepper_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            
            // A sender that is not a Stepper stops the handler here.
            if ((sender as Stepper) is null)
            {
                return;
            }
            // ReSharper disable once PossibleNullReferenceException
            if ((sender as Stepper).Name.Equals(AutoHidePeriodStepper.Name))
            {
                CommandAutoHidePeriodStepper.CurrentValue =
                    AutoHidePeriodStepper.CurrentValue;
            }
            else
            {
                AutoHidePeriodStepper.CurrentValue =
                    CommandAutoHidePeriodStepper.CurrentValue;
            }
        }

        [Obsolete]
        private void MessageVisibilityDurationStepper_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if ((sender as Stepper) is null)
            {
                return;
            }

            // ReSharper disable once PossibleNullReferenceException
            if ((sender as Stepper).Name.Equals(MessageVisibilityDurationStepper.Name))
            {
                CommandMessageVisibilityDurationStepper.CurrentValue = 
                    MessageVisibilityDurationStepper.CurrentValue;
            }
            else
            {
                MessageVisibilityDurationStepper.CurrentValue =
                    CommandMessageVisibilityDurationStepper.CurrentValue;
            }
        }

        [Obsolete]
        private void SlideShowDurationStepper_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if ((sender as Stepper) is null)
            {
                return;
            }

            // ReSharper disable once PossibleNullReferenceException
            if ((sender as Stepper).Name.Equals(SlideShowDurationStepper.Name))
            {
                CommandSlideShowDurationStepper.CurrentValue = 
                    SlideShowDurationStepper.CurrentValue;
            }
            else
            {
                SlideShowDurationStepper.CurrentValue = 
                    CommandSlideShowDurationStepper.CurrentValue;
            }
        }

        private void Exit_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // Both copies of the exit button take the full template on hover; leaving restores
            // "HOME_LQ". CursorImage is null-checked because these events can fire before loading
            // finishes.
            ExitButton.ContentTemplate = (DataTemplate)Resources["HOME"];
            ExitCommandButton.ContentTemplate = (DataTemplate)Resources["HOME"];
            if (!(CursorImage is null))
            {
                CursorImage.Source = StereoCursorService.HandCursor;
            }
        }

        private void Exit_OnMouseLeave(object sender, MouseEventArgs e)
        {
            ExitButton.ContentTemplate = (DataTemplate)Resources["HOME_LQ"];
            ExitCommandButton.ContentTemplate = (DataTemplate)Resources["HOME_LQ"];
            if (!(CursorImage is null))
            {
                CursorImage.Source = StereoCursorService.ArrowCursor;
            }
        }

        private void History_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // Same hover swap for the history buttons, between "HISTORY" and "HISTORY_LQ".
            HistoryButton.ContentTemplate = (DataTemplate)Resources["HISTORY"];
            HistoryCommandButton.ContentTemplate = (DataTemplate)Resources["HISTORY"];
            if (!(CursorImage is null))
            {
                CursorImage.Source = StereoCursorService.HandCursor;
            }
        }

        private void History_OnMouseLeave(object sender, MouseEventArgs e)
        {
            HistoryButton.ContentTemplate = (DataTemplate)Resources["HISTORY_LQ"];
            HistoryCommandButton.ContentTemplate = (DataTemplate)Resources["HISTORY_LQ"];
            if (!(CursorImage is null))
            {
                CursorImage.Source = StereoCursorService.ArrowCursor;
            }
        }

        private void Undo_OnMouseEnter(object sender, MouseEventArgs e)
        {
            if (!(CursorImage is null))
            {
                CursorImage.Source = StereoCursorService.HandCursor;
            }
            // The highlighted template depends on SettingsChanged. With nothing changed, the
            // disabled template shows even under the pointer.
            if (_vm.SettingsChanged)
            {
                CancelButton.ContentTemplate = (DataTemplate)Resources["RETURN"];
                CancelCommandButton.ContentTemplate = (DataTemplate)Resources["RETURN"];
            }
            else
            {
                CancelButton.ContentTemplate = (DataTemplate)Resources["RETURN_DISABLED"];
                CancelCommandButton.ContentTemplate = (DataTemplate)Resources["RETURN_DISABLED"];
            }
        }

        private void Undo_OnMouseLeave(object sender, MouseEventArgs e)
        {
            if (!(CursorImage is null))
            {
                CursorImage.Source = StereoCursorService.ArrowCursor;
            }
            // On leave, changed settings show the "_LQ" template and unchanged settings keep the
            // disabled one. Cancel_OnIsEnabledChanged reuses this logic.
            if (_vm.SettingsChanged)
            {
                CancelButton.ContentTemplate = (DataTemplate)Resources["RETURN_LQ"];
                CancelCommandButton.ContentTemplate = (DataTemplate)Resources["RETURN_LQ"];
            }
            else
            {
                CancelButton.ContentTemplate = (DataTemplate)Resources["RETURN_DISABLED"];
                CancelCommandButton.ContentTemplate = (DataTemplate)Resources["RETURN_DISABLED"];
            }
        }

        private void Save_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // Hover swap for the save buttons, between "SAVE" and "SAVE_LQ".
            SaveButton.ContentTemplate = (DataTemplate)Resources["SAVE"];
            SaveCommandButton.ContentTemplate = (DataTemplate)Resources["SAVE"];
            if (!(CursorImage is null))
            {
                CursorImage.Source = StereoCursorService.HandCursor;
            }
        }

        private void Save_OnMouseLeave(object sender, MouseEventArgs e)
        {
            SaveButton.ContentTemplate = (DataTemplate)Resources["SAVE_LQ"];
            SaveCommandButton.ContentTemplate = (DataTemplate)Resources["SAVE_LQ"];
            if (!(CursorImage is null))
            {
                CursorImage.Source = StereoCursorService.ArrowCursor;
            }
        }

        private void Load_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // Hover swap for the load buttons, between "LOAD" and "LOAD_LQ".
            LoadButton.ContentTemplate = (DataTemplate)Resources["LOAD"];
            LoadCommandButton.ContentTemplate = (DataTemplate)Resources["LOAD"];
            if (!(CursorImage is null))
            {
                CursorImage.Source = StereoCursorService.HandCursor;
            }
        }

        private void Load_OnMouseLeave(object sender, MouseEventArgs e)
        {
            LoadButton.ContentTemplate = (DataTemplate)Resources["LOAD_LQ"];
            LoadCommandButton.ContentTemplate = (DataTemplate)Resources["LOAD_LQ"];
            if (!(CursorImage is null))
            {
                CursorImage.Source = StereoCursorService.ArrowCursor;
            }
        }

        private void Apply_OnMouseEnter(object sender, MouseEventArgs e)
        {
            if (!(CursorImage is null))
            {
                CursorImage.Source = StereoCursorService.HandCursor;
            }
            // Like Undo, the Apply template follows SettingsChanged, so the button looks disabled
            // until something changes.
            if (_vm.SettingsChanged)
            {
                ApplyButton.ContentTemplate = (DataTemplate)Resources["APPLY"];
                ApplyCommandButton.ContentTemplate = (DataTemplate)Resources["APPLY"];
            }
            else
            {
                ApplyButton.ContentTemplate = (DataTemplate)Resources["APPLY_DISABLED"];
                ApplyCommandButton.ContentTemplate = (DataTemplate)Resources["APPLY_DISABLED"];
            }
        }

        private void Apply_OnMouseLeave(object sender, MouseEventArgs e)
        {
            if (!(CursorImage is null))
            {
                CursorImage.Source = StereoCursorService.ArrowCursor;
            }
            if (_vm.SettingsChanged)
            {
                ApplyButton.ContentTemplate = (DataTemplate)Resources["APPLY_LQ"];
                ApplyCommandButton.ContentTemplate = (DataTemplate)Resources["APPLY_LQ"];
            }
            else
            {
                ApplyButton.ContentTemplate = (DataTemplate)Resources["APPLY_DISABLED"];
                ApplyCommandButton.ContentTemplate = (DataTemplate)Resources["APPLY_DISABLED"];
            }
        }

        private void Apply_OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // IsEnabled can change during loading, before both buttons are assigned, so both are
            // null-checked. The leave handler is then reused to refresh the templates; it does not
            // read its event args, so null is passed.
            if (!(ApplyButton is null))
            {
                if (!(ApplyCommandButton is null))
                {
                    Apply_OnMouseLeave(sender, null);
                }
            }
        }

        private void Cancel_OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Same refresh for the Undo/cancel pair, through Undo_OnMouseLeave.
            if (!(CancelButton is null))
            {
                if (!(CancelCommandButton is null))
                {
                    Undo_OnMouseLeave(sender, null);
                }
            }
        }

        private void TabControl_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // The sender is looked up among MainTabs' items. A sender not found there gives -1,
            // and nothing changes.
            var index = MainTabs.Items.IndexOf(sender);
            // The selected tab is skipped, so only unselected tabs are highlighted on hover.
            if (index != -1 && index != MainTabs.SelectedIndex)
            {
                var item1 = MainTabs.Items.GetItemAt(index);
                var tab1 = MainTabs.
                    ItemContainerGenerator
                    .ContainerFromItem(item1) as TabItem;
                if (tab1 != null)
                {
                    var textColor1 = new Color
                    {
                        A = 255, R = 255, G = 230, B = 0
                    };

                    var tabColor1 = new SolidColorBrush(textColor1);
                    tab1.Foreground = tabColor1;
                }

                // The same index is used in CommandTabs, so it must have at least index + 1 items,
                // in the same order as MainTabs.
                var item2 = CommandTabs.Items.GetItemAt(index);
                var tab2 = CommandTabs.ItemContainerGenerator.ContainerFromItem(item2) as TabItem;
                if (tab2 != null)
                {
                    // Both headers get the same opaque colour from fixed channel values. The leave
                    // handler sets them back to opaque black.
                    var textColor2 = new Color {A = 255, R = 255, G = 230, B = 0};

                    var tabColor2 = new SolidColorBrush(textColor2);
                    tab2.Foreground = tabColor2;
                }
            }
        }

        private void TabControl_OnMouseLeave(object sender, MouseEventArgs e)
        {
            var index = MainTabs.Items.IndexOf(sender);
            // Unlike the enter handler, this one also recolours the selected tab, so leaving any
            // tab sets both headers to black.
            if (index != -1)
            {
                var item1 = MainTabs.Items.GetItemAt(index);
                var tab1 = MainTabs.ItemContainerGenerator.ContainerFromItem(item1) as TabItem;
                if (tab1 != null)
                {
                    var textColor1 = new Color {A = 255, R = 0, G = 0, B = 0};

                    var tabColor1 = new SolidColorBrush(textColor1);
                    tab1.Foreground = tabColor1;
                }

                var item2 = CommandTabs.Items.GetItemAt(index);
                var tab2 = CommandTabs.ItemContainerGenerator.ContainerFromItem(item2) as TabItem;
                if (tab2 != null)
                {
                    var textColor2 = new Color {A = 255, R = 0, G = 0, B = 0};
                    var tabColor2 = new SolidColorBrush(textColor2);
                    tab2.Foreground = tabColor2;
                }
            }
        }

        private void SettingsView_OnMouseMove(object sender, MouseEventArgs e)
        {
            // The raw event args go to the view model, which can turn them into a ParalaxGrid
            // position through the function passed to Init.
            _vm.MouseMoveCommand.Execute(e);
        }
    }
}
