/*
 * Builds the application's home window: the constructor wires the view model, layout, cursor and
 * notifiers, then runs a time-limited trial check against a record read through RegistryManager,
 * and finally opens a stereoscopic image passed on the command line. The view model is resolved
 * from the service locator and handed the button callbacks and mouse-position delegates below, so
 * its commands call back into this window to open each modal dialog. Two favorite-folder lists,
 * LeftFavoriteFolders and RightFavoriteFolders, are treated as index-aligned, and the hover
 * handlers mirror visual changes from one to the item at the same index in the other. Closing this
 * window shuts the whole application down.
 */
using MPO_Editor.Model.Home;
using MPO_Editor.Services.Alerter;
using MPO_Editor.Services.Content;
using MPO_Editor.Services.Notification;
using MPO_Editor.Services.Paralax;
using MPO_Editor.Services.SecureStartup;
using MPO_Editor.Services.ServiceManager;
using MPO_Editor.Services.StereoCursor;
using MPO_Editor.Utils.Registry;
using MPO_Editor.Utils.ViewSideUtils;
using MPO_Editor.ViewModels.Browser;
using MPO_Editor.ViewModels.Home;
using MPO_Editor.ViewModels.Reference;
using MPO_Editor.Views.About;
using MPO_Editor.Views.Browser;
using MPO_Editor.Views.BugReport;
using MPO_Editor.Views.Settings;
using MPO_Editor.Views.StereoImageCreator;
using MPO_Editor.Views.Viewer;
using MPO_Editor.Views.Welcome;
using CommonServiceLocator;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Point = System.Windows.Point;
using Binding = System.Windows.Data.Binding;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;

namespace MPO_Editor.Views.Home
{
    public partial class HomeView : Window
    {
        /// <summary>
        /// Set only when no trial record exists yet, so that the first Loaded event shows the
        /// welcome dialog once and then clears it.
        /// </summary>
        private bool _isLoadedForTheFirstTime;

