/*
 * Represents one file or folder entry in the browser list. The constructor splits the full path
 * into folder, name and extension, and flags image extensions it recognises. For those files it
 * reads the size and dates. For folders it asks the content service whether the folder is a
 * favorite. Thumbnails load lazily: reading LeftThumbnail or RightThumbnail starts a task on the
 * supplied scheduler, which fills the ThumbnailProvider cache through CreateThumbnailNAS if
 * needed, keeps the result in a weak reference and posts a change notification through the
 * synchronization context. The commands pass the item itself to view models taken from the service
 * locator.
 */
using GalaSoft.MvvmLight.Command;
using CommonServiceLocator;
using MPO_Editor.Model.Settings;
using MPO_Editor.Model.StereoImages;
using MPO_Editor.Model.IO;
using MPO_Editor.Services.Content;
using MPO_Editor.Services.ServiceManager;
using MPO_Editor.Services.Settings;
using MPO_Editor.ViewModels.Browser;
using MPO_Editor.ViewModels.Reference;
using MPO_Editor.ViewModels.StereoImageCreator;
using MPO_Editor.Views.Reference;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace MPO_Editor.Model.Browser
{
    /// <summary>
    /// Equality and hashing use FullName, while sorting uses NameToShow, so two items can sort as
    /// equal without being Equal.
    /// </summary>
    public class DisplayedItem : INotifyPropertyChanged, IComparable<DisplayedItem>
    {
        #region Fields

        /// <summary>
        /// Used only to post PropertyChanged notifications. RefreshThumbs and the thumbnail tasks
        /// call Post on it, so an item whose thumbnails are read needs a context passed in.
        /// </summary>
        private readonly SynchronizationContext synchroContext;
        /// <summary>
        /// Handed straight to Task.Factory.StartNew, which requires a scheduler, so an item whose
        /// thumbnails are read must be built with one.
        /// </summary>
        private readonly TaskScheduler taskScheduler;

        private bool itemIsDirectory;
        private bool itemIsKnown3DImage;
        /// <summary>
        /// Only set for directories. The property getter returns null for files whatever this
        /// holds.
        /// </summary>
        private bool? itemIsInFavoriteFolders;

        private string path;
        private string name;
        private string nameToShow;
        private string fullName;
        private string extension;
        private string extensionToShow;
        private string imageResolution;
        private string imageSize;

        private DateTime? lastModificationTime;
        private DateTime? createdTime;

        private ICommand displayedItemEditCommand;
        private ICommand displayedItemViewCommand;
        private ICommand displayedItemDeleteCommand;
        private ICommand displayedItemAddToFavoriteFoldersCommand;
        private ICommand displayedItemRemoveFromFavoriteFoldersCommand;
        private ICommand displayedItemSelectLeftCommand;
        private ICommand displayedItemSelectRightCommand;
        private ICommand displayedItemShowOverviewReferenceCommand;
        private ICommand displayedItemShowFavoriteFoldersReferenceCommand;

        private PropertyChangedEventHandler propertyChanged;

        /// <summary>
        /// Weak references let the garbage collector drop thumbnails of items scrolled out of view.
        /// Once a target is collected, the next read of LeftThumbnail or RightThumbnail schedules a
        /// reload.
        /// </summary>
        private WeakReference defaultLeftThumbnail = new WeakReference(null);
        private WeakReference defaultRightThumbnail = new WeakReference(null);

        /// <summary>
        /// The accessors add or remove a handler without a lock. Each pass combines the handler
        /// with the value last read and swaps it in only if the field still holds that value. If
        /// another thread changed it in between, the loop retries with the new value, so no handler
        /// is lost.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler handler = propertyChanged;
                PropertyChangedEventHandler assumed;
                do
                {
                    assumed = handler;
                    PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Combine(assumed, value);
                    handler = Interlocked.CompareExchange(ref propertyChanged, value2, assumed);
                }
                while ((object)handler != assumed);
            }
            remove
            {
                PropertyChangedEventHandler handler = propertyChanged;
                PropertyChangedEventHandler assumed;
                do
                {
                    assumed = handler;
                    PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Remove(assumed, value);
                    handler = Interlocked.CompareExchange(ref propertyChanged, value2, assumed);
                }
                while ((object)handler != assumed);
            }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Path, Name, NameToShow, Extension and ExtensionToShow stay null for a file that does not
        /// exist or whose path has no dot. Only recognised image files get size, dates and the
        /// "Loading..." resolution.
        /// </summary>
        public DisplayedItem(string fullName, bool itemIsDirectory, SynchronizationContext synchroContext = null, TaskScheduler taskScheduler = null)
        {
            this.synchroContext = synchroContext;
            this.taskScheduler = taskScheduler;
            FullName = fullName;
            ItemIsDirectory = itemIsDirectory;
            ItemIsKnown3DImage = false;

            // Since called when the user NavigateTo a new Path, if the item is a Directory, look if it is a Favorite Folder
            if (ItemIsDirectory)
            {
                // This lookup runs once per folder entry, each time the browser builds items for a
                // path.
                ItemIsInFavoriteFolders = ServiceManager.Resolve<IContentService>().IsItemInFavoriteFolders(FullName);
            }

            if (ItemIsDirectory)
            {
                // For "C:\Photos\Trip", Name becomes "Trip " with a trailing space and Path
                // becomes "C:\Photos". The space also ends up in NameToShow, which CompareTo sorts
                // on.
                Name = fullName.Substring(fullName.LastIndexOf("\\") + 1, fullName.Length - fullName.LastIndexOf("\\") - 1) + " ";
                NameToShow = Name;
                Path = fullName.Substring(0, fullName.LastIndexOf('\\'));
                Extension = "Folder";
                ExtensionToShow = Extension;
            }
            else
            {
                if (File.Exists(fullName))
                {
                    if (fullName.Contains('.'))
                    {
                        // Splits at the last dot of the whole path. For "C:\Pics\a.b.MPO" this
                        // gives Path "C:\Pics", Name "a.b", Extension "mpo" and ExtensionToShow
                        // "MPO".
                        int indexOfLastDot = fullName.LastIndexOf('.');
                        string[] split = { fullName.Substring(0, indexOfLastDot), fullName.Substring(indexOfLastDot + 1, fullName.Length - indexOfLastDot - 1) };

                        int indexOfSeparator = split[0].LastIndexOf('\\');

                        Path = split[0].Substring(0, indexOfSeparator);
                        Name = split[0].Substring(indexOfSeparator + 1, split[0].Length - indexOfSeparator - 1);
                        Extension = split[1].ToLower();

                        // The extension is already lower-cased, so "MPO" also matches; only these
                        // get metadata and thumbnails. A .jpg or .jpeg may hold a side-by-side pair
                        // (GenericIO.FileIsStereoscopicImage); the lists tell the pairs from single
                        // pictures with ItemContainsJustSingleJpeg.
                        if (Extension.Equals("mpo") || Extension.Equals("spo") || Extension.Equals("pns") || Extension.Equals("jps") || Extension.Equals("jpg") || Extension.Equals("jpeg"))
                        {
                            ItemIsKnown3DImage = true;

                            // Size and dates are read here, synchronously on the constructing
                            // thread, and only for the listed extensions.
                            GetMetadata(fullName);

                            // A placeholder until a thumbnail task replaces it with the resolution
                            // string stored alongside the cached thumbnail.
                            ImageResolution = "Loading...";
                        }

                        NameToShow = Name;
                        ExtensionToShow = Extension.ToUpper();
                    }
                }
            }
        }

        #endregion

        #region Public Properties

        public bool ItemIsDirectory
        {
            get { return itemIsDirectory; }
            private set { itemIsDirectory = value; }
        }

        public bool ItemIsKnown3DImage
        {
            get { return itemIsKnown3DImage; }
            private set { itemIsKnown3DImage = value; }
        }

        public bool ItemHasDefaultIcon
        {
            get { return !ItemIsDirectory || !ItemIsKnown3DImage; }
        }

        /// <summary>
        /// The setter raises PropertyChanged so a bound favorite marker updates when the folder is
        /// added or removed.
        /// </summary>
        public bool? ItemIsInFavoriteFolders
        {
            get { return ItemIsDirectory ? itemIsInFavoriteFolders : default(bool?); }
            set { itemIsInFavoriteFolders = value;
                OnPropertyChanged("ItemIsInFavoriteFolders"); }
        }

        public string Path
        {
            get { return path; }
            private set { path = value; }
        }

        public string Name
        {
            get { return name; }
            private set { name = value; }
        }

        public string NameToShow
        {
            get { return nameToShow; }
            private set { nameToShow = value; }
        }

        public string FullName
        {
            get { return fullName; }
            private set { fullName = value; }
        }

        public string Extension
        {
            get { return extension; }
            private set { extension = value; }
        }

        public string ExtensionToShow
        {
            get { return extensionToShow; }
            private set { extensionToShow = value; }
        }

        /// <summary>
        /// This setter is called from the thumbnail tasks as well as the constructor, so it raises
        /// PropertyChanged for the text to refresh once loading finishes.
        /// </summary>
        public string ImageResolution
        {
            get { return imageResolution; }
            private set { imageResolution = value;
                OnPropertyChanged("ImageResolution"); }
        }

        public string ImageSize
        {
            get { return imageSize; }
            private set { imageSize = value; }
        }

        public DateTime? LastModificationTime
        {
            get { return lastModificationTime; }
            private set { lastModificationTime = value; }
        }

        public DateTime? CreatedTime
        {
            get { return createdTime; }
            private set { createdTime = value; }
        }


        // Slight Hack: To allow Data Binding to happen in a Data Template of a ListBox listing these DisplayedItems
        public bool ShowReference
        {
            // Read live from the shared BrowserViewModel on every get. The item raises no change
            // notification for it, nor for the two properties built on it.
            get { return ServiceLocator.Current.GetInstance<BrowserViewModel>().ShowReference; }
        }

        public bool ShowFavoriteFoldersReference
        {
            get { return ShowReference && ItemIsDirectory; }
        }

        public bool ShowOverviewReference
        {
            get { return ShowReference && ItemIsKnown3DImage; }
        }

        /// <summary>
        /// When nothing is loaded, or the thumbnail has been collected, it returns
        /// DependencyProperty.UnsetValue, which WPF binding treats as no value so a fallback can
        /// apply.
        /// </summary>
        public object DefaultLeftThumbnail
        {
            get { return defaultLeftThumbnail.Target ?? DependencyProperty.UnsetValue; }
        }

        public object DefaultRightThumbnail
        {
            get { return defaultRightThumbnail.Target ?? DependencyProperty.UnsetValue; }
        }

        public object LeftThumbnail
        {
            get
            {
                // Every read made while the target is empty starts a new task, so several reads
                // before the first task finishes each run the load.
                if (defaultLeftThumbnail.Target == null && ItemIsKnown3DImage)
                {
                    Task.Factory.StartNew(CreateLeftThumbAsync, CancellationToken.None, TaskCreationOptions.PreferFairness, taskScheduler);
                }
                // On a first read this returns null. The thumbnail appears when the task posts a
                // LeftThumbnail change and the binding reads again, now finding a target and
                // scheduling nothing.
                return defaultLeftThumbnail.Target;
            }
        }

        public object RightThumbnail
        {
            get
            {
                if (defaultRightThumbnail.Target == null && ItemIsKnown3DImage)
                {
                    Task.Factory.StartNew(CreateRightThumbAsync, CancellationToken.None, TaskCreationOptions.PreferFairness, taskScheduler);
                }
                return defaultRightThumbnail.Target;
            }
        }

        /// <summary>
        /// Posts change notifications for both sides on the synchronization context so bindings
        /// re-read them. A side whose weak target was collected then starts a reload through the
        /// getter. The state argument is not used by the callbacks.
        /// </summary>
        public void RefreshThumbs()
        {
            synchroContext.Post(state => {
                OnPropertyChanged("LeftThumbnail");},
            defaultLeftThumbnail.Target);
            synchroContext.Post(state => {
                OnPropertyChanged("RightThumbnail");},
            defaultRightThumbnail.Target);
        }

        /// <summary>
        /// Each command is created on first access and then reused for the item's lifetime. It
        /// forwards this item as the parameter of the matching BrowserViewModel command.
        /// </summary>
        public ICommand EditCommand
        {
            get
            {
                if (displayedItemEditCommand == null)
                {
                    displayedItemEditCommand = new RelayCommand(
                        () => ServiceLocator.Current.GetInstance<BrowserViewModel>().EditCommand.Execute(this)
                        );
                }
                return displayedItemEditCommand;
            }
        }

        public ICommand ViewCommand
        {
            get
            {
                if (displayedItemViewCommand == null)
                {
                    displayedItemViewCommand = new RelayCommand(
                        () => ServiceLocator.Current.GetInstance<BrowserViewModel>().ViewCommand.Execute(this)
                        );
                }
                return displayedItemViewCommand;
            }
        }

        public ICommand DeleteCommand
        {
            get
            {
                if (displayedItemDeleteCommand == null)
                {
                    displayedItemDeleteCommand = new RelayCommand(
                        () => ServiceLocator.Current.GetInstance<BrowserViewModel>().DeleteCommand.Execute(this)
                        );
                }
                return displayedItemDeleteCommand;
            }
        }

        public ICommand AddToFavoriteFoldersCommand
        {
            get
            {
                if (displayedItemAddToFavoriteFoldersCommand == null)
                {
                    displayedItemAddToFavoriteFoldersCommand =
                        new RelayCommand(() => ServiceLocator.Current.GetInstance<BrowserViewModel>().AddToFavoriteFoldersCommand.Execute(this));
                }
                return displayedItemAddToFavoriteFoldersCommand;
            }
        }

        public ICommand RemoveFromFavoriteFoldersCommand
        {
            get
            {
                if (displayedItemRemoveFromFavoriteFoldersCommand == null)
                {
                    displayedItemRemoveFromFavoriteFoldersCommand =
                        new RelayCommand(() => ServiceLocator.Current.GetInstance<BrowserViewModel>().RemoveFromFavoriteFoldersCommand.Execute(this));
                }
                return displayedItemRemoveFromFavoriteFoldersCommand;
            }
        }

        /// <summary>
        /// These two forward to the StereoImageCreatorViewModel instead of the browser, passing
        /// this item as the chosen left or right source.
        /// </summary>
        public ICommand SelectLeftCommand
        {
            get
            {
                if (displayedItemSelectLeftCommand == null)
                {
                    displayedItemSelectLeftCommand = new RelayCommand(
                        () => ServiceLocator.Current.GetInstance<StereoImageCreatorViewModel>().SelectLeftCommand.Execute(this)
                        );
                }
                return displayedItemSelectLeftCommand;
            }
        }

        public ICommand SelectRightCommand
        {
            get
            {
                if (displayedItemSelectRightCommand == null)
                {
                    displayedItemSelectRightCommand = new RelayCommand(
                        () => ServiceLocator.Current.GetInstance<StereoImageCreatorViewModel>().SelectRightCommand.Execute(this)
                        );
                }
                return displayedItemSelectRightCommand;
            }
        }

        public ICommand ShowOverviewReferenceCommand
        {
            get
            {
                if (displayedItemShowOverviewReferenceCommand == null)
                {
                    displayedItemShowOverviewReferenceCommand = new RelayCommand(
                        () => { ReferenceView referenceView = new ReferenceView(ReferenceSection.Browser, 0);
                            referenceView.ShowDialog(); });
                }
                return displayedItemShowOverviewReferenceCommand;
            }
        }

        public ICommand ShowFavoriteFoldersReferenceCommand
        {
            get
            {
                if (displayedItemShowFavoriteFoldersReferenceCommand == null)
                {
                    displayedItemShowFavoriteFoldersReferenceCommand = new RelayCommand(
                        () => { ReferenceView referenceView = new ReferenceView(ReferenceSection.Browser, 1);
                            referenceView.ShowDialog(); });
                }
                return displayedItemShowFavoriteFoldersReferenceCommand;
            }
        }

        #endregion

        #region Private Methods


        private void GetMetadata(string fileName)
        {
            FileInfo fileInfo = new FileInfo(fileName);
            GetFileMetadata(fileInfo);
            GetDateMetadata(fileInfo);
        }

        private void GetDateMetadata(FileInfo fileInfo)
        {
            CreatedTime = fileInfo.CreationTime;
            LastModificationTime = fileInfo.LastWriteTime;
        }

        /// <summary>
        /// Uses decimal units and up to two decimals with trailing zeros dropped. For example,
        /// 532,000 bytes gives "532 KB", 1,250,000 bytes gives "1.25 MB", 2,000,000 gives "2 MB"
        /// and 512 bytes gives "0.51 KB".
        /// </summary>
        private void GetFileMetadata(FileInfo fileInfo)
        {
            double length = fileInfo.Length;

            // Round to KB
            if (length < 1000000)
            {
                length = length / 1000;
                ImageSize = string.Format("{0:0.##} " + "KB", length);
                return;
            }

            //Round to MB
            length = length / 1000000;
            ImageSize = string.Format("{0:0.##} " + "MB", length);
            return;
        }

        /// <summary>
        /// Decodes only the first frame's dimensions and returns true when the width is less than
        /// 21/9 of the height. For 4000x2000, 2000 × 2.333 ≈ 4667 &gt; 4000, so it counts as a
        /// single picture. For 6000x2000, 6000 exceeds 4667, so it is treated as wide enough to
        /// hold a pair.
        /// </summary>
        public static bool ItemContainsJustSingleJpeg(string fullName)
        {
            BitmapDecoder decoder = BitmapDecoder.Create(new Uri(fullName), BitmapCreateOptions.None, BitmapCacheOption.None);
            BitmapFrame frame = decoder.Frames[0];

            if (frame.PixelWidth < frame.PixelHeight * (21d / 9d))
                return true;
            return false;
        }

        /// <summary>
        /// Compares display names with the invariant culture, so folder names, with their trailing
        /// space, sort by the same rule as file names.
        /// </summary>
        public int CompareTo(DisplayedItem other)
        {
            return string.Compare(NameToShow, other.NameToShow, StringComparison.InvariantCulture);
        }

        /// <summary>
        /// Two items are equal when their FullName strings match exactly. string.Equals is ordinal
        /// and case-sensitive, so paths differing only in letter case are different items.
        /// </summary>
        public override bool Equals(object obj)
        {
            if ((obj as DisplayedItem) != null)
                if (obj as DisplayedItem != null && (obj as DisplayedItem).FullName.Equals(FullName))
                    return true;

            return false;
        }

        /// <summary>
        /// Hashes the same FullName that Equals compares, which keeps items usable as dictionary or
        /// set keys.
        /// </summary>
        public override int GetHashCode()
        {
            return FullName != null ? FullName.GetHashCode() : 0;
        }

        #endregion
        #region OnPropertyChanged Method

        private void OnPropertyChanged(string info)
        {
            // Copying the delegate to a local first means a handler removed on another thread
            // between the null check and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = propertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(info));
        }

        #endregion

        /// <summary>
        /// Runs on the thumbnail task's thread, not the UI thread. It loads the full stereo image,
        /// scales one side and stores the result in the ThumbnailProvider cache. The context
        /// parameter is not read.
        /// </summary>
        public void CreateThumbnailNAS(bool leftOne, SynchronizationContext context)
        {
            StereoImage stereoImage = GenericIO.LoadStereoImage(FullName, false);

            // In some cases the thumbnail is still loading (not loaded) when the user closes
            // the context menu... To prevent random exceptions we have to check for nulls here...
            if (stereoImage != null)
            {
                // Freezing makes the bitmaps usable from threads other than the one that created
                // them, which this background code and the later UI binding need.
                stereoImage.LeftImage.Freeze();
                stereoImage.RightImage.Freeze();

                // Get thumbnail size before saving to disk
                double thumbnailScaleRatio = 0.10;
                // Any enum value not matched below keeps the 0.10 default. With LARGE, a 4000x3000
                // side becomes an 800x600 thumbnail.
                ThumbnailSize selectedSize = ServiceManager.Resolve<ISettingsService>().Settings.AdvancedSettings.ThumbnailSize;

                switch (selectedSize)
                {
                    case ThumbnailSize.LARGE:
                        thumbnailScaleRatio = 0.20;
                        break;
                    case ThumbnailSize.MEDIUM:
                        thumbnailScaleRatio = 0.10;
                        break;
                    case ThumbnailSize.SMALL:
                        thumbnailScaleRatio = 0.05;
                        break;
                }

                string imageResolution = "";

                TransformedBitmap thumbImage;
                if (leftOne)
                {
                    thumbImage = new TransformedBitmap(stereoImage.LeftImage,
                                            new System.Windows.Media.ScaleTransform(thumbnailScaleRatio, thumbnailScaleRatio));
                    // The string records the full-size dimensions and bit depth, for example
                    // "4000x3000x24bpp", and becomes ImageResolution when the thumbnail is read
                    // back.
                    imageResolution = stereoImage.LeftImage.PixelWidth + "x" + stereoImage.LeftImage.PixelHeight + "x" + stereoImage.LeftImage.Format.BitsPerPixel + "bpp";
                }
                else
                {
                    thumbImage = new TransformedBitmap(stereoImage.RightImage,
                                            new System.Windows.Media.ScaleTransform(thumbnailScaleRatio, thumbnailScaleRatio));
                    imageResolution = stereoImage.RightImage.PixelWidth + "x" + stereoImage.RightImage.PixelHeight + "x" + stereoImage.RightImage.Format.BitsPerPixel + "bpp";
                }

                thumbImage.Source = null;
                thumbImage.Freeze();

                // Get the fileName of the image
                string imageName = FullName.Split('\\').Last();
                // The cache is keyed by the bare file name without its folder, plus the side flag.
                ThumbnailProvider.Instance.StoreThumbnail(new ThumbnailWrapper(thumbImage, imageResolution, imageName, leftOne));
            }
        }

        /// <summary>
        /// Runs on the scheduler passed to the constructor. It checks the cache and creates the
        /// left thumbnail if it is absent. If the cache still returns nothing, for example because
        /// the image failed to load, no target is set and ImageResolution keeps its "Loading..."
        /// text.
        /// </summary>
        void CreateLeftThumbAsync()
        {
                // Get the fileName of the image
                string imageName = FullName.Split('\\').Last();

                // Read one of the thumbnails from the cache (to speed up the browser)
                if (!ThumbnailProvider.Instance.ThumbnailIsAlreadyStored(imageName, true ))
                {
                    // If the thumbnail is not available, create it...
                    CreateThumbnailNAS(true, synchroContext);
                }
                    
                // Make sure, an actual thumbnail is available now
                ThumbnailWrapper thumbnailWrapper = ThumbnailProvider.Instance.GetThumbnail(imageName, true);

                if (thumbnailWrapper != null)
                {
                    // Left and right tasks both write this property from their own threads, and
                    // the last one to finish sets the shown value.
                    ImageResolution = thumbnailWrapper.OriginalImageInfo;
                    defaultLeftThumbnail.Target = thumbnailWrapper.Thumbnail;
                    // The notification is posted to the synchronization context rather than raised
                    // here, so bound UI code handles it on the context's thread. The target passed
                    // as state is not used by the callback.
                    synchroContext.Post(state =>
                    {
                        OnPropertyChanged("LeftThumbnail");
                    },
                    defaultLeftThumbnail.Target);
                }
        }

        /// <summary>
        /// Mirrors CreateLeftThumbAsync for the right image. It uses the false side flag for both
        /// the cache lookup and creation, and raises RightThumbnail.
        /// </summary>
        void CreateRightThumbAsync()
        {
                // Get the fileName of the image
                string imageName = FullName.Split('\\').Last();

                // Read one of the thumbnails from the cache (to speed up the browser)
                if (!ThumbnailProvider.Instance.ThumbnailIsAlreadyStored(imageName, false))
                {
                    // If the thumbnail is not available, create it...
                    CreateThumbnailNAS(false, synchroContext);
                }

                // Make sure, an actual thumbnail is available now
                ThumbnailWrapper thumbnailWrapper = ThumbnailProvider.Instance.GetThumbnail(imageName, false);

                if (thumbnailWrapper != null)
                {
                    // Overwrites any resolution set by the left task with the right image's
                    // dimensions from its cached wrapper.
                    ImageResolution = thumbnailWrapper.OriginalImageInfo;
                    defaultRightThumbnail.Target = thumbnailWrapper.Thumbnail;
                    synchroContext.Post(state =>
                    {
                        OnPropertyChanged("RightThumbnail");
                    },
                    defaultRightThumbnail.Target);
                }
        }
    }
}
