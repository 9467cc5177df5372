using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MPO_Editor.Model.Content;
using MPO_Editor.Model.StereoImages;
using MPO_Editor.Services.Alerter;
using MPO_Editor.Services.ServiceManager;

namespace MPO_Editor.Model.IO.JPS
{
    public partial class StereoJpegImageExport
    {
        #region Fields
        private readonly StereoImage _modelStereoImage;
        private readonly StereoJpegImage _jpsRepresentation;
        #endregion Fields

        #region Constructors
        public StereoJpegImageExport(StereoImage stereoImage)
        {
            // Both images and ImageName are required. The check throws before any field is set.
            if (stereoImage.LeftImage == null || stereoImage.RightImage == null)
            {
                throw new InvalidOperationException("Left or right image are empty. Not saving");
            }
            if (String.IsNullOrEmpty(stereoImage.ImageName))
            {
                throw new InvalidOperationException("ImageName property is not set");
            }
            this._modelStereoImage = stereoImage;

            // path keeps its trailing backslash, so path + fileName below needs no separator.
            String path = _modelStereoImage.ImageName.Substring(0, _modelStereoImage.ImageName.LastIndexOf('\\') + 1);
            String fileName = _modelStereoImage.ImageName.Split('\\').Last();

            if (fileName.Contains('.'))
            {
                // Cuts at the last dot, so "a.b.jpg" becomes "a.b" and ".x" becomes an empty name.
                // A name that is just "." is kept.
                if (fileName.Length > 1)
                {
                    //Remove the file type info for adding .jps in any case
                    fileName = fileName.Substring(0, fileName.LastIndexOf('.'));
                }
            }

            this._jpsRepresentation = new StereoJpegImage(path + fileName);
        }
        #endregion Constructors

        #region Save Methods
        /// <summary>
        /// Saves the jpsRepresentation of the currently loaded Image as a .jps stereoscopic JPEG-image
        /// </summary>
        /// <returns></returns>
        public bool SaveAsJPS(bool checkOverwrite = true)
        {
            // The extension is appended to the stored name on every call. A second save on the
            // same instance yields names such as "x.jps.jpg".
            this._jpsRepresentation.FileName += ".jps";
            this._jpsRepresentation.FullImgPath += ".jps";

            // Besides the overwrite question, this also renders and encodes the image data. It
            // returns false on a declined overwrite or on mismatched image sizes.
            if (!this.CheckOverwrite(checkOverwrite))
            {
                return false;
            }

            // Layout
            this.WriteStereoLayout(true);

            this._jpsRepresentation.EncodeJpegStereoImage();

            return true;
        }

        /// <summary>
        /// Saves the jpsRepresentation of the currently loaded Image as a "regular" .jpg-image without the stereo layout segment in the same path.
        /// </summary>
        /// <returns></returns>
        public bool SaveAsSingleJPG(bool checkOverwrite = true)
        {
            this._jpsRepresentation.FileName += ".jpg";
            this._jpsRepresentation.FullImgPath += ".jpg";

            if (!this.CheckOverwrite(checkOverwrite))
            {
                return false;
            }

            // false skips APP3, so WriteStereoLayout is not needed here.
            this._jpsRepresentation.EncodeJpegStereoImage(false);

            return true;
        }

        /// <summary>
        /// Saves the jpsRepresentation of the currently loaded Image as a .ssi stereoscopic image in the same path.
        /// </summary>
        /// <returns></returns>
        public bool SaveAsSSI(bool checkOverwrite = true)
        {
            this._jpsRepresentation.FileName += StereoFileTypesExtensions.SSIExtension;
            this._jpsRepresentation.FullImgPath += StereoFileTypesExtensions.SSIExtension;

            if (!this.CheckOverwrite(checkOverwrite))
            {
                return false;
            }

            // The extension is taken off the name while the preview runs, so it is written as base + ".jpg".
            // It is written after the overwrite check, with no prompt of its own.
            this._jpsRepresentation.FileName = this._jpsRepresentation.FileName.Remove(this._jpsRepresentation.FileName.Length - StereoFileTypesExtensions.SSIExtension.Length);
            this.CreateRepresentativeImage();
            this._jpsRepresentation.FileName += StereoFileTypesExtensions.SSIExtension;

            this.WriteStereoLayout(false);

            this._jpsRepresentation.EncodeJpegStereoImage();

            return true;
        }
        #endregion Save Methods

