/*
 * Shows a stereo pair (left and right eye images) on one of two stacked layers, firstGrid and
 * secondGrid, while the hidden layer is loaded with the next image. The _isImageAActive flag is
 * the shared state. By default ShowCurrentImage writes into the layer the flag marks as hidden.
 * SwitchActiveImage flips the flag and reveals that layer, either by an instant opacity swap or by
 * a 500 ms cross-fade whose end storyboard_Completed settles. ShowImage and ShowNextImage chain
 * these calls, so the new image appears at once and the following one is cached once the fade is
 * done. Layer sizes come from the primary screen size, the settings service and each image's pixel
 * aspect ratio.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using MPO_Editor.Model.StereoImages;
using MPO_Editor.Services.ServiceManager;
using MPO_Editor.Services.Settings;
using MPO_Editor.Utils.UserControls.Interfaces;
using System.Threading.Tasks;

namespace MPO_Editor.Utils.UserControls
{
    /// <summary>
    /// Displays stereo images on two alternating layers so that the next image
    /// can be prepared while the current one is shown.
    /// </summary>
    public partial class AlternatingImageView : UserControl, ICachedImageView
    {
        /// <summary>
        /// Screen height divided by width (1080 / 1920 = 0.5625). It is compared against each
        /// image's height/width ratio to choose whether the image is fitted to the screen width or
        /// to its height.
        /// </summary>
        private readonly double _screenDifference;

        /// <summary>
        /// When set to <see langword="true"/> then the user currently sees image A otherwise they see image B.
        /// </summary>
        private bool _isImageAActive;

        /// <summary>
        /// A single storyboard is shared by both fade directions. Its Completed handler is attached
        /// once in the constructor, so every fade run ends in storyboard_Completed.
        /// </summary>
        private readonly Storyboard _storyboard = new Storyboard();

        /// <summary>
        /// Default constructor; sets the DataContext and initializes the animation.
        /// </summary>
        public AlternatingImageView()
        {
            this.InitializeComponent();
            DataContext = this;

            // The view starts with layer A marked visible, so the first ShowImage writes into
            // layer B and then switches to it.
            _isImageAActive = true;

            this._storyboard.Completed += storyboard_Completed;
            this._screenDifference = SystemParameters.PrimaryScreenHeight /
                                     SystemParameters.PrimaryScreenWidth;

            // Settings are read once here for the resolution check. MaximizeImages and
            // AnimateTransitionsInViewer are read again on every call, so changes to them apply to
            // the next image.
            var _finalSettings = ServiceManager.Resolve<ISettingsService>();

            if (_finalSettings.Settings.AdvancedSettings.Fix4KResolution)
            {
                // Try to detect 4k resolution
                if (Math.Abs(_screenDifference - .5263157894736842) < .1)
                {
                    // Indeed could be 4k, reset aspect ratio and use it
                    _screenDifference = 9.0 / 16.0;
                }
            }
        }

        /// <summary>
        /// Shows the previous image.
        /// </summary>
        /// <param name="imageToShow">Image to show which is the previous shown image.</param>
        public void ShowPreviousImage(StereoImage imageToShow)
        {
            if (imageToShow == null)
            {
                return;
            }

            // Invoke runs the sizing on the UI thread and blocks until it is done, so the caller
            // may be on any thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // With maximizing on, each eye gets half the screen width and the full height,
                // whatever the image's own ratio. Layer B is resized in both cases below.
                if (ServiceManager.Resolve<ISettingsService>().Settings.AdvancedSettings.MaximizeImages)
                {
                    secondLeftImage.Width =
                        (int)(SystemParameters.PrimaryScreenWidth / 2);
                    secondLeftImage.Height = (int)SystemParameters.PrimaryScreenHeight;
                    secondRightImage.Width =
                        (int)(SystemParameters.PrimaryScreenWidth / 2);
                    secondRightImage.Height = (int)SystemParameters.PrimaryScreenHeight;

                    // Unlike ShowCurrentImage, this writes into the visible layer, so the previous
                    // image replaces what is on screen with no switch or fade.
                    if (!_isImageAActive)
                    {
                        secondLeftImage.Source = imageToShow.LeftImage;
                        secondRightImage.Source = imageToShow.RightImage;
                        return;
                    }

                    firstLeftImage.Width = (int)(SystemParameters.PrimaryScreenWidth / 2);
                    firstLeftImage.Height = (int)SystemParameters.PrimaryScreenHeight;
                    firstRightImage.Width = (int)(SystemParameters.PrimaryScreenWidth / 2);
                    firstRightImage.Height = (int)SystemParameters.PrimaryScreenHeight;
                    firstLeftImage.Source = imageToShow.LeftImage;
                    firstRightImage.Source = imageToShow.RightImage;
                    return;
                }

                // Only the left image's pixel size is used, and both eyes get the same box.
                var aspectRatio = (double)imageToShow.LeftImage.PixelHeight / imageToShow.LeftImage.PixelWidth;

                if (_isImageAActive)
                {
                    // Wide image: a 4000×2000 image gives 0.5, which is at most 0.5625 on a
                    // 1920×1080 screen, so each eye is 960 wide and 1920 × 0.5 = 960 high.
                    if (_screenDifference >= aspectRatio)
                    {
                        firstLeftImage.Height =
                            (int)(SystemParameters.PrimaryScreenWidth * aspectRatio);
                        firstLeftImage.Width = (int)(SystemParameters.PrimaryScreenWidth / 2);
                        firstRightImage.Height =
                            (int)(SystemParameters.PrimaryScreenWidth * aspectRatio);
                        firstRightImage.Width =
                            (int)(SystemParameters.PrimaryScreenWidth / 2);
                    }
                    else
                    {
                        // Tall image: a 4000×3000 image gives 0.75, which exceeds 0.5625, so the
                        // height is 1080 and each eye is 1080 × (1/0.75) / 2 = 720 wide.
                        firstLeftImage.Width =
                            (int)(SystemParameters.PrimaryScreenHeight * (1 / aspectRatio) / 2);
                        firstLeftImage.Height = (int)SystemParameters.PrimaryScreenHeight;
                        firstRightImage.Width =
                            (int)(SystemParameters.PrimaryScreenHeight * (1 / aspectRatio) / 2);
                        firstRightImage.Height = (int)SystemParameters.PrimaryScreenHeight;
                    }

                    firstLeftImage.Source = imageToShow.LeftImage;
                    firstRightImage.Source = imageToShow.RightImage;
                    return;
                }

                if (_screenDifference >= aspectRatio)
                {
                    secondLeftImage.Height = (int)(SystemParameters.PrimaryScreenWidth * aspectRatio);
                    secondLeftImage.Width = (int)(SystemParameters.PrimaryScreenWidth / 2);
                    secondRightImage.Height = (int)(SystemParameters.PrimaryScreenWidth * aspectRatio);
                    secondRightImage.Width = (int)(SystemParameters.PrimaryScreenWidth / 2);
                }
                else
                {
                    secondLeftImage.Width = (int)(SystemParameters.PrimaryScreenHeight * (1 / aspectRatio) / 2);
                    secondLeftImage.Height = (int)SystemParameters.PrimaryScreenHeight;
                    secondRightImage.Width = (int)(SystemParameters.PrimaryScreenHeight * (1 / aspectRatio) / 2);
                    secondRightImage.Height = (int)SystemParameters.PrimaryScreenHeight;
                }

                secondLeftImage.Source = imageToShow.LeftImage;
                secondRightImage.Source = imageToShow.RightImage;
            });
        }

        /// <summary>
        /// Shows an image for the first time possibly shows and caches a next image.
        /// </summary>
        /// <param name="imageToShow">Image to show.</param>
        /// <param name="nextImageToCache">Optional next image to cache</param>
        public void ShowImage(StereoImage imageToShow, StereoImage nextImageToCache = null)
        {
            // Order matters. The image goes into the hidden layer first, and ShowNextImage's
            // switch then reveals it before the hidden layer is reused for nextImageToCache.
            ShowCurrentImage(imageToShow);
            ShowNextImage(nextImageToCache);
        }

        /// <summary>
        /// Shows and caches image the next image if it exists otherwise it just alternates.
        /// </summary>
        /// <param name="nextImageToCache">Next image to cache</param>
        public void ShowNextImage(StereoImage nextImageToCache = null)
        {
            // The flag flips before caching, so the layer filled by the previous call becomes
            // visible. With a null argument the method only alternates layers and leaves the
            // hidden one unchanged.
            SwitchActiveImage();

            if (nextImageToCache != null)
            {
                // The async lambda returns to Invoke at its first await. The method therefore does
                // not wait for the polling, and the rest resumes later on the UI thread.
                Application.Current.Dispatcher.Invoke(async () =>
                {
                    if (_isImageAActive)
                    {
                        // Waits in 100 ms steps while the fade toward A is still under way. With
                        // an instant switch the opacities are already 0 and 1, so the loop never
                        // runs. Loading the hidden layer before this would change the layer that
                        // is fading out.
                        while (secondGrid.Opacity > .01 && firstGrid.Opacity < .99)
                        {
                            await Task.Delay(100);
                        }
                    }
                    else
                    {
                        while (firstGrid.Opacity > .01 && secondGrid.Opacity < .99)
                        {
                            await Task.Delay(100);
                        }
                    }

                    // The flag now marks the other layer as hidden, so the cached image lands off
                    // screen.
                    ShowCurrentImage(nextImageToCache);
                });
            }
        }

        private void SwitchActiveImage()
        {
            _isImageAActive = !_isImageAActive;

            // The flag already names the layer to reveal. The animation setting is checked on each
            // switch.
            if (_isImageAActive)
            {
                if (ServiceManager.Resolve<ISettingsService>().Settings.EnviromentSettings.
                    AnimateTransitionsInViewer)
                {
                    Application.Current.Dispatcher.Invoke(AnimateFadeInImageA);
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(ShowImageA);
                }
            }
            else
            {
                if (ServiceManager.Resolve<ISettingsService>().Settings.EnviromentSettings.
                   AnimateTransitionsInViewer)
                {
                    Application.Current.Dispatcher.Invoke(AnimateFadeInImageB);
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(ShowImageB);
                }
            }
        }

        /// <summary>
        /// The target is layer B when A is visible and skipFade is false. In every other case the
        /// target is layer A, which with skipFade true means writing into the visible layer A.
        /// </summary>
        private void ShowCurrentImage(StereoImage image, bool skipFade = false)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (ServiceManager.Resolve<ISettingsService>().Settings.AdvancedSettings.MaximizeImages)
                {
                    secondLeftImage.Width =
                        (int)(SystemParameters.PrimaryScreenWidth / 2);
                    secondLeftImage.Height = (int)SystemParameters.PrimaryScreenHeight;
                    secondRightImage.Width =
                        (int)(SystemParameters.PrimaryScreenWidth / 2);
                    secondRightImage.Height = (int)SystemParameters.PrimaryScreenHeight;

                    if (_isImageAActive && !skipFade)
                    {
                        secondLeftImage.Source = image.LeftImage;
                        secondRightImage.Source = image.RightImage;
                        return;
                    }

                    firstLeftImage.Width = (int)(SystemParameters.PrimaryScreenWidth / 2);
                    firstLeftImage.Height = (int)SystemParameters.PrimaryScreenHeight;
                    firstRightImage.Width = (int)(SystemParameters.PrimaryScreenWidth / 2);
                    firstRightImage.Height = (int)SystemParameters.PrimaryScreenHeight;
                    firstLeftImage.Source = image.LeftImage;
                    firstRightImage.Source = image.RightImage;
                    return;
                }

                // The same fitting rule as ShowPreviousImage applies; see the worked numbers
                // there.
                var aspectRatio = (double)image.LeftImage.PixelHeight / image.LeftImage.PixelWidth;

                if (_isImageAActive && !skipFade)
                {
                    if (_screenDifference >= aspectRatio)
                    {
                        secondLeftImage.Height =
                            (int)(SystemParameters.PrimaryScreenWidth * aspectRatio);
                        secondLeftImage.Width = (int)(SystemParameters.PrimaryScreenWidth / 2);
                        secondRightImage.Height =
                            (int)(SystemParameters.PrimaryScreenWidth * aspectRatio);
                        secondRightImage.Width =
                            (int)(SystemParameters.PrimaryScreenWidth / 2);
                    }
                    else
                    {
                        secondLeftImage.Width =
                            (int)(SystemParameters.PrimaryScreenHeight * (1 / aspectRatio) / 2);
                        secondLeftImage.Height = (int)SystemParameters.PrimaryScreenHeight;
                        secondRightImage.Width =
                            (int)(SystemParameters.PrimaryScreenHeight * (1 / aspectRatio) / 2);
                        secondRightImage.Height = (int)SystemParameters.PrimaryScreenHeight;
                    }

                    secondLeftImage.Source = image.LeftImage;
                    secondRightImage.Source = image.RightImage;
                    return;
                }

                if (_screenDifference >= aspectRatio)
                {
                    firstLeftImage.Height = (int)(SystemParameters.PrimaryScreenWidth * aspectRatio);
                    firstLeftImage.Width = (int)(SystemParameters.PrimaryScreenWidth / 2);
                    firstRightImage.Height = (int)(SystemParameters.PrimaryScreenWidth * aspectRatio);
                    firstRightImage.Width = (int)(SystemParameters.PrimaryScreenWidth / 2);
                }
                else
                {
                    firstLeftImage.Width = (int)(SystemParameters.PrimaryScreenHeight * (1 / aspectRatio) / 2);
                    firstLeftImage.Height = (int)SystemParameters.PrimaryScreenHeight;
                    firstRightImage.Width = (int)(SystemParameters.PrimaryScreenHeight * (1 / aspectRatio) / 2);
                    firstRightImage.Height = (int)SystemParameters.PrimaryScreenHeight;
                }

                firstLeftImage.Source = image.LeftImage;
                firstRightImage.Source = image.RightImage;
            });
        }

        /// <summary>
        /// Instant switch, with no storyboard; a finished fade ends here too.
        /// </summary>
        private void ShowImageA()
        {
            firstGrid.Opacity = 1;
            secondGrid.Opacity = 0;
        }

        /// <summary>
        /// Fades layer B from 1 to 0 while layer A rises from 0 to 1, both over 500 ms starting
        /// together.
        /// </summary>
        private void AnimateFadeInImageA()
        {
            var fadeInImageA = new DoubleAnimation
            {
                From = 1,
                To = 0,
                Duration = new Duration(TimeSpan.FromMilliseconds(500)),
                BeginTime = TimeSpan.FromSeconds(0)
            };
            // The target names are resolved in this control's name scope because Begin is called
            // with this.
            Storyboard.SetTargetName(fadeInImageA, "secondGrid");
            // Image.OpacityProperty is the opacity property every UIElement has, so it applies to
            // the grids.
            Storyboard.SetTargetProperty(fadeInImageA, new PropertyPath(Image.OpacityProperty));

            var fadeOutImageA = new DoubleAnimation
            {
                From = 0,
                To = 1,
                Duration = new Duration(TimeSpan.FromMilliseconds(500)),
                BeginTime = TimeSpan.FromSeconds(0)
            };
            Storyboard.SetTargetName(fadeOutImageA, "firstGrid");
            Storyboard.SetTargetProperty(fadeOutImageA, new PropertyPath(Image.OpacityProperty));

            // Both directions share one storyboard, so its previous pair of animations must be
            // removed before the new pair is added.
            _storyboard.Children.Clear();
            _storyboard.Children.Add(fadeInImageA);
            _storyboard.Children.Add(fadeOutImageA);

            // Starting the storyboard again replaces any fade still running, and Completed fires
            // when both 500 ms animations end.
            _storyboard.Begin(this);
        }

        /// <summary>
        /// The mirror of ShowImageA: layer B is revealed instantly and layer A is hidden.
        /// </summary>
        private void ShowImageB()
        {
            firstGrid.Opacity = 0;
            secondGrid.Opacity = 1;
        }

        /// <summary>
        /// The mirror of AnimateFadeInImageA: layer B rises from 0 to 1 while layer A drops from 1
        /// to 0.
        /// </summary>
        private void AnimateFadeInImageB()
        {
            var fadeInImageB = new DoubleAnimation
            {
                From = 0,
                To = 1,
                Duration = new Duration(TimeSpan.FromMilliseconds(500)),
                BeginTime = TimeSpan.FromSeconds(0)
            };
            Storyboard.SetTargetName(fadeInImageB, "secondGrid");
            Storyboard.SetTargetProperty(fadeInImageB, new PropertyPath(Image.OpacityProperty));

            var fadeOutImageB = new DoubleAnimation
            {
                From = 1,
                To = 0,
                Duration = new Duration(TimeSpan.FromMilliseconds(500)),
                BeginTime = TimeSpan.FromSeconds(0)
            };
            Storyboard.SetTargetName(fadeOutImageB, "firstGrid");
            Storyboard.SetTargetProperty(fadeOutImageB, new PropertyPath(Image.OpacityProperty));

            _storyboard.Children.Clear();
            _storyboard.Children.Add(fadeInImageB);
            _storyboard.Children.Add(fadeOutImageB);

            _storyboard.Begin(this);
        }

        /// <summary>
        /// The animations fade whole layers (both eyes) by their grid's opacity, which the polling
        /// loop in ShowNextImage checks; this leaves the grids as the instant switch does, the
        /// revealed one at 1 and the other at 0, the values the loop reads when the next fade starts.
        /// </summary>
        private void storyboard_Completed(Object sender, EventArgs args)
        {
            // The flag was flipped before the fade began, so it names the layer that has just
            // faded in.
            if (_isImageAActive)
            {
                ShowImageA();
            }
            else
            {
                ShowImageB();
            }
        }
    }
}
