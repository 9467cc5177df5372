/*
 * Counts byte values per pixel in the left and right images of a stereo image and draws them as
 * histogram charts on a WPF Canvas in the bottom 100 pixels of the primary screen.
 * GenerateHistogram picks the image, fills the bin arrays and clears the canvas, then lays out the
 * left and right screen halves in turn. Each half gets a white background strip, a black marker
 * offset by the current parallax, and one chart per image. Charts are drawn asynchronously in
 * batches of eight bins, so lines keep appearing on the canvas after GenerateHistogram has
 * returned.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using MPO_Editor.Services.Effects.EffectsHistory;
using MPO_Editor.Services.Paralax;
using MPO_Editor.Services.Settings;

namespace MPO_Editor.Services.Histogram
{
    /// <summary>
    /// Holds no state of its own; each drawing pass reads the image, settings and parallax from
    /// services resolved through ServiceManager.
    /// </summary>
    public class HistogramService : IHistogramService, ServiceManager.IService
    {
        public HistogramService()
        {
        }

        /// <summary>
        /// The panel must be a Canvas, as it is cast without a check. The current image of the
        /// effects history is used unless an image is passed in. The color setting read here
        /// decides whether three arrays or one are built, and DrawHistograms reads the same setting
        /// again to choose how to draw them.
        /// </summary>
        public void GenerateHistogram(UIElement panel, Model.StereoImages.StereoImage img = null)
        {
            int[][] rgbL, rgbR;
            var stereoImg = ServiceManager.ServiceManager.Resolve<IEffectsHistoryService>().GetCurrentImage();
            if (img != null)
                stereoImg = img;

            var useRgb = ServiceManager.ServiceManager.Resolve<ISettingsService>().Settings.EnviromentSettings.PreferColorHistogram;

            ExtractRGBValuesFromImages(stereoImg, out rgbL, out rgbR, useRgb);
            ((Canvas)panel).Children.Clear();
            // Left screen half first, then the right; each call starts two asynchronous chart
            // loops, which is why the canvas is cleared before either call.
            DrawHistograms(rgbL, rgbR, false, panel);
            DrawHistograms(rgbL, rgbR, true, panel);
        }

        private void ExtractRGBValuesFromImages(Model.StereoImages.StereoImage img, out int[][] rgbL, out int[][] rgbR, bool rgb)
        {
            // Each bin array has 256 slots, one per possible byte value; color mode keeps one
            // array per channel, combined mode a single array.
            if (rgb)
            {
                rgbL = new int[3][];
                rgbL[0] = new int[256];
                rgbL[1] = new int[256];
                rgbL[2] = new int[256];
                rgbR = new int[3][];
                rgbR[0] = new int[256];
                rgbR[1] = new int[256];
                rgbR[2] = new int[256];
            }
            else
            {
                rgbL = new int[1][];
                rgbL[0] = new int[256];
                rgbR = new int[1][];
                rgbR[0] = new int[256];
            }
            if (rgb)
            {
                ExtractRGBValuesFromImage(img.LeftImage, ref rgbL);
                ExtractRGBValuesFromImage(img.RightImage, ref rgbR);
            }
            else
            {
                // Combined mode counts all three channel bytes of a pixel into the same array, so
                // its total is three times the pixel count.
                ExtractRBGValuesFromImage(img.LeftImage, ref rgbL);
                ExtractRBGValuesFromImage(img.RightImage, ref rgbR);
            }
            
        }

        private static void ExtractRGBValuesFromImage(BitmapSource bitmapSource, ref int[][] rgbL)
        {
            var pf = bitmapSource.Format;

            var bytesPerPixel = (pf.BitsPerPixel) / 8; //this should give 4
            var stride = bitmapSource.PixelWidth * bytesPerPixel;

            // Rows are copied tightly packed, with stride equal to width times bytes per pixel; a
            // 10x2 image at 32 bits gives a stride of 40 and an 80-byte buffer.
            var pixels = new byte[bitmapSource.PixelHeight * stride];

            bitmapSource.CopyPixels(pixels, stride, 0);

            for (var i = 0; i < bitmapSource.PixelHeight; i++)
            for (var j = 0; j < bitmapSource.PixelWidth; j++)
            {
                // Pixels are read at a fixed 4-byte step, and the fourth byte of each pixel is not
                // counted; bytes 0, 1 and 2 go to arrays 0, 1 and 2.
                rgbL[0][pixels[i * stride + j * 4 + 0]]++;
                rgbL[1][pixels[i * stride + j * 4 + 1]]++;
                rgbL[2][pixels[i * stride + j * 4 + 2]]++;
            }
        }

        private static void ExtractRBGValuesFromImage(BitmapSource bitmapSource, ref int[][] rgbL)
        {
            var pf = bitmapSource.Format;

            var bytesPerPixel = (pf.BitsPerPixel) / 8; //this should give 4
            var stride = bitmapSource.PixelWidth * bytesPerPixel;

            var pixels = new byte[bitmapSource.PixelHeight * stride];

            bitmapSource.CopyPixels(pixels, stride, 0);

            for (var i = 0; i < bitmapSource.PixelHeight; i++)
                for (var j = 0; j < bitmapSource.PixelWidth; j++)
                {
                    // All three channel bytes land in array 0, so a gray pixel of value 200 adds 3
                    // to bin 200.
                    rgbL[0][pixels[i*stride + j*4 + 0]]++;
                    rgbL[0][pixels[i*stride + j*4 + 1]]++;
                    rgbL[0][pixels[i*stride + j*4 + 2]]++;
                }
        }

        private void DrawHistograms(int[][] rgbL, int[][] rgbR, bool right, UIElement panel)
        {
            // The background strip covers half the screen width in the bottom 100 pixels; for the
            // right half it is shifted by half the screen width.
            var split = new Rectangle();
            split.Height = 100;
            split.Width = SystemParameters.PrimaryScreenWidth/2;
            split.Fill = new SolidColorBrush(Colors.White);
            if (right)
            {
                ((Canvas)panel).Children.Add(split);
                Canvas.SetLeft(split, SystemParameters.PrimaryScreenWidth/2);
            }
            else
                ((Canvas)panel).Children.Add(split);
            Canvas.SetTop(split, SystemParameters.PrimaryScreenHeight - 100);

            var xPos = new Rectangle();
            xPos.Height = 100;
            xPos.Width = 4;
            xPos.Fill = new SolidColorBrush(Colors.Black);
            // The marker sits at the centre of its half, moved outward by half the parallax and
            // then left by its own 4-pixel width. paralax/2 is integer division, so with a screen
            // width of 1920 and parallax 5 the right marker goes to 1440 + 2 - 4 = 1438.
            var paralax = ServiceManager.ServiceManager.Resolve<IParalaxService>().CurrentParalax;
            if (right)
            {
                ((Canvas) panel).Children.Add(xPos);
                Canvas.SetLeft(xPos,
                    SystemParameters.PrimaryScreenWidth*3/4 + paralax/2 - xPos.Width);
            }
            else
            {
                ((Canvas)panel).Children.Add(xPos);
                Canvas.SetLeft(xPos,
                    SystemParameters.PrimaryScreenWidth/4 - paralax/2 - xPos.Width);
            }
            Canvas.SetTop(xPos, SystemParameters.PrimaryScreenHeight - 100);

            if (ServiceManager.ServiceManager.Resolve<ISettingsService>().Settings.EnviromentSettings.PreferColorHistogram)
            {
                var r = new SolidColorBrush(Colors.Red);
                var g = new SolidColorBrush(Colors.Green);
                var b = new SolidColorBrush(Colors.Blue);


                // Index 2 is passed as the red series and index 0 as blue, matching the
                // blue-green-red byte order of 32-bit formats such as Bgra32. The left image is
                // drawn with invert false and the right image with invert true.
                DrawHistogram(rgbL[2], rgbL[1], rgbL[0], r, g, b, false, right, panel, paralax);
                DrawHistogram(rgbR[2], rgbR[1], rgbR[0], r, g, b, true, right, panel, paralax);
            }
            else
            {
                var gray = new SolidColorBrush(Colors.Black);
                    DrawHistogram(rgbL[0], gray, false, right, panel, paralax);
                    DrawHistogram(rgbR[0], gray, true, right, panel, paralax);
            }
        }

        [Obsolete]
        private void DrawHistogramLines(int[] rgb, SolidColorBrush brush, bool invert, bool right,
            UIElement panel, int paralax)
        {
            // Draws an outline-only line chart with no shaded area, in the same 100-pixel frame
            // but with a slightly different horizontal scale.
            var max = rgb.Max();
            var oldY = 100;
            double oldX = 0;

            for (var i = 0; i < 256; i++)
            {
                var l = new Line();
                l.StrokeThickness = 1;
                l.Stroke = brush;

                l.X1 = oldX;
                l.X2 = (double) i*(SystemParameters.PrimaryScreenWidth/4 - (paralax + 4)/2)/256;
                l.Y1 = oldY;
                l.Y2 = 100 - (double) rgb[i]/max*100;


                oldX = l.X2;
                oldY = (int) l.Y2;
                ((Canvas)panel).Children.Add(l);
                if (right && !invert)
                    Canvas.SetLeft(l, paralax);
                if (right && invert)
                    Canvas.SetLeft(l, SystemParameters.PrimaryScreenWidth/4 + (paralax + 4)/2);
                if (!right && invert)
                    Canvas.SetLeft(l, SystemParameters.PrimaryScreenWidth/4 - (paralax - 4)/2);
                Canvas.SetTop(l, SystemParameters.PrimaryScreenHeight - 100);
            }
        }

        async private void DrawHistogram(int[] rgbR, int[] rgbG, int[] rgbB, SolidColorBrush r, SolidColorBrush g, SolidColorBrush b, bool invert, bool right, UIElement panel, int paralax)
        {
            // One maximum shared by the three channels keeps their heights comparable; only the
            // tallest bin of any channel reaches the top of the strip.
            var max = (new[] { rgbR.Max(), rgbG.Max(), rgbB.Max() }).Max();
            var oldYR = 100;
            double oldXR = 0;

            var oldYG = 100;
            double oldXG = 0;

            var oldYB = 100;
            double oldXB = 0;

            for (var i = 0; i < 256; i++)
            {
                // For each bin the blue, red and green segments are added in that order, so green
                // lies on top where they overlap.
                DrawOneLine(rgbB, b, invert, right, panel, paralax, ref oldXB, i, max, ref oldYB);
                DrawOneLine(rgbR, r, invert, right, panel, paralax, ref oldXR, i, max, ref oldYR);
                DrawOneLine(rgbG, g, invert, right, panel, paralax, ref oldXG, i, max, ref oldYG);
                // Yielding at ContextIdle on bins 0, 8, 16 and so on lets the dispatcher render
                // and handle input between batches. Because the method is async void, callers do
                // not wait, and the charts started by one call build up interleaved.
                if (i % 8 == 0)
                    await Dispatcher.Yield(DispatcherPriority.ContextIdle);
            }
        }

        async private void DrawHistogram(int[] rgb, SolidColorBrush brush, bool invert, bool right, UIElement panel, int paralax)
        {
            // The maximum of this single array scales the chart on its own.
            var max = rgb.Max();
            var oldY = 100;
            double oldX = 0;

            for (var i = 0; i < 256; i++)
            {
                DrawOneLine(rgb, brush, invert, right, panel, paralax, ref oldX, i, max, ref oldY);
                if (i % 8 == 0)
                    await Dispatcher.Yield(DispatcherPriority.ContextIdle);
            }
        }

        private static void DrawOneLine(int[] rgbR, SolidColorBrush brush, bool invert, bool right, UIElement panel, int paralax, ref double oldXR,
            int i, int max, ref int oldYR)
        {
            var l = new Line();
            l.StrokeThickness = 1;
            l.Stroke = brush;

            l.X1 = oldXR;
            // The 256 bins are spread over a quarter of the screen width, less half the parallax
            // and 6 pixels. With a width of 1920 and parallax 0 that span is 474, so bin 128 lands
            // at 128*474/256 = 237.
            l.X2 = (double) (i%256)*(SystemParameters.PrimaryScreenWidth/4 - paralax/2 - 6)/256;
            l.Y1 = oldYR;
            // Height is inverted because canvas Y grows downward: the fullest bin gets Y2 0 and an
            // empty bin gets 100.
            l.Y2 = 100 - (double) rgbR[i%256]/max*100;

            // A vertical line runs from the curve down to the bottom of the strip, as thick as the
            // step between bins and at 12% opacity, which shades the area under the curve; for bin
            // 0 the step, and so the thickness, is 0.
            var l2 = new Line();
            l2.StrokeThickness = l.X2 - l.X1;
            l2.Stroke = brush;

            l2.X1 = l.X2;
            l2.X2 = l.X2;
            l2.Y1 = (int) l.Y2;
            l2.Y2 = 100;
            l2.Opacity = 0.12;

            oldXR = l.X2;
            // The next segment starts from this point, with Y truncated to int, so 37.6 is carried
            // on as 37.
            oldYR = (int) l.Y2;
            ((Canvas)panel).Children.Add(l);
            ((Canvas)panel).Children.Add(l2);
            Canvas.SetTop(l, SystemParameters.PrimaryScreenHeight - 100);
            Canvas.SetTop(l2, SystemParameters.PrimaryScreenHeight - 100);
            // The left image starts near the left edge of its half and the right image starts just
            // past the quarter mark of its half. As with the marker, the parallax is halved with
            // integer division.
            if (right && invert)
            {
                Canvas.SetLeft(l, SystemParameters.PrimaryScreenWidth*3/4 + (paralax + 4)/2);
                Canvas.SetLeft(l2, SystemParameters.PrimaryScreenWidth*3/4 + (paralax + 4)/2);
            }
            else if (right && !invert)
            {
                Canvas.SetLeft(l, SystemParameters.PrimaryScreenWidth/2 + paralax + 2);
                Canvas.SetLeft(l2, SystemParameters.PrimaryScreenWidth/2 + paralax + 2);
            }
            else if (!right && invert)
            {
                Canvas.SetLeft(l, SystemParameters.PrimaryScreenWidth/4 - (paralax - 4)/2);
                Canvas.SetLeft(l2, SystemParameters.PrimaryScreenWidth/4 - (paralax - 4)/2);
            }
            else if (!right && !invert)
            {
                Canvas.SetLeft(l, 2);
                Canvas.SetLeft(l2, 2);
            }
        }
    }
}
