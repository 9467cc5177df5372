/*
 * Pairs a left and right bitmap under one name. It rejects an empty name or a missing image at
 * construction, builds itself from a RawStereoImage, and copies itself in two ways.
 */
using System;
using System.Windows.Media.Imaging;

namespace MPO_Editor.Model.StereoImages
{
    /// <summary>
    /// Container for stereo image data.
    /// Contains Right and Left Image and a ImageName
    /// </summary>
    public class StereoImage
    {
        public string ImageName;

        public StereoImage(string name, BitmapSource leftImg, BitmapSource rightImg)
        {
            // Only an empty name or a null image is rejected, and a null name passes.
            if (name == "" || leftImg == null || rightImg == null)
                throw new InvalidOperationException("Invalid input paramerters");
            ImageName = name;
            LeftImage = leftImg;
            RightImage = rightImg;
        }

        /// <summary>
        /// This path skips the other constructor's checks and rebuilds both bitmaps as Bgra32 from
        /// the planes.
        /// </summary>
        public StereoImage(RawStereoImage imageData)
        {
            ImageName = imageData.Name;
            LeftImage = imageData.LeftImageData.GetBitmap();
            RightImage = imageData.RightImageData.GetBitmap();
        }

        public BitmapSource LeftImage { get; set; }

        public BitmapSource RightImage { get; set; }

        public StereoImage Clone()
        {
            // Clone makes modifiable copies of both bitmaps.
            return new StereoImage( ImageName, LeftImage.Clone(), RightImage.Clone());
        }

        public StereoImage DeepClone()
        {
            // DeepClone instead takes frozen copies, which are read-only and can be used across
            // threads.
            return new StereoImage(ImageName, LeftImage.GetAsFrozen() as BitmapSource, RightImage.GetAsFrozen() as BitmapSource);
        }
    }
}