        public HomeView()
        {
            // The view model is configured before it becomes the DataContext, so bindings created
            // by InitializeComponent see a view model that already holds its callbacks.
            var homeViewModel = ServiceLocator.Current.GetInstance<HomeViewModel>();
            // Each home-screen action is passed as a callback into this window, together with
            // delegates that read a mouse position relative to RootGrid and move the drawn cursor
            // image.
            homeViewModel.Init
            (
                OnBrowserHomeButtonInvoked,
                OnCreateStereoImageHomeButtonInvoked,
                OnSettingsHomeButtonInvoked,
                OnManualHomeButtonInvoked,
                OnAboutHomeButtonInvoked,
                OnGoToWebHomeButtonInvoked,
                OnBugHomeButtonInvoked,
                OnFavoriteFolderHomeButtonInvoked,
                GetMouseCoordinates,
                SetMouseCoordinates
            );
            // Lets the view model close this window, and through OnClosed that also shuts the
            // application down.
            homeViewModel.CloseView += (sender, args) => Close();
            DataContext = homeViewModel;

            // Named elements such as RootGrid, the two favorite lists and CursorImage are only set
            // after this call, so every step below that touches them must come after it.
            InitializeComponent();

            // RootGrid is passed by reference to the parallax service; the same call is repeated
            // in SetParalaxForAllViews after the settings dialog closes.
            ServiceManager.Resolve<IParalaxService>()
                .AdjustWindowParalax(ref RootGrid);

            // Notifiers are registered with the home-page source on the same root grid.
            ServiceManager.Resolve<INotificationService>()
                .InitNotifiers(NotifierSource.HOME_PAGE, ref RootGrid);

            // A system cursor wider than 32 pixels selects the high-resolution item templates for
            // both lists; any other width, 32 included, selects the low-resolution ones.
            if (SystemParameters.CursorWidth > 32)
            {
                LeftFavoriteFolders.ItemTemplate = (DataTemplate)Resources["FavoriteFolderItemTemplate_HighResCursor"];

                RightFavoriteFolders.ItemTemplate = (DataTemplate)Resources["FavoriteFolderImgTemplate_HighResCursor"];
            }
            else
            {
                LeftFavoriteFolders.ItemTemplate = (DataTemplate)Resources["FavoriteFolderItemTemplate_LowResCursor"];

                RightFavoriteFolders.ItemTemplate = (DataTemplate)Resources["FavoriteFolderImgTemplate_LowResCursor"];
            }

            // The system cursor resource follows the same width test as the templates;
            // SetMouseCoordinates repeats a similar choice on every mouse move.
            if (SystemParameters.CursorWidth > 32)
                Cursor = ((FrameworkElement) Resources["HighResArrowCursor"]).Cursor;

            else
                Cursor = ((FrameworkElement)Resources["LowResArrowCursor"]).Cursor;

            // A separate image element draws the cursor; the hover handlers below swap its source
            // between the arrow and hand images.
            CursorImage.Source = StereoCursorService.ArrowCursor;

            // Close() does not stop the constructor, so it returns here: without a trusted time
            // the trial record below must be neither written nor read.
            if (!SecureStartupService.ConnectionAvaiable())
            {
                ServiceManager.Resolve<IAlerterService>()
                    .ShowAlert("No internet connection detected. Make sure you are connected to the internet.", 
                    "No connectivity", MessageBoxButton.OK, false, MessageBoxImage.None);
                Close();
                return;
            }

            // An empty or missing record is treated as a first run; any other value must carry
            // ';'-separated fields, of which the second holds the trial end time.
            var trialRegistryKey = RegistryManager.ReadHandlerResult();
            // The current time comes from the secure startup service rather than the local clock,
            // and it is compared against the stored end time below.
            var currentTime = ServiceManager.Resolve<ISecureStartupService>().GetUTCDateTime();

            // First run: the record is written once and the welcome dialog is scheduled for the
            // Loaded event.
            if (string.IsNullOrEmpty(trialRegistryKey))
            {
                _isLoadedForTheFirstTime = true;
                // The trial end is one month after the service time; this value becomes the second
                // field, the one later launches parse back.
                currentTime = currentTime.AddMonths(1);
                // The record is three fields joined by ';': a local date and time one month ahead,
                // the service-based end time, and the current UTC date followed by the local time.
                // Only index 1 is read on later launches.
                RegistryManager.NotifyMessage(DateTime.Now.AddMonths(1).ToLongDateString()
                                                     + DateTime.Now.ToLongTimeString() +
                                                     ";"
                                                     + currentTime +
                                                     ";"
                                                     + DateTime.UtcNow.ToLongDateString()
                                                     + DateTime.Now.ToLongTimeString());
            }
            else
            {
                // Stays DateTime.MinValue if parsing fails, and valueAvailable stays null unless a
                // second field exists.
                var readTime = DateTime.MinValue;
                bool? valueAvailable = null;

                // A record with no ';' or with fewer than two fields leaves valueAvailable null
                // and falls into the corrupted-record branch.
                if (trialRegistryKey.Contains(';'))
                {
                    var dateCollection = trialRegistryKey
                        .Split(';');

                    if (dateCollection.Length > 1)
                    {
                        // When TryParse fails it sets readTime to DateTime.MinValue, so
                        // currentTime < readTime is false and the record is handled as an expired
                        // trial rather than as corrupted.
                        DateTime.TryParse(dateCollection[1], out readTime);
                        valueAvailable = currentTime < readTime;
                    }
                }

                // The corrupted case alerts and closes the window, and OnClosed then shuts the
                // application down.
                if (!valueAvailable.HasValue)
                {
                    ServiceManager.Resolve<IAlerterService>()
                        .ShowAlert("MPO Editor key registry is corrupted. Make sure it is not modified in any way.",
                        "MPO Editor", MessageBoxButton.OK, false, MessageBoxImage.None);
                    Close();
                }
                else if (valueAvailable.Value)
                {
                    // Days truncates: if the stored end is 10 days and 23 hours after the current
                    // time, the alert reports 10 days; with less than a day left it reports 0.
                    var difference = readTime - currentTime;
                    var daysUsed = (int)difference.Days;
                    ServiceManager.Resolve<IAlerterService>()
                        .ShowAlert($"MPO Editor free trial ends in {daysUsed} days!", "MPO Editor", 
                        MessageBoxButton.OK, false, MessageBoxImage.None);
                }
                else
                {
                    // Reached when the current time is on or past the stored end time, or when the
                    // end time could not be parsed.
                    ServiceManager.Resolve<IAlerterService>()
                        .ShowAlert("MPO Editor free trial has expired." +
                                   "\n\nTo continue using MPO Editor please download the full version from www.stereo-viewer.example",
                            "MPO Editor", MessageBoxButton.OK, false, MessageBoxImage.None);
                    Close();
                }
            }


            // FROM CONTEXT MENU
            try
            {
                // The array holds the executable path first, followed by any arguments, such as a
                // file passed by the shell.
                string[] argList = Environment.GetCommandLineArgs();

                if (argList.Length == 0)
                    return;

                // Every argument, the executable path included, is checked for an existing file
                // that the IO layer accepts as a stereoscopic image; if none matches, no viewer
                // opens.
                if (!string.IsNullOrEmpty(argList.FirstOrDefault(a => File.Exists(a) && MPO_Editor.Model.IO.GenericIO
                        .FileIsStereoscopicImage(new FileInfo(a)))))
                {
                    // The image is loaded from the last argument, and its folder is that path cut
                    // just after the last backslash, so a path ending in \pics\a.mpo yields a
                    // folder ending in \pics\ with the trailing backslash kept.
                    new ViewerView(MPO_Editor.Model.IO.GenericIO.LoadStereoImage(argList.Last()), 
                        argList.Last().Remove(argList.Last().LastIndexOf('\\') + 1)).ShowDialog();
                    Focus();
                }
            }
            catch (Exception)
            {
                // Any exception from the file checks, the load or the viewer is reported with one
                // generic alert, and the home window stays open.
                ServiceManager.Resolve<IAlerterService>()
                    .ShowAlert("MPO Editor currently cannot open file from association.\n\n" +
                        "Open the MPO Editor and set MPO Editor as your default management program in Settings tab.", "MPO Editor", 
                        MessageBoxButton.OK, false, MessageBoxImage.None);
            }
        }


