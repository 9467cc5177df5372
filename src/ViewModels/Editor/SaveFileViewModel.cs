using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using MPO_Editor.Model.Browser;
using MPO_Editor.Model.IO;
using MPO_Editor.Model.IO.JPS;
using MPO_Editor.Model.IO.MPO;
using MPO_Editor.Model.StereoImages;
using MPO_Editor.Services.Alerter;
using MPO_Editor.Services.Effects.EffectsHistory;
using MPO_Editor.Services.Notification;
using MPO_Editor.Services.ServiceManager;

namespace MPO_Editor.ViewModels.Editor
{
    /// <summary>
    /// Backs the save dialog. SavePath always ends with a backslash (for example "C:\Photos\"),
    /// because folder names, new folder names and the image name are appended to it directly.
    /// </summary>
    public class SaveFileViewModel : BaseViewModel
    {
        #region Fields

        private bool _saveSuccesfull;
        private bool _createNewFolderMode;
        private StereoImage _stereoImageToSave;
        private StereoImagetype _selectedType;
        private string _savePath;
        private string _imageName;
        private string _newFolderName;

        private int _selectedDriveIndex;
        private List<string> _localDrives;

        /// <summary>
        /// Supplied by the view and invoked without null checks, so all four must be non-null.
        /// </summary>
        private readonly Action<object> _mouseUpAction, _mouseMoveAction;
        private readonly Action _scrollToTopAction, _deactivateCreateBtnsAction;

        #endregion

        #region Properties

        /// <summary>
        /// True if the save operation was completed sucessfully
        /// </summary>
        public bool SaveSuccesfull
        {
            get { return _saveSuccesfull; }
            set { _saveSuccesfull = value; }
        }

        /// <summary>
        /// True if we are creating a new folder, false otherwise
        /// </summary>
        public bool CreateNewFolderMode
        {
            get { return _createNewFolderMode; }
            set
            {
                if (_createNewFolderMode != value)
                {
                    _createNewFolderMode = value;
                    RaisePropertyChanged("CreateNewFolderMode");
                }
            }
        }

        /// <summary>
        /// The StereoImage to save

        /// </summary>
        public StereoImage StereoImageToSave
        {
            get { return _stereoImageToSave; }
            private set { _stereoImageToSave = value; }
        }

        /// <summary>
        /// The type of the image to save
        /// </summary>
        public StereoImagetype SelectedType
        {
            get { return _selectedType; }
            set
            {
                _selectedType = value;
                RaisePropertyChanged("SelectedType");
            }
        }
        
        /// <summary>
        /// The path we are saving our image at
        /// </summary>
        public string SavePath
        {
            get { return _savePath; }
            set
            {
                // A null field is always assigned and notified. After that, only a value that
                // differs by ordinal string equality changes it.
                if (_savePath==null) {
					_savePath = value;
					RaisePropertyChanged("SavePath");
					return;
				}
				
				if (!_savePath.Equals(value)) {
					_savePath = value;
					RaisePropertyChanged("SavePath");
				} 
            }
        }
        
        /// <summary>
        /// The name of the new output image
        /// </summary>
        public string ImageName
        {
            get { return _imageName; }
            set
            {
                if (_imageName==null) {
					_imageName = value;
					RaisePropertyChanged("ImageName");
					return;
				}
				
				if (!_imageName.Equals(value)) {
					_imageName = value;
					RaisePropertyChanged("ImageName");
				} 
            }
        }
        
        /// <summary>
        /// The new folder name
        /// </summary>
        public string NewFolderName
        {
            get { return _newFolderName; }
            set
            {
                if (_newFolderName==null) {
					_newFolderName = value;
					RaisePropertyChanged("NewFolderName");
					return;
				}
				
				if (!_newFolderName.Equals(value)) {
					_newFolderName = value;
					RaisePropertyChanged("NewFolderName");
				} 
            }
        }
        
        /// <summary>
        /// The selected drive for saving
        /// </summary>
        public int SelectedDriveIndex
        {
            get { return _selectedDriveIndex; }
            set
            {
                _selectedDriveIndex = value;
                // Jumps to the drive root, e.g. index 0 with "C:\" first gives SavePath "C:\", and
                // reloads the listing from there.
                SavePath = LocalDrives[_selectedDriveIndex];
                RaisePropertyChanged("SelectedDriveIndex");
                ExploreDrive();
            }
        }

        /// <summary>
        /// Our local drives
        /// </summary>
        public List<string> LocalDrives
        {
            get { return _localDrives; }
            set
            {
                // Compared by reference, so changing the same list in place raises no
                // notification.
                if (!ReferenceEquals(_localDrives, value))
                {
                    _localDrives = value;
                    RaisePropertyChanged("LocalDrives");
                }
            }
        }

