/*
 * Holds the pieces of a two-image stereo JPEG file and converts them either to a file on disk or
 * to a pair of decoded bitmaps. Callers fill the six segment properties first.
 * EncodeMultiplePictureObject writes them to FullImgPath in the order APP1, APP2, data for the
 * first image, then 24 zero bytes, then the same three for the second image.
 * DecodeMultiplePictureObject prefixes each image's data segment with SOI to make a standalone
 * JPEG stream and returns both frozen bitmaps as a StereoImage. A null segment makes either method
 * throw.
 */
using System;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using MPO_Editor.Model.StereoImages;

namespace MPO_Editor.Model.IO.MPO
{
    public class MultiplePictureObject
    {
        /// <summary>
        /// Two-byte JPEG markers, in file order: 0xFF followed by the marker code. Decoding uses
        /// only SOI.
        /// </summary>
        public readonly byte[] SOI = new byte[2] {0xFF, 0xD8};
        public readonly byte[] EOI = new byte[2] {0xFF, 0xD9};
        public readonly byte[] DQT = new byte[2] {0xFF, 0xDB};
        public readonly byte[] APP1 = new byte[2] {0xFF, 0xE1};
        public readonly byte[] APP2 = new byte[2] {0xFF, 0xE2};
        /// <summary>
        /// TIFF/EXIF field type codes (7, 4, 5, 10), stored as two little-endian bytes.
        /// </summary>
        public static readonly byte[] UNDEFINED = new byte[2] {0x07, 0x00};
        public static readonly byte[] LONG = new byte[2] {0x04, 0x00};
        public static readonly byte[] RATIONAL = new byte[2] {0x05, 0x00};
        public static readonly byte[] SRATIONAL = new byte[2] {0x0a, 0x00};

        private string _fileName;
        private string _fullImgPath;

        private byte[] _firstImageAPP1Segment;
        private byte[] _firstImageAPP2Segment;
        private byte[] _firstImageDataSegment;

        private byte[] _secondImageAPP1Segment;
        private byte[] _secondImageAPP2Segment;
        private byte[] _secondImageDataSegment;

        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        public string FullImgPath
        {
            get { return _fullImgPath; }
            set { _fullImgPath = value; }
        }

        public byte[] FirstImageAPP1Segment
        {
            get { return _firstImageAPP1Segment; }
            set { _firstImageAPP1Segment = value; }
        }

        public byte[] FirstImageAPP2Segment
        {
            get { return _firstImageAPP2Segment; }
            set { _firstImageAPP2Segment = value; }
        }

        public byte[] FirstImageDataSegment
        {
            get { return _firstImageDataSegment; }
            set { _firstImageDataSegment = value; }
        }

        public byte[] SecondImageAPP1Segment
        {
            get { return _secondImageAPP1Segment; }
            set { _secondImageAPP1Segment = value; }
        }

        public byte[] SecondImageAPP2Segment
        {
            get { return _secondImageAPP2Segment; }
            set { _secondImageAPP2Segment = value; }
        }

        public byte[] SecondImageDataSegment
        {
            get { return _secondImageDataSegment; }
            set { _secondImageDataSegment = value; }
        }

        public MultiplePictureObject(string fullImagePath)
        {
            FullImgPath = fullImagePath;
            // Takes the text after the last backslash, so "C:\\a\\b.mpo" gives "b.mpo". A path
            // with no backslash is kept whole.
            FileName = fullImagePath.Split('\\').Last();
        }

        public void EncodeMultiplePictureObject()
        {
            // FileMode.Create truncates an existing file at FullImgPath. The segments are written
            // as they are, with no markers added.
            FileStream fs_stereoImage = new FileStream(FullImgPath, FileMode.Create, FileAccess.Write);

            #region Write First Image
            fs_stereoImage.Write(FirstImageAPP1Segment, 0, FirstImageAPP1Segment.Length);
            fs_stereoImage.Write(FirstImageAPP2Segment, 0, FirstImageAPP2Segment.Length);
            fs_stereoImage.Write(FirstImageDataSegment, 0, FirstImageDataSegment.Length);
            #endregion

            #region Write 24 bytes of "dead space"
            // Six writes of 4 zero bytes each put 24 bytes between the end of the first image and
            // the start of the second.
            for (int i = 0; i < 6; i++)
            {
                fs_stereoImage.Write(new byte[]
                            {
                                0x00, 0x00, 0x00, 0x00,
                            },
                                     0, 0x04);
            }
			#endregion 
	
            #region Write Second Image
            fs_stereoImage.Write(SecondImageAPP1Segment, 0, SecondImageAPP1Segment.Length);
            fs_stereoImage.Write(SecondImageAPP2Segment, 0, SecondImageAPP2Segment.Length);
            fs_stereoImage.Write(SecondImageDataSegment, 0, SecondImageDataSegment.Length);
            #endregion

            fs_stereoImage.Close();
        }

        public StereoImage DecodeMultiplePictureObject()
        {
            // The buffer has 2 bytes for SOI, the data and 2 extra bytes. Nothing is copied into
            // the extra bytes, so they stay zero. With a 1000-byte segment the buffer is 1004
            // bytes: SOI at 0–1, data at 2–1001 and zeros at 1002–1003.
            byte[] leftImageAssembled = new byte[SOI.Length +
                                                 FirstImageDataSegment.Length + 2];

            SOI.CopyTo(leftImageAssembled, 0);
            FirstImageDataSegment.CopyTo(leftImageAssembled, SOI.Length);

            //lhs memory stream
            MemoryStream lsm = new MemoryStream(leftImageAssembled, 0, leftImageAssembled.Length);

            BitmapImage leftImage = new BitmapImage();
            try
            {
                leftImage.BeginInit();
                leftImage.StreamSource = lsm;
                leftImage.EndInit();
                leftImage.Freeze(); //needed so it can be accessed from other threads
            }
            catch (Exception wtf)
            {
                Console.WriteLine(wtf.Message);
                return GenericIO.LoadMPO(FullImgPath, false);
            }

            // Built the same way as the left buffer. This decode has no catch, so its exceptions
            // reach the caller.
            byte[] rightImageAssembled = new byte[SOI.Length +
                                                  SecondImageDataSegment.Length + 2];

            SOI.CopyTo(rightImageAssembled, 0);
            SecondImageDataSegment.CopyTo(rightImageAssembled, SOI.Length);

            //rhs memory stream
            MemoryStream rsm = new MemoryStream(rightImageAssembled, 0, rightImageAssembled.Length);

            BitmapImage rightImage = new BitmapImage();
            rightImage.BeginInit();
            rightImage.StreamSource = rsm;
            rightImage.EndInit();
            rightImage.Freeze(); //needed so it can be accessed from other threads

            // Both images share FullImgPath as the stereo image's path.
            return new StereoImage(FullImgPath, leftImage, rightImage);
        }
    }
}
