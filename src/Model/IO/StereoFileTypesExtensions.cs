namespace MPO_Editor.Model.IO
{
    /// <summary>
    /// File name extensions of the stereo file types.
    /// </summary>
    public static class StereoFileTypesExtensions
    {
        /// <summary>
        /// The extension StereoJpegImageExport.SaveAsSSI appends.
        /// </summary>
        public const string SSIExtension = ".ssi";
    }
}
