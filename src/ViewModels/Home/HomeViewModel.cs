/*
 * Backs the home screen: it keeps a bindable list of favorite folders in step with the content
 * service, reopens the last edited or last viewed stereo image, and exposes the commands the view
 * binds to. The host first calls Init to hand over its navigation callbacks. The commands that
 * wrap those callbacks are built lazily on first read and keep whatever delegate was stored at
 * that moment. The favorites list is rebuilt from the service on construction, whenever the
 * service reports a content change, and after a favorite folder is selected. Opening the editor
 * loads, backs up, edits modally and then refreshes the thumbnail cache, in that order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

using MPO_Editor.Model.Home;
using MPO_Editor.Model.IO;
using MPO_Editor.Model.Content;
using MPO_Editor.Model.StereoImages;
using MPO_Editor.Services.Alerter;
using MPO_Editor.Services.Content;
using MPO_Editor.Services.Loading;
using MPO_Editor.Services.ServiceManager;
using MPO_Editor.Services.Settings;
using MPO_Editor.Views.Editor;
using MPO_Editor.Views.Viewer;
using MPO_Editor.Views.Reference;
using MPO_Editor.ViewModels.Reference;
using MPO_Editor.Resources.Language;

namespace MPO_Editor.ViewModels.Home
{
    public class HomeViewModel : BaseViewModel
    {
        #region Variables

        /// <summary>
        /// Resolved once in the constructor. Its ContentUpdated event drives every rebuild of
        /// FavoriteFolders, so the list mirrors the service rather than being edited on its own.
        /// </summary>
        private readonly IContentService _contentService;

        private BindingList<FavoriteFolder> _favoriteFolders;
        private bool _terminationRequested;
        private bool _isUpgradeAvaiable;
        private string _upgradeMessage;
        
        /// <summary>
        /// Host callbacks stored by Init. Each one backs one of the command properties below,
        /// except the folder-selected action, which FavoriteFolderSelected calls directly.
        /// </summary>
        private Action _openBrowserAction;
        private Action _openStereoImgCreationAction;
        private Action _openSettingsAction;
        private Action _openManualAction;
        private Action _openInfoAction;
        private Action _openWebsiteAction;
        private Action _openBugReportAction;
        private Action _favoriteFolderSelectedAction;

        /// <summary>
        /// Each backing field stays null until its property is first read; after that the same
        /// command instance is returned.
        /// </summary>
        private ICommand _goToLastEditedCommand;
        private ICommand _goToLastViewedCommand;
        private ICommand _openBrowserCommand;
        private ICommand _openStereoImgCreationCommand;
        private ICommand _openSettingsCommand;
        private ICommand _manualCommand;
        private ICommand _openInfoCommand;
        private ICommand _openWebsiteCommand;
        private ICommand _openBugReportCommand;
        private ICommand _removeFromFavoriteFoldersCommand;
        private ICommand _favoriteFolderSelectedCommand;
        private ICommand _showOverviewReferenceCommand;

        #endregion Variables

        #region Constructor

        /// <summary>
        /// The list must exist before ResolveFavoriteFolders clears it. The handler is subscribed
        /// before that first resolve, so a stale folder removed during construction already
        /// triggers a rebuild.
        /// </summary>
        public HomeViewModel()
        {
            FavoriteFolders = new BindingList<FavoriteFolder>();

            this._contentService = ServiceManager.Resolve<IContentService>();
            this._contentService.ContentUpdated += new EventHandler(FavoriteFolders_ContentUpdated);
            
            this._isUpgradeAvaiable = false;
            this._terminationRequested = false;

            ResolveFavoriteFolders();
        }

        #endregion Constructor

        #region Bindings

        /// <summary>
        /// Only the constructor assigns this. Afterwards the same instance is cleared and refilled,
        /// so bindings keep observing one list.
        /// </summary>
        public BindingList<FavoriteFolder> FavoriteFolders
        {
            get { return this._favoriteFolders; }
            private set
            {
                this._favoriteFolders = value;
            }
        }
        public bool TerminationRequested
        {
            get { return this._terminationRequested; }
            set
            {
                if (this._terminationRequested != value)
                {
                    this._terminationRequested = value;
                    RaisePropertyChanged("TerminationRequested");
                }
            }
        }
        public bool UpgradeAvaiable
        {
            get { return this._isUpgradeAvaiable; }
            set
            {
                if (this._isUpgradeAvaiable != value)
                {
                    this._isUpgradeAvaiable = value;
                    RaisePropertyChanged("UpgradeAvaiable");
                }
            }
        }
        public string UpgradeMessage
        {
            get { return this._upgradeMessage; }
            set
            {
                if (this._upgradeMessage != value)
                {
                    // The stored text is the composed message, not the raw value, and the
                    // inequality check compares the raw value against that composed text. So
                    // assigning the same raw value twice composes and raises the change again.
                    this._upgradeMessage = Language.msgUpdateRelPrefix + value + Language.msgUpdateRelPostfix + Environment.NewLine + Language.msgUpdateRelQuestion;
                    RaisePropertyChanged("UpgradeMessage");
                }
            }
        }

        #endregion Bindings

        #region Init

        /// <summary>
        /// Must run before the view first reads the action-based command properties, because each
        /// command captures the delegate held at its creation. A later Init does not change a
        /// command that already exists.
        /// </summary>
        public void Init(Action launchBrowserAction, Action launchStereoImgCreationAction, Action launchSettingsAction, Action launchManualAction, Action launchInfoAction, Action launchWebsiteAction, Action launchBugReportAction, Action favoriteFolderSelectedAction, Func<System.Windows.Input.MouseEventArgs, System.Windows.Point> getCursorPositionFunc, Action<System.Windows.Point> mouseMoveAction)
        {
            //Init the launch actions
            this._openBrowserAction = launchBrowserAction;
            this._openStereoImgCreationAction = launchStereoImgCreationAction;
            this._openSettingsAction = launchSettingsAction;
            this._openManualAction = launchManualAction;
            this._openInfoAction = launchInfoAction;
            this._openWebsiteAction = launchWebsiteAction;
            this._openBugReportAction = launchBugReportAction;
            this._favoriteFolderSelectedAction = favoriteFolderSelectedAction;

            InitBaseViewModel(getCursorPositionFunc, mouseMoveAction);
        }

        #endregion Init

        #region Methods

        /// <summary>
        /// Every entry except the last is checked against the disk. The last entry is handled
        /// separately: it is added with the flag set to true and skipped only when null or empty.
        /// </summary>
        private void ResolveFavoriteFolders()
        {
            //start fresh
            this.FavoriteFolders.Clear();

            //get all folders from favorites
            IList<string> folders = this._contentService.ListAllFavoriteFolders();
            // Stops one short of the end. For folders [A, B, C] the loop visits A and B, and C is
            // handled after the loop.
            for (int favi = 0; favi < folders.Count-1; favi++)
            {
                // A folder that no longer exists is dropped from the service instead of being
                // shown. With [A, B, C] and B missing, A is added, B is removed and the trailing
                // entry is not reached in this call.
                if (Directory.Exists(folders[favi]))
                {
                    this.FavoriteFolders.Add(new FavoriteFolder(folders[favi], false));
                }
                else
                {
                    this._contentService.RemoveFavoriteFolder(folders[favi]);
                    // The removal raised ContentUpdated, whose handler has already rebuilt the whole
                    // list; going on here would add the remaining folders a second time.
                    return;
                }
            }
            // Indexes Count-1 directly, so this step needs at least one entry in the list from the
            // service.
            if (!string.IsNullOrEmpty(folders[folders.Count-1]))
            {
                this.FavoriteFolders.Add(new FavoriteFolder(folders[folders.Count-1], true));
            }
        }

        #region EventHandler

        /// <summary>
        /// Can run nested inside ResolveFavoriteFolders, when that method removes a stale folder.
        /// The nested call rebuilds the list from the updated service state.
        /// </summary>
        private void FavoriteFolders_ContentUpdated(object sender, EventArgs e)
        {
            FavoriteFolders.Clear();
            ResolveFavoriteFolders();
        }

        #endregion EventHandler

        #region LastEdited/Viewed

        /// <summary>
        /// Shows the loading overlay, loads the image without the extra option, backs up its native
        /// data for undo and opens the editor modally. When the image is null, no window opens and
        /// only the overlay is stopped.
        /// </summary>
        private void LoadEditor(string imgPath)
        {
            ServiceManager.Resolve<ILoadingOverlayService>().Start(Language.msgLoading, false);

            StereoImage img = GenericIO.LoadStereoImage(imgPath, false);
            if (img != null)
            {
                // Backup images for UNDO
                string folderPath = imgPath.Remove(imgPath.LastIndexOf('\\') + 1); // Includes the \\;
                // Backup nativeImages
                GenericIO.BackupData(img, folderPath);

                // folderPath keeps everything up to and including the last backslash. For example,
                // C:\pics\a.mpo gives C:\pics\. A path with no backslash gives an empty string,
                // because LastIndexOf returns -1 and Remove(0) drops everything.
                AdjustedContentProvider.Instance.ChangeCurrentFolder(folderPath);
                EditorView editorWindow = new EditorView(img, folderPath);
                // Stopped before ShowDialog because that call blocks until the editor closes.
                // Stopping after it would leave the overlay up for the whole editing session.
                ServiceManager.Resolve<ILoadingOverlayService>().Stop();
                editorWindow.ShowDialog();
                // Runs only after the editor window has closed, so every item modified in that
                // session is listed.
                UpdateThumbnailPropertyCache();
            }
            else
            {
                ServiceManager.Resolve<ILoadingOverlayService>().Stop();
            }
        }
        /// <summary>
        /// Drops the cached thumbnail of each modified item so it is regenerated, then clears the
        /// modified-items record.
        /// </summary>
        private void UpdateThumbnailPropertyCache()
        {

            foreach (string path in AdjustedContentProvider.Instance.ListAllModifiedItems())
            {
                // Needs to recreate thumbnail
                ThumbnailProvider.Instance.RemoveThumbnail(path);
            }
            // The local DB is rewritten only when 20 or more items were modified. With 19 items,
            // only the in-memory thumbnails are dropped.
            if (AdjustedContentProvider.Instance.ListAllModifiedItems().Count() >= 20)
            {

                // Dump to DB
                ThumbnailProvider.Instance.RewriteLocalDB();
            }

            // Must come after the count above; clearing first would make the count zero and skip
            // the rewrite.
            AdjustedContentProvider.Instance.ClearAllValues();
        }

        /// <summary>
        /// The viewer opens non-modally, so Show returns at once. The overlay is then stopped on
        /// both the success and the failure path.
        /// </summary>
        private void LoadViewer(string imgPath)
        {
            ServiceManager.Resolve<ILoadingOverlayService>().Start(Language.msgLoading, false);
            
            StereoImage img = GenericIO.LoadStereoImage(imgPath, false);
            if (img != null)
            {
                // Same folder derivation as in LoadEditor. Unlike the editor path, no undo backup
                // is made here.
                string folderPath = imgPath.Remove(imgPath.LastIndexOf('\\') + 1); // Includes the \\;
                ViewerView viewerWindow = new ViewerView(img, folderPath);
                viewerWindow.Show();
            }

            ServiceManager.Resolve<ILoadingOverlayService>().Stop();
        }
        /// <summary>
        /// Copies the current ShowReference setting and raises its change so that bindings re-read
        /// it.
        /// </summary>
        public void SignalReferenceChanged()
        {
            showReference = ServiceManager.Resolve<ISettingsService>().Settings.AdvancedSettings.ShowReference;
            RaisePropertyChanged("ShowReference");
        }

        #endregion LastEdited/Viewed

        #endregion Methods

        #region ICommands

        public ICommand GoToLastEditedCommand
        {
            get
            {
                if (this._goToLastEditedCommand == null)
                {
                    // RelayCommand without a parameter; the lambda calls GoToLastEdited each time
                    // the command runs.
                    this._goToLastEditedCommand = new RelayCommand(() => GoToLastEdited());
                }
                return this._goToLastEditedCommand;
            }
        }
        public ICommand GoToLastViewedCommand
        {
            get
            {
                if (this._goToLastViewedCommand == null)
                {
                    this._goToLastViewedCommand = new RelayCommand(() => GoToLastViewed());
                }
                return this._goToLastViewedCommand;
            }
        }

        public ICommand OpenBrowserCommand
        {
            get
            {
                if (this._openBrowserCommand == null)
                {
                    // Wraps the delegate stored in the field at this moment. If Init has not run
                    // yet, the field has not been set by Init.
                    this._openBrowserCommand = new RelayCommand(this._openBrowserAction);
                }
                return this._openBrowserCommand;
            }
        }
        public ICommand OpenStereoImgCreationCommand
        {
            get
            {
                if (this._openStereoImgCreationCommand == null)
                {
                    this._openStereoImgCreationCommand = new RelayCommand(this._openStereoImgCreationAction);
                }
                return this._openStereoImgCreationCommand;
            }
        }
        public ICommand OpenSettingsCommand
        {
            get
            {
                if (this._openSettingsCommand == null)
                {
                    this._openSettingsCommand = new RelayCommand(this._openSettingsAction);
                }
                return this._openSettingsCommand;
            }
        }
        public ICommand OpenManualCommand
        {
            get
            {
                if (this._manualCommand == null)
                {
                    this._manualCommand = new RelayCommand(this._openManualAction);
                }
                return this._manualCommand;
            }
        }
        public ICommand OpenInfoCommand
        {
            get
            {
                if (this._openInfoCommand == null)
                {
                    this._openInfoCommand = new RelayCommand(this._openInfoAction);
                }
                return this._openInfoCommand;
            }
        }
        public ICommand OpenWebsiteCommand
        {
            get
            {
                if (this._openWebsiteCommand == null)
                {
                    this._openWebsiteCommand = new RelayCommand(this._openWebsiteAction);
                }
                return this._openWebsiteCommand;
            }
        }
        public ICommand OpenBugReportCommand
        {
            get
            {
                if (this._openBugReportCommand == null)
                {
                    this._openBugReportCommand = new RelayCommand(this._openBugReportAction);
                }
                return this._openBugReportCommand;
            }
        }
        public ICommand RemoveFromFavoriteFoldersCommand
        {
            get
            {
                if (this._removeFromFavoriteFoldersCommand == null)
                {
                    // Anything that is not a FavoriteFolder is ignored. A removal goes through the
                    // service, whose change event rebuilds the list, so the list is not edited
                    // here.
                    this._removeFromFavoriteFoldersCommand = new RelayCommand<object>((f) => { FavoriteFolder folder = f as FavoriteFolder; if (folder != null) { ServiceManager.Resolve<IContentService>().RemoveFavoriteFolder(folder.FullName); } });
                }
                return this._removeFromFavoriteFoldersCommand;
            }
        }
        public ICommand FavoriteFolderSelectedCommand
        {
            get
            {
                if (this._favoriteFolderSelectedCommand == null)
                {
                    // Runs the host's selection callback first, then rebuilds the list from the
                    // service.
                    this._favoriteFolderSelectedCommand = new RelayCommand(() => FavoriteFolderSelected());
                }
                return this._favoriteFolderSelectedCommand;
            }
        }

        public ICommand ShowOverviewReferenceCommand
        {
            get
            {
                if (this._showOverviewReferenceCommand == null)
                {
                    // Opens the reference at its menu section as a modal dialog.
                    this._showOverviewReferenceCommand = new RelayCommand(() => ShowOverviewReference());
                }
                return this._showOverviewReferenceCommand;
            }
        }

        #endregion ICommands

        #region ActionImplementationParts

        /// <summary>
        /// Opens the editor only when a last-edited path is set and the file still exists.
        /// Otherwise the alert text distinguishes between a path that was never set and a file that
        /// is gone.
        /// </summary>
        private void GoToLastEdited()
        {
            string path = this._contentService.GetLastEditedFilePath();
            if (!String.IsNullOrEmpty(path))
            {
                if (File.Exists(path))
                {
                    LoadEditor(path);
                    return;
                }
            }

            // Reached both when the path is empty and when the file is missing, so the emptiness
            // check is repeated to choose the message.
            string errorMessage = "";
            if (!String.IsNullOrEmpty(path))
            {
                errorMessage = Language.msgHomeLastEditedNotExist;
            }
            else
            {
                errorMessage = Language.msgHomeLastEditedNotSet;
            }
            ServiceManager.Resolve<IAlerterService>().ShowAlert(errorMessage, Language.titleHomeLastEditedError, MessageBoxButton.OK, true, MessageBoxImage.Warning);
        }
        /// <summary>
        /// Mirrors GoToLastEdited but opens the viewer and uses the last-viewed texts.
        /// </summary>
        private void GoToLastViewed()
        {
            string path = this._contentService.GetLastViewedFilePath();
            if (!String.IsNullOrEmpty(path))
            {
                if (File.Exists(path))
                {
                    LoadViewer(path);
                    return;
                }
            }

            // The same two cases as above decide between the "not exist" and "not set" viewer
            // messages.
            string errorMessage = "";
            if (!String.IsNullOrEmpty(path))
            {
                errorMessage = Language.msgHomeLastViewedNotExist;
            }
            else
            {
                errorMessage = Language.msgHomeLastViewedNotSet;
            }
            ServiceManager.Resolve<IAlerterService>().ShowAlert(errorMessage, Language.titleHomeLastViewedError, MessageBoxButton.OK, true, MessageBoxImage.Warning);
        }

        /// <summary>
        /// The rebuild runs after the callback returns, so it reflects any favorites change the
        /// callback made.
        /// </summary>
        private void FavoriteFolderSelected()
        {
            this._favoriteFolderSelectedAction();
            this.ResolveFavoriteFolders();
        }

        /// <summary>
        /// Blocks until the reference window closes.
        /// </summary>
        private void ShowOverviewReference()
        {
            ReferenceView reference = new ReferenceView(ReferenceSection.Menu, 0);
            reference.ShowDialog();
        }


        #endregion ActionImplementationParts
    }
}
