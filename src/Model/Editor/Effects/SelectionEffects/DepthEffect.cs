/*
 * Shifts stereo depth by cropping the left and right images horizontally in opposite directions by
 * the same pixel count, shrinking the height so each crop keeps the source aspect ratio.
 * ApplyEffect reads the offset from DepthSettings, crops each eye in its own Parallel.Invoke
 * delegate, and returns a new StereoImage with the original name.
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
    public class DepthEffect : ISelectionEffect
    {
        public DepthEffect()
        {
            EffectName = EffectName.Depth;
        }

        public EffectName EffectName { get; private set; }

        public StereoImage ApplyEffect(StereoImage image, ref IEffectSettings settings)
        {
            var leftRendererTarget = image.LeftImage;
            var rightRendererTarget = image.RightImage;

            // Settings of any other type, or null, make the method return null rather than an
            // image.
            var depthChange = (settings as DepthSettings);

            if (depthChange == null) return null;

            var newLeftImage = leftRendererTarget;

            var newRightImage = rightRendererTarget;

            var parallelOptions = new ParallelOptions
            {
                TaskScheduler =
                    System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext()
            };

            // Parallel.Invoke returns only once both delegates finish, so both new images are
            // assigned before the pair is built; the delegates are queued to the caller's
            // synchronization context, and FromCurrentSynchronizationContext throws
            // InvalidOperationException if there is none.
            Parallel.Invoke(parallelOptions,
                () =>
                {
                    newLeftImage = ChangeImageCutAndSize(leftRendererTarget, 
                        depthChange.DepthChange, true);
                },
                () =>
                {
                    newRightImage = ChangeImageCutAndSize(rightRendererTarget, 
                        depthChange.DepthChange, false);
                }
            );
            
            return new StereoImage(image.ImageName, newLeftImage, newRightImage);
        }

        /// <summary>
        /// Removes |offsetChange| columns and trims rows to keep the aspect ratio, centered
        /// vertically. For 1000x500 and offset 100: ratio 0.5, width 900, height 450, cutStart 25;
        /// the left eye keeps columns 0-899 and the right eye columns 100-999. A negative offset
        /// swaps which eye loses its left columns, and zero returns the full frame.
        /// </summary>
        private static BitmapSource ChangeImageCutAndSize(BitmapSource originalImage, int offsetChange, bool isLeftImage=true)
        {
            var cutIndex = offsetChange;

            var widthHeightRatio = ((double)originalImage.PixelHeight / (double)originalImage.PixelWidth);

            var modifiedwidth = originalImage.PixelWidth - Math.Abs(cutIndex);
            var modifiedHeight = (int)(modifiedwidth * widthHeightRatio);

            var cutStart = (originalImage.PixelHeight - modifiedHeight) / 2;

            return cutIndex > 0 ? 
                isLeftImage ?
                new CroppedBitmap(originalImage, new System.Windows.Int32Rect(0, cutStart, modifiedwidth, modifiedHeight)) 
                : new CroppedBitmap(originalImage, new System.Windows.Int32Rect(cutIndex, cutStart, modifiedwidth, modifiedHeight))
                : isLeftImage ? 
                new CroppedBitmap(originalImage, new System.Windows.Int32Rect(Math.Abs(cutIndex), cutStart, modifiedwidth, modifiedHeight))
                        : new CroppedBitmap(originalImage, new System.Windows.Int32Rect(0, cutStart, modifiedwidth, modifiedHeight)); 
        }
    }
}