        /// <summary>
        /// Items to show
        /// </summary>
        public ObservableCollection<DisplayedItem> ItemsToShow { get; set; }

        #endregion

        /// <summary>
        /// Constructs a new instance of our <see cref="SaveFileViewModel"/> class.
        /// </summary>
        /// <param name="stereoImage">We need our <see cref="StereoImage"/> instance for saving.</param>
        /// <param name="mouseUpAction"> This <see cref="Action{}"/> is responsible for enabling buttons on the save panel</param>
        /// <param name="mouseMoveAction">This <see cref="Action{}"/> is responsible for displaying different menus when on the save panel</param>
        /// <param name="scrollToTopAction">This <see cref="Action{}"/> is responsible for scolling to top while on the save panel</param>
        /// <param name="deactivateCreateBtnsAction">This <see cref="Action{}"/> is responsible for deactivating create new option buttons while on the save panel</param>
        public SaveFileViewModel(StereoImage stereoImage, Action<object> mouseUpAction, Action<object> mouseMoveAction, Action scrollToTopAction, Action deactivateCreateBtnsAction)
        {
            _mouseUpAction = mouseUpAction;
            _mouseMoveAction = mouseMoveAction;
            _scrollToTopAction = scrollToTopAction;
            _deactivateCreateBtnsAction = deactivateCreateBtnsAction;
            //reset the imageToSave to current one
            StereoImageToSave = stereoImage;

            // Set on the field, so no notification is raised during construction. MPO is the
            // default format.
            _selectedType = StereoImagetype.MultiplePictureObject;

            //extract image name and its path
            SavePath = stereoImage.ImageName.Substring(0, stereoImage.ImageName.LastIndexOf('\\') + 1);

            // Drive strings carry their trailing backslash, such as "C:\", so the lookup below
            // keeps the first backslash when matching.
            LocalDrives = new List<string>(Environment.GetLogicalDrives().ToList());
            ItemsToShow = new ObservableCollection<DisplayedItem>();
            string imagePath = SavePath;
            // Only the field is set, so SavePath stays the image's folder, which LoadContent lists
            // below. It is -1, no drive selected, for a folder whose root is no logical drive, such
            // as a network path "\\server\share\".
            _selectedDriveIndex = LocalDrives.IndexOf(imagePath.Substring(0, imagePath.IndexOf('\\') + 1));
            SavePath = imagePath;

            //extract image name
            ImageName = stereoImage.ImageName.Split('\\').Last();
            // Drops "%BUMP2" and everything after it, e.g. "pic%BUMP2x" becomes "pic".
            if (ImageName.Contains("%BUMP2")) ImageName = _imageName.Substring(0, _imageName.LastIndexOf("%BUMP2", StringComparison.Ordinal));

            // The field is already false, so this raises no notification.
            CreateNewFolderMode = false;

            LoadContent();
        }

        /// <summary>
        /// Loads all items we want to show in save dialog
        /// </summary>
        public void LoadContent()
        {
            //show all directories
            string[] directories;

            try
            {
                // On failure this returns before Clear, so the previous folder's items stay listed
                // while SavePath already points elsewhere.
                directories = Directory.GetDirectories(SavePath);
            }
            catch (Exception)
            {
                // ignored
                //for instance, permissions issue
                return;
            }

            ItemsToShow.Clear();

            foreach (string directory in directories)
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(directory);
                // Hidden folders are never listed.
                if ((directoryInfo.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden)
                {
                    if (!ItemsToShow.Any(cd => cd.FullName.Equals(directory)))
                        ItemsToShow.Add(new DisplayedItem(directory, true));
                }
            }

            // Files load after folders, so folders come first. A file listing failure leaves the
            // folders shown.
            LoadFiles();
        }

        /// <summary>
        /// Loads all known files
        /// </summary>
        private void LoadFiles()
        {
            //show all files
            string[] files;
            try
            {
                files = Directory.GetFiles(SavePath);
            }
            catch (Exception)
            {
                // ignored
                //for instance, permissions issue
                return;
            }
            foreach (string file in files)
            {
                DisplayedItem displayedItem = new DisplayedItem(file, false);
                if (!ItemsToShow.Any(cd => cd.FullName.Equals(file)))
                {
                    // Only known 3D formats are listed, never other files.
                    if (displayedItem.ItemIsKnown3DImage)
                    {
                        //don't show _left and _right jpgs(these are displayed) as these are only hiding types
                        // Extension is stored without its dot.
                        if ((displayedItem.Extension.ToLower().Equals("jpg") || displayedItem.Extension.ToLower().Equals("jpeg")) &&
                            DisplayedItem.ItemContainsJustSingleJpeg(displayedItem.FullName)) continue;
                        ItemsToShow.Add(displayedItem);
                    }
                }
            }
        }


