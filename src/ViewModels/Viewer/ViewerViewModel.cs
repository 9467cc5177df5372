/*
 * Runs a viewer for stereo images. It keeps a current image and a prefetched next image inside a
 * folder path, and moves between them through GenericIO. When boundless navigation is on, it can
 * cross into another directory, and each result goes to an ICachedImageView. Init must run after
 * construction and before any command, because navigation reads _imagePath, _currentImage and
 * _imageView. Delete, the editor and the slideshow all reuse ShowNextImage, ShowPreviousImage or
 * ReloadCurrentImage, so a change to those methods affects every command. Closing stores the last
 * viewed path and unregisters auto-hide before the view closes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using CommonServiceLocator;
using MPO_Editor.Model.Content;
using MPO_Editor.Model.IO;
using MPO_Editor.Model.StereoImages;
using MPO_Editor.Services.Alerter;
using MPO_Editor.Services.AutoHide;
using MPO_Editor.Services.Content;
using MPO_Editor.Services.Loading;
using MPO_Editor.Services.Notification;
using MPO_Editor.Services.ServiceManager;
using MPO_Editor.Services.Settings;
using MPO_Editor.Utils.UserControls.Interfaces;
using MPO_Editor.ViewModels.Browser;
using MPO_Editor.ViewModels.Reference;
using MPO_Editor.Views.Editor;
using MPO_Editor.Views.Reference;
using MPO_Editor.Views.Viewer;

namespace MPO_Editor.ViewModels.Viewer
{
    /// <summary>
    /// The constructor only prepares the timer; the image, folder path, view and scroll handler
    /// arrive later through Init, and the same instance can be initialised again with another
    /// image.
    /// </summary>
    public class ViewerViewModel : BaseViewModel
    {
        #region Backing Fields
        /// <summary>
        /// Scroll handler supplied by Init; ScrollCommand forwards its EventArgs to it unchanged.
        /// </summary>
        private Action<EventArgs> _actionScroll;
        /// <summary>
        /// Target for every display update: forward moves and reloads call ShowImage with the
        /// current and next image, while backward moves and position fallbacks call
        /// ShowPreviousImage with the current one only.
        /// </summary>
        private ICachedImageView _imageView;

        /// <summary>
        /// Folder used for all neighbour lookups. After a directory switch it is cut after the last
        /// backslash, so "C:\a\b\img.mpo" gives "C:\a\b\" with the separator kept.
        /// </summary>
        private string _imagePath;
        /// <summary>
        /// AutoReset makes the timer fire on every interval until it is disabled, rather than only
        /// once.
        /// </summary>
        private readonly Timer _slideShowTimer;
        private StereoImage _currentImage;
        /// <summary>
        /// Prefetched image after the current one, handed to the view together with it.
        /// </summary>
        private StereoImage _nextImage;

        private string _currentImgName;
        private string _currentImgPosition;

        private ICommand _showNextImageCommand;
        private ICommand _showPreviousImageCommand;
        private ICommand _deleteCommand;
        private ICommand _closeCommand;
        private ICommand _scrollCommand;
        private ICommand _enterEditorCommand;
        private ICommand _enterExamineCommand;
        private ICommand _showNextSlideCommand;
        private ICommand _showOverviewReferenceCommand;
        #endregion

        #region Properties
        /// <summary>
        /// Reads the timer state directly, so no change notification is raised when the slideshow
        /// starts or stops.
        /// </summary>
        public bool SlideShowIsRunning
        {
            get { return _slideShowTimer.Enabled; }
        }

        public StereoImage CurrentImage
        {
            get { return _currentImage; }
            // The value must not be null, since its ImageName is read. When the same reference is
            // assigned again, nothing is recomputed and no notification is raised.
            private set
            {
                if (_currentImage != value)
                {
                    _currentImage = value;

                    // Keeps only the text after the last backslash, so "C:\a\b\img.mpo" shows as
                    // "img.mpo".
                    CurrentImgName = value.ImageName.Split('\\').Last();

                    // Position text comes from the image's full path; ReloadCurrentImage parses
                    // this same text back into an index.
                    CurrentImgPosition = GenericIO.GetPositionOfCurrentImage(value.ImageName);
                    RaisePropertyChanged("CurrentImage");
                }
            }
        }

        public StereoImage NextImage
        {
            get { return _nextImage; }
            private set
            {
                if (_nextImage != value)
                {
                    _nextImage = value;
                    RaisePropertyChanged("NextImage");
                }
            }
        }

        public string CurrentImgName
        {
            get { return _currentImgName; }
            set
            {
                if (_currentImgName != value)
                {
                    _currentImgName = value;
                    RaisePropertyChanged("CurrentImgName");
                }
            }
        }

        public string CurrentImgPosition
        {
            get { return _currentImgPosition; }
            set
            {
                if (_currentImgPosition != value)
                {
                    _currentImgPosition = value;
                    RaisePropertyChanged("CurrentImgPosition");
                }
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// The timer starts disabled with no interval set; SlideShowCommand assigns the interval
        /// each time it starts the slideshow.
        /// </summary>
        public ViewerViewModel()
        {
            _slideShowTimer = new Timer { AutoReset = true, Enabled = false };
            _slideShowTimer.Elapsed += OnSlideShowTimedEvent;
        }

        /// <summary>
        /// CurrentImage is assigned before the next-image lookup because that lookup reads
        /// _currentImage. _nextImage is written to the field directly, so no NextImage notification
        /// is raised here.
        /// </summary>
        public void Init(StereoImage current, string path, ICachedImageView imageView, Action<EventArgs> scroll, Func<MouseEventArgs, Point> getCursorPositionFunc, Action<Point> mouseMoveAction)
        {
            // Clears the browser's loading flag; this is resolved through ServiceLocator, while
            // the rest of the class uses ServiceManager.
            ServiceLocator.Current.GetInstance<BrowserViewModel>().ContentIsLoading = false;

            _imagePath = path;
            CurrentImage = current;
            _nextImage = GenericIO.GetNextPicture(_imagePath, _currentImage.ImageName, false);

            _imageView = imageView;
            _actionScroll = scroll;

            InitBaseViewModel(getCursorPositionFunc, mouseMoveAction);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns true when the display moved, either within the folder or into another directory,
        /// and false after showing the last-image notification. DeleteCommand relies on that result
        /// to decide where to go.
        /// </summary>
        private bool ShowNextImage()
        {
            var nextImage = GenericIO.GetNextPicture(_imagePath, _currentImage.ImageName, false);
            if (nextImage != null)
            {
                // The current image changes first, so the following lookup is made relative to the
                // new image, not the old one.
                CurrentImage = nextImage;
                NextImage = GenericIO.GetNextPicture(_imagePath, _currentImage.ImageName, false);

                _imageView.ShowImage(CurrentImage, NextImage);
            }
            else
            {
                if (ServiceManager.Resolve<ISettingsService>().Settings.EnviromentSettings.EnableBoundlessNavigation)
                {
                    // Passes true here, where ShowPreviousImage passes false for the same lookup.
                    var otherImage = GenericIO.GetStereoImageFromOtherDirectory(_imagePath, true);
                    if (otherImage != null)
                    {
                        _imagePath = otherImage.ImageName.Remove(otherImage.ImageName.LastIndexOf('\\') + 1);
                        CurrentImage = otherImage;
                        NextImage = GenericIO.GetNextPicture(_imagePath, _currentImage.ImageName, false);

                        _imageView.ShowImage(CurrentImage, NextImage);

                        // The trailing separator is removed before splitting, so "C:\a\b\" gives
                        // "C:\a\b" and the name "b" shown in the notification.
                        var currentDir = _imagePath.Remove(_imagePath.LastIndexOf('\\'));
                        var currentDirName = currentDir.Split('\\').Last();

                        ServiceManager.Resolve<INotificationService>().ShowNotification(NotifierSource.VIEWER, Properties.Resources.StartNotification_Text + currentDirName + Properties.Resources.DirectionDown);
                        return true;
                    } 
                }
                
                ServiceManager.Resolve<INotificationService>().ShowNotification(NotifierSource.VIEWER, Properties.Resources.LastImage_Text);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Mirrors ShowNextImage but leaves NextImage unchanged and hands only the current image to
        /// the view; it returns false after the first-image notification.
        /// </summary>
        private bool ShowPreviousImage()
        {
            var previous = GenericIO.GetPreviousPicture(_imagePath, _currentImage.ImageName, false);
            if (previous != null)
            {
                CurrentImage = previous;
                _imageView.ShowPreviousImage(_currentImage);
            }
            else
            {
                if (ServiceManager.Resolve<ISettingsService>().Settings.EnviromentSettings.EnableBoundlessNavigation)
                {
                    var otherImage = GenericIO.GetStereoImageFromOtherDirectory(_imagePath, false);
                    if (otherImage != null)
                    {
                        _imagePath = otherImage.ImageName.Remove(otherImage.ImageName.LastIndexOf('\\') + 1);
                        CurrentImage = otherImage;
                        _imageView.ShowPreviousImage(CurrentImage);

                        var currentDir = _imagePath.Remove(_imagePath.LastIndexOf('\\'));
                        var currentDirName = currentDir.Split('\\').Last();

                        ServiceManager.Resolve<INotificationService>().ShowNotification(NotifierSource.VIEWER, Properties.Resources.EndNotification_Text + currentDirName + Properties.Resources.DirectionDown);
                        return true;
                    }
                }

                ServiceManager.Resolve<INotificationService>().ShowNotification(NotifierSource.VIEWER, Properties.Resources.FirstImage_Text);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs after the editor dialog closes. Thumbnails of every modified item are dropped first
        /// so stale previews are not reused. Then the current file is either loaded again, or, if
        /// it is gone, replaced by the file at the same position in the folder.
        /// </summary>
        private void ReloadCurrentImage()
        {
            foreach (var modifiedFile in AdjustedContentProvider.Instance.ListAllModifiedItems())
            {
                ThumbnailProvider.Instance.RemoveThumbnail(modifiedFile);
            }

            // The local thumbnail store is rewritten only when 20 or more modified items are
            // listed.
            if (AdjustedContentProvider.Instance.ListAllModifiedItems().Count() >= 20)
            {
                ThumbnailProvider.Instance.RewriteLocalDB();
            }

            // This branch is for a missing current image or a file that no longer exists on disk,
            // so the remembered position is used instead of the name.
            if (CurrentImage == null || !File.Exists(CurrentImage.ImageName))
            {
                if (!string.IsNullOrEmpty(CurrentImgPosition))
                {
                    // The text looks like " (5. / 12.)": 5 is parsed, which the decrement turns
                    // into the zero-based index 4.
                    var posValue = CurrentImgPosition.Trim(' ', '(').Split('.').First();
                    int result;

                    if (int.TryParse(posValue, out result))
                    {
                        // A parsed 0 stays at index 0 instead of becoming -1.
                        if (result > 0)
                        {
                            result--;
                        }

                        StereoImage newImage;
                        // The position counts the stereoscopic files only, so the index does too.
                        var imageInFolder = new DirectoryInfo(_imagePath).EnumerateFiles().Where(GenericIO.FileIsStereoscopicImage).Select(file => file.FullName).ToArray();
                        // An empty folder leaves nothing to show. A position past the end falls
                        // back to the last file: position 12 with 11 files gives index 11, which
                        // is not below 11, so the last file is loaded.
                        if (imageInFolder.Length == 0)
                        {
                            newImage = null;
                        }
                        else if (result >= imageInFolder.Count())
                        {
                            newImage = GenericIO.LoadStereoImage(imageInFolder.Last(), false);
                        }
                        else
                        {
                            newImage = GenericIO.LoadStereoImage(imageInFolder.ElementAt(result), false);
                        }

                        if (newImage != null)
                        {
                            CurrentImage = newImage;
                            _imageView.ShowPreviousImage(_currentImage);
                            return;
                        } 
                    }
                }
                // Reached when there is no position text, it does not parse, or no image could be
                // loaded; the view then closes.
                OnClosingView();
            }
            else
            {
                // The image is loaded again from disk so the edits show, and the next image is
                // recomputed from it; the view closes if it can't be loaded.
                var reloadedImage = GenericIO.LoadStereoImage(CurrentImage.ImageName, false);
                if (reloadedImage == null)
                {
                    OnClosingView();
                    return;
                }
                CurrentImage = reloadedImage;
                NextImage = GenericIO.GetNextPicture(_imagePath, CurrentImage.ImageName, false);

                _imageView.ShowImage(CurrentImage, NextImage);
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// Each command is created on first access and cached in its backing field, so bindings
        /// keep the same instance.
        /// </summary>
        public ICommand ShowNextImageCommand
        {
            get
            {
                return _showNextImageCommand
                       ?? (_showNextImageCommand = new RelayCommand(
                           () =>
                           {
                               ShowNextImage();
                           }));
            }
        }

        public ICommand ShowPreviousImageCommand
        {
            get
            {
                return _showPreviousImageCommand
                       ?? (_showPreviousImageCommand = new RelayCommand(
                           () =>
                           {
                               ShowPreviousImage();
                           }));
            }
        }

        /// <summary>
        /// Deletion asks for confirmation only when the setting requires it; otherwise the answer
        /// stays Yes. A path that no longer exists on disk leads to no action.
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                return _deleteCommand
                       ?? (_deleteCommand = new RelayCommand(
                           () =>
                           {
                               var path = CurrentImage.ImageName;
                               var value = MessageBoxResult.Yes;
                               if (ServiceManager.Resolve<ISettingsService>().Settings.AdvancedSettings.ConfirmDeletion)
                               {
                                   value = ServiceManager.Resolve<IAlerterService>().ShowAlert(string.Format(Properties.Resources.DeleteImageAlert_Text, path), Properties.Resources.DeleteImage_Caption, MessageBoxButton.YesNo, false, CurrentImage);
                               }

                               if (value.Equals(MessageBoxResult.Yes))
                               {
                                   if (File.Exists(path))
                                   {
                                       // The removal is registered before navigation, and the file
                                       // is deleted only after the display has moved away from it.
                                       AdjustedContentProvider.Instance.AddItem(path, Operation.Remove);

                                       // The next image is tried first, then the previous one.
                                       // When both fail, both notifications appear, the file is
                                       // still deleted and the viewer closes.
                                       if (ShowNextImage())
                                       {
                                           File.Delete(path);
                                           // The position is recomputed after the delete because
                                           // the folder has one file fewer, which changes the text
                                           // that ShowNextImage computed.
                                           CurrentImgPosition = GenericIO.GetPositionOfCurrentImage(CurrentImage.ImageName);
                                           return;
                                       }
                                       if (ShowPreviousImage())
                                       {
                                           File.Delete(path);
                                           CurrentImgPosition = GenericIO.GetPositionOfCurrentImage(CurrentImage.ImageName);
                                           return;
                                       }

                                       File.Delete(path);
                                       CloseCommand.Execute(null);
                                   }
                               }
                           }));
            }
        }

        public ICommand CloseCommand
        {
            get
            {
                return _closeCommand
                       ?? (_closeCommand = new RelayCommand(
                           () =>
                           {
                               var path = CurrentImage.ImageName;

                               // The last viewed path is stored before auto-hide is unregistered
                               // and the view closes; a running slideshow stops with it.
                               _slideShowTimer.Enabled = false;
                               ServiceManager.Resolve<IContentService>().UpdateLastViewedFilePath(path);
                               ServiceManager.Resolve<IAutoHideService>().UnRegister(ViewType.Viewer);
                               OnClosingView();
                           }));
            }
        }

        public ICommand ScrollCommand
        {
            get
            {
                // The command reads _actionScroll when it runs, so it calls the handler of the latest Init.
                return _scrollCommand
                       ?? (_scrollCommand = new RelayCommand<EventArgs>(e => _actionScroll(e)));
            }
        }

        /// <summary>
        /// The image is loaded fresh from disk rather than taken from CurrentImage, so the editor
        /// works on its own copy.
        /// </summary>
        public ICommand EnterEditorCommand
        {
            get
            {
                return _enterEditorCommand
                       ?? (_enterEditorCommand = new RelayCommand(
                           () =>
                           {
                               var path = CurrentImage.ImageName;
                               // The overlay is stopped on both paths; when loading fails, nothing
                               // else happens.
                               ServiceManager.Resolve<ILoadingOverlayService>().Start("Loading Image", false);
                               var image = GenericIO.LoadStereoImage(path, false);

                               if (image != null)
                               {
                                   // Despite its name, imageName holds the folder part of the
                                   // path, trailing backslash included; both the backup and the
                                   // folder change receive that folder.
                                   var imageName = path.Remove(path.LastIndexOf('\\') + 1);

                                   GenericIO.BackupData(image, imageName);
                                   AdjustedContentProvider.Instance.ChangeCurrentFolder(imageName);

                                   EditorView editorView = new EditorView(image, imageName);
                                   // The overlay stops before ShowDialog because the modal editor
                                   // blocks this method until it closes.
                                   ServiceManager.Resolve<ILoadingOverlayService>().Stop();
                                   editorView.ShowDialog();

                                   // After the editor closes, the current image is reloaded so
                                   // edits, renames or removals made there are reflected.
                                   ReloadCurrentImage();
                               }
                               else
                               {
                                   ServiceManager.Resolve<ILoadingOverlayService>().Stop();
                               }
                           }));
            }
        }

        public ICommand EnterExamineCommand
        {
            get
            {
                return _enterExamineCommand
                       ?? (_enterExamineCommand = new RelayCommand(
                           () =>
                           {
                               // The examine dialog is modal and receives the image already shown,
                               // without loading it again.
                               var examineView = new ViewerExamineView(CurrentImage);
                               examineView.ShowDialog();
                           }));
            }
        }

        /// <summary>
        /// Acts as a toggle: the first execution starts the slideshow and the next one stops it.
        /// </summary>
        public ICommand SlideShowCommand
        {
            get
            {
                return _showNextSlideCommand
                       ?? (_showNextSlideCommand = new RelayCommand(
                           () =>
                           {
                               if (!SlideShowIsRunning)
                               {
                                   var interval = ServiceManager.Resolve<ISettingsService>().Settings.EnviromentSettings.SlideShowDuration;
                                   // The setting is treated as seconds, with half a second added:
                                   // a duration of 3 gives 500 + 3000 = 3500 ms between images.
                                   _slideShowTimer.Interval = 500 + (1000*interval);
                                   _slideShowTimer.Enabled = true;
                                   return;
                               }
                               _slideShowTimer.Enabled = false;
                           }));
            }
        }

        public ICommand ShowOverviewReferenceCommand
        {
            get
            {
                return _showOverviewReferenceCommand
                       ?? (_showOverviewReferenceCommand = new RelayCommand(
                           () =>
                           {
                               // Opens the help view modally at the Viewer section, with 0 passed
                               // as its second argument.
                               var referenceView = new ReferenceView(ReferenceSection.Viewer, 0);
                               referenceView.ShowDialog();
                           }));
            }
        }
        #endregion

        #region Private Members
        /// <summary>
        /// When navigation cannot advance, every tick repeats the last-image notification until the
        /// slideshow is stopped.
        /// </summary>
        private void OnSlideShowTimedEvent(Object source, ElapsedEventArgs timedEvent)
        {
            // The timer stays enabled whatever the result; only SlideShowCommand and CloseCommand
            // turn it off. Elapsed runs on a pool thread, so the step runs on the UI thread, where
            // the notifications and alerts it may raise must be created.
            Application.Current.Dispatcher.Invoke(() => ShowNextImage());
        }
        #endregion
    }
}