        /// <summary>
        /// Runs the welcome dialog on the first Loaded event after a first-run record was written;
        /// the flag is cleared before the dialog opens, so a later Loaded event does not show it
        /// again.
        /// </summary>
        private void HomeView_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (!_isLoadedForTheFirstTime)
                return;

            _isLoadedForTheFirstTime = false;

            new WelcomeView().ShowDialog();

        }

        /// <summary>
        /// Opens the browser at the folder the content service reports as last visited and blocks
        /// until it closes.
        /// </summary>
        private void OnBrowserHomeButtonInvoked()
        {
            new BrowserView(ServiceManager.Resolve<IContentService>().GetLastVisitedFolder()).ShowDialog();
            // After the dialog closes, the locator's browser view model has its loading flag
            // reset, so a later browser session does not start in the loading state.
            ServiceLocator.Current.GetInstance<BrowserViewModel>().ContentIsLoading = false;
            Focus();
        }

        private void OnCreateStereoImageHomeButtonInvoked()
        {
            new StereoImageCreatorView(ServiceManager.Resolve<IContentService>()
                .GetLastImgPairSourceFolder()).ShowDialog();
            Focus();
        }

        /// <summary>
        /// The settings dialog is modal, so parallax and reference bindings are refreshed only
        /// after it closes.
        /// </summary>
        private void OnSettingsHomeButtonInvoked()
        {
            var settingsView = new SettingsView();
            settingsView.ShowDialog();
            SetParalaxForAllViews();
            Focus();

            // The settings dialog can ask for termination through the view model's flag; closing
            // here also ends the application via OnClosed.
            if (ServiceLocator.Current.GetInstance<HomeViewModel>().TerminationRequested)
                Close();
        }

        /// <summary>
        /// Re-applies the window parallax, then has the view model and each favorite folder raise
        /// their reference-changed notifications so that bound elements read their values again.
        /// </summary>
        private void SetParalaxForAllViews()
        {
            ServiceManager.Resolve<IParalaxService>()
                .AdjustWindowParalax(ref RootGrid);

            if (DataContext != null)
            {
                ((HomeViewModel) DataContext).SignalReferenceChanged();

                // Iterates over a snapshot list of the favorite folders instead of the live
                // collection.
                foreach (var item in ((HomeViewModel) DataContext).FavoriteFolders.ToList())
                {
                    item.RaiseShowReferenceChanged();
                }
            }
        }

        private void OnAboutHomeButtonInvoked()
        {
            new AboutView().ShowDialog();
            Focus();
        }

        private void OnManualHomeButtonInvoked()
        {
            // Opens the reference section for the browser and returns focus to the home window.
            ReferenceHelper.NavigateTo(ReferenceSection.Browser);
            Focus();
        }

