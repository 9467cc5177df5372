using MPO_Editor.Model.Content;
using MPO_Editor.Model.StereoImages;
using MPO_Editor.Services.Alerter;
using MPO_Editor.Services.ServiceManager;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;
using XperiCode.JpegMetadata;

namespace MPO_Editor.Model.IO.MPO
{
    using System.Windows.Media;

    /// <summary>
    ///     Represents a StereoImage which is exported as a MPO File
    /// </summary>
    public partial class MultiplePictureObjectExport
    {
        private readonly StereoImage _stereoImage;
        private readonly MultiplePictureObject _multiplePictureObject;

        /// <summary>
        ///     Initializes a new instance of the MultiplePictureObjectExport class.
        /// </summary>
        /// <param name="stereoImage">The stereoImage to Export</param>
        public MultiplePictureObjectExport(StereoImage stereoImage)
        {
            if (stereoImage.LeftImage == null || stereoImage.RightImage == null)
                throw new InvalidOperationException("Both images must not be empty");
            if (String.IsNullOrEmpty(stereoImage.ImageName))
                throw new InvalidOperationException("ImageName must not be empty");

            _stereoImage = stereoImage;
            // Keeps the trailing backslash. With no backslash LastIndexOf gives -1, so directory
            // is empty and the path stays relative. Example: C:\pics\shot.jpg gives C:\pics\ and
            // later shot.MPO.
            var directory = _stereoImage.ImageName.Substring(0, _stereoImage.ImageName.LastIndexOf('\\') + 1);
            var imageName = _stereoImage.ImageName.Split(new[] { '\\' }).Last();
            // Cuts at the last dot, so shot.v2.jpg becomes shot.v2. A name that is a single '.' is
            // left as it is.
            if (imageName.Contains('.'))
            {
                if (imageName.Length > 1)
                {
                    imageName = imageName.Substring(0, imageName.LastIndexOf('.'));
                }
            }

            imageName = imageName + ".MPO";

            _multiplePictureObject = new MultiplePictureObject(directory + imageName);
        }

        /// <summary>
        ///     Saves an stereoimage as .MPO Photo
        /// </summary>
        public bool SaveAsMPO(bool checkOverwrite = true)
        {
            // An existing file is recorded as Modify whether the user agreed or checkOverwrite
            // skipped the prompt. Only a path with no file is recorded as Add. Either way the
            // entry is recorded before any bytes are written.
            if (File.Exists(_multiplePictureObject.FullImgPath) && checkOverwrite)
            {
                if (ServiceManager.Resolve<IAlerterService>().ShowAlert(String.Format("The file {0} already exists. Do you want to override it?", _multiplePictureObject.FileName), 
                    "Image already exists", MessageBoxButton.YesNo,false, _stereoImage) == MessageBoxResult.No)
                {
                    return false;
                }
                AdjustedContentProvider.Instance.AddItem(_multiplePictureObject.FullImgPath, Operation.Modify);
            }
            else
            {
                if (!checkOverwrite && File.Exists(_multiplePictureObject.FullImgPath))
                    AdjustedContentProvider.Instance.AddItem(_multiplePictureObject.FullImgPath, Operation.Modify);
                else
                    AdjustedContentProvider.Instance.AddItem(_multiplePictureObject.FullImgPath, Operation.Add);
            }

            // Both pictures' segments must exist before the MP extensions are built. WriteMPEntry
            // reads the second picture's APP1 and data lengths and the first picture's APP1
            // length.
            CreateImageDataSegments(true);
            CreateImageDataSegments(false);

            CreateFirstMPExtension();
            CreateSecondMPExtension();
            _multiplePictureObject.EncodeMultiplePictureObject();

            return true;
        }


        /// <summary>
        /// Creates a jpeg image data stream containing the image with a watermark and returns the stream
        /// </summary>
        /// <param name="bitmapSource">the image</param>
        /// <returns>A JPEG stream containing the watermarked image</returns>
        private MemoryStream CreateMetadatedImageStream(BitmapSource bitmapSource)
        {
            
            var bitmapFrame = BitmapFrame.Create(bitmapSource);

            // The pack URI is built from the executing assembly's name, so the logo must be a
            // resource of the assembly holding this class.
            var bitmap2 = BitmapFrame.Create(new BitmapImage(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/MappedResources/BatchImages/3dimage_logo.png",
                UriKind.Absolute)));

