/*
 * Corrects vertical parallax by cropping the left and right images vertically in opposite
 * directions by the same pixel count, narrowing the width so each crop keeps the source aspect
 * ratio. ApplyEffect reads the offset from VerticalParalaxFixSettings, crops each eye in its own
 * Parallel.Invoke delegate, and returns a new StereoImage with the original name.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using MPO_Editor.Model.Editor.Settings;
using MPO_Editor.Model.Editor.Settings.SelectionEffects;
using MPO_Editor.Model.StereoImages;

namespace MPO_Editor.Model.Editor.Effects.SelectionEffects
{
    public class VerticalParalaxFixEffect : ISelectionEffect
    {
        public VerticalParalaxFixEffect()
        {
            EffectName = EffectName.Vertical_Fix;
        }

        public EffectName EffectName { get; private set; }

        public StereoImage ApplyEffect(StereoImage image, ref IEffectSettings settings)
        {
            var leftRendererTarget = image.LeftImage;
            var rightRendererTarget = image.RightImage;

            // Settings of any other type, or null, make the method return null rather than an
            // image.
            var verticalParalaxFixChange = (settings as VerticalParalaxFixSettings);

            if (verticalParalaxFixChange == null) return null;

            var newLeftImage = leftRendererTarget;

            var newRightImage = rightRendererTarget;

            // Both delegates are queued to the caller's synchronization context;
            // TaskScheduler.FromCurrentSynchronizationContext throws InvalidOperationException if
            // the calling thread has none, and Parallel.Invoke waits for both before the pair is
            // built.
            var parallelOptions = new ParallelOptions
            {
                TaskScheduler =
                    System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext()
            };

            Parallel.Invoke(parallelOptions,
                () =>
                {
                    newLeftImage = ChangeImageCutAndSize(leftRendererTarget,
                        verticalParalaxFixChange.VerticalParalaxChange, true);
                },
                () =>
                {
                    newRightImage = ChangeImageCutAndSize(rightRendererTarget,
                        verticalParalaxFixChange.VerticalParalaxChange, false);
                }
            );

            return new StereoImage(image.ImageName, newLeftImage, newRightImage);
        }

        /// <summary>
        /// Removes |offsetChange| rows and trims columns to keep the aspect ratio, centered
        /// horizontally. For 1000x500 and offset 50: ratio 2, height 450, width 900, cutStart 50;
        /// the left eye keeps rows 50-499 and the right eye rows 0-449. A negative offset swaps
        /// which eye loses its top rows, and zero returns the full frame.
        /// </summary>
        private static BitmapSource ChangeImageCutAndSize(BitmapSource originalImage, int offsetChange, bool isLeftImage=true)
        {
            var cutIndex = offsetChange;

            var widthHeightRatio = ((double)originalImage.PixelWidth / (double)originalImage.PixelHeight);

            var modifiedHeight = originalImage.PixelHeight - Math.Abs(cutIndex);
            var modifiedWidth = (int)(modifiedHeight * widthHeightRatio);

            var cutStart = (originalImage.PixelWidth - modifiedWidth) / 2;
            
            return cutIndex > 0 ?
                isLeftImage ? 
                new CroppedBitmap(originalImage, new System.Windows.Int32Rect(cutStart, cutIndex, modifiedWidth, modifiedHeight))
                : new CroppedBitmap(originalImage, new System.Windows.Int32Rect(cutStart, 0, modifiedWidth, modifiedHeight)) 
                : isLeftImage ?
                new CroppedBitmap(originalImage, new System.Windows.Int32Rect(cutStart, 0, modifiedWidth, modifiedHeight)) 
                 : new CroppedBitmap(originalImage, new System.Windows.Int32Rect(cutStart, Math.Abs(cutIndex), modifiedWidth, modifiedHeight)); 
        }
    }
}
