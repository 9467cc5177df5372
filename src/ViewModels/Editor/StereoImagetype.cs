namespace MPO_Editor.ViewModels.Editor
{
    /// <summary>
    /// The file types a stereo image is saved as. MultiplePictureObject comes first: it is the
    /// default, and AdvancedSettings() leaves the value at zero.
    /// </summary>
    public enum StereoImagetype
    {
        MultiplePictureObject,
        JpegStereo,
        JpegSingle,
        StereoStillImage,
        JpegPair
    }
}
