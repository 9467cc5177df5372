/*
 * Shows a modal stereo prompt asking whether to save the current stereo image, with left and right
 * previews, shadowed text and a software-drawn stereo cursor. Each button closes the window with
 * its own DialogResult: true for Save As, false for Save or No, and null for Cancel, which also
 * raises CancelSelected on the alerter service. Save first writes the image through the static
 * SaveImg. SaveImg picks the export format from settings, then reports success through the
 * notification service and, for most formats, the effects history.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using MPO_Editor.Model.IO;
using MPO_Editor.Model.IO.JPS;
using MPO_Editor.Model.IO.MPO;
using MPO_Editor.Model.StereoImages;
using MPO_Editor.Services.Alerter;
using MPO_Editor.Services.Effects.EffectsHistory;
using MPO_Editor.Services.Notification;
using MPO_Editor.Services.Paralax;
using MPO_Editor.Services.Settings;
using MPO_Editor.Services.StereoCursor;
using MPO_Editor.ViewModels.Editor;

namespace MPO_Editor.Utils.Alerter
{
	/// <summary>
	/// Interaction logic for SaveAlerter.xaml
	/// </summary>
	public partial class SaveAlerter : Window
	{
		/// <summary>
		/// Image given to the constructor; only the Save button uses it, handing it to SaveImg.
		/// </summary>
		private StereoImage _currentImageToSave;

		/// <summary>
		/// Shared by every instance; white is the resting color of the button text.
		/// </summary>
		public static readonly SolidColorBrush whiteBrush = new SolidColorBrush(Color.FromRgb(byte.MaxValue, byte.MaxValue, byte.MaxValue));

		/// <summary>
		/// Hover highlight, RGB(255, 230, 0), applied to a button and its shadow on mouse enter.
		/// </summary>
		public static readonly SolidColorBrush goldBrush = new SolidColorBrush(Color.FromRgb(byte.MaxValue, 230, 0));

		public SaveAlerter(string message, string caption, StereoImage currentImageToSave)
		{
			// Must run before any named element is touched, since ContentGrid, the text blocks and
			// the images are created by it.
			this.InitializeComponent();
			// ContentGrid is passed by ref, so the parallax service may replace the field's
			// reference as well as adjust the grid.
			Services.ServiceManager.ServiceManager.Resolve<IParalaxService>().AdjustWindowParalax(ref this.ContentGrid, 2, 3);
			// Message and caption are each written twice so that every text block and its shadow
			// copy show the same string.
			this.MessageText.Text = message;
			this.MessageShadowText.Text = message;
			this.CaptionText.Text = caption;
			this.CaptionShadowText.Text = caption;
			this._currentImageToSave = currentImageToSave;
			this.LeftImage.Source = currentImageToSave.LeftImage;
			this.RightImage.Source = currentImageToSave.RightImage;
			// The window starts with the arrow image as its drawn cursor.
			this.CursorImage.Source = StereoCursorService.ArrowCursor;
		}

		private void SaveAsBtn_Click(object sender, RoutedEventArgs e)
		{
			// Save As writes nothing here; it only reports true and closes, which ends ShowDialog
			// for the caller.
			this.DialogResult = new bool?(true);
			this.Close();
		}

		private void SaveBtn_Click(object sender, RoutedEventArgs e)
		{
			// The save runs before the window closes, and the result is false whether or not the
			// export succeeded.
			SaveAlerter.SaveImg(this._currentImageToSave);
			this.DialogResult = new bool?(false);
			this.Close();
		}

		/// <summary>
		/// Writes the image in the format chosen in settings, with no prompt. ImageName is read as
		/// a full path: "C:\pics\a.b.mpo" gives the folder "C:\pics\" and the base name "a.b", cut at
		/// the last dot. With MPO chosen, the result is "a.b_Edited.MPO". With no backslash, the
		/// folder is "" and the extension is kept, so "a.mpo" gives "a.mpo_Edited.MPO".
		/// </summary>
		public static void SaveImg(StereoImage stereoImage)
		{
			string longFileName = stereoImage.ImageName;
			string imageDirPath = stereoImage.ImageName.Remove(stereoImage.ImageName.LastIndexOf('\\') + 1);
			if (longFileName.Contains("\\"))
			{
				longFileName = longFileName.Split('\\').Last<string>();
				if (longFileName.Contains("."))
				{
					longFileName = longFileName.Substring(0, longFileName.LastIndexOf('.'));
				}
			}
			// The format is read from settings on every call, so a changed setting applies to the
			// next save.
			StereoImagetype selectedImageType = Services.ServiceManager.ServiceManager.Resolve<ISettingsService>().Settings.AdvancedSettings.SelectedImageType;
			switch (selectedImageType)
			{
			case StereoImagetype.MultiplePictureObject:
				longFileName += "_Edited.MPO";
				MultiplePictureObjectExport multiplePictureObjectExport = new MultiplePictureObjectExport(stereoImage);
				// On success the notification and history update run and the method returns; on
				// failure it breaks out with no message.
				if (multiplePictureObjectExport.SaveAsMPO(false))
				{
					Services.ServiceManager.ServiceManager.Resolve<INotificationService>().ShowNotification(NotifierSource.EDITOR, longFileName + " has been saved");
					// For "C:\pics\a.b.mpo" the history name becomes "C:\pics\a.b_Edited.MPO".
					Services.ServiceManager.ServiceManager.Resolve<IEffectsHistoryService>().UpdateCurrentImgName(imageDirPath + longFileName);
					return;
				}
				break;
			case StereoImagetype.JpegStereo:
				// The JPS, single JPG and SSI cases follow the same pattern as MPO and differ only
				// in suffix and export call.
				longFileName += "_Edited.jps";
				StereoJpegImageExport stereoJpegImageExport = new StereoJpegImageExport(stereoImage);
				if (stereoJpegImageExport.SaveAsJPS(false))
				{
					Services.ServiceManager.ServiceManager.Resolve<INotificationService>().ShowNotification(NotifierSource.EDITOR, longFileName + " has been saved");
					Services.ServiceManager.ServiceManager.Resolve<IEffectsHistoryService>().UpdateCurrentImgName(imageDirPath + longFileName);
					return;
				}
				break;
			case StereoImagetype.JpegSingle:
				longFileName += "_Edited.jpg";
				StereoJpegImageExport stereoJpegImageExport2 = new StereoJpegImageExport(stereoImage);
				if (stereoJpegImageExport2.SaveAsSingleJPG(false))
				{
					Services.ServiceManager.ServiceManager.Resolve<INotificationService>().ShowNotification(NotifierSource.EDITOR, longFileName + " has been saved");
					Services.ServiceManager.ServiceManager.Resolve<IEffectsHistoryService>().UpdateCurrentImgName(imageDirPath + longFileName);
					return;
				}
				break;
			case StereoImagetype.StereoStillImage:
				longFileName += "_Edited.ssif";
				StereoJpegImageExport stereoJpegImageExport3 = new StereoJpegImageExport(stereoImage);
				if (stereoJpegImageExport3.SaveAsSSI(false))
				{
					Services.ServiceManager.ServiceManager.Resolve<INotificationService>().ShowNotification(NotifierSource.EDITOR, longFileName + " has been saved");
					Services.ServiceManager.ServiceManager.Resolve<IEffectsHistoryService>().UpdateCurrentImgName(imageDirPath + longFileName);
					return;
				}
				break;
			case StereoImagetype.JpegPair:
				longFileName += "_Edited";
				// The folder passed here is computed the same way as imageDirPath. Unlike the
				// other cases, the notified name has no extension and the effects history name is
				// not updated.
				if (GenericIO.Save2JPGs(stereoImage, stereoImage.ImageName.Substring(0, stereoImage.ImageName.LastIndexOf('\\') + 1)))
				{
					Services.ServiceManager.ServiceManager.Resolve<INotificationService>().ShowNotification(NotifierSource.EDITOR, longFileName + " has been saved");
				}
				break;
			}
		}

		private void NoBtn_Click(object sender, RoutedEventArgs e)
		{
			// No closes without saving and gives false, the same result as Save.
			this.DialogResult = new bool?(false);
			this.Close();
		}

		private void CancelSelectionBtn_Click(object sender, RoutedEventArgs e)
		{
			// A null result plus the service flag let callers tell Cancel apart from No; the flag
			// is set but never reset in this class.
			this.DialogResult = null;
			Services.ServiceManager.ServiceManager.Resolve<IAlerterService>().CancelSelected = true;
			this.Close();
		}

		private void SaveAlerter_OnMouseMove(object sender, MouseEventArgs e)
		{
			// Mouse position is taken relative to ContentGrid, and the point returned by the
			// stereo cursor service positions CursorImage through the attached Canvas Left and Top
			// properties.
			Point stereoCursorPos = Services.ServiceManager.ServiceManager.Resolve<IStereoCursorService>().ManageStereoCursor(e.GetPosition(this.ContentGrid));
			Canvas.SetLeft(this.CursorImage, stereoCursorPos.X);
			Canvas.SetTop(this.CursorImage, stereoCursorPos.Y);
		}

		private void CancelBtn_OnMouseEnter(object sender, MouseEventArgs e)
		{
			// Each enter and leave handler recolors one button and its shadow together, then
			// resets the cursor image to the arrow when it exists.
			this.CancelButton.Foreground = SaveAlerter.goldBrush;
			this.CancelButtonShadow.Foreground = SaveAlerter.goldBrush;
			if (this.CursorImage != null)
			{
				this.CursorImage.Source = StereoCursorService.ArrowCursor;
			}
		}

		private void CancelBtn_OnMouseLeave(object sender, MouseEventArgs e)
		{
			// Leaving restores white, undoing the gold set on enter.
			this.CancelButton.Foreground = SaveAlerter.whiteBrush;
			this.CancelButtonShadow.Foreground = SaveAlerter.whiteBrush;
			if (this.CursorImage != null)
			{
				this.CursorImage.Source = StereoCursorService.ArrowCursor;
			}
		}

		private void SaveBtn_OnMouseEnter(object sender, MouseEventArgs e)
		{
			// Same hover pattern as Cancel, applied to the Save button.
			this.SaveButton.Foreground = SaveAlerter.goldBrush;
			this.SaveButtonShadow.Foreground = SaveAlerter.goldBrush;
			if (this.CursorImage != null)
			{
				this.CursorImage.Source = StereoCursorService.ArrowCursor;
			}
		}

		private void SaveBtn_OnMouseLeave(object sender, MouseEventArgs e)
		{
			this.SaveButton.Foreground = SaveAlerter.whiteBrush;
			this.SaveButtonShadow.Foreground = SaveAlerter.whiteBrush;
			if (this.CursorImage != null)
			{
				this.CursorImage.Source = StereoCursorService.ArrowCursor;
			}
		}

		private void SaveAsBtn_OnMouseEnter(object sender, MouseEventArgs e)
		{
			// Same hover pattern, applied to the Save As button.
			this.SaveAsButton.Foreground = SaveAlerter.goldBrush;
			this.SaveAsButtonShadow.Foreground = SaveAlerter.goldBrush;
			if (this.CursorImage != null)
			{
				this.CursorImage.Source = StereoCursorService.ArrowCursor;
			}
		}

		private void SaveAsBtn_OnMouseLeave(object sender, MouseEventArgs e)
		{
			this.SaveAsButton.Foreground = SaveAlerter.whiteBrush;
			this.SaveAsButtonShadow.Foreground = SaveAlerter.whiteBrush;
			if (this.CursorImage != null)
			{
				this.CursorImage.Source = StereoCursorService.ArrowCursor;
			}
		}

		private void NoBtn_OnMouseEnter(object sender, MouseEventArgs e)
		{
			// Same hover pattern, applied to the No button.
			this.NoButton.Foreground = SaveAlerter.goldBrush;
			this.NoButtonShadow.Foreground = SaveAlerter.goldBrush;
			if (this.CursorImage != null)
			{
				this.CursorImage.Source = StereoCursorService.ArrowCursor;
			}
		}

		private void NoBtn_OnMouseLeave(object sender, MouseEventArgs e)
		{
			this.NoButton.Foreground = SaveAlerter.whiteBrush;
			this.NoButtonShadow.Foreground = SaveAlerter.whiteBrush;
			if (this.CursorImage != null)
			{
				this.CursorImage.Source = StereoCursorService.ArrowCursor;
			}
		}
	}
}
