// Stand-in for the outside XperiCode.JpegMetadata library (not served by any registry here).
// It holds only what this program calls: the constructor from a file path and Save(), which
// re-saves the JPEG file's metadata in place through WPF's JPEG codec.
using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace XperiCode.JpegMetadata
{
    public class JpegMetadataAdapter
    {
        private readonly string _path;

        public JpegMetadataAdapter(string path)
        {
            _path = path;
        }

        /// <summary>
        /// Decodes the file and writes it back to the same path with its metadata, using a JPEG
        /// encoder. Returns true on success and false if the file could not be read or written.
        /// </summary>
        public bool Save()
        {
            try
            {
                byte[] saved;
                // The source stays open until the new file is encoded, since the frame's metadata
                // is read from it.
                using (var source = new MemoryStream(File.ReadAllBytes(_path)))
                using (var target = new MemoryStream())
                {
                    var decoder = new JpegBitmapDecoder(source, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                    var frame = decoder.Frames[0];
                    var metadata = frame.Metadata as BitmapMetadata;

                    var encoder = new JpegBitmapEncoder { QualityLevel = 100 };
                    encoder.Frames.Add(BitmapFrame.Create(frame, frame.Thumbnail, metadata != null ? metadata.Clone() : null, frame.ColorContexts));
                    encoder.Save(target);
                    saved = target.ToArray();
                }

                File.WriteAllBytes(_path, saved);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
