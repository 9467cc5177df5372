using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;

using MPO_Editor.Model.Browser;
using MPO_Editor.Model.Content;
using MPO_Editor.Model.IO;
using MPO_Editor.Model.StereoImages;
using MPO_Editor.Services.Alerter;
using MPO_Editor.Services.Content;
using MPO_Editor.Services.Loading;
using MPO_Editor.Services.ServiceManager;
using MPO_Editor.Services.Settings;
using MPO_Editor.Views.Editor;
using MPO_Editor.Views.Viewer;
using MPO_Editor.Resources.Language;

namespace MPO_Editor.ViewModels.Browser
{
    /// <summary>
    /// Lists one folder at a time: its visible sub-folders and its known stereo pictures. Folder
    /// paths end with a backslash, because the thumbnail store and the editor join file names to
    /// them directly. The view fills its two columns itself; this view model hands it the items
    /// through ItemsChanged and the callbacks given to Init.
    /// </summary>
    public class BrowserViewModel : BaseViewModel
    {
        #region Variables

        private readonly Stack<string> _previousPaths = new Stack<string>();

        private Func<object, DisplayedItem> _getCurrentBtnPressed;
        private Action<EventArgs> _keyDownAction;
        private Action<EventArgs> _mouseClickAction;
        private Action<DisplayedItem> _removeItemFromColumns;
        private Action<DisplayedItem> _addNewItemToColumns;
        private Action<DisplayedItem> _updateRightColumnItems;
        private bool _noStartPath;

        private CancellationTokenSource _loading;
        // The folder whose listing the view shows; null until the first listing arrives.
        private string _shownPath;
        private string _currentPath;
        private string _selectedDrive;
        private bool _contentIsLoading;

        private ICommand _keyDownCommand;
        private ICommand _mouseClickCommand;
        private ICommand _analyzeItemCommand;
        private ICommand _editCommand;
        private ICommand _viewCommand;
        private ICommand _deleteCommand;
        private ICommand _addToFavoriteFoldersCommand;
        private ICommand _removeFromFavoriteFoldersCommand;
        private ICommand _backCommand;
        private ICommand _refreshCommand;
        private ICommand _toUpperLevelCommand;
        private ICommand _addAllToFavoriteFoldersCommand;
        private ICommand _removeAllFromFavoriteFoldersCommand;

        #endregion Variables

        #region Constructor

        public BrowserViewModel()
        {
            ItemsToShow = new List<DisplayedItem>();
            LocalDrives = new List<string>(Environment.GetLogicalDrives());
        }

        #endregion Constructor

        public event EventHandler ItemsChanged;

        #region Bindings

        public List<DisplayedItem> ItemsToShow { get; private set; }

        public List<string> LocalDrives { get; private set; }

        public string CurrentPath
        {
            get { return this._currentPath; }
            set
            {
                if (this._currentPath != value)
                {
                    this._currentPath = value;
                    RaisePropertyChanged("CurrentPath");
                }
            }
        }

        /// <summary>
        /// Choosing a drive lists its root.
        /// </summary>
        public string SelectedDrive
        {
            get { return this._selectedDrive; }
            set
            {
                if (this._selectedDrive != value)
                {
                    this._selectedDrive = value;
                    RaisePropertyChanged("SelectedDrive");
                    if (value != null)
                    {
                        Navigate(value);
                    }
                }
            }
        }

        /// <summary>
        /// True while a listing or a picture is loading; clicks on items wait for it. The editor and
        /// the viewer clear it once they have taken over, the home window once the browser closed.
        /// </summary>
        public bool ContentIsLoading
        {
            get { return this._contentIsLoading; }
            set
            {
                if (this._contentIsLoading != value)
                {
                    this._contentIsLoading = value;
                    RaisePropertyChanged("ContentIsLoading");
                }
            }
        }

        #endregion Bindings

        #region Init

        public void Init(Func<object, DisplayedItem> getCurrentBtnPressed, Action<EventArgs> keyDownAction, Action<EventArgs> mouseClickAction, Action<DisplayedItem> removeItemFromColumns, Action<DisplayedItem> addNewItemToColumns, Action<DisplayedItem> updateRightColumnItems, Func<MouseEventArgs, Point> getCursorPositionFunc, Action<Point> mouseMoveAction, bool noStartPath)
        {
            this._getCurrentBtnPressed = getCurrentBtnPressed;
            this._keyDownAction = keyDownAction;
            this._mouseClickAction = mouseClickAction;
            this._removeItemFromColumns = removeItemFromColumns;
            this._addNewItemToColumns = addNewItemToColumns;
            this._updateRightColumnItems = updateRightColumnItems;
            this._noStartPath = noStartPath;

            // A new window starts a new listing, even of the folder shown last time.
            this._shownPath = null;
            this._previousPaths.Clear();

            InitBaseViewModel(getCursorPositionFunc, mouseMoveAction);
        }

