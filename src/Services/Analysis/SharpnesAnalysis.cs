/*
 * Estimates whether the left and right halves of the current stereo image are equally sharp. It
 * polls a BackgroundWorker for cancellation between steps and returns null whenever it stops
 * early. Analyze first calls FindOffset, which stores the column shift that best matches the right
 * image to the left in _offsetBetweenImages. AnalyseSharpness then filters seven four-row bands of
 * each image with a 3x3 Laplacian kernel and moves only the right image's columns by that stored
 * shift, so FindOffset must run first. CompareSharpness sums the absolute band responses into a
 * SharpnessAnalysisResult.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media.Imaging;
using MPO_Editor.Model.StereoImages;
using MPO_Editor.Services.Effects.EffectsHistory;
using MPO_Editor.Services.ServiceManager;

namespace MPO_Editor.Services.Analysis
{
    public class SharpnesAnalysis : ISharpnesAnalysis, IService
    {
        private const int MaxOffset = 10;
        /// <summary>
        /// Written by FindOffset and read by AnalyseSharpness. It keeps its last value between
        /// calls, and also when FindOffset is cancelled before it writes.
        /// </summary>
        private int _offsetBetweenImages = 0;
        /// <summary>
        /// CompareSharpness reports unequal sharpness only when the averages differ by strictly
        /// more than this.
        /// </summary>
        private const int MaxConstrast = 130;

        /// <summary>
        /// Discrete Laplacian: its weights sum to zero, so flat areas give 0 and edges give large
        /// positive or negative values. Its size also sets the sample radius, 3 / 2 = 1.
        /// </summary>
        private readonly int[,] _matrix = new int[,]
        {
            {0, -1, 0},
            {-1, 4, -1},
            {0, -1, 0}
        };

        public SharpnesAnalysis()
        {
        }

        public SharpnessAnalysisResult Analyze(BackgroundWorker worker)
        {            
            if (worker.CancellationPending)
            {
                return null;
            }

            //Get Images
            var effectsService = ServiceManager.ServiceManager.Resolve<IEffectsHistoryService>();
            var currentImage = effectsService.GetCurrentImage();
            if (currentImage == null)
            {
                return null;
            }            
            RawImageData leftImage;
            RawImageData rightImage;
            // A TargetInvocationException while building the raw data counts as an image that
            // cannot be analysed.
            try
            {
                leftImage = new RawImageData(currentImage.LeftImage);
                rightImage = new RawImageData(currentImage.RightImage);
            }
            catch (System.Reflection.TargetInvocationException)
            {
                return null;
            }



            if (worker.CancellationPending)
            {
                return null;
            }

            FindOffset(leftImage, rightImage, worker);

            var leftImageAverages = AnalyseSharpness(leftImage, true, worker);
            var rightImageAverages = AnalyseSharpness(rightImage, false, worker);

            if (leftImageAverages != null && rightImageAverages != null)
            {
                if (worker.CancellationPending)
                {
                    return null;
                }

                return CompareSharpness(leftImageAverages, rightImageAverages);
            }
            return null;
        }

        /// <summary>
        /// Tries each shift from 40 to 240 columns, which is 201 candidates. For each shift it sums
        /// the right image's band averages with the scan window moved right by that shift. Its
        /// score is |base - |sum||, where base is the left image's unshifted value from Emphesize.
        /// The lowest score wins, and on ties First takes the first matching pair enumerated.
        /// Example: with base 500, sums of 430 at shift 60 and 495 at shift 61 score 70 and 5, so
        /// 61 is kept.
        /// </summary>
        private void FindOffset(RawImageData leftImage, RawImageData rightImage,
            BackgroundWorker worker)
        {
            const double scanStartPercent = 0.2;
            const double scanStepPercentPre = 0.8;

            //Search for the smallest offset between the two images
            int baseOffset = Emphesize(leftImage);
            var offsetDict = new Dictionary<int, int>();
            for (int offsetRange = 40; offsetRange <= 240; offsetRange++)
            {
                int offsetDif = 0;

                //Emphesize channel-differences
                for (double offsetPercent = 0.2; offsetPercent < 0.81; offsetPercent += 0.1)
                {
                    offsetDif += CalculateEmphesizedChannelDifferences(
                            (int)(rightImage.NumberOfRows * offsetPercent),
                            (int)(rightImage.NumberOfColums * scanStartPercent) + offsetRange,
                            (int)(rightImage.NumberOfColums * scanStepPercentPre) + offsetRange,
                            _matrix.GetLength(0) / 2,
                            rightImage.Stride, rightImage.Red, rightImage.Green, rightImage.Blue).Average;
                }

                offsetDict.Add(offsetRange, Math.Abs(baseOffset - Math.Abs(offsetDif)));
                // Returning here leaves the previous offset. The next AnalyseSharpness call then
                // returns null because it checks the same flag.
                if (worker.CancellationPending)
                {
                    return;
                }
            }
            _offsetBetweenImages =
                offsetDict.First(pair => pair.Value.Equals(offsetDict.Values.Min())).Key;
        }

        /// <summary>
        /// Reference for FindOffset: the absolute sum of the left image's signed band averages over
        /// the 20%–80% column window, with no shift.
        /// </summary>
        private int Emphesize(RawImageData leftImage)
        {
            const double scanStartPercent = 0.2;
            const double scanStepPercentPre = 0.8;
            int result = 0;

            for (double offsetPercent = scanStartPercent; offsetPercent < 0.81; offsetPercent += 0.1)
            {
                result += CalculateEmphesizedChannelDifferences(
                        (int)(leftImage.NumberOfRows * offsetPercent),
                        (int)(leftImage.NumberOfColums * scanStartPercent),
                        (int)(leftImage.NumberOfColums * scanStepPercentPre),
                        _matrix.GetLength(0) / 2,
                        leftImage.Stride, leftImage.Red, leftImage.Green, leftImage.Blue).Average;
            }
            result = Math.Abs(result);
            return result;
        }

        /// <summary>
        /// Each band's channels are made absolute before they are added, so bands of opposite sign
        /// do not cancel. LeftImageIsBlured is set whenever the right average is higher, even
        /// within MaxConstrast. Example: left 900 and right 1100 differ by 200 &gt; 130, so both
        /// flags are true; 1000 against 1100 gives false and true.
        /// </summary>
        private SharpnessAnalysisResult CompareSharpness(List<SignedLocationResult> leftImageAverages,
            List<SignedLocationResult> rightImageAverages)
        {
            // Band lists that are empty or unequal in length give null.
            if (leftImageAverages.Count == 0 || rightImageAverages.Count == 0 ||
                leftImageAverages.Count != rightImageAverages.Count)
            {
                return null;
            }
            SignedLocationResult leftImageValues = new SignedLocationResult(0, 0, 0);
            SignedLocationResult rightImageValues = new SignedLocationResult(0, 0, 0);

            for (int i = 0; i < leftImageAverages.Count; i++)
            {
                leftImageValues = leftImageValues + leftImageAverages[i].Abs();
                rightImageValues = rightImageValues + rightImageAverages[i].Abs();
            }
            
            return new SharpnessAnalysisResult(
                Math.Abs(leftImageValues.Average - rightImageValues.Average) >
                    MaxConstrast,
                    rightImageValues.Average > leftImageValues.Average);
        }

        /// <summary>
        /// Returns one signed response per band, or null if the image is under 1280x720 or the
        /// worker is cancelled. Example for 1280x720: the first band starts at row (int)(720 * 0.2)
        /// = 144 and covers columns 256 to 1023, because the end bound 1024 is exclusive.
        /// </summary>
        private List<SignedLocationResult> AnalyseSharpness(RawImageData imageBitmap,
            bool isLeftImage, BackgroundWorker worker)
        {
            const double scanStartPercent = 0.2;
            const double scanStepPercent = 0.1;
            const int minSize = 1280;
            const int minRowSize = 720;

            if (imageBitmap.NumberOfColums < minSize ||
                imageBitmap.NumberOfRows < minRowSize ||
                worker.CancellationPending)
            {
                return null;
            }

            List<SignedLocationResult> averages = new List<SignedLocationResult>();
            int sampleRadius = _matrix.GetLength(0) / 2;
            // Multiplier on the stored shift: 1 moves the right image's window, 0 leaves the left
            // image's window in place.
            int nullOffset = 1;
            if (isLeftImage)
            {
                nullOffset = 0;
            }

            // The bound 0.81 rather than 0.8 keeps the last band despite drift from adding 0.1
            // repeatedly. The loop therefore visits seven bands, at about 20% through 80% of the
            // height, as in Emphesize and FindOffset.
            for (double offsetPercent = scanStartPercent; offsetPercent < 0.81;
                offsetPercent += scanStepPercent)
            {
                averages.Add(CalculateEmphesizedChannelDifferences((int)(imageBitmap.NumberOfRows * offsetPercent),
                    (int)(imageBitmap.NumberOfColums * scanStartPercent) + nullOffset * _offsetBetweenImages,
                    (int)(imageBitmap.NumberOfColums * 0.8) +
                    nullOffset * _offsetBetweenImages, sampleRadius,
                    imageBitmap.Stride, imageBitmap.Red, imageBitmap.Green, imageBitmap.Blue));
                if (worker.CancellationPending)
                {
                    return null;
                }
            }
            return averages;
        }

        [Obsolete]
        private int FindOffsetOld(BitmapSource rightImageBitmap, int nullOffset, int sampleRadius,
            int stride,
            byte[] rightImagePixels, byte[] leftImagePixels, byte[] greyImagePixels)
        {
            Dictionary<int, LocationResult> offsetResultDict = new Dictionary<int, LocationResult>();
            for (int offsetRange = -MaxOffset; offsetRange <= MaxOffset; offsetRange++)
                {
                    offsetResultDict.Add(offsetRange,
                        CalculateEmphesizedDifferences(rightImageBitmap, nullOffset, sampleRadius, stride,
                            rightImagePixels,
                            leftImagePixels, greyImagePixels, offsetRange));
                }
                var seconResult = offsetResultDict.Values.Select(result => result.Average).Min();
                return offsetResultDict.First(pair => pair.Value.Average.Equals(seconResult)).Key;
        }

        private LocationResult CalculateEmphesizedDifferences(BitmapSource imageBitmap, int nullOffset,
            int sampleRadius, int stride,
            byte[] rightImagePixels, byte[] leftImagePixels, byte[] greyImagePixels, int offsetRange)
        {
            LocationResult result = new LocationResult(0, 0, 0);

            for (double i = 0.1; i < 0.9; i += 0.1)
                {
                    result += CalculateEmphesizedChannelDifferences(
                        (int)(imageBitmap.PixelHeight * i) + offsetRange,
                        (int)(imageBitmap.PixelHeight * i) + MaxOffset + offsetRange,
                        (int)(imageBitmap.PixelWidth * 0.1) + nullOffset * _offsetBetweenImages,
                        (int)(imageBitmap.PixelWidth * 0.9) +
                        nullOffset * _offsetBetweenImages,
                        sampleRadius, stride, rightImagePixels, leftImagePixels, greyImagePixels);
                }
            return result;
        }

        private LocationResult CalculateEmphesizedChannelDifferences(int iStart, int iLength, int jStart, int jLength,
            int matrixEmphesis,
            int stride, byte[] rightImagePixels, byte[] leftImagePixels, byte[] greyImagePixels)
        {
            int redChannelValue = 0;
            int greenChannelValue = 0;
            int blueChannelValue = 0;

            for (int i = iStart; i < iLength; i++)
            {
                for (int j = jStart; j < jLength; j++)
                {
                    for (int indexi = -matrixEmphesis; indexi <= matrixEmphesis; indexi++)
                    {
                        for (int indexj = -matrixEmphesis; indexj <= matrixEmphesis; indexj++)
                        {
                            redChannelValue += rightImagePixels[(i + indexi) * (stride / 4) + j + indexj] *
                                               _matrix[indexi + matrixEmphesis, indexj + matrixEmphesis];
                            greenChannelValue += leftImagePixels[(i + indexi) * (stride / 4) + j + indexj] *
                                                 _matrix[indexi + matrixEmphesis, indexj + matrixEmphesis];
                            blueChannelValue += greyImagePixels[(i + indexi) * (stride / 4) + j + indexj] *
                                                _matrix[indexi + matrixEmphesis, indexj + matrixEmphesis];
                        }
                    }
                }
            }
            return new LocationResult(redChannelValue, greenChannelValue, blueChannelValue);
        }

        /// <summary>
        /// Applies the kernel over four rows from iStart and over columns from jStart up to but not
        /// including jLength. Each of the three arrays gets its own weighted sum, and these become
        /// the red, green and blue fields in argument order. Each kernel position also reads one
        /// row and one column beyond the band, so callers need iStart ≥ 1 and jLength below the row
        /// width.
        /// </summary>
        private SignedLocationResult CalculateEmphesizedChannelDifferences(int iStart, int jStart, int jLength,
            int sampleRadius, int stride, byte[] rightImagePixels, byte[] leftImagePixels, byte[] greyImagePixels)
        {
            int redChannelValue = 0;
            int greenChannelValue = 0;
            int blueChannelValue = 0;

            for (int i = iStart; i < iStart + 4; i++)
            {
                for (int j = jStart; j < jLength; j++)
                {
                    for (int indexi = -sampleRadius; indexi <= sampleRadius; indexi++)
                    {
                        for (int indexj = -sampleRadius; indexj <= sampleRadius; indexj++)
                        {
                            // Each array holds one element per pixel and stride / 4 elements per
                            // row.
                            redChannelValue += rightImagePixels[(i + indexi) * (stride / 4) + j + indexj] *
                                               _matrix[indexi + sampleRadius, indexj + sampleRadius];
                            greenChannelValue += leftImagePixels[(i + indexi) * (stride / 4) + j + indexj] *
                                                 _matrix[indexi + sampleRadius, indexj + sampleRadius];
                            blueChannelValue += greyImagePixels[(i + indexi) * (stride / 4) + j + indexj] *
                                                _matrix[indexi + sampleRadius, indexj + sampleRadius];
                        }
                    }
                }
            }
            return new SignedLocationResult(redChannelValue, greenChannelValue, blueChannelValue);
        }
    }
}