        #region Helper Methods
        /// <summary>
        /// Writes the left image alone as a JPEG next to the stereo file.
        /// </summary>
        public void CreateRepresentativeImage()
        {
            //Saves a representational single image containing the left image with the same name as the image, but with .jpg

            string fullRepresentationalImageFilePath = this._jpsRepresentation.FullImgPath.Remove(this._jpsRepresentation.FullImgPath.LastIndexOf('\\') + 1) + this._jpsRepresentation.FileName + ".jpg";

            MemoryStream representationalImageStream = new MemoryStream();

            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
            encoder.QualityLevel = 100; //Use the highest quality
            encoder.Frames.Add(BitmapFrame.Create(this._modelStereoImage.LeftImage));
            encoder.Save(representationalImageStream);
            var data = representationalImageStream.ToArray();
            representationalImageStream.Close();

            using (var fs = new FileStream(fullRepresentationalImageFilePath, FileMode.Create, FileAccess.Write))
            {
                fs.Write(data, 0, data.Length);
            }
        }
        /// <summary>
        /// Builds the APP3 bytes from scratch on each call and replaces any earlier APP3Segment.
        /// </summary>
        private void WriteStereoLayout(bool doubleImage = true)
        {
            MemoryStream jpsLayout = new MemoryStream();

            if (doubleImage)
            {
                this.WriteAPP3Header(jpsLayout);
                this.WriteMPOEmbeddedTIFF(jpsLayout);
                this.WritePictureInfoTag(jpsLayout);
            }
            else
            {
                this.WriteSingleImage2DTag(jpsLayout);
                this.WriteSingleImageLayoutTag(jpsLayout);
                this.WriteSingleImageInfoTag(jpsLayout);
                this.WriteSingleImageAlignmentInformation(jpsLayout);
            }

            this._jpsRepresentation.APP3Segment = jpsLayout.ToArray();
            jpsLayout.Close();
        }

        /// <summary>
        /// Writes the APP3 marker, the segment length 18 (this length field, the identifier, the
        /// 6 bytes of WriteMPOEmbeddedTIFF and the 2 of WritePictureInfoTag) and the JPS
        /// identifier "_JPSJPS_".
        /// </summary>
        private void WriteAPP3Header(MemoryStream j)
        {
            this.WriteAPP3Header(j, 18);
        }

        private void WriteAPP3Header(MemoryStream j, int segmentLength)
        {
            j.Write(this._jpsRepresentation.APP3, 0, 2);
            j.Write(new byte[2] { (byte)(segmentLength >> 8), (byte)segmentLength }, 0, 2);
            j.Write(System.Text.Encoding.ASCII.GetBytes("_JPSJPS_"), 0, 8);
        }

        /// <summary>
        /// Opens the single-image layout's APP3 segment. Its length is 26: this length field, the
        /// identifier, the descriptor block length, the 4-byte descriptor, and the 10 bytes of
        /// WriteSingleImageAlignmentInformation.
        /// </summary>
        private void WriteSingleImage2DTag(MemoryStream j)
        {
            this.WriteAPP3Header(j, 26);
        }

        /// <summary>
        /// Writes the descriptor block length 12: the 4-byte descriptor and the 8 bytes of
        /// alignment information after it. The 2 bytes that end the segment are the comment
        /// block length 0.
        /// </summary>
        private void WriteSingleImageLayoutTag(MemoryStream j)
        {
            j.Write(new byte[2] { 0, 12 }, 0, 2);
        }

        /// <summary>
        /// Writes the same 4-byte stereo descriptor as the JPS layout: 00, 00, 02, 01.
        /// </summary>
        private void WriteSingleImageInfoTag(MemoryStream j)
        {
            j.Write(new byte[4] { 0, 0, 2, 1 }, 0, 4);
        }