        #endregion Init

        #region Methods

        /// <summary>
        /// Lists the folder, or, for the folder already shown, brings the columns up to date with
        /// what the editor and the viewer added, changed or removed there. With no start path the
        /// user's pictures folder is listed.
        /// </summary>
        public void ResolvePath(string path)
        {
            if (this._noStartPath && string.IsNullOrEmpty(path))
            {
                path = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            }

            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            if (!path.EndsWith("\\"))
            {
                path += "\\";
            }

            if (path.Equals(this._shownPath))
            {
                ApplyAdjustedContent();
                return;
            }

            LoadFolder(path);
        }

        /// <summary>
        /// Stops a listing that has not arrived yet; its items are never shown.
        /// </summary>
        public void AbortLoading()
        {
            if (this._loading != null)
            {
                this._loading.Cancel();
                this._loading = null;
            }
            ContentIsLoading = false;
        }

        /// <summary>
        /// The visible sub-folders and the known stereo pictures of the folder. Items get the
        /// context and scheduler their thumbnails are made on.
        /// </summary>
        public static List<DisplayedItem> ListFolder(string path, SynchronizationContext context, TaskScheduler scheduler)
        {
            var items = new List<DisplayedItem>();

            foreach (string directory in Directory.GetDirectories(path))
            {
                // Hidden folders are not listed.
                if ((new DirectoryInfo(directory).Attributes & FileAttributes.Hidden) != FileAttributes.Hidden)
                {
                    items.Add(new DisplayedItem(directory, true, context, scheduler));
                }
            }

            foreach (string file in Directory.GetFiles(path))
            {
                DisplayedItem item = new DisplayedItem(file, false, context, scheduler);
                if (!item.ItemIsKnown3DImage)
                {
                    continue;
                }
                // A .jpg or .jpeg is listed when it holds a side-by-side pair, as in the save dialog.
                if ((item.Extension.Equals("jpg") || item.Extension.Equals("jpeg")) && DisplayedItem.ItemContainsJustSingleJpeg(item.FullName))
                {
                    continue;
                }
                items.Add(item);
            }

            return items;
        }

        private void Navigate(string path)
        {
            if (!path.EndsWith("\\"))
            {
                path += "\\";
            }

            if (this._shownPath != null && !path.Equals(this._shownPath))
            {
                this._previousPaths.Push(this._shownPath);
            }

            LoadFolder(path);
        }

