/*
 * Sizes and fills the editor window's two side-by-side image panes from an MPO image's left and
 * right frames. It also builds the cursor auto-hide handler and attaches handlers to a revert
 * button and a list-item style. Both UpdateImages overloads compute the left frame's
 * height-to-width ratio. Then, on the UI dispatcher, they set each pane's Width and Height from
 * its parent Grid and assign its Source. One overload falls back to the history's current image
 * when the effect carries no altered image. The other crops or duplicates frames according to an
 * ApplyOptions value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using MPO_Editor.Model.Editor.Effects.FilterEffects;
using MPO_Editor.Model.Editor.History;
using MPO_Editor.Services.AutoHide;
using MPO_Editor.Services.Effects.EffectsHistory;

namespace MPO_Editor.Views.Editor
{
    public partial class EditorView : Window
    {
        /// <summary>
        /// Shows the effect's altered image when it has one, else the image the history reports as
        /// current. The scale is compared against the left frame's height-to-width ratio to pick a
        /// fitting mode. With the default of 1, any frame wider than tall (ratio below 1) is fitted
        /// to the parent's width.
        /// </summary>
        private void UpdateImages(IEffectsHistoryService effectsHistory, AppliedEffect appliedEffect, double scale = 1)
        {
            if (appliedEffect.AlteredMpoImage != null)
            {
                var leftPicWidth = appliedEffect.AlteredMpoImage.LeftImage.PixelWidth;

                var leftPicHeight = appliedEffect.AlteredMpoImage.LeftImage.PixelHeight;

                // For a 1920×1080 left frame the ratio is 0.5625. The right frame's size is never
                // read, so both panes take their proportions from the left frame.
                var verticalRatio = (double) leftPicHeight / leftPicWidth;

                // Dispatcher.Invoke runs the block synchronously on the window's UI thread, so
                // this method can be called from a worker thread. Each pane's parent must be a
                // Grid or the cast throws.
                Dispatcher.Invoke(() =>
                {
                    #region Determine image size and position

                    // Width-fit mode sets the pane height to the parent width times the ratio and
                    // the pane width to half the parent width. With a ratio of 0.5625 and a parent
                    // 800 wide, the pane becomes 400 wide and 450 high.
                    if (scale >= verticalRatio)
                    {
                        FirstImage.Height = ((Grid) FirstImage.Parent).Width * verticalRatio;

                        FirstImage.Width = ((Grid) FirstImage.Parent).Width / 2;
                    }
                    else
                    {
                        // Height-fit mode gives the pane the full parent height and a width equal
                        // to that height divided by the ratio, halved. A parent 600 high with a
                        // ratio of 1.5 gives a width of 200.
                        FirstImage.Width = ((Grid) FirstImage.Parent).Height * (1d / verticalRatio) / 2;

                        FirstImage.Height = ((Grid) FirstImage.Parent).Height;
                    }

                    #endregion

                    FirstImage.Source = appliedEffect.AlteredMpoImage.LeftImage;
                });

                Dispatcher.Invoke(() =>
                {
                    #region Determine image size and position

                    if (scale >= verticalRatio)
                    {
                        SecondImage.Height = ((Grid) SecondImage.Parent).Width * verticalRatio;

                        SecondImage.Width = ((Grid) SecondImage.Parent).Width / 2;
                    }
                    else
                    {
                        SecondImage.Width = ((Grid) SecondImage.Parent).Height * (1d / verticalRatio) / 2;

                        SecondImage.Height = ((Grid) SecondImage.Parent).Height;
                    }

                    #endregion

                    SecondImage.Source = appliedEffect.AlteredMpoImage.RightImage;
                });
            }
            else
            {
                // Runs when the effect carries no altered image. GetCurrentImage is called again
                // for each Source below, so the sources come from those later calls while the
                // sizing uses this one.
                var currentImage = effectsHistory.GetCurrentImage();

                var leftPicWidth = currentImage.LeftImage.PixelWidth;

                var leftPicHeight = currentImage.LeftImage.PixelHeight;

                var verticalRatio = (double) leftPicHeight / leftPicWidth;

                Dispatcher.Invoke(() =>
                {
                    #region Determine image size and position

                    if (scale >= verticalRatio)
                    {
                        FirstImage.Height = ((Grid) FirstImage.Parent).Width * verticalRatio;

                        FirstImage.Width = ((Grid) FirstImage.Parent).Width / 2;
                    }
                    else
                    {
                        FirstImage.Width = ((Grid) FirstImage.Parent).Height * (1d / verticalRatio) / 2;

                        FirstImage.Height = ((Grid) FirstImage.Parent).Height;
                    }

                    #endregion

                    FirstImage.Source = effectsHistory.GetCurrentImage().LeftImage;
                });

                Dispatcher.Invoke(() =>
                {
                    #region Determine image size and position

                    if (scale >= verticalRatio)
                    {
                        SecondImage.Height = ((Grid) SecondImage.Parent).Width * verticalRatio;

                        SecondImage.Width = ((Grid) SecondImage.Parent).Width / 2;
                    }
                    else
                    {
                        SecondImage.Width = ((Grid) SecondImage.Parent).Height * (1d / verticalRatio) / 2;

                        SecondImage.Height = ((Grid) SecondImage.Parent).Height;
                    }

                    #endregion

                    SecondImage.Source = effectsHistory.GetCurrentImage().RightImage;
                });
            }
        }

        /// <summary>
        /// AlteredMpoImage is dereferenced without a check, so it must be non-null here. The
        /// applyTo value decides which frames fill the two panes.
        /// </summary>
        private void UpdateImages(ApplyOptions applyTo, AppliedEffect appliedEffect, double scale = 1)
        {
            var leftPicWidth = appliedEffect.AlteredMpoImage.LeftImage.PixelWidth;

            var leftPicHeight = appliedEffect.AlteredMpoImage.LeftImage.PixelHeight;

            var verticalRatio = (double) leftPicHeight / leftPicWidth;

            Dispatcher.Invoke(() =>
            {
                #region Determine image size and position

                if (scale >= verticalRatio)
                {
                    FirstImage.Height = ((Grid) FirstImage.Parent).Width * verticalRatio;

                    FirstImage.Width = ((Grid) FirstImage.Parent).Width / 2;
                }
                else
                {
                    FirstImage.Width = ((Grid) FirstImage.Parent).Height * (1d / verticalRatio) / 2;

                    FirstImage.Height = ((Grid) FirstImage.Parent).Height;
                }

                #endregion

                // LeftOnly and RightOnly put the same frame in both panes, each cropped by 162
                // pixels: the first pane drops the leftmost 162 columns and the second drops the
                // rightmost 162. A 1920-wide frame yields two 1758-wide crops, starting at x=162
                // and x=0. Any value other than the three cases leaves the Source unchanged.
                switch (applyTo)
                {
                    case ApplyOptions.LeftOnly:

                        FirstImage.Source =
                            new CroppedBitmap(appliedEffect.AlteredMpoImage.LeftImage,
                                new Int32Rect(162, 0,
                                    appliedEffect.AlteredMpoImage.LeftImage.PixelWidth - 162,
                                    appliedEffect.AlteredMpoImage.LeftImage.PixelHeight));
                        break;

                    case ApplyOptions.RightOnly:

                        FirstImage.Source =
                            new CroppedBitmap(appliedEffect.AlteredMpoImage.RightImage,
                                new Int32Rect(162, 0,
                                    appliedEffect.AlteredMpoImage.RightImage.PixelWidth - 162,
                                    appliedEffect.AlteredMpoImage.RightImage.PixelHeight));
                        break;

                    case ApplyOptions.Both:
                        FirstImage.Source = appliedEffect.AlteredMpoImage.LeftImage;
                        break;
                }
            });

            Dispatcher.Invoke(() =>
            {
                #region Determine image size and position

                if (scale >= verticalRatio)
                {
                    SecondImage.Height = ((Grid) SecondImage.Parent).Width * verticalRatio;

                    SecondImage.Width = ((Grid) SecondImage.Parent).Width / 2;
                }
                else
                {
                    SecondImage.Width = ((Grid) SecondImage.Parent).Height * (1d / verticalRatio) / 2;

                    SecondImage.Height = ((Grid) SecondImage.Parent).Height;
                }

                #endregion

                // Mirrors the first pane's switch but takes the crop from x=0, so the two panes
                // show horizontally offset views of the same frame.
                switch (applyTo)
                {
                    case ApplyOptions.LeftOnly:

                        SecondImage.Source =
                            new CroppedBitmap(appliedEffect.AlteredMpoImage.LeftImage,
                                new Int32Rect(0, 0, appliedEffect.AlteredMpoImage.LeftImage.PixelWidth - 162,
                                    appliedEffect.AlteredMpoImage.LeftImage.PixelHeight));
                        break;

                    case ApplyOptions.RightOnly:

                        SecondImage.Source =
                            new CroppedBitmap(appliedEffect.AlteredMpoImage.RightImage,
                                new Int32Rect(0, 0, appliedEffect.AlteredMpoImage.RightImage.PixelWidth - 162,
                                    appliedEffect.AlteredMpoImage.RightImage.PixelHeight));
                        break;

                    case ApplyOptions.Both:
                        SecondImage.Source = appliedEffect.AlteredMpoImage.RightImage;
                        break;
                }
            });
        }

        #region MouseEvents

        /// <summary>
        /// Builds a handler that can be raised on any thread, since it marshals onto the
        /// application dispatcher before touching controls.
        /// </summary>
        private EventHandler CreateCursorHideHandler(IAutoHideService autoHideService)
        {
            return (sender, e) => Application.Current.Dispatcher.Invoke(() =>
            {
                // While the pointer is over any of the six expanders nothing is hidden, so a panel
                // in use stays visible.
                if (LightExpander.IsMouseOver || ColorExpander.IsMouseOver ||
                    GeometryExpander.IsMouseOver || FiltersExpander.IsMouseOver ||
                    ThreeDExpander.IsMouseOver || RepairExpander.IsMouseOver)
                {
                    return;
                }
                Cursor = Cursors.None;
                BackgroundCanvas.Visibility = Visibility.Hidden;
                CenterCanvas.Visibility = Visibility.Hidden;
                // Stores the pointer position at the moment of hiding, relative to RootGrid, in
                // the shared service.
                autoHideService.PreviousMousePosition =
                    Mouse.GetPosition(RootGrid);
            });
        }

        #endregion

        #region StyleConnections

        /// <summary>
        /// Subscribes the three revert handlers. Calling this twice on the same button subscribes
        /// them twice, so each event would run its handler twice.
        /// </summary>
        private void ConnectRevertButton(Button button)
        {
            button.MouseEnter += Revert_OnMouseEnter;
            button.Click += Revert_OnClick;
            button.MouseLeave += Revert_OnMouseLeave;
        }

        /// <summary>
        /// Adds enter and leave event setters to the style, so every ListBoxItem using it gets both
        /// handlers. WPF seals a Style once it is in use, and adding setters to a sealed style
        /// throws, so this must run before the style is applied.
        /// </summary>
        private void ConnectListBoxItemStyle(Style style)
        {
            style.Setters.Add(new EventSetter(UIElement.MouseEnterEvent,
                new MouseEventHandler(ListBoxItem_MouseEnter)));
            style.Setters.Add(new EventSetter(UIElement.MouseLeaveEvent,
                new MouseEventHandler(ListBoxItem_MouseLeave)));
        }

        #endregion
    }
}