        /// <summary>
        /// Returns back to the upper directory
        /// </summary>
        public bool ReturnToPreviousDirectory()
        {
            if (SavePath.LastIndexOf('\\') != -1)
            {
                // Length 3 is a drive root such as "C:\", which is the top and cannot be left.
                if (SavePath.Length > 3)
                {
                    // The trailing backslash is dropped first so the cut lands on the parent, e.g.
                    // "C:\Photos\2020\" becomes "C:\Photos\2020" and then "C:\Photos\".
                    SavePath = SavePath.Remove(SavePath.Length - 1, 1);
                    SavePath = SavePath.Substring(0, SavePath.LastIndexOf('\\') + 1);
                    _scrollToTopAction();
                    return true;
                }
            }
            // At the root nothing changes, and the caller skips reloading.
            return false;
        }

        /// <summary>
        /// Explores the selected drive and gives user an ability to select it
        /// </summary>
        public void ExploreDrive()
        {
            //load the content
            try
            {
                // Any exception from listing is swallowed, so choosing an unreadable drive just
                // leaves the list as it was.
                LoadContent();
            }
            catch (Exception)
            {
                // ignored
            }
        }


        #region Commands

        private ICommand _toggleCreateFolderModeCommand;
        /// <summary>
        /// Toggles between create folder modes.
        /// </summary>
        public ICommand ToggleCreateFolderModeCommand
        {
            get
            {
                // Reads the field, and the setter notifies only on an actual change.
                return _toggleCreateFolderModeCommand ?? (_toggleCreateFolderModeCommand = new RelayCommand(() => CreateNewFolderMode = !_createNewFolderMode));
            }
        }


        private ICommand _createFolderCommand;

        /// <summary>
        /// This <see cref="ICommand"/> provides a functionality that enables the user to create new directory. 
        /// </summary>
        public ICommand CreateFolderCommand
        {
            get { return _createFolderCommand ?? (_createFolderCommand = new RelayCommand(() =>
            {
                try
                {
                    //try creating directory
                    Directory.CreateDirectory(SavePath + NewFolderName);
                }
                catch (NotSupportedException)
                {
                    //NewFolderName has an invalid format
                    ServiceManager.Resolve<IAlerterService>().ShowAlert(string.Format("The new folder name: '{0}' has an invalid format!", NewFolderName), "3D Folder Creation Error", System.Windows.MessageBoxButton.OK, false);
                }
                catch (ArgumentException)
                {
                    //NewFolderName equals to empty string
                    ServiceManager.Resolve<IAlerterService>().ShowAlert(string.Format("The new folder name can not be empty!", NewFolderName), "3D Folder Creation Error", System.Windows.MessageBoxButton.OK, false);
                }

                //reset
                CreateNewFolderMode = false;
                // This reset runs whether or not creation succeeded, including after either alert.
                _deactivateCreateBtnsAction();
                // Reload so a newly created folder appears.
                LoadContent();
            })); }
        }

        private ICommand _mouseUpCommand;

        /// <summary>
        /// This <see cref="ICommand"/> provides a functionality of setting mouse up value to upper most container. 
        /// </summary>
        public ICommand MouseUpCommand
        {
            get { return _mouseUpCommand ?? (_mouseUpCommand = new RelayCommand<object>((aa) => { _mouseUpAction(aa);})); }
        }

        private ICommand _mouseMoveCommand;

        /// <summary>
        /// This <see cref="ICommand"/> provides a functionality of setting mouse move value to upper most container. 
        /// </summary>
        public ICommand MouseMoveCommand
        {
            get { return _mouseMoveCommand ?? (_mouseMoveCommand = new RelayCommand<object>((aa) => { _mouseMoveAction(aa); })); }
        }

        private ICommand _enterDirectoryCommand;

        /// <summary>
        /// This <see cref="ICommand"/> provides a functionality of entering directory to which the navigation should be performed. 
        /// </summary>
        public ICommand EnterDirectoryCommand
        {
            get { return _enterDirectoryCommand ?? (_enterDirectoryCommand = new RelayCommand<string>((bb) =>
            {
                // The argument is a folder name, not a full path. Appending a backslash keeps the
                // SavePath rule, e.g. "C:\Photos\" plus "2020" gives "C:\Photos\2020\".
                SavePath = SavePath + bb + @"\";
                LoadContent();
            })); }
        }