            var drawingVisual = new DrawingVisual();
            using (DrawingContext drawingContext = drawingVisual.RenderOpen())
            {
                drawingContext.DrawImage(bitmapFrame, new Rect(0, 0, bitmapFrame.PixelWidth, bitmapFrame.PixelHeight));
                // The logo starts at 60% of the width and height and spans 30% of each, so it ends
                // at 90%. Example: 1920x1080 gives a 576x324 logo at (1152, 648).
                drawingContext.DrawImage(bitmap2, new Rect(0.6 * bitmapFrame.PixelWidth, 0.6 * bitmapFrame.PixelHeight, 0.3 * bitmapFrame.PixelWidth, 0.3 * bitmapFrame.PixelHeight));
            }

            // At 96 DPI one device-independent unit equals one pixel, so the output keeps the
            // source's pixel size even if the source has another DPI.
            var renderTargetBitmap = new RenderTargetBitmap(bitmapFrame.PixelWidth, bitmapFrame.PixelHeight, 96, 96, PixelFormats.Pbgra32);
            renderTargetBitmap.Render(drawingVisual);

            var memoryStream = new MemoryStream();
            var encoder = new JpegBitmapEncoder { QualityLevel = 100, Frames = { BitmapFrame.Create(renderTargetBitmap) } };
            encoder.Save(memoryStream);
            // The stream is returned positioned at its end. Callers take ToArray and own disposal.
            return memoryStream;
        }

        /// <summary>
        /// Gets the data stream from the given bitmap source
        /// </summary>
        /// <param name="bitmapSource">the image</param>
        /// <returns>a stream containing the image data</returns>
        private MemoryStream GetEOIMemoryStream(BitmapSource bitmapSource)
        {
            var memoryStream = new MemoryStream();
            var encoder = new JpegBitmapEncoder { QualityLevel = 100, Frames = { BitmapFrame.Create(bitmapSource) } };
            encoder.Save(memoryStream);
            return memoryStream;
        }

        /// <summary>
        /// Writes the logo-stamped JPEG to tempFilename, replacing any file already there.
        /// </summary>
        private void CreateImageDataStream(bool leftImage, string tempFilename)
        {
            MemoryStream memoryStream;
            if (leftImage)
                memoryStream = CreateMetadatedImageStream(_stereoImage.LeftImage);
            else
                memoryStream = CreateMetadatedImageStream(_stereoImage.RightImage);

            var fileStream = new FileStream(tempFilename, FileMode.Create, FileAccess.Write);
            var buffer = memoryStream.ToArray();
            fileStream.Write(buffer, 0, buffer.Length);
            fileStream.Dispose();
            memoryStream.Dispose();
        }


        private void CreateImageDataSegments(string tempFilename, bool leftImage)
        {
            MemoryStream memoryStream;
            byte[] buffer;
            using (var fileStream = new FileStream(tempFilename, FileMode.Open, FileAccess.Read))
            {
                buffer = new byte[fileStream.Length];
                fileStream.Read(buffer, 0, (int)fileStream.Length);
                memoryStream = new MemoryStream(buffer);
            }
            // The APPn segments that follow the file's own leading FFD8 start at offsetToSOI and
            // end at offsetToSOS, the first marker that is no APPn (FFE0 to FFEF) marker; each
            // segment's big-endian length after its marker counts itself but not the marker.
            // Everything from there to the end becomes imageData.
            var offsetToSOI = 2;
            var offsetToSOS = offsetToSOI;
            while (buffer[offsetToSOS] == 0XFF && (buffer[offsetToSOS + 1] & 0XF0) == 0XE0)
            {
                offsetToSOS += 2 + (buffer[offsetToSOS + 2] << 8 | buffer[offsetToSOS + 3]);
            }
            var offsetToFollowingAppMarker = offsetToSOS;

            // Holds the file's first two bytes, then the bytes from offsetToSOI up to offsetToSOS.
            // Example: offsets 20 and 5000 give 2 + 4980 = 4982 bytes.
            var imageApp1Segment = new byte[2 + offsetToSOS - offsetToSOI];
            var imageData = new byte[(int)memoryStream.Length - offsetToFollowingAppMarker];

            memoryStream.Seek(0, SeekOrigin.Begin);
            memoryStream.Read(imageApp1Segment, 0, 2);
            memoryStream.Seek(offsetToSOI, SeekOrigin.Begin);
            memoryStream.Read(imageApp1Segment, 2, offsetToSOS - offsetToSOI);
            memoryStream.Seek(offsetToFollowingAppMarker, SeekOrigin.Begin);
            memoryStream.Read(imageData, 0, (int)memoryStream.Length - offsetToFollowingAppMarker);
            memoryStream.Dispose();


            if (leftImage)
            {
                _multiplePictureObject.FirstImageAPP1Segment = imageApp1Segment;
                _multiplePictureObject.FirstImageDataSegment = imageData;
            }
            else
            {
                _multiplePictureObject.SecondImageAPP1Segment = imageApp1Segment;
                _multiplePictureObject.SecondImageDataSegment = imageData;
            }
        }

