using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using MPO_Editor.Model.StereoImages;
using MPO_Editor.Model.Settings;
using MPO_Editor.Services.AutoHide;
using MPO_Editor.Services.ServiceManager;
using MPO_Editor.Services.Paralax;
using MPO_Editor.Services.Settings;
using MPO_Editor.Services.StereoCursor;
using MPO_Editor.Utils.UserControls;

// ReSharper disable RedundantExtendsListEntry

namespace MPO_Editor.Views.Viewer
{
	/// <summary> Displays a stereo image for closer examination. </summary>
	public partial class ViewerExamineView : Window
	{
		/// <summary>
		/// The stereo pair shown by this window. SetImageSize reads its left image for the aspect
		/// ratio.
		/// </summary>
		private readonly StereoImage _mpoImage;

		/// <summary> Default constructor. Creates the view, its components and sets the GUI information such as positins and image. </summary>
		/// <param name="mpoImage">Image/Images to display.</param>
		public ViewerExamineView(StereoImage mpoImage)
		{
			this.InitializeComponent();
			ServiceManager.Resolve<IParalaxService>().AdjustWindowParalax(ref this.contentGrid, 1, 2);
			this._mpoImage = mpoImage;
			// This must run after _mpoImage is assigned, because sizing reads its pixel
			// dimensions.
			this.SetImageSize();
			this.cursorImage.Source = StereoCursorService.ArrowCursor;
			var tempAutoHide = ServiceManager.Resolve<IAutoHideService>();
			// Registered under ViewType.Examine. BackBtn_OnClick unregisters the same key before
			// closing.
			tempAutoHide.Register(new GridPair(ViewType.Examine, ref this.examineGrid, ref this.toolbarGrid));
			EventHandler onHide = (sender, args) =>
			{
				// Runs on the application dispatcher, so these element changes happen on the UI
				// thread whichever thread raises Hide.
				Application.Current.Dispatcher.Invoke(() =>
				{
					// Hides the system cursor and keeps the drawn cursor image visible.
					// ExamineView_OnMouseMove restores the system cursor.
					this.Cursor = Cursors.None;
					this.cursorImage.Visibility = Visibility.Visible;
					// Stored in contentGrid coordinates, the same space the mouse-move handler
					// passes to Show.
					tempAutoHide.PreviousMousePosition = Mouse.GetPosition(this.contentGrid);
				});
			};
			tempAutoHide.Hide += onHide;
			this.Closed += (sender, args) => tempAutoHide.Hide -= onHide;
		}
		/// <summary> Method which resizes the image viewer depending on the settings and the image's aspect ratio, and assigns the images to it. </summary>
		private void SetImageSize()
		{
			AdvancedSettings tempSetting = ServiceManager.Resolve<ISettingsService>().Settings.AdvancedSettings;
			if (tempSetting.MaximizeImages)
			{
				// Ignores the image's ratio: each image gets half the screen width and full
				// height, e.g. 1920x1080 gives 960x1080.
				this.imageView.ChangeWidth((int)(SystemParameters.PrimaryScreenWidth / 2));
				this.imageView.ChangeHeight((int)(SystemParameters.PrimaryScreenHeight));
			}
			else
			{
				double tempAspectRatio = this._mpoImage.LeftImage.PixelHeight / (double)this._mpoImage.LeftImage.PixelWidth;
				double windowAspectRatio = SystemParameters.PrimaryScreenHeight / SystemParameters.PrimaryScreenWidth;
				if (tempSetting.Fix4KResolution)
				{
					// A screen ratio within 0.1 of this constant is treated as 0.5625 before
					// comparing.
					if (Math.Abs(windowAspectRatio - 0.5263157894736842) < 0.1)
					{
						windowAspectRatio = 0.5625d;
					}
				}

				// Example on 1920x1080 (0.5625): a 4000x2000 image (0.5) takes this branch, giving
				// height 1920*0.5=960 and width 960. A 3000x2000 image (0.667) goes to else,
				// giving width 1080*1.5/2=810 and height 1080.
				if (windowAspectRatio >= tempAspectRatio)
				{
					this.imageView.ChangeHeight((int)(SystemParameters.PrimaryScreenWidth * tempAspectRatio));
					this.imageView.ChangeWidth((int)(SystemParameters.PrimaryScreenWidth / 2));
				}
				else
				{
					this.imageView.ChangeWidth((int)(SystemParameters.PrimaryScreenHeight * (1 / tempAspectRatio) / 2));
					this.imageView.ChangeHeight((int)(SystemParameters.PrimaryScreenHeight));
				}
			}
			this.imageView.LeftImage = this._mpoImage.LeftImage;
			this.imageView.RightImage = this._mpoImage.RightImage;
		}
		/// <summary> Method which runs when the user presses a key. </summary>
		/// <param name="sender">The Sender.</param>
		/// <param name="e">The Args.</param>
		private void KeyPressed(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Escape)
			{
				// Escape reuses the back path, so the auto-hide unregistration also happens here.
				this.BackBtn_OnClick(sender, new RoutedEventArgs());
			}
		}

