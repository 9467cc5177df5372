namespace MPO_Editor.Model.IO
{
    /// <summary>
    /// The file types the stereo image creator saves a picked pair as: each is one file, so the
    /// JPG pair of the editor's save dialog (StereoImagetype.JpegPair) is not among them.
    /// MultiplePictureObject comes first: it is the creator's default.
    /// </summary>
    public enum SingleStereoFileType
    {
        MultiplePictureObject,
        JpegStereo,
        JpegSingle,
        StereoStillImage
    }
}
