using System;
using System.IO;
using MPO_Editor.Model.StereoImages;

namespace MPO_Editor.Model.IO.MPO
{
    /// <summary>
    ///     Represents a MPO File thats imported and converted into an instance of the StereoImage Class
    /// </summary>
    public partial class MultiplePictureObjectImport
    {
        private readonly MultiplePictureObject _multiplePictureObject;

        /// <summary>
        ///     Initializes a new instance of the <see cref="MultiplePictureObjectImport" /> class.
        /// </summary>
        /// <param name="fullImagePath">The full image path.</param>
        public MultiplePictureObjectImport(string fullImagePath)
        {
            if (!File.Exists(fullImagePath))
                throw new InvalidOperationException("The given file path contains no file");

            _multiplePictureObject = new MultiplePictureObject(fullImagePath);
        }

        /// <summary>
        ///     Loads the MPO-File and converts it to an instance of the StereoImage Class
        /// </summary>
        public StereoImage LoadMPO()
        {
            // Must run before decoding, because it fills both data segments.
            ParseMultiPicureFormat();

            return _multiplePictureObject.DecodeMultiplePictureObject();
        }

      private void ParseMultiPicureFormat()
        {
            var file = GetFileAsByteArray();

            var offsetOfAttributeIFD = GetOffsetOfAttributeIFD(file, 2);
            EnsureRange(file, offsetOfAttributeIFD, 4);
            var valueImage1 = GetLengthOfFirstJpeg(file, offsetOfAttributeIFD);
            // JPEG segment lengths are big-endian, and bytes +2 and +3 follow the two-byte marker
            // at offsetOfAttributeIFD. The length leaves the marker out, so the segment ends 2 bytes
            // further on.
            var segmentLength = 2 + (file[offsetOfAttributeIFD + 2] << 8 | file[offsetOfAttributeIFD + 3]);
            // The cast to long stops offset plus length from overflowing int. A negative length
            // read from the header is rejected here as well.
            EnsureRange(file, (long)offsetOfAttributeIFD + segmentLength, valueImage1);

            _multiplePictureObject.FirstImageDataSegment = new byte[valueImage1];

            Array.Copy(file, offsetOfAttributeIFD + segmentLength, _multiplePictureObject.FirstImageDataSegment, 0, valueImage1);

            // The stored offset counts from 4 bytes past offsetOfAttributeIFD. Example: found at
            // 30 with 10000 stored gives 10034.
            var offsetOfSecondImage = GetOffsetOfSecondJpeg(file, offsetOfAttributeIFD) + offsetOfAttributeIFD + 4;
            EnsureRange(file, offsetOfSecondImage, 1);

            offsetOfAttributeIFD = GetOffsetOfAttributeIFD(file, offsetOfSecondImage);
            EnsureRange(file, offsetOfAttributeIFD, 4);
            segmentLength = 2 + (file[offsetOfAttributeIFD + 2] << 8 | file[offsetOfAttributeIFD + 3]);
            // Covers everything after the second picture's segment up to the end of the file.
            var remaining = file.Length - offsetOfAttributeIFD - segmentLength;
            EnsureRange(file, (long)offsetOfAttributeIFD + segmentLength, remaining);
            // The destination holds file.Length - valueImage1 bytes, which can exceed remaining;
            // the extra tail stays zero. A larger remaining would overrun the destination.
            if (remaining > file.Length - valueImage1)
                throw new InvalidOperationException("The MPO file is corrupt, a segment lies outside the file");

            _multiplePictureObject.SecondImageDataSegment = new byte[file.Length - valueImage1];
            Array.Copy(file, offsetOfAttributeIFD + segmentLength, _multiplePictureObject.SecondImageDataSegment, 0, remaining);


        }


        /// <summary>
        /// Computed in long so offset + count cannot wrap. Negative values read from corrupt
        /// headers throw here.
        /// </summary>
        private static void EnsureRange(byte[] file, long offset, long count)
        {
            if (offset < 0 || count < 0 || offset + count > file.Length)
                throw new InvalidOperationException("The MPO file is corrupt, a segment lies outside the file");
        }

        /// <summary>
        /// Returns the offset of the first APP2 marker (FF E2) at or after startIndex whose segment
        /// carries the MP format identifier "MPF\0". The two bytes after the marker hold the
        /// segment length.
        /// </summary>
        private static int GetOffsetOfAttributeIFD(byte[] file, int startIndex)
        {
            for (var i = startIndex; i + 8 <= file.Length; i++)
            {
                if (file[i] == 0XFF && file[i + 1] == 0XE2 &&
                    file[i + 4] == 'M' && file[i + 5] == 'P' && file[i + 6] == 'F' && file[i + 7] == 0)
                {
                    return i;
                }
            }

            throw new InvalidOperationException("The MPO file is corrupt, no MP extension (APP2 MPF segment) was found");
        }

        private byte[] GetFileAsByteArray()
        {
            byte[] file;
            using (var fileStream = new FileStream(_multiplePictureObject.FullImgPath, FileMode.Open, FileAccess.Read))
            {
                file = new byte[fileStream.Length];
                fileStream.Read(file, 0, (int)fileStream.Length);
            }
            return file;
        }

        /// <summary>
        /// Scans from offsetAttributeIFD1 for bytes 02 B0, only within the first 64 KiB and while
        /// 24 bytes remain. It then reads bytes 20 to 23 after the match as a little-endian int. A
        /// value with the top bit set comes out negative and fails EnsureRange.
        /// </summary>
        private int GetLengthOfFirstJpeg(byte[] file, int offsetAttributeIFD1)
        {
            byte[] sizeOfJpeg1 = {
                                   0X02,
                                   0XB0
                                     };

            //Suche nach B00200000004 and nimm daraus den Wert f. die L채nge => LenghtImage1
            for (var i = offsetAttributeIFD1; i <= UInt16.MaxValue && i + 24 <= file.Length; i++)
            {
                if (file[i] == sizeOfJpeg1[0] && file[i + 1] == sizeOfJpeg1[1])
                {
                    byte[] valueImage1 = new byte[4];
                    {
                        for (var j = i + 20; j < i + 24; j++)
                        {
                            valueImage1[j - i - 20] = file[j];
                        }

                        return valueImage1[3] << 24 | valueImage1[2] << 16 | valueImage1[1] << 8 | valueImage1[0];
                    }
                }
            }

            throw new InvalidOperationException("Der Wert unter dem der Marker B00200000004 gesucht wurde, konnte nicht gefunden werden ");
        }

        /// <summary>
        /// Uses the same tag search, but reads bytes 40 to 43 after the match and needs 44 bytes
        /// left. A negative result makes the caller's offset fail EnsureRange.
        /// </summary>
        private int GetOffsetOfSecondJpeg(byte[] file, int offsetAttributeIFD1)
        {
            byte[] mpEntryTag = {
                                   0X02,
                                   0XB0
                                     };

            for (var i = offsetAttributeIFD1; i <= UInt16.MaxValue && i + 44 <= file.Length; i++)
            {
                if (file[i] == mpEntryTag[0] && file[i + 1] == mpEntryTag[1])
                {
                    var offsetImage2 = new byte[4];
                    Array.Copy(file, i + 40, offsetImage2, 0, 4);

                    return offsetImage2[3] << 24 | offsetImage2[2] << 16 | offsetImage2[1] << 8 | offsetImage2[0];
                }
            }

            throw new InvalidOperationException("Der Offset unter dem der Marker B00200000004 gesucht wurde, konnte nicht gefunden werden ");
        }
    }
}