		/// <summary> Method which runs when the user clicks the OK/Accept button, closing the view. </summary>
		/// <param name="sender">The Sender.</param>
		/// <param name="e">The Args.</param>
		private void BackBtn_OnClick(object sender, RoutedEventArgs e)
		{
			ServiceManager.Resolve<IAutoHideService>().UnRegister(ViewType.Examine);
			this.Close();
		}

		/// <summary> Method which runs when the mouse moves, where it modifies the custom mouse position. </summary>
		/// <param name="sender">The Sender.</param>
		/// <param name="e">The Args.</param>
		private void ExamineView_OnMouseMove(object sender, MouseEventArgs e)
		{
			// Setting the cursor on every move undoes the Cursors.None applied by the Hide
			// handler.
			if (SystemParameters.CursorWidth > 32)
			{
				this.Cursor = ((FrameworkElement)this.Resources["_48px_CursorWindow"]).Cursor;
			}
			else
			{
				this.Cursor = ((FrameworkElement)this.Resources["_64px_CursorWindow"]).Cursor;
			}
			this.cursorImage.Source = StereoCursorService.ArrowCursor;
			this.cursorImage.Visibility = Visibility.Visible;
			// The stereo cursor service maps the raw contentGrid position to where the cursor
			// image is drawn.
			Point tempCursorPoint =
				ServiceManager.Resolve<IStereoCursorService>().ManageStereoCursor(e.GetPosition(this.contentGrid));
			Canvas.SetLeft(this.cursorImage, tempCursorPoint.X);
			Canvas.SetTop(this.cursorImage, tempCursorPoint.Y);
			// Gets the same contentGrid coordinates that the Hide handler stores as
			// PreviousMousePosition.
			ServiceManager.Resolve<IAutoHideService>().Show(e.GetPosition(this.contentGrid));
		}

		/// <summary> Method which runs when the user hovers the apply buttons, where it modifies the mouse to a "Handle". </summary>
		/// <param name="sender">The Sender.</param>
		/// <param name="e">The Args.</param>
		private void Apply_OnMouseEnter(object sender, MouseEventArgs e)
		{
			this.applyButton.ContentTemplate = (DataTemplate)this.Resources["UnderlineTextYellow"];
			this.applyButtonAlt.ContentTemplate = (DataTemplate)this.Resources["UnderlineTextYellow"];
			if (this.cursorImage != null)
			{
				this.cursorImage.Source = StereoCursorService.HandCursor;
			}
		}

		/// <summary> Method which runs when the user no longer hovers the apply buttons, where it restores the text and the arrow cursor. </summary>
		/// <param name="sender">The Sender.</param>
		/// <param name="e">The Args.</param>
		private void Apply_OnMouseLeave(object sender, MouseEventArgs e)
		{
			this.applyButton.ContentTemplate = (DataTemplate)this.Resources["UnderlineText"];
			this.applyButtonAlt.ContentTemplate = (DataTemplate)this.Resources["UnderlineText"];
			if (this.cursorImage != null)
			{
				this.cursorImage.Source = StereoCursorService.ArrowCursor;
			}
		}
	}
}
