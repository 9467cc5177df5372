/*
 * Sizes and fills the editor's two preview images, and hides or restores the cursor and panels as
 * the mouse moves. CurrentRatioUpdater stores the view, the history service, the apply option and
 * the parent grid's height-to-width ratio. It compares that ratio with the current left picture's
 * ratio to size each preview, then sets each preview's source from the history's current image
 * according to the option. MouseMoveState carries the event sender and the view. Its
 * HandleCursorMove hides the native cursor and canvases low on the screen when smart hiding is on,
 * and otherwise restores them through the auto-hide service and several visibility checks.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using MPO_Editor.Model.Editor.Effects.FilterEffects;
using MPO_Editor.Model.Editor.Effects.SelectionEffects;
using MPO_Editor.Resources.Library;
using MPO_Editor.Services.AutoHide;
using MPO_Editor.Services.Effects.EffectsHistory;
using MPO_Editor.Services.Effects.EffectsProvider;
using MPO_Editor.Services.ServiceManager;
using MPO_Editor.Services.Settings;
using MPO_Editor.Services.StereoCursor;
using Cursors = System.Windows.Input.Cursors;

namespace MPO_Editor.Views.Editor
{
    /// <summary>
    /// Interakční logika pro EditorView.xaml
    /// </summary>
    public partial class EditorView
    {
        private sealed partial class CurrentRatioUpdater
        {
            /// <summary>
            /// Holds the constructor arguments so that both refresh methods read the same view,
            /// service, option and split ratio.
            /// </summary>
            private readonly UpdateContext Context;

            /// <summary>
            /// Height over width of the current left picture.
            /// </summary>
            private readonly double Ratio;

            /// <param name="splitRatio">Height over width of the previews' parent Grid.</param>
            internal CurrentRatioUpdater(EditorView view, IEffectsHistoryService historyService, ApplyOptions options, double splitRatio)
            {
                Context = new UpdateContext { View = view, HistoryService = historyService, Options = options, SplitRatio = splitRatio };
                var image = historyService.GetCurrentImage();
                // The cast to double avoids integer division, so a 1920x1080 picture gives 0.5625
                // rather than 0. Ratio is fixed here, but the refresh methods fetch the image
                // again on each call. Their size math therefore uses the picture current at
                // construction, while their sources use the picture current at the call.
                Ratio = (double) image.LeftImage.PixelHeight / image.LeftImage.PixelWidth;
            }

            private sealed class UpdateContext
            {
                public EditorView View;
                public IEffectsHistoryService HistoryService;
                public ApplyOptions Options;
                public double SplitRatio;
            }

            internal void RefreshPrimaryImage()
            {
                // A split ratio at or above Ratio means the grid is relatively taller than the
                // picture. Example: a grid 800x600 (0.75) with Ratio 0.5625 gives Height
                // 800*0.5625 = 450 and Width 400. A grid 800x400 (0.5) takes the else branch and
                // gives Width 400/0.5625/2 ≈ 355.6 and Height 400. The parent must be a Grid or
                // the cast throws, and its explicit Width and Height are read.
                if (Context.SplitRatio >= Ratio)
                {
                    Context.View.FirstImage.Height = ((Grid) Context.View.FirstImage.Parent).Width*Ratio;
                    Context.View.FirstImage.Width = ((Grid) Context.View.FirstImage.Parent).Width/2;
                }
                else
                {
                    Context.View.FirstImage.Width = ((Grid) Context.View.FirstImage.Parent).Height*(1/Ratio)/2;
                    Context.View.FirstImage.Height = ((Grid) Context.View.FirstImage.Parent).Height;
                }

                var image = Context.HistoryService.GetCurrentImage();

                // For a single-eye option both previews show the same eye. This one drops the
                // first 162 pixel columns and the secondary preview drops the last 162, so the two
                // crops are equal in width and shifted 162 pixels apart. A picture narrower than
                // 162 pixels gives a negative rectangle width. Any option not listed leaves Source
                // unchanged.
                switch (Context.Options)
                {
                    case ApplyOptions.LeftOnly:
                        Context.View.FirstImage.Source = new CroppedBitmap(image.LeftImage, new Int32Rect(162, 0, image.LeftImage.PixelWidth - 162, image.LeftImage.PixelHeight));
                        break;
                    case ApplyOptions.RightOnly:
                        Context.View.FirstImage.Source = new CroppedBitmap(image.RightImage, new Int32Rect(162, 0, image.RightImage.PixelWidth - 162, image.RightImage.PixelHeight));
                        break;
                    case ApplyOptions.Both:
                        // With both eyes selected, the left picture goes here and the right one to
                        // the secondary preview, neither of them cropped.
                        Context.View.FirstImage.Source = image.LeftImage;
                        break;
                }
            }

            internal void RefreshSecondaryImage()
            {
                // Uses the same fitting rule and the same numbers as the primary preview, applied
                // to SecondImage and its parent Grid.
                if (Context.SplitRatio >= Ratio)
                {
                    Context.View.SecondImage.Height = ((Grid) Context.View.SecondImage.Parent).Width*Ratio;
                    Context.View.SecondImage.Width = ((Grid) Context.View.SecondImage.Parent).Width/2;
                }
                else
                {
                    Context.View.SecondImage.Width = ((Grid) Context.View.SecondImage.Parent).Height*(1/Ratio)/2;
                    Context.View.SecondImage.Height = ((Grid) Context.View.SecondImage.Parent).Height;
                }

                var image = Context.HistoryService.GetCurrentImage();

                switch (Context.Options)
                {
                    case ApplyOptions.LeftOnly:
                        Context.View.SecondImage.Source = new CroppedBitmap(image.LeftImage, new Int32Rect(0, 0, image.LeftImage.PixelWidth - 162, image.LeftImage.PixelHeight));
                        break;
                    case ApplyOptions.RightOnly:
                        Context.View.SecondImage.Source = new CroppedBitmap(image.RightImage, new Int32Rect(0, 0, image.RightImage.PixelWidth - 162, image.RightImage.PixelHeight));
                        break;
                    case ApplyOptions.Both:
                        Context.View.SecondImage.Source = image.RightImage;
                        break;
                }
            }
        }

        /// <summary>
        /// The sender is expected to be the MouseEventArgs of the move; the casts below throw
        /// otherwise.
        /// </summary>
        private sealed class MouseMoveState
        {
            public object sender;
            public EditorView view;

            internal void HandleCursorMove()
            {
                // Smart hiding is skipped while a crop effect is active, so cropping keeps the
                // cursor and the canvases.
                if ((ServiceManager.Resolve<IEffectsProviderService>().CurrentEffect as CropEffect) == null)
                {
                    if (ServiceManager.Resolve<ISettingsService>().Settings.EnviromentSettings.SmartEditorHideActive)
                    {
                        var pos = ((MouseEventArgs) sender).GetPosition(view.RootGrid);
                        // Compares a Y relative to RootGrid with a third of the primary screen
                        // height. On a 1080-pixel screen any Y above 360 hides the cursor and both
                        // canvases and stores the position, then returns before the show logic
                        // runs.
                        if (pos.Y > SystemParameters.PrimaryScreenHeight/3)
                        {
                            view.Cursor = Cursors.None;
                            view.BackgroundCanvas.Visibility = Visibility.Hidden;
                            view.CenterCanvas.Visibility = Visibility.Hidden;
                            ServiceManager.Resolve<IAutoHideService>().PreviousMousePosition = pos;
                            return;
                        }
                    }
                }

                var autoHide = ServiceManager.Resolve<IAutoHideService>();
                // When the auto-hide service reports that the pointer should reveal the interface,
                // the histogram canvas comes back only if its setting is on.
                if (autoHide.Show(((MouseEventArgs) sender).GetPosition(view.RootGrid)))
                {
                    if (ServiceManager.Resolve<ISettingsService>().Settings.EnviromentSettings.ShowHistogram)
                    {
                        view.CenterCanvas.Visibility = Visibility.Visible;
                    }

                    // Restoring happens only if the cursor was hidden. Here the PNG arrow needs a
                    // width above 32, so a width of exactly 32 picks the BMP. BackgroundCanvas is
                    // shown even during cropping.
                    if (view.Cursor == Cursors.None)
                    {
                        if ((ServiceManager.Resolve<IEffectsProviderService>().CurrentEffect as CropEffect) == null)
                        {
                            //ukázat nativní kurzor
                            view.Cursor = SystemParameters.CursorWidth > 32
                                ? ((FrameworkElement) view.Resources[ResourceNames.ARROW_CURSOR_PNG]).Cursor
                                : ((FrameworkElement) view.Resources[ResourceNames.ARROW_CURSOR_BMP]).Cursor;
                            view.cursorImage.Source = StereoCursorService.ArrowCursor; //nastavit kurzor na arrow
                        }
                        view.BackgroundCanvas.Visibility = Visibility.Visible;
                    }
                }

                if ((ServiceManager.Resolve<IEffectsProviderService>().CurrentEffect as CropEffect) == null)
                {
                    // ForceCursorRedraw is a one-time request: the cursor and background are
                    // restored and the flag is cleared, so later moves do not repeat it.
                    if (autoHide.ForceCursorRedraw)
                    {
                        //ukázat nativní kurzor
                        view.Cursor = SystemParameters.CursorWidth > 32
                            ? ((FrameworkElement) view.Resources[ResourceNames.ARROW_CURSOR_PNG]).Cursor
                            : ((FrameworkElement) view.Resources[ResourceNames.ARROW_CURSOR_BMP]).Cursor;
                        view.cursorImage.Source = StereoCursorService.ArrowCursor; //nastavit kurzor na arrow
                        view.BackgroundCanvas.Visibility = Visibility.Visible;
                        autoHide.ForceCursorRedraw = false;
                    }
                    else if ((ServiceManager.Resolve<IEffectsProviderService>().CurrentEffect as CropEffect) == null)
                    {
                        // Without that request, a cursor that is still hidden is restored only
                        // while both the options grid and the summary grid are visible.
                        if (view.Cursor == Cursors.None)
                        {
                            if (view.OptionsGrid.Visibility == Visibility.Visible)
                            {
                                if (view.SummaryGrid.Visibility == Visibility.Visible)
                                {
                                    //ukázat nativní kurzor
                                    view.Cursor = SystemParameters.CursorWidth > 32
                                        ? ((FrameworkElement) view.Resources[ResourceNames.ARROW_CURSOR_PNG]).Cursor
                                        : ((FrameworkElement) view.Resources[ResourceNames.ARROW_CURSOR_BMP]).Cursor;
                                    view.cursorImage.Source = StereoCursorService.ArrowCursor; //nastavit kurzor na arrow
                                    view.BackgroundCanvas.Visibility = Visibility.Visible;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