        /// <summary>
        /// Scans one byte at a time, reading two bytes at each offset and comparing them as
        /// uppercase hex without dashes, so marker must be written that way, e.g. "FFD8". The byte
        /// at startIndex itself is tested.
        /// </summary>
        private int GetOffsetOfNextMarker(MemoryStream memoryStream, string marker, int startIndex)
        {
            var currentOffset = startIndex;
            var buffer = new byte[2];
            while (true)
            {
                memoryStream.Seek(currentOffset, SeekOrigin.Begin);
                memoryStream.Read(buffer, 0, 2);
                var currentMarker = BitConverter.ToString(buffer).Replace("-", "");
                if (currentMarker.Equals(marker))
                {
                    return currentOffset;
                }

                currentOffset++;
                // This is tested after the match, so a search for FFD9 returns its offset. Any
                // other search that meets FFD9 first throws.
                if (currentMarker.Equals("FFD9"))
                    throw new InvalidOperationException(String.Format("Jpegfile is corrupt, the next marker '{0}' was not found", marker));
            }
        }

        private void CreateImageDataSegments(bool leftImage)
        {
            // The temp file is the image path with tmp.JPS appended, so an earlier one at that
            // path is overwritten.
            var tempFilename = _stereoImage.ImageName + "tmp.JPS";

            CreateImageDataStream(leftImage, tempFilename);

            // The adapter saves over the temp file before its bytes are cut into segments, so the
            // segments come from the re-saved file.
            var jpegMetadataAdapter = new JpegMetadataAdapter(tempFilename);
            jpegMetadataAdapter.Save();
            CreateImageDataSegments(tempFilename, leftImage);
            if (File.Exists(tempFilename))
            {
                File.Delete(tempFilename);
            }
        }

        /// <summary>
        /// The write order fixes the layout. WriteSecondMPEntry derives its offset from the stream
        /// as written so far, and the attribute IFD's value offsets refer to what
        /// WriteMPAttributeValues writes after it.
        /// </summary>
        public void CreateFirstMPExtension()
        {
            var memoryStream = new MemoryStream();

            WriteMPFormatIdentifier(memoryStream);
            WriteMPIndexIFD(memoryStream);
            WriteFirstMPEntry(memoryStream);
            WriteSecondMPEntry(memoryStream);
            WriteMPAttributeIfd(memoryStream);
            WriteMPAttributeValues(memoryStream);

            _multiplePictureObject.FirstImageAPP2Segment = memoryStream.ToArray();

            memoryStream.Close();
        }

        /// <summary>
        /// Writes the APP2 marker, the segment length, the MP format identifier "MPF\0" and the
        /// little-endian TIFF header (II*\0, first IFD at offset 8). Offsets inside the MP
        /// extension count from the endian field, 8 bytes after the marker. The first picture's
        /// segment is 192 bytes: these 16, the MP index IFD (42), two MP entries (32), the
        /// attribute IFD (54) and its values (48), so its length field holds 190.
        /// </summary>
        private static void WriteMPFormatIdentifier(MemoryStream memoryStream)
        {
            WriteMPFormatIdentifier(memoryStream, 190);
        }