        /// <summary>
        /// Asks for confirmation first; only an OK result starts the browser process.
        /// </summary>
        private void OnGoToWebHomeButtonInvoked()
        {
            if (ServiceManager.Resolve<IAlerterService>()
                .ShowAlert("Open a web browser?", "MPO Editor", MessageBoxButton.OKCancel,
               true, MessageBoxImage.None) == MessageBoxResult.OK)
            {
                // The shell opens the address in the default browser; without it Process.Start throws.
                Process.Start(new ProcessStartInfo("http://www.stereo-viewer.example") { UseShellExecute = true });
            }

            Focus();

        }

        private void OnBugHomeButtonInvoked()
        {
            new BugReportView().ShowDialog();
            Focus();
        }

        /// <summary>
        /// Opens the browser at the folder selected in the left list; with no selection it does
        /// nothing.
        /// </summary>
        private void OnFavoriteFolderHomeButtonInvoked()
        {
            if (LeftFavoriteFolders.SelectedItem != null)
            {
                var folderPath = ((FavoriteFolder)LeftFavoriteFolders.SelectedItem).FullName;
                // Clearing the selection raises SelectionChanged again; the null check at the top
                // makes a call that arrives with no selection do nothing, and the same folder can
                // be picked again later.
                LeftFavoriteFolders.SelectedItem = null;
                new BrowserView(folderPath).ShowDialog();
                ServiceLocator.Current.GetInstance<BrowserViewModel>().ContentIsLoading = false;
                Focus();
            }
        }

        /// <summary>
        /// Positions are measured relative to RootGrid, the same element whose canvas coordinates
        /// SetMouseCoordinates uses for the drawn cursor.
        /// </summary>
        private Point GetMouseCoordinates(MouseEventArgs e)
        {
            return e.GetPosition(RootGrid);
        }

        /// <summary>
        /// Resets the system cursor resource by width, using &gt;= 32 here, and places the drawn
        /// cursor image at the given point on its canvas.
        /// </summary>
        private void SetMouseCoordinates(Point point)
        {
            if (SystemParameters.CursorWidth >= 32)
                Cursor = ((FrameworkElement)Resources["HighResArrowCursor"]).Cursor;
            else
                Cursor = ((FrameworkElement)Resources["LowResArrowCursor"]).Cursor;

            Canvas.SetLeft(CursorImage, point.X);
            Canvas.SetTop(CursorImage, point.Y);
        }

        /// <summary>
        /// Key presses are forwarded unchanged as the command parameter to the locator's home view
        /// model.
        /// </summary>
        private void HomeView_OnKeyDown(object sender, KeyEventArgs e)
        {
            ServiceLocator.Current.GetInstance<HomeViewModel>().KeyPressedCommand.Execute(e);
        }

        /// <summary>
        /// Mouse moves are forwarded to the view model's command, which receives the event
        /// arguments and can use the position delegates passed to Init.
        /// </summary>
        private void HomeView_OnMouseMove(object sender, MouseEventArgs e)
        {
            ServiceLocator.Current.GetInstance<HomeViewModel>().MouseMoveCommand.Execute(e);
        }

