using MPO_Editor.Model.StereoImages;

namespace MPO_Editor.Utils.UserControls.Interfaces
{
    /// <summary>
    /// An image view that shows a stereo image and can hold the next one ready.
    /// </summary>
    public interface ICachedImageView
    {
        void ShowImage(StereoImage imageToShow, StereoImage nextImageToCache = null);

        void ShowPreviousImage(StereoImage imageToShow);
    }
}
