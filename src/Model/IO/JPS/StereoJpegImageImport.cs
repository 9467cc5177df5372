using System;
using System.IO;
using MPO_Editor.Model.StereoImages;

namespace MPO_Editor.Model.IO.JPS
{
    /// <summary>
    ///     Represents a side-by-side stereo JPEG (JPS or JPG) that is imported and converted into an
    ///     instance of the StereoImage class
    /// </summary>
    public class StereoJpegImageImport
    {
        private readonly StereoJpegImage _jpsRepresentation;

        public StereoJpegImageImport(string fullImagePath)
        {
            _jpsRepresentation = new StereoJpegImage(fullImagePath);
        }

        /// <summary>
        /// Reads the whole file as the combined image data and splits it into both eyes. Returns
        /// null for a picture that is not two pictures side by side, unless forceLoad is set.
        /// Throws InvalidOperationException if the file is missing or cannot be decoded.
        /// </summary>
        public StereoImage LoadJPS(bool forceLoad)
        {
            try
            {
                _jpsRepresentation.CombinedImageDataSegment = File.ReadAllBytes(_jpsRepresentation.FullImgPath);
                return _jpsRepresentation.DecodeJpegStereoImage(true, forceLoad);
            }
            catch (Exception e) when (!(e is InvalidOperationException))
            {
                throw new InvalidOperationException("The file is no valid stereo JPEG", e);
            }
        }

        /// <summary>
        /// Like LoadJPS(true), as a .jps is a stereo picture by its type, but returns null
        /// instead of throwing for an invalid file.
        /// </summary>
        public StereoImage TryLoadJPS()
        {
            try
            {
                return LoadJPS(true);
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }
    }
}
