using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using MPO_Editor.Services.Paralax;
using MPO_Editor.Services.ServiceManager;
using MPO_Editor.Services.StereoCursor;
using MPO_Editor.ViewModels.About;

namespace MPO_Editor.Views.Welcome
{
	/// <summary> Interaction logic for WelcomeView.xaml </summary>
	public partial class WelcomeView : Window
	{
		/// <summary>
		/// Created once in the constructor; the key and mouse handlers below forward to this
		/// instance.
		/// </summary>
		private readonly AboutViewModel _aboutVm;
		/// <summary>
		/// Hover colour for the proceed buttons; _whiteBrush restores them on leave.
		/// </summary>
		private readonly SolidColorBrush _yellowBrush = new SolidColorBrush(Color.FromRgb(255, 230, 000));
		private readonly SolidColorBrush _whiteBrush = new SolidColorBrush(Color.FromRgb(255, 255, 255));
		private readonly SolidColorBrush _grayBrush = new SolidColorBrush(Color.FromRgb(192, 192, 192));

		/// <summary> Default class constructor. Initializes the window and its view model, closes the window when the view model requests it, adjusts the parallax and sets the cursors. </summary>
		public WelcomeView()
		{
			this.InitializeComponent();
			this._aboutVm = new AboutViewModel();
			// Hands the view model two callbacks: one reads the mouse position, one places the
			// custom cursor. This must run before DataContext is set, so bindings see a view model
			// that is already initialised.
			this._aboutVm.InitAboutViewModel(GetMousePos, MoveCursor);
			// Closing is driven by the view model. The window only reacts to its CloseView event.
			this._aboutVm.CloseView += (sender, args) =>
			{
				Close();
			};
			this.DataContext = this._aboutVm;
			ServiceManager.Resolve<IParalaxService>().AdjustWindowParalax(ref this.rootGrid);
			// The system cursor size decides which cursor resource the window uses. MoveCursor
			// repeats this choice with ">=" rather than ">".
			if (SystemParameters.CursorWidth > 32)
			{
				this.Cursor = ((FrameworkElement) this.Resources["_48px_CursorWindow"]).Cursor;
			}
			else
			{
				this.Cursor = ((FrameworkElement)this.Resources["_64px_CursorWindow"]).Cursor;
			}
			// The custom cursor starts as the arrow. The hover handlers swap it between arrow and
			// hand.
			this.cursorImage.Source = StereoCursorService.ArrowCursor;
		}

		/// <summary> Method which returns the position of the mouse. </summary>
		/// <param name="args">The <see cref="MouseEventArgs"/> which contains the position.</param>
		/// <returns>Mouse Position.</returns>
		private Point GetMousePos(MouseEventArgs args)
		{
			// Positions are relative to rootGrid, not the window, so the view model works in that
			// grid's coordinates.
			return args.GetPosition(this.rootGrid);
		}

		/// <summary> Method which moves the mouse to the default position. </summary>
		/// <param name="defaultMousePosition">The position of the mouse.</param>
		private void MoveCursor(Point defaultMousePosition)
		{
			if (SystemParameters.CursorWidth >= 32)
			{
				this.Cursor = ((FrameworkElement) this.Resources["_48px_CursorWindow"]).Cursor;
			}
			else
			{
				this.Cursor = ((FrameworkElement)this.Resources["_64px_CursorWindow"]).Cursor;
			}
			// The given point becomes the cursor image's top-left Canvas offset.
			Canvas.SetLeft(this.cursorImage, defaultMousePosition.X);
			Canvas.SetTop(this.cursorImage, defaultMousePosition.Y);
		}

		/// <summary> Method which runs when the user hovers the exit buttons, where it modifies the mouse to a "Handle". </summary>
		/// <param name="sender">The Sender.</param>
		/// <param name="e">The Args.</param>
		private void ExitButton_OnMouseEnter(object sender, MouseEventArgs e)
		{
			this.exitButton.ContentTemplate = (DataTemplate)this.Resources["ButtonHoverText"];
			this.exitButtonAlt.ContentTemplate = (DataTemplate)this.Resources["ButtonHoverText"];
			// cursorImage is a field set by InitializeComponent, so it is checked before use.
			if (this.cursorImage != null)
			{
				this.cursorImage.Source = StereoCursorService.HandCursor;
			}
		}

		/// <summary> Method which runs when the user no longer hovers the exit buttons, where it restores the text and the arrow cursor. </summary>
		/// <param name="sender">The Sender.</param>
		/// <param name="e">The Args.</param>
		private void ExitButton_OnMouseLeave(object sender, MouseEventArgs e)
		{
			this.exitButton.ContentTemplate = (DataTemplate)this.Resources["UnderlineText"];
			this.exitButtonAlt.ContentTemplate = (DataTemplate)this.Resources["UnderlineText"];
			if (this.cursorImage != null)
			{
				this.cursorImage.Source = StereoCursorService.ArrowCursor;
			}
		}

		/// <summary> Method which runs when the user hovers the proceed buttons, where it modifies the mouse to a "Handle". </summary>
		/// <param name="sender">The Sender.</param>
		/// <param name="e">The Args.</param>
		private void Proceed_OnMouseEnter(object sender, MouseEventArgs e)
		{
			this.proceedButton.Foreground = this._yellowBrush;
			this.proceedButtonAlt.Foreground = this._yellowBrush;
			if (this.cursorImage != null)
			{
				this.cursorImage.Source = StereoCursorService.HandCursor;
			}
		}

		/// <summary> Method which runs when the user no longer hovers the proceed buttons, where it restores the text color and the arrow cursor. </summary>
		/// <param name="sender">The Sender.</param>
		/// <param name="e">The Args.</param>
		private void Proceed_OnMouseLeave(object sender, MouseEventArgs e)
		{
			this.proceedButton.Foreground = this._whiteBrush;
			this.proceedButtonAlt.Foreground = this._whiteBrush;
			if (this.cursorImage != null)
			{
				this.cursorImage.Source = StereoCursorService.ArrowCursor;
			}
		}

		/// <summary> Method which runs when the user presses a key, where the key is passed to the view model. </summary>
		/// <param name="sender">The Sender.</param>
		/// <param name="e">The Args.</param>
		private void WelcomeView_OnKeyDown(object sender, KeyEventArgs e)
		{
			// The raw event args are passed through, leaving key handling to the view model.
			this._aboutVm.KeyPressedCommand.Execute(e);
		}

		/// <summary> Method which runs when the user moves the mouse, where the movement is passed to the view model. </summary>
		/// <param name="sender">The Sender.</param>
		/// <param name="e">The Args.</param>
		private void WelcomeView_OnMouseMove(object sender, MouseEventArgs e)
		{
			// The raw event args go to the view model, which reads the position through
			// GetMousePos.
			this._aboutVm.MouseMoveCommand.Execute(e);
		}
	}
}
