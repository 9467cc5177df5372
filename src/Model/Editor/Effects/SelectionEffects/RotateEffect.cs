/*
 * Rotates one or both halves of a stereo image pair. ApplyEffect reads RotateSettings, then runs
 * RotateImage for the left and right images in parallel. The side or sides chosen by ApplyOptions
 * are rotated by CreateTransformedBitmap, and any other side passes through unrotated.
 * ZoomInRotatedImage then crops every result with the same rectangle derived from the angle, so
 * the pair keeps matching sizes.
 */
using MPO_Editor.Model.Editor.Effects;
using MPO_Editor.Model.Editor.Effects.FilterEffects;
using MPO_Editor.Model.Editor.Settings;
using MPO_Editor.Model.Editor.Settings.SelectionEffects;
using MPO_Editor.Model.StereoImages;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MPO_Editor.Model.Editor.Effects.SelectionEffects
{
    public class RotateEffect : ISelectionEffect
    {
        public RotateEffect()
        {
            EffectName = EffectName.Rotation;
        }

        public EffectName EffectName { get; private set; }

        public StereoImage ApplyEffect(StereoImage currentImage, ref IEffectSettings settings)
        {
            // These start as the originals, so an ApplyOptions value that matches no case yields a
            // new StereoImage holding the unchanged images.
            var imageName = currentImage.ImageName;
            var leftImage = currentImage.LeftImage;
            var rightImage = currentImage.RightImage;
            // Settings of any other type make the effect return null instead of an image.
            var rotateSettings = settings as RotateSettings;

            if (rotateSettings == null)
            {
                return null;
            }

            switch (rotateSettings.ApplyOptions)
            {
                case ApplyOptions.Both:
                    // Tasks run through the calling thread's synchronization context, so the WPF
                    // objects built in RotateImage stay on that thread.
                    // FromCurrentSynchronizationContext throws when there is no current context.
                    Parallel.Invoke(new ParallelOptions { TaskScheduler = TaskScheduler.FromCurrentSynchronizationContext() },
                        () => { leftImage = RotateImage(currentImage.LeftImage, rotateSettings.RotationAngle); },
                        () => { rightImage = RotateImage(currentImage.RightImage, rotateSettings.RotationAngle); }
                        );

                    break;

                case ApplyOptions.LeftOnly:
                    // The right image is still cropped, though not rotated, so both images end up
                    // with the same dimensions.
                    Parallel.Invoke(new ParallelOptions { TaskScheduler = TaskScheduler.FromCurrentSynchronizationContext() },
                        () => { leftImage = RotateImage(currentImage.LeftImage, rotateSettings.RotationAngle); },
                        () => { rightImage = RotateImage(currentImage.RightImage, rotateSettings.RotationAngle, false); }
                        );
                    break;

                case ApplyOptions.RightOnly:
                    Parallel.Invoke(new ParallelOptions { TaskScheduler = TaskScheduler.FromCurrentSynchronizationContext() },
                        () => { leftImage = RotateImage(currentImage.LeftImage, rotateSettings.RotationAngle, false); },
                        () => { rightImage = RotateImage(currentImage.RightImage, rotateSettings.RotationAngle); }
                        );
                    break;
            }

            return new StereoImage(imageName, leftImage, rightImage);
        }


        /// <summary>
        /// Rotates the image when requested and then crops it, so that both images of a pair
        /// keep the same size and less black space remains around a rotated image.
        /// </summary>
        static BitmapSource RotateImage(BitmapSource img, double angle, bool correctAspectRatio = true)
        {
            // If anything in the try block throws, the catch hides the exception and the method
            // returns whatever temp last held. That is this 1x1 bitmap when the first step fails.
            BitmapSource temp = BitmapSource.Create(1, 1, 96, 96, PixelFormats.Bgr24, BitmapPalettes.BlackAndWhite, new byte[] { 1, 2, 3 }, 3);
            try
            {
                if (correctAspectRatio)
                {
                    temp = CreateTransformedBitmap(img, angle);
                }
                else
                {
                    temp = img;
                }
                // The crop size comes from img, not temp. This works because
                // CreateTransformedBitmap keeps the original pixel size.
                temp = ZoomInRotatedImage(img, angle, temp);
            }
            catch (Exception)
            {
            }
            return temp;
        }

        static BitmapSource ZoomInRotatedImage(BitmapSource img, double angle, BitmapSource temp)
        {
            // For example, angle 10 gives a factor of 0.446428572. A 1000x600 image then gets
            // scaledW = 446 and scaledH = 268. Angle 0 gives zero, so the crop is the full image.
            // As the factor nears 1, the crop width and height shrink toward zero.
            double zoomFactorScaled = Math.Abs((angle / 10) * 0.446428572);
            int scaledW = (int)Math.Round(img.PixelWidth * zoomFactorScaled, MidpointRounding.AwayFromZero);
            int scaledH = (int)Math.Round(img.PixelHeight * zoomFactorScaled, MidpointRounding.AwayFromZero);

            //zoom in
            if (angle > 0)
            {
                // For positive angles the crop keeps the left side and drops the top rows. With
                // the example above, the rectangle is (0, 268, 554, 332).
                temp = new CroppedBitmap(temp, new Int32Rect(0, scaledH, img.PixelWidth - scaledW, img.PixelHeight - scaledH));
            }

            else
            {
                // For zero or negative angles the crop drops the left columns and keeps the top
                // rows.
                temp = new CroppedBitmap(temp, new Int32Rect(scaledW, 0, img.PixelWidth - scaledW, img.PixelHeight - scaledH));
            }

            return temp;
        }

        /// <summary>
        /// Rotates an image by the given angle and renders it onto a canvas of the original size.
        /// </summary>
        private static BitmapSource CreateTransformedBitmap(BitmapSource img, double angle)
        {
            // A near-zero angle skips rendering and returns the source as is.
            if (Math.Abs(angle) < 0.001)
            {
                return img;
            }

            var transformation = new RotateTransform();

            // Rotate about the top-left corner of the image
            transformation.CenterX = 0;
            transformation.CenterY = 0;
            transformation.Angle = angle;

            var image = new Image();
            image.Source = img;
            image.RenderTransform = transformation;

            var canvas = new Canvas();
            canvas.Children.Add(image);
            // The canvas has the source's size, so corners rotated past its bounds are cut off,
            // and uncovered areas stay empty in the render.
            canvas.Arrange(new System.Windows.Rect(0, 0, img.PixelWidth, img.PixelHeight));

            //
            // Save our transformed image out...
            //
            var bitmap = new RenderTargetBitmap(
                img.PixelWidth,
                img.PixelHeight,
                img.DpiX,
                img.DpiY,
                PixelFormats.Default
            );

            // The bitmap uses the source's pixel size and DPI, so the output has the same
            // dimensions as the input.
            bitmap.Render(canvas);

            return bitmap;
        }
    }
}