        /// <summary>
        /// Lists the folder in the background. The listing arrives on the calling (UI) thread,
        /// which then raises ItemsChanged; a folder that can't be read keeps the listing shown.
        /// </summary>
        private void LoadFolder(string path)
        {
            AbortLoading();

            ContentIsLoading = true;
            CancellationTokenSource loading = new CancellationTokenSource();
            this._loading = loading;
            SynchronizationContext context = SynchronizationContext.Current;

            Task.Run(() =>
            {
                // The store must be ready before the first thumbnail is asked for.
                ThumbnailProvider.Instance.InitializeThumbnailsDB(path);
                return ListFolder(path, context, TaskScheduler.Default);
            }).ContinueWith(listing =>
            {
                if (loading.IsCancellationRequested)
                {
                    return;
                }

                this._loading = null;
                ContentIsLoading = false;

                if (listing.IsFaulted)
                {
                    return;
                }

                this._shownPath = path;
                CurrentPath = path;
                ItemsToShow = listing.Result;

                ServiceManager.Resolve<IContentService>().UpdateLastVisitedFolder(path);
                // The editor and the viewer record what they change in this folder.
                AdjustedContentProvider.Instance.ChangeCurrentFolder(path);
                AdjustedContentProvider.Instance.ClearAllValues();

                ItemsChanged?.Invoke(this, EventArgs.Empty);
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Pictures of the shown folder that were saved anew appear, deleted ones go, and changed
        /// ones get new thumbnails.
        /// </summary>
        private void ApplyAdjustedContent()
        {
            AdjustedContentProvider adjusted = AdjustedContentProvider.Instance;

            foreach (string file in adjusted.ListAllModifiedItems().Where(IsInShownFolder))
            {
                ThumbnailProvider.Instance.RemoveThumbnail(file);
                int index = ItemsToShow.FindIndex(i => i.FullName.Equals(file));
                if (index != -1 && File.Exists(file))
                {
                    // A new item, equal to the old one by name, holds no thumbnail yet, so the
                    // changed picture is read again.
                    ItemsToShow[index] = new DisplayedItem(file, false, SynchronizationContext.Current, TaskScheduler.Default);
                    this._updateRightColumnItems(ItemsToShow[index]);
                }
            }

            foreach (string file in adjusted.ListAllRemovedItems().Where(IsInShownFolder))
            {
                ThumbnailProvider.Instance.RemoveThumbnail(file);
                DisplayedItem item = ItemsToShow.FirstOrDefault(i => i.FullName.Equals(file));
                if (item != null)
                {
                    ItemsToShow.Remove(item);
                    this._removeItemFromColumns(item);
                }
            }

            foreach (string file in adjusted.ListAllAddedItems().Where(IsInShownFolder))
            {
                if (File.Exists(file) && !ItemsToShow.Any(i => i.FullName.Equals(file)))
                {
                    DisplayedItem item = new DisplayedItem(file, false, SynchronizationContext.Current, TaskScheduler.Default);
                    if (item.ItemIsKnown3DImage)
                    {
                        ItemsToShow.Add(item);
                        this._addNewItemToColumns(item);
                    }
                }
            }

            // As after an edit from the home window, the store is compacted once 20 or more
            // pictures changed.
            if (adjusted.ListAllModifiedItems().Count() >= 20)
            {
                ThumbnailProvider.Instance.RewriteLocalDB();
            }

            adjusted.ClearAllValues();
        }

        private bool IsInShownFolder(string file)
        {
            return file.Remove(file.LastIndexOf('\\') + 1).Equals(this._shownPath);
        }

        private void LoadEditor(DisplayedItem item)
        {
            ContentIsLoading = true;
            ServiceManager.Resolve<ILoadingOverlayService>().Start(Language.msgLoading, false);

            StereoImage img = GenericIO.LoadStereoImage(item.FullName, false);
            if (img != null)
            {
                // Backup images for UNDO
                GenericIO.BackupData(img, this._shownPath);

                AdjustedContentProvider.Instance.ChangeCurrentFolder(this._shownPath);
                EditorView editorWindow = new EditorView(img, this._shownPath);
                ServiceManager.Resolve<ILoadingOverlayService>().Stop();
                // What the editor saved or deleted reaches the columns when this window is
                // activated again (ResolvePath).
                editorWindow.ShowDialog();
            }
            else
            {
                ServiceManager.Resolve<ILoadingOverlayService>().Stop();
            }
            ContentIsLoading = false;
        }

        private void LoadViewer(DisplayedItem item)
        {
            ContentIsLoading = true;
            ServiceManager.Resolve<ILoadingOverlayService>().Start(Language.msgLoading, false);

            StereoImage img = GenericIO.LoadStereoImage(item.FullName, false);
            if (img != null)
            {
                ViewerView viewerWindow = new ViewerView(img, this._shownPath);
                viewerWindow.Show();
            }
            else
            {
                ContentIsLoading = false;
            }

            ServiceManager.Resolve<ILoadingOverlayService>().Stop();
        }

        private void Delete(DisplayedItem item)
        {
            MessageBoxResult value = MessageBoxResult.Yes;
            if (ServiceManager.Resolve<ISettingsService>().Settings.AdvancedSettings.ConfirmDeletion)
            {
                value = ServiceManager.Resolve<IAlerterService>().ShowAlert(string.Format(Properties.Resources.DeleteImageAlert_Text, item.FullName), Properties.Resources.DeleteImage_Caption, MessageBoxButton.YesNo);
            }

            if (value == MessageBoxResult.Yes && File.Exists(item.FullName))
            {
                File.Delete(item.FullName);
                ThumbnailProvider.Instance.RemoveThumbnail(item.FullName);
                ItemsToShow.Remove(item);
                this._removeItemFromColumns(item);
            }
        }

        private void SetFavorite(DisplayedItem item, bool favorite)
        {
            if (item == null || !item.ItemIsDirectory)
            {
                return;
            }

            if (favorite)
            {
                ServiceManager.Resolve<IContentService>().AddFavoriteFolder(item.FullName);
            }
            else
            {
                ServiceManager.Resolve<IContentService>().RemoveFavoriteFolder(item.FullName);
            }

            // The item template shows the add or the remove button by this flag.
            item.ItemIsInFavoriteFolders = favorite;
        }

        #endregion Methods

        #region ICommands

        /// <summary>
        /// The window's key presses; the view closes on Escape.
        /// </summary>
        public ICommand KeyDownCommand
        {
            get { return this._keyDownCommand ?? (this._keyDownCommand = new RelayCommand<EventArgs>(e => this._keyDownAction(e))); }
        }

        /// <summary>
        /// A click on either column; the view mirrors the selection and calls AnalyzeItemCommand.
        /// </summary>
        public ICommand MouseClickCommand
        {
            get { return this._mouseClickCommand ?? (this._mouseClickCommand = new RelayCommand<EventArgs>(e => this._mouseClickAction(e))); }
        }

        /// <summary>
        /// The parameter is the clicked list: a selected folder is entered, a selected picture
        /// just stays selected.
        /// </summary>
        public ICommand AnalyzeItemCommand
        {
            get
            {
                return this._analyzeItemCommand ?? (this._analyzeItemCommand = new RelayCommand<object>(list =>
                {
                    DisplayedItem item = this._getCurrentBtnPressed(list);
                    if (item != null && item.ItemIsDirectory && !ContentIsLoading)
                    {
                        Navigate(item.FullName);
                    }
                }));
            }
        }

        public ICommand EditCommand
        {
            get
            {
                return this._editCommand ?? (this._editCommand = new RelayCommand<object>(obj =>
                {
                    DisplayedItem item = obj as DisplayedItem;
                    if (item != null && item.ItemIsKnown3DImage && !ContentIsLoading)
                    {
                        LoadEditor(item);
                    }
                }));
            }
        }

        public ICommand ViewCommand
        {
            get
            {
                return this._viewCommand ?? (this._viewCommand = new RelayCommand<object>(obj =>
                {
                    DisplayedItem item = obj as DisplayedItem;
                    if (item != null && item.ItemIsKnown3DImage && !ContentIsLoading)
                    {
                        LoadViewer(item);
                    }
                }));
            }
        }

        public ICommand DeleteCommand
        {
            get
            {
                return this._deleteCommand ?? (this._deleteCommand = new RelayCommand<object>(obj =>
                {
                    DisplayedItem item = obj as DisplayedItem;
                    if (item != null && item.ItemIsKnown3DImage)
                    {
                        Delete(item);
                    }
                }));
            }
        }

        public ICommand AddToFavoriteFoldersCommand
        {
            get { return this._addToFavoriteFoldersCommand ?? (this._addToFavoriteFoldersCommand = new RelayCommand<object>(obj => SetFavorite(obj as DisplayedItem, true))); }
        }

        public ICommand RemoveFromFavoriteFoldersCommand
        {
            get { return this._removeFromFavoriteFoldersCommand ?? (this._removeFromFavoriteFoldersCommand = new RelayCommand<object>(obj => SetFavorite(obj as DisplayedItem, false))); }
        }

        /// <summary>
        /// Returns to the folder listed before this one.
        /// </summary>
        public ICommand BackCommand
        {
            get
            {
                return this._backCommand ?? (this._backCommand = new RelayCommand(() =>
                {
                    if (this._previousPaths.Count > 0)
                    {
                        LoadFolder(this._previousPaths.Pop());
                    }
                }));
            }
        }

        /// <summary>
        /// Lists the shown folder again from the disk.
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                return this._refreshCommand ?? (this._refreshCommand = new RelayCommand(() =>
                {
                    if (this._shownPath != null)
                    {
                        LoadFolder(this._shownPath);
                    }
                }));
            }
        }

        /// <summary>
        /// "C:\pics\trip\" goes to "C:\pics\"; a drive root such as "C:\" stays.
        /// </summary>
        public ICommand ToUpperLevelCommand
        {
            get
            {
                return this._toUpperLevelCommand ?? (this._toUpperLevelCommand = new RelayCommand(() =>
                {
                    if (this._shownPath != null && this._shownPath.Length > 3)
                    {
                        string parent = this._shownPath.Remove(this._shownPath.Length - 1);
                        Navigate(parent.Remove(parent.LastIndexOf('\\') + 1));
                    }
                }));
            }
        }

        /// <summary>
        /// Every folder listed becomes a favourite folder.
        /// </summary>
        public ICommand AddAllToFavoriteFoldersCommand
        {
            get
            {
                return this._addAllToFavoriteFoldersCommand ?? (this._addAllToFavoriteFoldersCommand = new RelayCommand(() =>
                {
                    foreach (DisplayedItem item in ItemsToShow.ToList())
                    {
                        SetFavorite(item, true);
                    }
                }));
            }
        }

        /// <summary>
        /// No folder listed stays a favourite folder.
        /// </summary>
        public ICommand RemoveAllFromFavoriteFoldersCommand
        {
            get
            {
                return this._removeAllFromFavoriteFoldersCommand ?? (this._removeAllFromFavoriteFoldersCommand = new RelayCommand(() =>
                {
                    foreach (DisplayedItem item in ItemsToShow.ToList())
                    {
                        SetFavorite(item, false);
                    }
                }));
            }
        }

        #endregion ICommands
    }
}