        private ICommand _toUpperLevelCommand;

        /// <summary>
        /// This <see cref="ICommand"/> provides a functionality of moving to the topmost directory. 
        /// </summary>
        public ICommand ToUpperLevelCommand
        {
            get { return _toUpperLevelCommand ?? (_toUpperLevelCommand = new RelayCommand(() =>
            {
                //navigate to upper directory
                if (ReturnToPreviousDirectory())
                {
                    LoadContent();
                }
            })); }
        }

        private ICommand _saveCommand;

        /// <summary>
        /// This <see cref="ICommand"/> provides a functionality of saving the image to the selected location on the file system. 
        /// </summary>
        public ICommand SaveCommand
        {
            get { return _saveCommand ?? (_saveCommand = new RelayCommand(() =>
            {
                // ImageName may still carry the picture's extension ("a.mpo"). The exporters cut the
                // name at its last dot and add their own extension, so previousPath, which reports
                // and records the save, is cut the same way.
                StereoImageToSave.ImageName = SavePath + ImageName;
                // Stays false for a type with no case below, so the dialog then stays open.
                SaveSuccesfull = false;
                string previousPath = SavePath + (ImageName.Contains('.') ? ImageName.Remove(ImageName.LastIndexOf('.')) : ImageName);

                //save depending on the user's choice
                switch (_selectedType)
                {
                    case StereoImagetype.MultiplePictureObject:
                        MultiplePictureObjectExport mpoExport = new MultiplePictureObjectExport(StereoImageToSave);
                        SaveSuccesfull = mpoExport.SaveAsMPO(true);
                        previousPath += ".MPO";
                        break;
                    case StereoImagetype.JpegStereo:
                        StereoJpegImageExport jpegExport = new StereoJpegImageExport(StereoImageToSave);
                        SaveSuccesfull = jpegExport.SaveAsJPS(true);
                        previousPath += ".jps";
                        break;
                    case StereoImagetype.JpegPair:
                        // This export receives the folder separately, and previousPath becomes a
                        // description of two files rather than a single path.
                        SaveSuccesfull = GenericIO.Save2JPGs(StereoImageToSave, SavePath);
                        previousPath += "_left.jpg & _right.jpg";
                        break;
                    case StereoImagetype.JpegSingle:
                        StereoJpegImageExport jpegExport2 = new StereoJpegImageExport(StereoImageToSave);
                        SaveSuccesfull = jpegExport2.SaveAsSingleJPG(true);
                        previousPath += ".jpg";
                        break;
                    case StereoImagetype.StereoStillImage:
                        StereoJpegImageExport jpegExport3 = new StereoJpegImageExport(StereoImageToSave);
                        SaveSuccesfull = jpegExport3.SaveAsSSI(true);
                        previousPath += ".ssi";
                        break;
                }

                if (SaveSuccesfull)
                {
                    // A pair has no single file name to record, so the history keeps its old name.
                    if (_selectedType != StereoImagetype.JpegPair)
                    {
                        //update image name
                        ServiceManager.Resolve<IEffectsHistoryService>().UpdateCurrentImgName(previousPath);
                    }

                    // Shows only the part after the last backslash, e.g. "pic.mpo", or
                    // "pic_left.jpg & _right.jpg" for a pair.
                    ServiceManager.Resolve<INotificationService>().ShowNotification(NotifierSource.EDITOR, String.Format("{0} successfully saved.", previousPath.Split('\\').Last()));
                    // Closes only on success. A failed save leaves the dialog open with no
                    // notification from here.
                    OnClosingView();
                }
            })); }
        }

        private ICommand _closeCommand;

        /// <summary>
        /// This <see cref="ICommand"/> provides a functionality of closing save dialog. 
        /// </summary>
        public ICommand CloseCommand
        {
            get
            {
                return _closeCommand ?? (_closeCommand = new RelayCommand(OnClosingView));
            }
        }

        private ICommand _showSaveAsReferenceCommand;
        /// <summary>
        /// Shows the reference for saving an image.
        /// </summary>
        public ICommand ShowSaveAsReferenceCommand
        {
            get
            {
                return _showSaveAsReferenceCommand ?? (_showSaveAsReferenceCommand = new RelayCommand(
                    () =>
                    {
                        //show the save reference
                        new Views.Reference.ReferenceView(ViewModels.Reference.ReferenceSection.Editor, 7).ShowDialog();

                    }));
            }
        }

        
        #endregion

    }
}
