/*
 * Lets the user browse local drives folder by folder, pick a left and a right JPEG from the
 * listing, preview them, and save the pair as one stereo file in the chosen format. SavePath is
 * both the folder being browsed and the output folder. LoadContent fills ItemsToShow with that
 * folder's subfolders and qualifying images. Picking an image goes through LoadPreview to LoadLeft
 * or LoadRight, which build or update StereoImageToSave and pass it to the preview callback.
 * SaveCommand then exports that object as SavePath + ImageName. Init must run before any selection
 * or command, because it stores the view callbacks those steps invoke.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight.Command;
using MPO_Editor.Model.Browser;
using MPO_Editor.Model.Editor.Effects.FilterEffects;
using MPO_Editor.Model.IO;
using MPO_Editor.Model.IO.JPS;
using MPO_Editor.Model.IO.MPO;
using MPO_Editor.Model.StereoImages;
using MPO_Editor.Services.Alerter;
using MPO_Editor.Services.Content;
using MPO_Editor.Services.Notification;
using MPO_Editor.Services.ServiceManager;
using MPO_Editor.ViewModels.Reference;
using MPO_Editor.Views.Reference;

namespace MPO_Editor.ViewModels.StereoImageCreator
{
	/// <summary>
	/// Init ends by passing the cursor callbacks to InitBaseViewModel.
	/// </summary>
	public class StereoImageCreatorViewModel : BaseViewModel
	{
		/// <summary>
		/// View callbacks stored by Init. Every use invokes them without a null check, so picking
		/// an image or running a command before Init throws NullReferenceException.
		/// </summary>
		private Action<object> MouseUpActionToDo;
		private Action ScrollToTopAction;
		private Action<StereoImage, ApplyOptions> LoadPreviewAction;
		private Action DeactivateCreateBtnsAction;

		private bool _useFilter;
		private bool _createNewFolderMode;

		private BitmapSource _leftThumbnail;
		private BitmapSource _rightThumbnail;
		// ReSharper disable once InconsistentNaming
		private StereoImage _stereoImageTosave;

		/// <summary>
		/// File and folder names are concatenated directly onto this path, so EnterDirectoryCommand
		/// and ReturnToPreviousDirectory keep it ending with a backslash, like the drive roots from
		/// GetLogicalDrives.
		/// </summary>
		private string _savePath;
		private SingleStereoFileType _selectedType;
		private string _imageName;
		private string _newFolderName;

		private int _selectedDriveIndex;
		private List<string> _localDrives;
		private ObservableCollection<DisplayedItem> _itemsToShow;

		/// <summary>
		/// The folder SavePath held when each side was picked, so picking the same file name from
		/// another folder still counts as a change.
		/// </summary>
		private string _leftSelectedImage;
		private string _rightSelectedImage;
		private string _leftSelectedFolder;
		private string _rightSelectedFolder;

		private ICommand _toggleCreateFolderModeCommand;
		private ICommand _createFolderCommand;
		private ICommand _selectLeftCommand;
		private ICommand _selectRightCommand;
		private ICommand _mouseUpCommand;
		private ICommand _enterDirectoryCommand;
		private ICommand _toUpperLevelCommand;
		private ICommand _saveCommand;
		private ICommand _showOverviewReferenceCommand;

		public StereoImageCreatorViewModel()
		{
			_selectedType = SingleStereoFileType.MultiplePictureObject;
			LocalDrives = new List<string>(Environment.GetLogicalDrives().ToList());
			ItemsToShow = new ObservableCollection<DisplayedItem>();
			CreateNewFolderMode = false;
		}

		/// <summary>
		/// Setting it reloads the listing at once, so toggling the filter takes effect immediately.
		/// </summary>
		public bool UseFilter
		{
			get { return _useFilter; }
			set
			{
				if (_useFilter != value)
				{
					_useFilter = value;
					RaisePropertyChanged("UseFilter");
					LoadContent();
				}
			}
		}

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

		public BitmapSource LeftThumbnail
		{
			get { return _leftThumbnail; }
			set
			{
				if (!Equals(_leftThumbnail, value))
				{
					_leftThumbnail = value;
					RaisePropertyChanged("LeftThumbnail");
				}
			}
		}

		public BitmapSource RightThumbnail
		{
			get { return _rightThumbnail; }
			set
			{
				if (!Equals(_rightThumbnail, value))
				{
					_rightThumbnail = value;
					RaisePropertyChanged("RightThumbnail");
				}
			}
		}

		public StereoImage StereoImageToSave
		{
			get { return _stereoImageTosave; }
			private set { _stereoImageTosave = value; }
		}

		public string SavePath
		{
			get { return _savePath; }
			set
			{
				// The null branch is needed because calling Equals on a null field would throw;
				// the first assignment always raises the notification.
				if (_savePath == null)
				{
					_savePath = value;
					RaisePropertyChanged("SavePath");
				}
				else if (!_savePath.Equals(value))
				{
					_savePath = value;
					RaisePropertyChanged("SavePath");
				}
			}
		}

		public SingleStereoFileType SelectedType
		{
			get { return _selectedType; }
			set
			{
				_selectedType = value;
				RaisePropertyChanged("SelectedType");
			}
		}

		public string ImageName
		{
			get { return _imageName; }
			set
			{
				if (_imageName == null)
				{
					_imageName = value;
					RaisePropertyChanged("ImageName");
				}
				else if (!_imageName.Equals(value))
				{
					_imageName = value;
					RaisePropertyChanged("ImageName");
				}
			}
		}

		public string NewFolderName
		{
			get { return _newFolderName; }
			set
			{
				if (_newFolderName == null)
				{
					_newFolderName = value;
					RaisePropertyChanged("NewFolderName");
				}
				else if (!_newFolderName.Equals(value))
				{
					_newFolderName = value;
					RaisePropertyChanged("NewFolderName");
				}
			}
		}

		/// <summary>
		/// Switching drives resets SavePath to the drive root and reloads the listing. An index
		/// outside LocalDrives throws at the indexer.
		/// </summary>
		public int SelectedDriveIndex
		{
			get { return _selectedDriveIndex; }
			set
			{
				_selectedDriveIndex = value;
				SavePath = LocalDrives[_selectedDriveIndex];
				RaisePropertyChanged("SelectedDriveIndex");
				ExploreDrive();
			}
		}

		public List<string> LocalDrives
		{
			get { return _localDrives; }
			set
			{
				if (_localDrives != value)
				{
					_localDrives = value;
					RaisePropertyChanged("LocalDrives");
				}
			}
		}

		public ObservableCollection<DisplayedItem> ItemsToShow
		{
			get { return _itemsToShow; }
			set { _itemsToShow = value; }
		}

		public string LeftSelectedImage
		{
			get { return _leftSelectedImage; }
			set
			{
				// A name that matches the other side only raises an alert; the assignment below
				// still goes ahead.
				if (_rightSelectedImage != null)
				{
					if (_rightSelectedImage.Equals(value))
					{
						IAlerterService alerter = ServiceManager.Resolve<IAlerterService>();
						alerter.ShowAlert(Strings.StereoImageCreatorViewModel_errorMessage,
							Strings.StereoImageCreatorViewModel_errorTitle, MessageBoxButton.OK);
					}
				}

				if (_leftSelectedImage == null)
				{
					_leftSelectedImage = value;
					_leftSelectedFolder = SavePath;
					RaisePropertyChanged("LeftSelectedImage");
					LoadPreview(ApplyOptions.LeftOnly);
					ImageName = GenericIO.NormalizeImgNameWithExtension(value.Split('.').First());
				}
				else if (!_leftSelectedImage.Equals(value) || !Equals(_leftSelectedFolder, SavePath))
				{
					_leftSelectedImage = value;
					_leftSelectedFolder = SavePath;
					RaisePropertyChanged("LeftSelectedImage");
					LoadPreview(ApplyOptions.LeftOnly);
					// This runs after LoadPreview, so it overwrites the name LoadLeft set. It
					// keeps the text before the first dot: 'IMG.01.jpg' gives 'IMG'.
					ImageName = GenericIO.NormalizeImgNameWithExtension(value.Split('.').First());
				}
			}
		}

		public string RightSelectedImage
		{
			get { return _rightSelectedImage; }
			set
			{
				if (_leftSelectedImage != null)
				{
					if (_leftSelectedImage.Equals(value))
					{
						IAlerterService alerter = ServiceManager.Resolve<IAlerterService>();
						alerter.ShowAlert(Strings.StereoImageCreatorViewModel_errorMessage,
							Strings.StereoImageCreatorViewModel_errorTitle, MessageBoxButton.OK);
					}
				}

				// Unlike the left side, this does not set ImageName. LoadRight sets it only when
				// the right image is the first one picked.
				if (_rightSelectedImage == null)
				{
					_rightSelectedImage = value;
					_rightSelectedFolder = SavePath;
					RaisePropertyChanged("RightSelectedImage");
					LoadPreview(ApplyOptions.RightOnly);
				}
				else if (!_rightSelectedImage.Equals(value) || !Equals(_rightSelectedFolder, SavePath))
				{
					_rightSelectedImage = value;
					_rightSelectedFolder = SavePath;
					RaisePropertyChanged("RightSelectedImage");
					LoadPreview(ApplyOptions.RightOnly);
				}
			}
		}

		/// <summary>
		/// Initializes the ViewModel
		/// </summary>
		/// <param name="mouseUpAction">The action to be executed on OnMouseUp event (stops Pan)</param>
		/// <param name="scrollToTopAction">The action to be executed to force the scroll to the top of the scrollviewer</param>
		/// <param name="loadPreviewAction">Load a quick preview</param>
		/// <param name="path">Path to set as default</param>
		/// <param name="mouseMovedAction">A reference to an action to be performed when the mouse moves</param>
		public void Init(Action<object> mouseUpAction,
			Action scrollToTopAction,
			Action<StereoImage, ApplyOptions> loadPreviewAction,
			string path,
			Func<System.Windows.Input.MouseEventArgs, Point> getCursorPositionFunc,
			Action<Point> mouseMovedAction,
			Action deactivateCreateBtnsAction)
		{
			// This runs before SavePath is set. On the first Init, the LoadContent it triggers
			// calls Directory.GetDirectories(null), which throws, so LoadContent returns without
			// listing anything.
			UseFilter = true;

			MouseUpActionToDo = mouseUpAction;
			ScrollToTopAction = scrollToTopAction;
			LoadPreviewAction = loadPreviewAction;
			DeactivateCreateBtnsAction = deactivateCreateBtnsAction;

			if (System.IO.Directory.Exists(path))
			{
				// Cuts the path after its first backslash to get the drive root: 'D:\Photos\Trip'
				// has its backslash at index 2, so Remove(3) gives 'D:\'. IndexOf returns -1 for a
				// root not in LocalDrives.
				if (path.Contains(@"\"))
				{
					string drive = path;
					if (drive.Length > drive.IndexOf('\\') + 1)
					{
						drive = drive.Remove(path.IndexOf('\\') + 1);
					}
					// Writes the field directly, skipping the setter, so SavePath is not reset to
					// the drive root and no extra reload happens.
					_selectedDriveIndex = LocalDrives.IndexOf(drive);
				}

				SavePath = path;
				// The start folder is not recorded as the last visited folder.
				LoadContent(false);
			}
			else
			{
				// The setter already reloads through ExploreDrive, so the next line loads the
				// listing a second time.
				SelectedDriveIndex = 0;
				LoadContent();
			}

			InitBaseViewModel(getCursorPositionFunc, mouseMovedAction);
		}

		private void LoadPreview(ApplyOptions applyOptions)
		{
			switch (applyOptions)
			{
				case ApplyOptions.LeftOnly:
					LoadLeft();
					break;
				case ApplyOptions.RightOnly:
					LoadRight();
					break;
				case ApplyOptions.Both:
					LoadBoth();
					break;
			}
		}

		private void LoadLeft()
		{
			if (LeftSelectedImage == null)
			{
				return;
			}

			// The first pick fills both sides with the same bitmap, so a preview can show before
			// the second image is chosen. Later picks replace only this side.
			if (StereoImageToSave == null)
			{
				BitmapImage leftImg = new BitmapImage(new Uri(SavePath + LeftSelectedImage));
				// Drops the text from the last dot on: 'a.b.jpg' gives 'a.b'.
				string leftImgName = LeftSelectedImage.Substring(0, LeftSelectedImage.LastIndexOf('.'));
				StereoImageToSave = new StereoImage(leftImgName, leftImg, leftImg);
				ImageName = GenericIO.NormalizeImgName(leftImgName);
				LoadPreviewAction.Invoke(StereoImageToSave, ApplyOptions.LeftOnly);
			}
			else
			{
				// SavePath still names the folder the file was picked from, because the setter
				// stores SavePath just before calling LoadPreview.
				StereoImageToSave.LeftImage = GenericIO.LoadSingleJPG(SavePath + LeftSelectedImage);
				LoadPreviewAction.Invoke(StereoImageToSave, ApplyOptions.LeftOnly);
			}
		}

		private void LoadRight()
		{
			if (RightSelectedImage == null)
			{
				return;
			}

			if (StereoImageToSave == null)
			{
				BitmapImage rightImg = new BitmapImage(new Uri(SavePath + RightSelectedImage));
				string rightImgName = RightSelectedImage.Substring(0, RightSelectedImage.LastIndexOf('.'));
				StereoImageToSave = new StereoImage(rightImgName, rightImg, rightImg);
				ImageName = GenericIO.NormalizeImgName(rightImgName);
				LoadPreviewAction.Invoke(StereoImageToSave, ApplyOptions.RightOnly);
			}
			else
			{
				StereoImageToSave.RightImage = GenericIO.LoadSingleJPG(SavePath + RightSelectedImage);
				LoadPreviewAction.Invoke(StereoImageToSave, ApplyOptions.RightOnly);
			}
		}

		private void LoadBoth()
		{
			if (LeftSelectedImage == null)
			{
				return;
			}
			if (RightSelectedImage == null)
			{
				return;
			}

			// This replaces StereoImageToSave entirely. A null result leaves it null, and the
			// method stops.
			StereoImageToSave = GenericIO.Load2JPGs(
				SavePath + LeftSelectedImage, 
				SavePath + RightSelectedImage);

			if (StereoImageToSave == null)
			{
				return;
			}

			// Treats the loaded ImageName as a full path: 'C:\Pics\pair' gives SavePath 'C:\Pics\'
			// and ImageName 'pair'.
			SavePath = StereoImageToSave.ImageName.Substring(0, StereoImageToSave.ImageName.LastIndexOf('\\') + 1);
			ImageName = StereoImageToSave.ImageName.Split('\\').Last();
			LoadPreviewAction.Invoke(StereoImageToSave, ApplyOptions.Both);
		}

		/// <summary>
		/// Changes the displayed content
		/// </summary>
		public void LoadContent(bool markCurrentDirectoryAsLastVisited = true)
		{
			string[] directories;

			// Any failure to read the folder (null or missing path, no access) returns before
			// ItemsToShow is cleared, so the previous listing stays on screen.
			try
			{
				directories = Directory.GetDirectories(SavePath);
			}
			catch (Exception)
			{
				return;
			}

			// The folder is recorded through the content service only after it was read
			// successfully.
			if (markCurrentDirectoryAsLastVisited)
			{
				IContentService contentService = ServiceManager.Resolve<IContentService>();
				contentService.UpdateLastImgPairSourceFolder(SavePath);
			}

			ItemsToShow.Clear();

			foreach (string directory in directories)
			{
				DirectoryInfo info = new DirectoryInfo(directory);
				// Hidden folders are left out. The Any check keeps a full path from being added
				// twice.
				if ((info.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden)
				{
					if (!ItemsToShow.Any(c => c.FullName.Equals(directory)))
					{
						ItemsToShow.Add(new DisplayedItem(directory, true));
					}
				}
			}

			// Files are appended after the folders, so folders come first in the list.
			LoadAllImagesToCompare();
		}

		private void LoadAllImagesToCompare()
		{
			string[] files;

			try
			{
				files = Directory.GetFiles(SavePath);
			}
			catch (Exception)
			{
				return;
			}

			foreach (string file in files)
			{
				DisplayedItem item = new DisplayedItem(file, false);
				// A file is listed only if it is a known 3D image type with the extension 'jpg' or
				// 'jpeg' (any case, no leading dot). With UseFilter on, it must also pass
				// ItemContainsJustSingleJpeg.
				if (!ItemsToShow.Any(c => c.FullName.Equals(file)))
				{
					if (item.ItemIsKnown3DImage)
					{
						if (item.Extension.ToLower().Equals("jpg") || item.Extension.ToLower().Equals("jpeg"))
						{
							if (UseFilter)
							{
								if (DisplayedItem.ItemContainsJustSingleJpeg(item.FullName))
								{
									ItemsToShow.Add(item);
								}
							}
							else
							{
								ItemsToShow.Add(item);
							}
						}
					}
				}
			}
		}

		public bool ReturnToPreviousDirectory()
		{
			// Length > 3 stops at a drive root such as 'C:\'. Trace: 'C:\Pics\Trip\' loses its
			// trailing backslash to become 'C:\Pics\Trip', then is cut after the last backslash to
			// 'C:\Pics\'. This only moves SavePath; the caller reloads when it returns true.
			if (SavePath.LastIndexOf(@"\", StringComparison.Ordinal) != -1)
			{
				if (SavePath.Length > 3)
				{
					SavePath = SavePath.Remove(SavePath.Length - 1, 1);
					SavePath = SavePath.Substring(0, SavePath.LastIndexOf(@"\", StringComparison.Ordinal) + 1);
					ScrollToTopAction();
					return true;
				}
			}
			return false;
		}

		public void ExploreDrive()
		{
			// Any exception from LoadContent is swallowed here, including one from the content
			// service.
			try
			{
				LoadContent();
			}
			catch (Exception)
			{
			}
		}

		public ICommand ToggleCreateFolderModeCommand
		{
			get
			{
				return _toggleCreateFolderModeCommand ?? (_toggleCreateFolderModeCommand = new RelayCommand(() =>
				{
					CreateNewFolderMode = !_createNewFolderMode;
				}));
			}
		}

		public ICommand CreateFolderCommand
		{
			get
			{
				return _createFolderCommand ?? (_createFolderCommand = new RelayCommand(() =>
				{
					try
					{
						// The folder is created inside the current folder. Exception types other
						// than the two handled below are not caught here.
						System.IO.Directory.CreateDirectory(SavePath + NewFolderName);
					}
					catch (NotSupportedException)
					{
						ServiceManager.Resolve<IAlerterService>().ShowAlert(
							string.Format(Strings.StereoImageCreatorViewModel_LogCommand_creationFailed, NewFolderName),
							Strings.StereoImageCreatorViewModel_LogCommand_alertTitle, MessageBoxButton.OK);
					}
					catch (ArgumentException)
					{
						ServiceManager.Resolve<IAlerterService>().ShowAlert(string.Format(
							Strings.StereoImageCreatorViewModel_LogCommand_creationErroneousCharacters, NewFolderName),
							Strings.StereoImageCreatorViewModel_LogCommand_alertTitle, MessageBoxButton.OK);
					}

					// Runs after success or after either handled failure: it leaves create mode,
					// disables the create buttons and relists the folder so a new folder appears.
					CreateNewFolderMode = false;
					DeactivateCreateBtnsAction();
					LoadContent();
				}));
			}
		}

		public ICommand SelectLeftCommand
		{
			get
			{
				return _selectLeftCommand ?? (_selectLeftCommand = new RelayCommand<object>((obj) =>
				{
					DisplayedItem item = obj as DisplayedItem;
					if (item != null)
					{
						string path = item.FullName;
						// Only the file name is kept. The folder is taken from SavePath inside the
						// setter, which at this point is the listed folder.
						LeftSelectedImage = path.Split('\\').Last();
					}
				}));
			}
		}

		public ICommand SelectRightCommand
		{
			get
			{
				return _selectRightCommand ?? (_selectRightCommand = new RelayCommand<object>((obj) =>
				{
					DisplayedItem item = obj as DisplayedItem;
					if (item != null)
					{
						string path = item.FullName;
						RightSelectedImage = path.Split('\\').Last();
					}
				}));
			}
		}

		public ICommand MouseUpCommand
		{
			get
			{
				return _mouseUpCommand ?? (_mouseUpCommand = new RelayCommand<object>((obj) =>
				{
					MouseUpActionToDo(obj);
				}));
			}
		}

		public ICommand EnterDirectoryCommand
		{
			get
			{
				return _enterDirectoryCommand ?? (_enterDirectoryCommand = new RelayCommand<string>((path) =>
				{
					// The parameter is a folder name relative to SavePath: 'C:\Pics\' plus 'Trip'
					// becomes 'C:\Pics\Trip\'.
					SavePath = SavePath + path + @"\";
					LoadContent();
				}));
			}
		}

		public ICommand ToUpperLevelCommand
		{
			get
			{
				return _toUpperLevelCommand ?? (_toUpperLevelCommand = new RelayCommand(() =>
				{
					if (ReturnToPreviousDirectory())
					{
						LoadContent();
					}
				}));
			}
		}

		public ICommand SaveCommand
		{
			get
			{
				return _saveCommand ?? (_saveCommand = new RelayCommand(() =>
				{
					// StereoImageToSave stays null until the first image is picked or a pair is
					// loaded.
					if (StereoImageToSave == null)
					{
						IAlerterService alerter = ServiceManager.Resolve<IAlerterService>();
						alerter.ShowAlert(Strings.StereoImageCreatorViewModel_logSave_nullStereoImageToSaveMessage,
							Strings.StereoImageCreatorViewModel_logSave_nullStereoImageToSaveTitle,
							MessageBoxButton.OK, true);
						return;
					}

					// The output path is the current folder plus ImageName, with no extension.
					// Each exporter reads this name from the stereo image.
					StereoImageToSave.ImageName = SavePath + ImageName;

					bool res = false;
					// finalName only builds the notification text, adding the extension that
					// matches the chosen format.
					string finalName = StereoImageToSave.ImageName;

					switch (SelectedType)
					{
						case SingleStereoFileType.MultiplePictureObject:
							MultiplePictureObjectExport mpoExporter = new MultiplePictureObjectExport(StereoImageToSave);
							res = mpoExporter.SaveAsMPO(true);
							// The exporter writes the extension upper-case.
							finalName = finalName + ".MPO";
							break;
						case SingleStereoFileType.JpegStereo:
							StereoJpegImageExport jpsExporter = new StereoJpegImageExport(StereoImageToSave);
							res = jpsExporter.SaveAsJPS(true);
							finalName = finalName + ".jps";
							break;
						case SingleStereoFileType.JpegSingle:
							StereoJpegImageExport jps1Exporter = new StereoJpegImageExport(StereoImageToSave);
							res = jps1Exporter.SaveAsSingleJPG(true);
							finalName = finalName + ".jpg";
							break;
						case SingleStereoFileType.StereoStillImage:
							StereoJpegImageExport ssiExporter = new StereoJpegImageExport(StereoImageToSave);
							res = ssiExporter.SaveAsSSI(true);
							finalName = finalName + StereoFileTypesExtensions.SSIExtension;
							break;
					}

					// A failed save shows neither a notification nor an alert here.
					if (res)
					{
						INotificationService notifier = ServiceManager.Resolve<INotificationService>();
						notifier.ShowNotification(NotifierSource.STEREO_IMAGE_CREATOR, 
							finalName.Split('\\').Last() + Strings.StereoImageCreatorViewModel_logSave_notificationText);
					}
				}));
			}
		}

		public ICommand ShowOverviewReferenceCommand
		{
			get
			{
				return _showOverviewReferenceCommand ?? (_showOverviewReferenceCommand = new RelayCommand(() =>
				{
					var view = new ReferenceView(ReferenceSection.Merger);
					// ShowDialog blocks until the reference window is closed.
					view.ShowDialog();
				}));
			}
		}
	}
}