        /// <summary>
        /// Writes six fixed bytes: 00 04, 00, 00, 02, 01.
        /// </summary>
        private void WriteMPOEmbeddedTIFF(MemoryStream j)
        {
            MemoryStream ms = j;
            byte[] tag = new byte[2] { 0, 4 };
            ms.Write(tag, 0, 2);
            ms.Write(new byte[1], 0, 1);
            ms.Write(new byte[1], 0, 1);
            byte[] first = new byte[1] { 2 };
            ms.Write(first, 0, 1);
            byte[] second = new byte[1] { 1 };
            ms.Write(second, 0, 1);
        }
        private void WritePictureInfoTag(MemoryStream j)
        {
            j.Write(new byte[2], 0, 2);
        }
        /// <summary>
        /// Writes 10 bytes: two 32-bit little-endian values of 1, then two zero bytes.
        /// </summary>
        private void WriteSingleImageAlignmentInformation(MemoryStream j)
        {
            MemoryStream ms = j;

            //Horizontal
            byte[] horizontal = new byte[4] { 1, 0, 0, 0 };
            ms.Write(horizontal, 0, 4);

            //Vertical
            byte[] vertical = new byte[4] { 1, 0, 0, 0 };
            ms.Write(vertical, 0, 4);

            j.Write(new byte[2], 0, 2);
        }
        /// <summary>
        /// Checks if an overwrite is actually allowed
        /// </summary>
        /// <param name="checkOverwrite">If true, the user will be prompted if overwrites are allowed. If false, overwrites will be allowed without confirmation.</param>
        /// <returns>true, if file is not present or overwrite is confirmed. false if file already exists and overwrite is not allowed.</returns>
        private bool CheckOverwrite(bool checkOverwrite)
        {
            // The single & evaluates both sides, but the outcome is the same as &&. Existing files
            // are recorded as Modify; new files are recorded as Add.
            if (File.Exists(_jpsRepresentation.FullImgPath) & checkOverwrite)
            {
                if (ServiceManager.Resolve<IAlerterService>().ShowAlert(String.Format("A file already exists with the name \"{0}\". Do you want to overwrite this file?", _jpsRepresentation.FileName),
                                             "File already exists", MessageBoxButton.YesNo, false, this._modelStereoImage) == MessageBoxResult.No)
                {
                    return false;
                }
                // The path is recorded before the images are combined, so a later size mismatch
                // still leaves this entry.
                AdjustedContentProvider.Instance.AddItem(_jpsRepresentation.FullImgPath, Operation.Modify);
            }
            else
            {
                if (!checkOverwrite)
                {
                    if (File.Exists(_jpsRepresentation.FullImgPath))
                    {
                        AdjustedContentProvider.Instance.AddItem(_jpsRepresentation.FullImgPath, Operation.Modify);
                    }
                    else
                    {
                        AdjustedContentProvider.Instance.AddItem(_jpsRepresentation.FullImgPath, Operation.Add);
                    }
                }
                else
                {
                    AdjustedContentProvider.Instance.AddItem(_jpsRepresentation.FullImgPath, Operation.Add);
                }
            }

            // Every save path gets its image data here, so the encoded segments exist before
            // EncodeJpegStereoImage runs.
            BitmapSource combImg = this.CombineStereoImages();
            if (combImg == null)
            {
                ServiceManager.Resolve<IAlerterService>().ShowAlert(String.Format("Could not save image {0} with different left and right image resolutions (pixel width and/or height are different).\nPlease adjust image size.", _jpsRepresentation.FileName),
                                             "Wrong resolutions", MessageBoxButton.OK, false);

                return false;
            }

            this.ConvertCombBitmapToJpseg(combImg);

            return true;
        }