        private static void WriteMPFormatIdentifier(MemoryStream memoryStream, int segmentLength)
        {
            memoryStream.Write(new byte[] { 0XFF, 0XE2, (byte)(segmentLength >> 8), (byte)segmentLength }, 0, 4);
            memoryStream.Write(new byte[] { 0X4D, 0X50, 0X46, 0X00 }, 0, 4);
            memoryStream.Write(new byte[] { 0X49, 0X49, 0X2A, 0X00, 0X08, 0X00, 0X00, 0X00 }, 0, 8);
        }

        /// <summary>
        /// Writes the MP index IFD: three entries, MP format version "0100" (B000), number of
        /// images 2 (B001) and the MP entry list of 32 bytes at offset 50 (B002), then the offset
        /// of the next IFD, the attribute IFD, at 82. 42 bytes in all.
        /// </summary>
        private static void WriteMPIndexIFD(MemoryStream memoryStream)
        {
            memoryStream.Write(new byte[] { 0X03, 0X00 }, 0, 2);
            WriteMPFormatVersion(memoryStream);
            WriteIfdEntry(memoryStream, 0X01, 0XB0, MultiplePictureObject.LONG, 0X02);

            memoryStream.Write(new byte[] { 0X02, 0XB0 }, 0, 2);
            memoryStream.Write(MultiplePictureObject.UNDEFINED, 0, 2);
            memoryStream.Write(new byte[] { 0X20, 0X00, 0X00, 0X00, 50, 0X00, 0X00, 0X00 }, 0, 8);

            memoryStream.Write(new byte[] { 82, 0X00, 0X00, 0X00 }, 0, 4);
        }

        /// <summary>
        /// Writes the 12-byte MP format version entry (B000, UNDEFINED, count 4, "0100").
        /// </summary>
        private static void WriteMPFormatVersion(MemoryStream memoryStream)
        {
            memoryStream.Write(new byte[] { 0X00, 0XB0 }, 0, 2);
            memoryStream.Write(MultiplePictureObject.UNDEFINED, 0, 2);
            memoryStream.Write(new byte[] { 0X04, 0X00, 0X00, 0X00, 0X30, 0X31, 0X30, 0X30 }, 0, 8);
        }

        /// <summary>
        /// Writes the first picture's MP entry: the representative, disparity image attribute
        /// 0x20020002, its size from its own SOI to its EOI (APP1 segment, the 192-byte MP
        /// extension and the data), offset 0 as the first picture, and no dependent images.
        /// </summary>
        private void WriteFirstMPEntry(MemoryStream memoryStream)
        {
            memoryStream.Write(new byte[] { 0X02, 0X00, 0X02, 0X20 }, 0, 4);
            var sizeFirstImage = _multiplePictureObject.FirstImageAPP1Segment.Length + 192 + _multiplePictureObject.FirstImageDataSegment.Length;
            memoryStream.Write(BitConverter.GetBytes(sizeFirstImage), 0, 4);
            memoryStream.Write(new byte[8], 0, 8);
        }

        /// <summary>
        /// Returns the file offset where the second picture starts: after the first picture's APP1
        /// segment, its whole MP extension (what the stream holds so far, the second entry of 16
        /// bytes, the attribute IFD of 54 and its values of 48), its data, and the 24 bytes that
        /// EncodeMultiplePictureObject leaves between the pictures.
        /// </summary>
        private int GetOffsetAttributeIfd(MemoryStream memoryStream)
        {
            return _multiplePictureObject.FirstImageAPP1Segment.Length + (int)memoryStream.Length + 16 + 54 + 48 +
                   _multiplePictureObject.FirstImageDataSegment.Length + 24;
        }

        /// <summary>
        /// The second picture's MP extension is 128 bytes: the 16-byte identifier, the attribute
        /// IFD (66) and its values (46). Its length field holds 126.
        /// </summary>
        private static void WriteMPFormatIdentifier2(MemoryStream memoryStream)
        {
            WriteMPFormatIdentifier(memoryStream, 126);
        }

