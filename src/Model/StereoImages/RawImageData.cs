/*
 * Splits a 32-bit BGRA bitmap into separate blue, green and red byte planes, one byte per pixel in
 * row-major order, and rebuilds a Bgra32 bitmap from them. Each constructor sets the geometry
 * first: bytes per pixel, stride, size, rows and columns. The bitmap constructor then copies the
 * pixels into a buffer and de-interleaves them row by row in parallel. GetBitmap interleaves the
 * planes back with alpha forced to 255, and the copy constructor either clones the planes or gives
 * zero-filled planes of the same lengths.
 */
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using System.Windows.Media;

namespace MPO_Editor.Model.StereoImages
{
    /// <summary>
    /// Raw data container for a complete MPO image
    /// </summary>
    public class RawImageData
    {
        public RawImageData(BitmapSource bitmap)
        {
            // Integer division of bits by 8, so Bgra32 or Bgr32 gives 4.
            BytesPerPixel = bitmap.Format.BitsPerPixel / 8;
            // Stride is exactly width times bytes per pixel with no row padding, and CopyPixels
            // below relies on it.
            Stride = bitmap.PixelWidth * BytesPerPixel;
            Size = bitmap.PixelHeight * Stride;
            NumberOfRows = bitmap.PixelHeight;
            NumberOfColums = bitmap.PixelWidth;
            CreateDataFromBitMap(bitmap);
        }
        
        /// <summary>
        /// The planes are kept by reference rather than copied, and stride and size are derived
        /// from the given counts.
        /// </summary>
        public RawImageData(int bytesPerPixel, int numberOfRows, int numberOfColums, byte[] red, byte[] green, byte[] blue)
        {
            BytesPerPixel = bytesPerPixel;
            NumberOfRows = numberOfRows;
            NumberOfColums = numberOfColums;
            Stride = NumberOfColums * BytesPerPixel;
            Size = NumberOfRows * Stride;
            Red = red;
            Green = green;
            Blue = blue;
        }

        /// <summary>
        /// Without makeDeepCopy only the geometry carries over, and the planes are new zero-filled
        /// arrays sized like the source's.
        /// </summary>
        public RawImageData(RawImageData imageData, bool makeDeepCopy = false )
        {
            BytesPerPixel = imageData.BytesPerPixel;
            Stride = imageData.NumberOfColums * BytesPerPixel;
            Size = imageData.NumberOfRows * Stride;
            NumberOfRows = imageData.NumberOfRows;
            NumberOfColums = imageData.NumberOfColums;
            if (makeDeepCopy)
            {
                Red = (byte[])imageData.Red.Clone();
                Green = (byte[])imageData.Green.Clone();
                Blue = (byte[])imageData.Blue.Clone();
            }
            else
            {
                Red = new byte[imageData.Red.Length];
                Green = new byte[imageData.Green.Length];
                Blue = new byte[imageData.Blue.Length];
            }
        }

        public byte[] Red { get; set; }
        public byte[] Green { get; set; }
        public byte[] Blue { get; set; }
        public int BytesPerPixel { get; private set; }
        public int Stride { get; private set; }
        public int Size { get; private set; }
        public int NumberOfRows { get; private set; }
        public int NumberOfColums { get; private set; }
        public BitmapPalette Palette { get; private set; }

        private void CreateDataFromBitMap(BitmapSource bmImage)
        {
            var buffer = new byte[Size];
            bmImage.CopyPixels(buffer, Stride, 0);
            // Each plane holds Size/4 bytes, one per pixel, which equals the pixel count only when
            // BytesPerPixel is 4; the index arithmetic below also assumes 4 bytes per pixel.
            Red = new byte[Size / 4];
            Green = new byte[Size / 4];
            Blue = new byte[Size / 4];

            // Each row writes only its own slice of the planes, so rows run in parallel without
            // locking. Example: in a 3×2 image Stride is 12 and Size is 24, so the pixel at row 1,
            // column 2 reads buffer bytes 20, 21 and 22 (B, G, R) into plane index 1*3+2 = 5.
            Parallel.For(0, NumberOfRows, (index) =>
                                              {
                                                  for (int i = 0; i < NumberOfColums; i++)
                                                  {
                                                      Blue[index * (Stride/4) + i] = buffer[index * Stride + i * 4 + 0];
                                                      Green[index * (Stride/4) + i] = buffer[index * Stride + i * 4 + 1];
                                                      Red[index * (Stride/4) + i] = buffer[index * Stride + i * 4 + 2];
                                                  }
                                              });
        }

        public BitmapSource GetBitmap()
        {

            var buffer = new byte[Size];
            Parallel.For(0, NumberOfRows, (index) =>
                                {
                                    for (int i = 0; i < NumberOfColums; i++)
                                    {
                                        buffer[index * Stride + i * 4 + 0] = Blue[index * (Stride/4) + i];
                                        buffer[index * Stride + i * 4 + 1] = Green[index * (Stride/4) + i];
                                        buffer[index * Stride + i * 4 + 2] = Red[index * (Stride/4) + i];
                                        // Alpha is not kept in the planes, so every rebuilt pixel
                                        // is fully opaque.
                                        buffer[index * Stride + i * 4 + 3] = byte.MaxValue;
                                }
                            });
            // The output is always Bgra32 at 96 DPI, whatever format or resolution the source
            // bitmap had.
            return BitmapSource.Create(NumberOfColums, NumberOfRows, 96, 96, PixelFormats.Bgra32, Palette, buffer, Stride);
        }
    }
}
