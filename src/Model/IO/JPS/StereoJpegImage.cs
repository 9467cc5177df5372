/*
 * Holds a stereo JPEG as separate byte segments: a leading header, an optional APP3 stereo layout
 * segment and the image data after them. Encoding writes these in that order to one file, so
 * APP0Segment, CombinedImageDataSegment and, when APP3 is written, APP3Segment must all be set
 * before EncodeJpegStereoImage is called. Decoding loads the combined data as one bitmap and
 * splits it into a left and a right half.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using MPO_Editor.Model.Content;
using MPO_Editor.Model.StereoImages;
using MPO_Editor.Services.Alerter;
using MPO_Editor.Services.ServiceManager;

namespace MPO_Editor.Model.IO.JPS
{
    public class StereoJpegImage
    {
        #region Fields
        private string _fileName;

        private string _fullImgPath;

        /// <summary>
        /// These are the standard two-byte JPEG markers: start of image, end of image, quantization
        /// table, and application segments 0 and 3.
        /// </summary>
        public readonly byte[] SOI = new byte[2] {
            0xff,
            0xd8
        };

        public readonly byte[] EOI = new byte[2] {
            0xff,
            0xd9
        };

        public readonly byte[] DQT = new byte[2] {
            0xff,
            0xdb
        };

        public readonly byte[] APP0 = new byte[2] {
            0xff,
            0xe0
        };

        public readonly byte[] APP3 = new byte[2] {
            0xff,
            0xe3
        };

        public static readonly byte[] BYTE = new byte[2] {
            1,
            0
        };

        public static readonly byte[] SHORT = new byte[2] {
            3,
            0
        };

        public static readonly byte[] LONG = new byte[2] {
            4,
            0
        };

        public static readonly byte[] RATIONAL = new byte[2] {
            5,
            0
        };

        public static readonly byte[] UNDEFINED = new byte[2] {
            7,
            0
        };

        public static readonly byte[] SLONG = new byte[2] {
            9,
            0
        };

        /// <summary>
        /// Bytes written first, so they must open the JPEG. The export code fills this with the SOI
        /// marker plus any APP0 segment that follows it.
        /// </summary>
        private byte[] _app0Segment;

        private byte[] _app3Segment;

        private byte[] _leftImageDataSegment;

        private byte[] _rightImageDataSegment;

        /// <summary>
        /// Every byte that comes after the header and the APP3 segment in the written file.
        /// </summary>
        private byte[] _imageDataSegment;
        #endregion Fields

        #region Constructors
        public StereoJpegImage(string fullImagePath)
        {
            this._fullImgPath = fullImagePath;

            // Takes the text after the last backslash, so "C:\x\a.jps" gives "a.jps". A path with
            // no backslash is used whole.
            _fileName = fullImagePath.Split('\\').Last();
        }
        #endregion Constructors

        #region Properties
        public string FileName
        {
            get
            {
                return this._fileName;
            }

            set
            {
                this._fileName = value;
            }
        }

        public string FullImgPath
        {
            get
            {
                return this._fullImgPath;
            }

            set
            {
                this._fullImgPath = value;
            }
        }

        public byte[] APP0Segment
        {
            get
            {
                return this._app0Segment;
            }

            set
            {
                this._app0Segment = value;
            }
        }

        public byte[] APP3Segment
        {
            get
            {
                return this._app3Segment;
            }

            set
            {
                this._app3Segment = value;
            }
        }

        public byte[] LeftImageDataSegment
        {
            get
            {
                return this._leftImageDataSegment;
            }

            set
            {
                this._leftImageDataSegment = value;
            }
        }

        public byte[] RightImageDataSegment
        {
            get
            {
                return this._rightImageDataSegment;
            }

            set
            {
                this._rightImageDataSegment = value;
            }
        }

        public byte[] CombinedImageDataSegment
        {
            get
            {
                return this._imageDataSegment;
            }

            set
            {
                this._imageDataSegment = value;
            }
        }
        #endregion Properties

        #region Image Encoding
        /// <summary>
        /// Encodes this JPS to file.
        /// </summary>
        public void EncodeJpegStereoImage(bool writeAPP3 = true)
        {
            // Rebuilds the path from the current directory part and the current FileName, so a
            // changed FileName takes effect. For example, "C:\x\old.jps" with FileName "new.jps"
            // becomes "C:\x\new.jps". With no backslash, LastIndexOf gives -1, so nothing is kept
            // and the path is just the name.
            _fullImgPath = _fullImgPath.Remove(_fullImgPath.LastIndexOf('\\') + 1) + _fileName;

            // FileMode.Create truncates any existing file at this path.
            FileStream fs = new FileStream(this._fullImgPath, FileMode.Create, FileAccess.Write);
            fs.Write(this.APP0Segment, 0, this.APP0Segment.Length);
            // Skipping APP3 leaves only header and image data, which is a plain JPEG.
            if (writeAPP3)
            {
                fs.Write(this.APP3Segment, 0, this.APP3Segment.Length);
            }
            fs.Write(this.CombinedImageDataSegment, 0, this.CombinedImageDataSegment.Length);
            fs.Close();
        }
        #endregion Image Encoding

        #region Image Decoding
        /// <summary>
        /// Decodes a JPS to a StereoImage.
        /// </summary>
        /// <returns></returns>
        public StereoImage DecodeJpegStereoImage(bool keepImageArrangement = true, bool forceLoad = false)
        {
            MemoryStream ms = new MemoryStream(this.CombinedImageDataSegment, 0, this.CombinedImageDataSegment.Length);

            BitmapImage combImage = new BitmapImage();
            combImage.BeginInit();
            combImage.StreamSource = ms;
            combImage.EndInit();
            // Freezing makes the bitmap immutable, so it can be shared, for example across
            // threads.
            combImage.Freeze();

            if (!forceLoad)
            {
                // Accepts only images wider than 21/9 of their height. A 3840x1080 image passes,
                // because 21*1080/9 = 2520. A 1920x1080 image fails and null is returned.
                // forceLoad skips this test.
                if (combImage.PixelWidth <= 21 * combImage.PixelHeight / 9d)
                {
                    // this is not two images side by side -> return null
                    return null;
                }
            }
            //split combImage
            CroppedBitmap leftBitmap = new CroppedBitmap(combImage, new Int32Rect(0, 0, combImage.PixelWidth / 2, combImage.PixelHeight));
            leftBitmap.Freeze();

            // The right half starts at width/2 with integer division. With an odd width such as
            // 3841, both halves are 1920 wide and the last column is dropped.
            CroppedBitmap righBitmap = new CroppedBitmap(combImage, new Int32Rect(combImage.PixelWidth / 2, 0, combImage.PixelWidth / 2, combImage.PixelHeight));
            righBitmap.Freeze();

            // When false, the halves are swapped: the right half is passed where the left is
            // expected.
            if (keepImageArrangement)
            {
                return new StereoImage(this._fullImgPath, leftBitmap, righBitmap);
            }
            return new StereoImage(this._fullImgPath, righBitmap, leftBitmap);
        }
        #endregion Image Decoding
    }
}
