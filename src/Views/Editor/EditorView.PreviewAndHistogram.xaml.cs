/*
 * Repaints the two stereo preview images, hosts a histogram drawn on its own low-priority STA
 * thread, and handles crop selection, keyboard shortcuts and the stereo cursor for the editor
 * window. Both preview paths read the effects history service, and a pending applied effect's
 * altered image takes precedence over the history's current image. Each side is painted through a
 * queued Render-priority dispatcher call. After the paint calls are queued,
 * UpdateHistogramVisibility builds a fresh HostVisual: CreateHistogramHost stops any earlier
 * histogram thread, starts a new one and blocks on ResetEvent until that thread has bound its
 * presentation source.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using MPO_Editor.Services.ServiceManager;
using MPO_Editor.ViewModels.Editor;
using MPO_Editor.Utils.ViewSideUtils;
using MPO_Editor.Model.Editor.Effects.SelectionEffects;
using MPO_Editor.Model.Editor.Effects.FilterEffects;
using MPO_Editor.Services.Effects.EffectsProvider;
using MPO_Editor.Services.Effects.EffectsHistory;
using MPO_Editor.Services.Settings;
using MPO_Editor.Services.Histogram;
using MPO_Editor.Services.StereoCursor;
using System.Threading;

namespace MPO_Editor.Views.Editor
{
	/// <summary>
	/// Interaction logic for EditorView.xaml
	/// </summary>
	public partial class EditorView : Window
	{
		/// <summary>
		/// Paints both previews from the applied effect's altered image if there is one, otherwise
		/// from the history's current image. It returns at once while either image control is still
		/// null.
		/// </summary>
		private void RefreshEffectPreview()
		{
			if (FirstImage == null || SecondImage == null)
				return;

			var effectsHistoryService = ServiceManager.Resolve<IEffectsHistoryService>();
			var alteredImage = effectsHistoryService.AppliedEffect;
			double ratio = ((Grid)FirstImage.Parent).Height / ((Grid)FirstImage.Parent).Width;

			if (alteredImage == null)
			{
				var currentImage = effectsHistoryService.GetCurrentImage();
				// Both sides get the left image's height-to-width ratio. For example, a 1920 by
				// 1080 left image gives 1080 / 1920 = 0.5625 for the left and right previews
				// alike.
				var ratio2 = (double)currentImage.LeftImage.PixelHeight / currentImage.LeftImage.PixelWidth;

				// BeginInvoke only queues the paint at Render priority, so this method returns
				// before anything is drawn. The lambdas capture currentImage, so they paint the
				// image read here.
				Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
				{
					FirstImage.ImageBrush(currentImage.LeftImage, ratio2);
				}));

				Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
				{
					SecondImage.ImageBrush(currentImage.RightImage, ratio2);
				}));
			}
			else
			{
				var ratio2 = (double)alteredImage.AlteredMpoImage.LeftImage.PixelHeight / alteredImage.AlteredMpoImage.LeftImage.PixelWidth;

				Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
				{
					FirstImage.ImageBrush(alteredImage.AlteredMpoImage.LeftImage, ratio2);
				}));

				Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
				{
					SecondImage.ImageBrush(alteredImage.AlteredMpoImage.RightImage, ratio2);
				}));
			}

			// This runs synchronously, so the histogram thread starts before the queued paint
			// calls run. The histogram reads its image from the history service, not from the
			// previews.
			UpdateHistogramVisibility();
		}

		/// <summary>
		/// Does nothing unless the LoadIndividualImages setting is on. With ApplyOptions.Both it
		/// paints exactly as RefreshEffectPreview does. For a single side it hands the parent
		/// grid's height-to-width ratio to UpdateImages or to a CurrentRatioUpdater.
		/// </summary>
		private void RefreshIndividualPreviews(ApplyOptions options = ApplyOptions.Both)
		{
			if (FirstImage == null || SecondImage == null)
				return;

			if (!ServiceManager.Resolve<ISettingsService>().Settings.EffectSettings.LoadIndividualImages)
				return;

			var effectsHistoryService = ServiceManager.Resolve<IEffectsHistoryService>();
			var alteredImage = effectsHistoryService.AppliedEffect;
			double ratio = ((Grid)FirstImage.Parent).Height / ((Grid)FirstImage.Parent).Width;

			// One side only: both previews show that side, cut 162 columns apart.
			if (options != ApplyOptions.Both)
			{
				if (alteredImage != null)
					UpdateImages(options, alteredImage, ratio);
				else
				{
					// The primary image is refreshed before the secondary one, with the same
					// options and container ratio.
					var updater = new CurrentRatioUpdater(this, effectsHistoryService, options, ratio);
					updater.RefreshPrimaryImage();
					updater.RefreshSecondaryImage();
				}
			}
			else if (alteredImage != null)
			{
				var ratio2 = (double)alteredImage.AlteredMpoImage.LeftImage.PixelHeight / alteredImage.AlteredMpoImage.LeftImage.PixelWidth;

				Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
				{
					FirstImage.ImageBrush(alteredImage.AlteredMpoImage.LeftImage, ratio2);
				}));

				Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
				{
					SecondImage.ImageBrush(alteredImage.AlteredMpoImage.RightImage, ratio2);
				}));
			}
			else
			{
				// GetCurrentImage is called again inside each queued lambda. Each side therefore
				// paints whatever the history returns when that call actually runs, not what it
				// returned here.
				var ratio2 = (double)effectsHistoryService.GetCurrentImage().LeftImage.PixelHeight / effectsHistoryService.GetCurrentImage().LeftImage.PixelWidth;

				Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
				{
					FirstImage.ImageBrush(effectsHistoryService.GetCurrentImage().LeftImage, ratio2);
				}));

				Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
				{
					SecondImage.ImageBrush(effectsHistoryService.GetCurrentImage().RightImage, ratio2);
				}));
			}

			UpdateHistogramVisibility();
		}

		//Histogram generation
		private void UpdateHistogramVisibility()
		{
			// Acts only when ShowHistogram is on; hiding is done by the H key handler. Each call
			// swaps in a new host as VisualWrapper's child, which also restarts the histogram
			// thread.
			if (ServiceManager.Resolve<ISettingsService>().Settings.EnviromentSettings.ShowHistogram)
			{
				CenterCanvas.Visibility = Visibility.Visible;
				VisualWrapper.Child = CreateHistogramHost();
			}
		}

		/// <summary>
		/// Runs on the histogram thread with that thread's root canvas. It checks the setting
		/// again, then prefers the altered image over the current one, the same rule the previews
		/// use.
		/// </summary>
		private void GenerateHistogram2(object o)
		{
			if (!ServiceManager.Resolve<ISettingsService>().Settings.EnviromentSettings.ShowHistogram)
				return;

			//the original settings and histogram model
			var effectsHistoryService = ServiceManager.Resolve<IEffectsHistoryService>();
			if (effectsHistoryService.AppliedEffect != null)
			{
				ServiceManager.Resolve<IHistogramService>().GenerateHistogram((Canvas)o, effectsHistoryService.AppliedEffect.AlteredMpoImage);
				return;
			}

			ServiceManager.Resolve<IHistogramService>().GenerateHistogram((Canvas)o, effectsHistoryService.GetCurrentImage());
		}

		/// <summary>
		/// Blocks the calling thread twice. First it shuts down the previous histogram thread's
		/// dispatcher at Send priority and polls every 10 ms until that thread exits, so only one
		/// histogram thread runs at a time. Then it starts the new thread and waits on ResetEvent
		/// until that thread has attached its presentation source to HV.
		/// </summary>
		private HostVisual CreateHistogramHost()
		{
			HostVisual HV = new HostVisual();

			if (histogramThread != null)
			{
				//the finish dispatch of the histogram thread
				var current = Dispatcher.FromThread(histogramThread);
				current.BeginInvokeShutdown(DispatcherPriority.Send);
				//we wait for the thread to finish and end, this is necessary and fastest way
				//already tried another options
				//this solution avoids also creating extra unnecessary threads
				while (histogramThread.IsAlive)
					Thread.Sleep(10);
			}

			histogramThread = CreateHistogramThread();
			histogramThread.Start(HV);
			//this code is responsible to avoid blocking the thread when making fast zooms 
			// unfortunately slows the proccess if called after histogramThread.Start()
			ResetEvent.WaitOne();

			return HV;
		}

		// Create the thread on which we will run the dispatcher.
		private Thread CreateHistogramThread()
		{
			// WPF visuals need an STA thread. Making it a background thread means it does not keep
			// the process alive once the application exits.
			Thread thread = new Thread(RunHistogramThread);
			thread.SetApartmentState(ApartmentState.STA);
			thread.IsBackground = true;
			//very low priority, should never make any app lag
			thread.Priority = ThreadPriority.Lowest;
			thread.Name = "VisualThread";
			return thread;
		}

		/// <summary>
		/// The order matters. The presentation source is bound to the HostVisual before ResetEvent
		/// releases the UI thread, and the canvas is drawn afterwards. Dispatcher.Run then keeps
		/// the thread alive to serve the visual until CreateHistogramHost shuts it down.
		/// </summary>
		void RunHistogramThread(object arg)
		{
			// First receive an argument passed down from the main thread.
			HostVisual HV = (HostVisual)arg;

			// Next create a source for the visual with this thread's 
			//   dispatcher.
			VisualTargetPresentationSource vts =
				new VisualTargetPresentationSource(HV);

			//this is for some optimization to make visual histogram work
			ResetEvent.Set();

			// Then add a canvas to the presentation source and draw the histogram on it.
			vts.RootVisual = new Canvas();

			// Drawing starts only after ResetEvent.Set, so the UI thread may already have placed
			// the host while the histogram is still being drawn here.
			GenerateHistogram2(vts.RootVisual);

			// Start running the dispatcher for this thread.
			System.Windows.Threading.Dispatcher.Run();
		}

		/// <summary>
		/// Changes the layout only when InitiateCrop succeeds. It hides the histogram canvas,
		/// selects the first preset and picks the "Crop" cursor when the system cursor is wider
		/// than 32, otherwise "WhiteCrop". Each image is then sized to half its parent grid's width
		/// and the grid's full height, so a 1600-wide grid gives 800.
		/// </summary>
		private void ShowCropLayout()
		{
			if (viewModel.CropViewModel.InitiateCrop())
			{
				Panel.SetZIndex(CenterCanvas, 1);
				CenterCanvas.Visibility = Visibility.Hidden;

				PresetListBox.SelectedIndex = 0;

				if (System.Windows.SystemParameters.CursorWidth > 32)
				{
					Cursor = ((FrameworkElement)this.Resources["Crop"]).Cursor;
				}
				else
				{
					Cursor = ((FrameworkElement)this.Resources["WhiteCrop"]).Cursor;
				}

				cursorImage.Source = StereoCursorService.CrossCursor;

				FirstImage.Width = (((Grid)FirstImage.Parent).Width / 2);
				FirstImage.Height = ((Grid)FirstImage.Parent).Height;
				SecondImage.Width = (((Grid)SecondImage.Parent).Width / 2);
				SecondImage.Height = ((Grid)SecondImage.Parent).Height;
			}
		}
		
		/// <summary>
		/// Starts a selection only for mouse-button events while the crop effect is active. Clicks
		/// right of half the primary screen width, measured against RootGrid, are ignored; with a
		/// 1920-wide screen, any X above 960 returns.
		/// </summary>
		public void BeginSelection(object args)
		{
			if (args as MouseButtonEventArgs == null)
				return;
			var mouseDownEventArgs = (MouseButtonEventArgs)args;

			CropEffect cropEffectModel = null;
			if (ServiceManager.Resolve<IEffectsProviderService>().CurrentEffect as CropEffect != null)
			{
				cropEffectModel = (CropEffect)ServiceManager.Resolve<IEffectsProviderService>().CurrentEffect;
			}

			if (cropEffectModel != null)
			{
				var position = mouseDownEventArgs.GetPosition(RootGrid);
				if(position.X > (SystemParameters.PrimaryScreenWidth/2))
				{
					return;
				}
				var clickPosition = mouseDownEventArgs.GetPosition(FirstImage);
				// The click is taken relative to FirstImage. The crop model decides whether a
				// selection starts there.
				if (cropEffectModel.MouseDown(clickPosition))
				{
					viewModel.CropViewModel.CreateSelectionRectangle();

					// These move and button-up handlers on LeftCanvas carry the drag from this
					// point. Both button-up events go to SelectionCheck.
					LeftCanvas.MouseMove += new MouseEventHandler(SelectionToolPressedDown);
					LeftCanvas.MouseRightButtonUp += new MouseButtonEventHandler(SelectionCheck);
					LeftCanvas.MouseLeftButtonUp += new MouseButtonEventHandler(SelectionCheck);

					LeftCanvas.Children.Add(cropEffectModel.selectionRectangle);
					Canvas.SetLeft(cropEffectModel.selectionRectangle, clickPosition.X);
					Canvas.SetTop(cropEffectModel.selectionRectangle, clickPosition.Y);

					// The border has no right edge (thickness 1, 2, 0, 2). Its width and height
					// are bound to the selection rectangle, so it grows with the drag.
					cropEffectModel.Border = new Border();
					cropEffectModel.Border.Background = new SolidColorBrush(Colors.Transparent);
					cropEffectModel.Border.BorderBrush = new SolidColorBrush(Colors.White);         
					cropEffectModel.Border.BorderThickness = new Thickness(1, 2, 0, 2);

					Binding bWidth = new Binding("Width");        //Binding Width to Oneimage mode
					bWidth.Source = cropEffectModel.selectionRectangle;
					cropEffectModel.Border.SetBinding(Border.WidthProperty, bWidth);                   

					Binding bHeight = new Binding("Height");        //Binding Height to Oneimage mode
					bHeight.Source = cropEffectModel.selectionRectangle;
					cropEffectModel.Border.SetBinding(Border.HeightProperty, bHeight);
					
					LeftCanvas.Children.Add(cropEffectModel.Border);
					Canvas.SetLeft(cropEffectModel.Border, clickPosition.X);
					Canvas.SetTop(cropEffectModel.Border, clickPosition.Y);
					// A 1-wide rectangle on OverlayCanvas starts at the same click point, and its
					// height is bound to the selection's height.
					cropEffectModel.selectionRectangle2 = new Rectangle { Stroke = System.Windows.Media.Brushes.White, StrokeThickness = 1, Width = 1, Height = 0 };

					Binding bHeight2 = new Binding("Height");        //Binding Height to Oneimage mode
					bHeight2.Source = cropEffectModel.selectionRectangle;
					cropEffectModel.selectionRectangle2.SetBinding(Rectangle.HeightProperty, bHeight2);
					
					OverlayCanvas.Children.Add(cropEffectModel.selectionRectangle2);
					Canvas.SetLeft(cropEffectModel.selectionRectangle2, clickPosition.X);
					Canvas.SetTop(cropEffectModel.selectionRectangle2, clickPosition.Y);
				}
			}
		}

		/// <summary>
		/// While cropping, a selection with positive width and height is switched to move mode. A
		/// missing or zero-size rectangle, such as one left by a click with no drag, is cleared
		/// instead.
		/// </summary>
		private void MoveCropSelection()
		{
			if (ServiceManager.Resolve<IEffectsProviderService>().CurrentEffect as CropEffect != null)
			{
				CropEffect cropEffectModel = null;
				if (ServiceManager.Resolve<IEffectsProviderService>().CurrentEffect as CropEffect != null)
				{
					cropEffectModel = (CropEffect)ServiceManager.Resolve<IEffectsProviderService>().CurrentEffect;
				}

				if (cropEffectModel != null)
				{
					if (cropEffectModel.selectionRectangle != null)
					{
						if (cropEffectModel.selectionRectangle.Height > 0)
						{
							if (cropEffectModel.selectionRectangle.Width > 0)
							{
								cropEffectModel.SetMove();
								return;
							}
						}
					}
				}

				ClearCropSelection();
			}
		}

		/// <summary>
		/// The argument is the key event itself. H and C toggle a histogram setting and save it at
		/// once. C rebuilds the histogram only if it is shown, because UpdateHistogramVisibility
		/// checks ShowHistogram. Escape does one thing, in priority order: it clears an active
		/// crop, else undoes an initialized effect, else closes the view.
		/// </summary>
		private void OnPreviewKeyDown(object sender)
		{
			if (sender as KeyEventArgs == null)
			{
				return;
			}

			var arg = ((KeyEventArgs)sender);

			var settingsService = ServiceManager.Resolve<ISettingsService>();
			if (arg.Key == Key.H)
			{
				if (settingsService.Settings.EnviromentSettings.ShowHistogram)
				{
					CenterCanvas.Visibility = Visibility.Hidden;
					settingsService.Settings.EnviromentSettings.ShowHistogram = false;
					ServiceManager.Resolve<ISettingsService>().PernamentlySaveContent();
				}
				else
				{
					settingsService.Settings.EnviromentSettings.ShowHistogram = true;
					ServiceManager.Resolve<ISettingsService>().PernamentlySaveContent();
					UpdateHistogramVisibility();
				}
			}
			else if (arg.Key == Key.C)
			{
				if (settingsService.Settings.EnviromentSettings.PreferColorHistogram)
				{
					settingsService.Settings.EnviromentSettings.PreferColorHistogram = false;
					ServiceManager.Resolve<ISettingsService>().PernamentlySaveContent();
					UpdateHistogramVisibility();
				}
				else
				{
					settingsService.Settings.EnviromentSettings.PreferColorHistogram = true;
					ServiceManager.Resolve<ISettingsService>().PernamentlySaveContent();
					UpdateHistogramVisibility();
				}
			}
			else if (arg.Key == Key.Delete)
			{
				viewModel.DeleteCommand.Execute(null);
			}
			else if (arg.Key == Key.Escape)
			{
				if (ServiceManager.Resolve<IEffectsProviderService>().CurrentEffect as CropEffect != null)
				{
					ClearCropSelection();
				}
				else if (viewModel.EffectIsInitialized())
				{
					viewModel.UndoCommand.Execute(null);
				}
				else
				{
					viewModel.OnClosingView();
				}
			}
		}		

		//Stereocursor method
		private void OnStereoCursorMove(object sender)
		{
			if (sender as System.Windows.Input.MouseEventArgs != null)
			{
				System.Windows.Input.MouseEventArgs e = ((System.Windows.Input.MouseEventArgs)sender);
				// Invoke is synchronous, so this empty Send-priority call returns only after the
				// application dispatcher has run it.
				System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => { }), System.Windows.Threading.DispatcherPriority.Send);
				var position = viewModel.StereoCursorService.ManageStereoCursor(GetMousePosition(e));

				SetCursorPosition(position);
				if (ServiceManager.Resolve<IEffectsProviderService>().CurrentEffect as CropEffect != null)
				{
					OnEditorMouseMove(sender);
					if (this.Cursor != Cursors.None)
					{
						BackgroundCanvas.Visibility = Visibility.Visible;
					}
				}
			}
		}
    }
}