        /// <summary>
        /// Combines the left and right image of an JPS into a single BitmapSource and adds a Tag to show the stereo type of the image.
        /// </summary>
        /// <returns>A BitmapSource of the combined image.</returns>
        private BitmapSource CombineStereoImages()
        {
            BitmapFrame imgLeft = BitmapFrame.Create(this._modelStereoImage.LeftImage);
            BitmapFrame imgRight = BitmapFrame.Create(this._modelStereoImage.RightImage);
            // Loaded from this assembly's embedded resources. If the resource is missing, creating
            // the frame throws.
            BitmapFrame tagImg = BitmapFrame.Create(new BitmapImage(new Uri(@"pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Images/3DMarkJps.png", UriKind.Absolute)));

            // Halves must match exactly, otherwise the split on decode would not line up.
            if (imgLeft.PixelHeight != imgRight.PixelHeight || imgLeft.PixelWidth != imgRight.PixelWidth)
            {
                return null;
            }

            DrawingVisual dv = new DrawingVisual();

            using (DrawingContext ctx = dv.RenderOpen())
            {
                ctx.DrawImage(imgLeft, new Rect(0, 0, imgLeft.PixelWidth, imgLeft.PixelHeight));
                // The tag starts at 60% of each half and spans 30%, ending at 90%. For a 1000x800
                // half it sits at (600,480) with a size of 300x240.
                ctx.DrawImage(tagImg, new Rect(0.6 * imgLeft.PixelWidth, 0.6 * imgLeft.PixelHeight, 0.3 * imgLeft.PixelWidth, 0.3 * imgLeft.PixelHeight));

                ctx.DrawImage(imgRight, new Rect(imgLeft.PixelWidth, 0, imgRight.PixelWidth, imgRight.PixelHeight));
                ctx.DrawImage(tagImg, new Rect(imgLeft.PixelWidth + 0.6 * imgRight.PixelWidth, 0.6 * imgRight.PixelHeight, 0.3 * imgRight.PixelWidth, 0.3 * imgRight.PixelHeight));
            }

            // At 96 DPI one device-independent unit equals one pixel, so the pixel-based
            // rectangles above map one-to-one.
            RenderTargetBitmap targetbitmap = new RenderTargetBitmap(imgLeft.PixelWidth + imgRight.PixelWidth, imgLeft.PixelHeight, 96, 96, PixelFormats.Pbgra32);

            targetbitmap.Render(dv);

            return targetbitmap;
        }

        /// <summary>
        /// Encodes a BitmapSource to a .jpeg and writes this into the StereoJpegImage-Object.
        /// </summary>
        /// <param name="combImg"></param>
        private void ConvertCombBitmapToJpseg(BitmapSource combImg)
        {
            MemoryStream memStreamImgData = new MemoryStream();
            JpegBitmapEncoder encoder = new JpegBitmapEncoder();

            encoder.QualityLevel = 100;
            encoder.Frames.Add(BitmapFrame.Create(combImg));

            encoder.Save(memStreamImgData);

            //Write the Image Header: the SOI and the APP0 segment after it, so that the APP3
            //segment written between header and data follows them inside the JPEG
            int soiOffset = this.GetSOIOffset(memStreamImgData) + 2;
            byte[] encoded = memStreamImgData.GetBuffer();
            if (encoded[soiOffset] == 0xFF && encoded[soiOffset + 1] == 0xE0)
            {
                soiOffset += 2 + (encoded[soiOffset + 2] << 8 | encoded[soiOffset + 3]);
            }

            byte[] app0Segment = new byte[soiOffset];
            memStreamImgData.Seek(0, SeekOrigin.Begin);
            memStreamImgData.Read(app0Segment, 0, soiOffset);
            this._jpsRepresentation.APP0Segment = app0Segment;

            //Write Image Data
            byte[] imageDataSegment = new byte[memStreamImgData.Length - soiOffset];

            memStreamImgData.Seek(soiOffset, SeekOrigin.Begin);
            // The (int) cast limits the encoded image to 2 GB.
            memStreamImgData.Read(imageDataSegment, 0, (int)memStreamImgData.Length - soiOffset);

            this._jpsRepresentation.CombinedImageDataSegment = imageDataSegment;
        }
        /// <summary>
        /// Scans one byte at a time from offset 0. It returns the offset of the first FF D8, and
        /// throws if FF DA (SOS) comes first. A stream that begins with FF D8 returns 0.
        /// </summary>
        private int GetSOIOffset(MemoryStream msImageData)
        {
            int offset = 0;

            byte[] dataArray = new byte[2];

            while (true)
            {
                msImageData.Seek(offset, SeekOrigin.Begin);
                msImageData.Read(dataArray, 0, 2);

                if (BitConverter.ToString(dataArray).Replace("-", "").Equals("FFD8")) //IsSOI?
                {
                    return offset;
                }
                else if (BitConverter.ToString(dataArray).Replace("-", "").Equals("FFDA"))
                {
                    throw new InvalidOperationException("Did not find SOI before SOS jpg marker. Should not happen.");
                }
                offset++;
            }
        }
        #endregion
    }
}