        /// <summary>
        /// Closing the home window ends the application, including the closes made from the
        /// constructor's trial and connectivity checks.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            Application.Current.Shutdown();
        }

        /// <summary>
        /// Applies the same scroll event to both favorite lists so that their index-aligned items
        /// stay in step.
        /// </summary>
        private void FavoriteFolders_OnScrollChangedListBox_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (e == null)
                return;

            var scrollViewer = ViewSideUtilities.GetScrollViewer(LeftFavoriteFolders);

            ViewSideUtilities.ScrollIntoView(e, scrollViewer);

            scrollViewer = ViewSideUtilities.GetScrollViewer(RightFavoriteFolders);

            ViewSideUtilities.ScrollIntoView(e, scrollViewer);
        }

        /// <summary>
        /// Each button has a paired overlay button; the enter and leave handlers from here on swap
        /// both between an animated and a static template and switch the drawn cursor between the
        /// hand and arrow images.
        /// </summary>
        private void BrowserButton_OnMouseLeave(object sender, MouseEventArgs e)
        {
            BrowserButton.ContentTemplate = (DataTemplate)Resources["NoGifTemplate"];
            BrowserOverlayButton.ContentTemplate = (DataTemplate)Resources["NoGifTemplate"];

            if (CursorImage != null)
                CursorImage.Source = StereoCursorService.ArrowCursor;
        }

        private void BrowserButton_OnMouseEnter(object sender, MouseEventArgs e)
        {
            BrowserButton.ContentTemplate = (DataTemplate)Resources["GifTemplate"];
            BrowserOverlayButton.ContentTemplate = (DataTemplate)Resources["GifTemplate"];


            if (CursorImage != null)
                CursorImage.Source = StereoCursorService.HandCursor;
        }

        private void ContinueEditingButton_OnMouseEnter(object sender, MouseEventArgs e)
        {
            ContinueEditingButton.ContentTemplate = (DataTemplate)Resources["GifTemplateContinueEditing"];
            ContinueEditingOverlayButton.ContentTemplate = (DataTemplate)Resources["GifTemplateContinueEditing"];

            if (CursorImage != null)
                CursorImage.Source = StereoCursorService.HandCursor;
        }

        private void ContinueEditingButton_OnMouseLeave(object sender, MouseEventArgs e)
        {
            ContinueEditingButton.ContentTemplate = (DataTemplate)Resources["NoGifTemplateContinueEditing"];
            ContinueEditingOverlayButton.ContentTemplate = (DataTemplate)Resources["NoGifTemplateContinueEditing"];

            if (CursorImage != null)
                CursorImage.Source = StereoCursorService.ArrowCursor;
        }

        private void ContinueViewingButton_OnMouseEnter(object sender, MouseEventArgs e)
        {
            ContinueViewingButton.ContentTemplate = (DataTemplate)Resources["GifTemplateContinueViewing"];
            ContinueViewingOverlayButton.ContentTemplate = (DataTemplate)Resources["GifTemplateContinueViewing"];

            if (CursorImage != null)
                CursorImage.Source = StereoCursorService.HandCursor;
        }

        private void ContinueViewingButton_OnMouseLeave(object sender, MouseEventArgs e)
        {
            ContinueViewingButton.ContentTemplate = (DataTemplate)Resources["NoGifTemplateContinueViewing"];
            ContinueViewingOverlayButton.ContentTemplate = (DataTemplate)Resources["NoGifTemplateContinueViewing"];

            if (CursorImage != null)
                CursorImage.Source = StereoCursorService.ArrowCursor;
        }

        private void SettingsButton_OnMouseEnter(object sender, MouseEventArgs e)
        {
            SettingsButton.ContentTemplate = (DataTemplate)Resources["GifTemplateSettings"];
            SettingsOverlayButton.ContentTemplate = (DataTemplate)Resources["GifTemplateSettings"];

            if (CursorImage != null)
                CursorImage.Source = StereoCursorService.HandCursor;
        }

        private void SettingsButton_OnMouseLeave(object sender, MouseEventArgs e)
        {
            SettingsButton.ContentTemplate = (DataTemplate)Resources["NoGifTemplateSettings"];
            SettingsOverlayButton.ContentTemplate = (DataTemplate)Resources["NoGifTemplateSettings"];

            if (CursorImage != null)
                CursorImage.Source = StereoCursorService.ArrowCursor;
        }

        private void ManualButton_OnMouseEnter(object sender, MouseEventArgs e)
        {
            ManualButton.ContentTemplate = (DataTemplate)Resources["GifTemplateManual"];
            ManualOverlayButton.ContentTemplate = (DataTemplate)Resources["GifTemplateManual"];

            if (CursorImage != null)
                CursorImage.Source = StereoCursorService.HandCursor;
        }

        private void ManualButton_OnMouseLeave(object sender, MouseEventArgs e)
        {
            ManualButton.ContentTemplate = (DataTemplate)Resources["NoGifTemplateManual"];
            ManualOverlayButton.ContentTemplate = (DataTemplate)Resources["NoGifTemplateManual"];

            if (CursorImage != null)
                CursorImage.Source = StereoCursorService.ArrowCursor;
        }

        private void AboutButton_OnMouseEnter(object sender, MouseEventArgs e)
        {
            AboutButton.ContentTemplate = (DataTemplate)Resources["GifTemplateAbout"];
            AboutOverlayButton.ContentTemplate = (DataTemplate)Resources["GifTemplateAbout"];

            if (CursorImage != null)
                CursorImage.Source = StereoCursorService.HandCursor;
        }

        private void AboutButton_OnMouseLeave(object sender, MouseEventArgs e)
        {
            AboutButton.ContentTemplate = (DataTemplate)Resources["NoGifTemplateAbout"];
            AboutOverlayButton.ContentTemplate = (DataTemplate)Resources["NoGifTemplateAbout"];

            if (CursorImage != null)
                CursorImage.Source = StereoCursorService.ArrowCursor;
        }

        private void GoToWebButton_OnMouseEnter(object sender, MouseEventArgs e)
        {
            GoToWebButton.ContentTemplate = (DataTemplate)Resources["GifTemplateGoToWeb"];
            GoToWebOverlayButton.ContentTemplate = (DataTemplate)Resources["GifTemplateGoToWeb"];

            if (CursorImage != null)
                CursorImage.Source = StereoCursorService.HandCursor;
        }

        private void GoToWebButton_OnMouseLeave(object sender, MouseEventArgs e)
        {
            GoToWebButton.ContentTemplate = (DataTemplate)Resources["NoGifTemplateGoToWeb"];
            GoToWebOverlayButton.ContentTemplate = (DataTemplate)Resources["NoGifTemplateGoToWeb"];

            if (CursorImage != null)
                CursorImage.Source = StereoCursorService.ArrowCursor;
        }

        private void BugReportButton_OnMouseEnter(object sender, MouseEventArgs e)
        {
            BugReportButton.ContentTemplate = (DataTemplate)Resources["GifTemplateBugReport"];
            BugReportOverlayButton.ContentTemplate = (DataTemplate)Resources["GifTemplateBugReport"];

            if (CursorImage != null)
                CursorImage.Source = StereoCursorService.HandCursor;
        }

        private void BugReportButton_OnMouseLeave(object sender, MouseEventArgs e)
        {
            BugReportButton.ContentTemplate = (DataTemplate)Resources["NoGifTemplateBugReport"];
            BugReportOverlayButton.ContentTemplate = (DataTemplate)Resources["NoGifTemplateBugReport"];

            if(CursorImage != null)
                CursorImage.Source = StereoCursorService.ArrowCursor;
        }


        private void ExitButton_OnMouseEnter(object sender, MouseEventArgs e)
        {
            ExitButton.ContentTemplate = (DataTemplate)Resources["GifTemplateExit"];
            ExitOverlayButton.ContentTemplate = (DataTemplate)Resources["GifTemplateExit"];

            if (CursorImage != null)
                CursorImage.Source = StereoCursorService.HandCursor;
        }

        private void ExitButton_OnMouseLeave(object sender, MouseEventArgs e)
        {
            ExitButton.ContentTemplate = (DataTemplate)Resources["NoGifTemplateExit"];
            ExitOverlayButton.ContentTemplate = (DataTemplate)Resources["NoGifTemplateExit"];

            if (CursorImage != null)
                CursorImage.Source = StereoCursorService.ArrowCursor;
        }

        private void CreateStereoImgButton_OnMouseEnter(object sender, MouseEventArgs e)
        {
            CreateStereoButton.ContentTemplate = (DataTemplate)Resources["GifTemplateCreateStereo"];
            CreateStereoOverlayButton.ContentTemplate = (DataTemplate)Resources["GifTemplateCreateStereo"];

            if (CursorImage != null)
                CursorImage.Source = StereoCursorService.HandCursor;
        }

        private void CreateStereoButton_OnMouseLeave(object sender, MouseEventArgs e)
        {
            CreateStereoButton.ContentTemplate = (DataTemplate)Resources["NoGifTemplateCreateStereo"];
            CreateStereoOverlayButton.ContentTemplate = (DataTemplate)Resources["NoGifTemplateCreateStereo"];

            if (CursorImage != null)
                CursorImage.Source = StereoCursorService.ArrowCursor;
        }

        /// <summary>
        /// Shows the hand cursor on any grid hover; for the favorite item marked as the unique add
        /// icon it also swaps the first child image of the grid, which must be an Image, and the
        /// matching image in the right list.
        /// </summary>
        private void GridViewItemTemplate_OnMouseEnter(object sender, MouseEventArgs e)
        {
            if (CursorImage != null)
                CursorImage.Source = StereoCursorService.HandCursor;

            if (sender as Grid == null)
                return;

            if (((Grid) sender).DataContext is FavoriteFolder)
            {
                var item = (FavoriteFolder) ((Grid) sender).DataContext;
                if (item != null && item.IsUniqueAddIcon)
                {
                    ((Image)((Grid)sender).Children[0]).Source = Resources["RemovableAddIconImg"] as BitmapImage;

                    // The right list is indexed with the left item's position, which relies on
                    // both lists holding corresponding items in the same order.
                    var index = LeftFavoriteFolders.Items.IndexOf(item);
                    var correspondingItem = RightFavoriteFolders.Items[index] as FavoriteFolder;
                    var listBoxItem = RightFavoriteFolders.ItemContainerGenerator.
                        ContainerFromItem(correspondingItem) as ListBoxItem;

                    if (listBoxItem != null)
                    {
                        Image shadowIcon = ViewSideUtilities.GetImg("AddIconLeftMenu",
                                listBoxItem);
                        if (shadowIcon != null)
                            shadowIcon.Source = Resources["RemovableAddIconImg"] as BitmapImage;
                    }
                }
            }
        }

        /// <summary>
        /// Reverses the hover changes of the enter handler: arrow cursor, and the plain add icon on
        /// the add item and on its mirror in the right list.
        /// </summary>
        private void GridViewItemTemplate_OnMouseLeave(object sender, MouseEventArgs e)
        {
            if (CursorImage != null)
                CursorImage.Source = StereoCursorService.ArrowCursor;

            if (sender as Grid == null)
                return;

            if (((Grid)sender).DataContext is FavoriteFolder)
            {
                var item = (FavoriteFolder)((Grid)sender).DataContext;
                if (item != null && item.IsUniqueAddIcon)
                {
                    ((Image)((Grid)sender).Children[0]).Source = Resources["AddIcon"] as BitmapImage;

                    var index = LeftFavoriteFolders.Items.IndexOf(item);
                    var correspondingItem = RightFavoriteFolders.Items[index] as FavoriteFolder;
                    var listBoxItem = RightFavoriteFolders.ItemContainerGenerator.
                        ContainerFromItem(correspondingItem) as ListBoxItem;

                    if (listBoxItem != null)
                    {
                        Image shadowIcon = ViewSideUtilities.GetImg("AddIconLeftMenu",
                                listBoxItem);
                        if (shadowIcon != null)
                            shadowIcon.Source = Resources["AddIcon"] as BitmapImage;
                    }
                }
            }

        }

        /// <summary>
        /// Any selection change in the left list, including the clear done in
        /// OnFavoriteFolderHomeButtonInvoked, runs the view model's selection command with a null
        /// parameter.
        /// </summary>
        private void LeftFavoriteFolders_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ServiceLocator.Current.GetInstance<HomeViewModel>().FavoriteFolderSelectedCommand.Execute(null);
        }

        /// <summary>
        /// Highlights the right-list item at the same index as the hovered left-list item; an item
        /// not found in the left list gives -1 and nothing changes.
        /// </summary>
        private void ListBoxItem_MouseEnter(object sender, MouseEventArgs e)
        {
            int index = LeftFavoriteFolders.Items
                .IndexOf(((ListBoxItem)sender).Content);

            if (index != -1)
            {
                object correspondingFavoriteFolder = RightFavoriteFolders.
                    Items.GetItemAt(index);

                ListBoxItem listBoxItem = RightFavoriteFolders
                    .ItemContainerGenerator.ContainerFromItem
                    (correspondingFavoriteFolder) as ListBoxItem;

                if (listBoxItem != null)
                {
                    // The highlight is a fully opaque color built from these channel bytes; the
                    // leave handler restores all channels to their maximum.
                    Color color = new Color();
                    color.A = 0xFF;
                    color.R = 0xFF;
                    color.G = 0xE6;
                    color.B = 0x00;

                    listBoxItem.Foreground = new SolidColorBrush(color);
                }
            }

        }

        /// <summary>
        /// Undoes the enter highlight on the mirrored right-list item and resets its remove button
        /// to the plain template.
        /// </summary>
        private void ListBoxItem_MouseLeave(object sender, MouseEventArgs e)
        {
            int index = LeftFavoriteFolders.Items
                .IndexOf(((ListBoxItem)sender).Content);

            if (index != -1)
            {
                object correspondingFavoriteFolder = RightFavoriteFolders.
                    Items.GetItemAt(index);

                ListBoxItem listBoxItem = RightFavoriteFolders
                        .ItemContainerGenerator.ContainerFromItem
                        (correspondingFavoriteFolder) as ListBoxItem;

                if (listBoxItem != null)
                {
                    // All four channels at their maximum give opaque white, the color restored on
                    // leave.
                    Color color = new Color();
                    color.A = (byte)0xFF;
                    color.R = (byte)0xFF;
                    color.G = (byte)0xFF;
                    color.B = (byte)0xFF;

                    listBoxItem.Foreground = new SolidColorBrush(color);

                    // ContainerFromItem returns null for items with no generated container, and
                    // the named button may not be found, so both lookups are checked before use.
                    var button = ViewSideUtilities.GetButton("RemoveFromFavorites", listBoxItem);

                    if (button != null)
                        button.ContentTemplate = (DataTemplate)Resources["RemovableAddIconLeft_xamlTemplate"];

                }


            }
        }

        /// <summary>
        /// Scans the generated containers of the left list and returns the index of the item under
        /// the mouse, or -1 if none is; items without a container are skipped, and with several
        /// matches the last one wins.
        /// </summary>
        private int GetMouseOverElementArrayPosition()
        {
            int mouseOverPosition = -1;
            foreach (var fav in LeftFavoriteFolders.Items)
            {
                var item = LeftFavoriteFolders.ItemContainerGenerator.ContainerFromItem(fav) as ListBoxItem;

                if (item == null)
                    continue;

                // IsMouseOver stays true on a container while the mouse is over any of its
                // children, which lets a hover on the inner remove button be traced back to its
                // row.
                if (item.IsMouseOver)
                    mouseOverPosition = LeftFavoriteFolders.Items.IndexOf(fav);
            }

            return mouseOverPosition;
        }

        /// <summary>
        /// The sender is the remove button inside a left-list row; the row index is found through
        /// IsMouseOver because the button does not carry it, and the mirrored button in the right
        /// list gets the same cross template.
        /// </summary>
        private void RemoveFromFavorites_OnMouseEnter(object sender, MouseEventArgs e)
        {
            if (sender != null)
            {
                ((Button)sender).ContentTemplate = (DataTemplate)Resources["RemovableAddIconLeft_xamlCrossTemplate"];

                // If no left row reports the mouse over it, the method returns early and the drawn
                // cursor image is not switched to the hand.
                int mouseOverValuePosition = GetMouseOverElementArrayPosition();

                if (mouseOverValuePosition == -1)
                    return;

                object correspondingFavoriteFolder = RightFavoriteFolders.
                    Items.GetItemAt(mouseOverValuePosition);

                ListBoxItem listBoxItem = RightFavoriteFolders
                    .ItemContainerGenerator.ContainerFromItem
                    (correspondingFavoriteFolder) as ListBoxItem;

                if (listBoxItem != null)
                {
                    Button button = ViewSideUtilities.GetButton("RemoveFromFavorites", listBoxItem);

                    if (button != null)
                        button.ContentTemplate = (DataTemplate)Resources["RemovableAddIconLeft_xamlCrossTemplate"];
                }
            }


            if (CursorImage != null)
                CursorImage.Source = StereoCursorService.HandCursor;
        }


        /// <summary>
        /// Reverses the enter handler: both the hovered button and its right-list mirror return to
        /// the plain template, and the drawn cursor goes back to the arrow unless no row was found
        /// under the mouse.
        /// </summary>
        private void RemoveFromFavorites_OnMouseLeave(object sender, MouseEventArgs e)
        {
            if (sender != null)
            {
                ((Button)sender).ContentTemplate = (DataTemplate)Resources["RemovableAddIconLeft_xamlTemplate"];

                int mouseOverValuePosition = GetMouseOverElementArrayPosition();

                if (mouseOverValuePosition == -1)
                    return;

                object correspondingFavoriteFolder = RightFavoriteFolders.
                    Items.GetItemAt(mouseOverValuePosition);

                ListBoxItem listBoxItem = RightFavoriteFolders
                    .ItemContainerGenerator.ContainerFromItem
                    (correspondingFavoriteFolder) as ListBoxItem;

                if (listBoxItem != null)
                {
                    Button button = ViewSideUtilities.GetButton("RemoveFromFavorites", listBoxItem);

                    if (button != null)
                        button.ContentTemplate = (DataTemplate)Resources["RemovableAddIconLeft_xamlTemplate"];
                }
            }


            if (CursorImage != null)
                CursorImage.Source = StereoCursorService.ArrowCursor;

        }
    }
}