        /// <summary>
        /// Starts the second picture's attribute IFD, which holds five entries, with the MP format
        /// version entry that the picture needs because it has no MP index IFD.
        /// </summary>
        private static void WriteMPIndexIFD2(MemoryStream memoryStream)
        {
            memoryStream.Write(new byte[] { 0X05, 0X00 }, 0, 2);
            WriteMPFormatVersion(memoryStream);
        }

        /// <summary>
        /// Writes the rest of the second picture's attribute IFD: MP individual number 2, base
        /// viewpoint number 1, convergence angle at offset 74 and baseline length at 82 (right
        /// after the 66-byte IFD, in WriteMPAttributeValues2), then no next IFD.
        /// </summary>
        private static void WriteMPEntry2(MemoryStream memoryStream)
        {
            WriteIfdEntry(memoryStream, 0X01, 0XB1, MultiplePictureObject.LONG, 0X02);
            WriteIfdEntry(memoryStream, 0X04, 0XB2, MultiplePictureObject.LONG, 0X01);
            WriteIfdEntry(memoryStream, 0X05, 0XB2, MultiplePictureObject.SRATIONAL, 74);
            WriteIfdEntry(memoryStream, 0X06, 0XB2, MultiplePictureObject.RATIONAL, 82);
            memoryStream.Write(new byte[4], 0, 4);
        }

        private static void WriteMPAttributeIfd(MemoryStream memoryStream)
        {
            //Count of Entries
            var countOfEntries = new byte[2];
            // Little-endian 04 00 means four 12-byte entries follow, so the IFD is 2 + 48 + 4 = 54
            // bytes. Tags go low byte first: B101, B204, B205, B206. The offsets 136 and 144 are
            // one 8-byte rational apart and must stay in step with WriteMPAttributeValues.
            countOfEntries[0] = 0X04;
            memoryStream.Write(countOfEntries, 0, 2);

            //MP Individual Number
            WriteIfdEntry(memoryStream, 0X01, 0XB1, MultiplePictureObject.LONG, 0X01);
            //Base Viewpoint Number
            WriteIfdEntry(memoryStream, 0X04, 0XB2, MultiplePictureObject.LONG, 0X01);
            //Convergence Angle
            WriteIfdEntry(memoryStream, 0X05, 0XB2, MultiplePictureObject.SRATIONAL, 136);
            //Baseline Length
            WriteIfdEntry(memoryStream, 0X06, 0XB2, MultiplePictureObject.RATIONAL, 144);

            //Offset of next Ifd
            memoryStream.Write(new byte[4], 0, 4);
        }

        /// <summary>
        /// Writes one 12-byte entry in little-endian order: the tag, the first two bytes of type, a
        /// count fixed at 1, and a value with only its low byte set. valueOrOffset can therefore
        /// only express 0 to 255.
        /// </summary>
        private static void WriteIfdEntry(MemoryStream memoryStream, byte tagLow, byte tagHigh, byte[] type, byte valueOrOffset)
        {
            var tag = new byte[2];
            tag[0] = tagLow;
            tag[1] = tagHigh;
            memoryStream.Write(tag, 0, 2);

            memoryStream.Write(type, 0, 2);

            //Count of Values
            var count = new byte[4];
            count[0] = 0X01;
            memoryStream.Write(count, 0, 4);

            var value = new byte[4];
            value[0] = valueOrOffset;
            memoryStream.Write(value, 0, 4);
        }

        /// <summary>
        /// Writes a convergence angle of 0/1 and a baseline of 75/1000 (E8 03 is 1000
        /// little-endian), then 32 zero bytes, for 48 bytes in all.
        /// </summary>
        private static void WriteMPAttributeValues(MemoryStream memoryStream)
        {
            //Convergence Angle
            memoryStream.Write(new byte[4], 0, 4);
            var angleDenominator = new byte[4];
            angleDenominator[0] = 0X01;
            memoryStream.Write(angleDenominator, 0, 4);

            //Baseline Length
            var baselineNumerator = new byte[4];
            baselineNumerator[0] = 75;
            memoryStream.Write(baselineNumerator, 0, 4);
            var baselineDenominator = new byte[4];
            baselineDenominator[0] = 0XE8;
            baselineDenominator[1] = 0X03;
            memoryStream.Write(baselineDenominator, 0, 4);

            for (var i = 0; i < 8; i++)
            {
                memoryStream.Write(new byte[4], 0, 4);
            }
        }

        /// <summary>
        /// The offset is taken from the stream as written so far, so this must run after the first
        /// entry is written.
        /// </summary>
        private void WriteSecondMPEntry(MemoryStream memoryStream)
        {
            var attributeIfdOffset = GetOffsetAttributeIfd(memoryStream);
            WriteMPEntry(memoryStream, attributeIfdOffset);
        }


        private void WriteMPEntry(MemoryStream memoryStream, int attributeIfdOffset)
        {
            var mPEntryTag = new byte[4];
            mPEntryTag[0] = 0X02;
            mPEntryTag[2] = 0X02;
            memoryStream.Write(mPEntryTag, 0, 4);

            // Adds the fixed 126 and 2 to the second picture's APP1 and data lengths. Example:
            // 5000 and 200000 give 205128. Both second-picture segments must be set first; the
            // result is stored little-endian.
            var sizeSecondImage = _multiplePictureObject.SecondImageAPP1Segment.Length + 126 + _multiplePictureObject.SecondImageDataSegment.Length + 2;
            var imageDataSize = new byte[4];
            imageDataSize[0] = (byte)(sizeSecondImage);
            imageDataSize[1] = (byte)((sizeSecondImage >> 8) & 0XFF);
            imageDataSize[2] = (byte)((sizeSecondImage >> 16) & 0XFF);
            imageDataSize[3] = (byte)((sizeSecondImage >> 24) & 0XFF);
            memoryStream.Write(imageDataSize, 0, 4);

            // Example: attributeIfdOffset 6000 with a 5000-byte first APP1 gives 992, stored
            // little-endian.
            var memory = attributeIfdOffset - _multiplePictureObject.FirstImageAPP1Segment.Length - 8;


            var offsetStartSecondImage = new byte[4];
            offsetStartSecondImage[0] = (byte)(memory);
            offsetStartSecondImage[1] = (byte)((memory >> 8) & 0XFF);
            offsetStartSecondImage[2] = (byte)((memory >> 16) & 0XFF);
            offsetStartSecondImage[3] = (byte)((memory >> 24) & 0XFF);
            memoryStream.Write(offsetStartSecondImage, 0, 4);

            var dependentOfIndividualImage = new byte[4];
            // Four zero bytes: no dependent images are listed.
            memoryStream.Write(dependentOfIndividualImage, 0, 4);
        }

        public void CreateSecondMPExtension()
        {
            var memoryStream = new MemoryStream();

            WriteMPFormatIdentifier2(memoryStream);
            WriteMPIndexIFD2(memoryStream);
            WriteMPEntry2(memoryStream);
            WriteMPAttributeValues2(memoryStream);

            _multiplePictureObject.SecondImageAPP2Segment = memoryStream.ToArray();
            memoryStream.Close();
        }

        /// <summary>
        /// Writes the same rationals as WriteMPAttributeValues, then 2 and 28 zero bytes. That is
        /// 46 bytes, two fewer than the first picture's block.
        /// </summary>
        private static void WriteMPAttributeValues2(MemoryStream memoryStream)
        {
            //Convergence Angle
            memoryStream.Write(new byte[4], 0, 4);
            var angleDenominator = new byte[4];
            angleDenominator[0] = 0X01;
            memoryStream.Write(angleDenominator, 0, 4);

            //Baseline Length
            var baselineNumerator = new byte[4];
            baselineNumerator[0] = 75;
            memoryStream.Write(baselineNumerator, 0, 4);
            var baselineDenominator = new byte[4];
            baselineDenominator[0] = 0XE8;
            baselineDenominator[1] = 0X03;
            memoryStream.Write(baselineDenominator, 0, 4);

            memoryStream.Write(new byte[2], 0, 2);

            for (var i = 0; i < 7; i++)
            {
                memoryStream.Write(new byte[4], 0, 4);
            }
        }
    }



}
