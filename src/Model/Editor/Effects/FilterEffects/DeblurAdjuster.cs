/*
 * Filters the red, green and blue channels of an image with an adaptive local-variance filter and
 * blends each result back into the original by a strength value. ApplyFilter runs the three
 * channels in parallel. Each widens its bytes to floats, and PerformWienarFilter gets the weighted
 * local mean and local mean of squares from PerformDualWholeConvolution using FilterMatrix. It
 * then uses the elementwise helpers to derive local variance, a channel-wide noise level and a
 * per-pixel gain, and ApplyEffectStrengthSafe blends, clamps and rounds the result back to bytes.
 * Channel arrays hold one value per pixel, on rows stride / 4 elements apart. The BackgroundWorker
 * passed in is shared by all steps for cancellation checks and progress reports.
 */
using MPO_Editor.Model.Editor.Settings.FilterEffects;
using MPO_Editor.Model.StereoImages;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Windows;


namespace MPO_Editor.Model.Editor.Effects.FilterEffects
{
    /// <summary>
    /// Blur Adjuster.
    /// </summary>
    public class DeblurAdjuster : FilterEffect
    {
        /// <summary>
        /// 5x5 disc-shaped averaging kernel: the four corners are 0 and the other 21 weights are
        /// each 1/21, so they sum to 1 and a flat region keeps its value. Its size sets border = 5
        /// / 2 = 2 in every convolution. The matrix is symmetric, so indexing it as [column offset,
        /// row offset] gives the same weights as [row, column].
        /// </summary>
        public float[,] FilterMatrix =
        {
                                { 0      , 1 / 21.0F, 1 / 21.0F, 1 / 21.0F, 0        },
                                { 1 / 21.0F, 1 / 21.0F, 1 / 21.0F, 1 / 21.0F, 1 / 21.0F },
                                { 1 / 21.0F, 1 / 21.0F, 1 / 21.0F, 1 / 21.0F, 1 / 21.0F },
                                { 1 / 21.0F, 1 / 21.0F, 1 / 21.0F, 1 / 21.0F, 1 / 21.0F },
                                { 0      , 1 / 21.0F, 1 / 21.0F, 1 / 21.0F, 0        }
        };

        /// <summary>
        /// Create an instance of <see cref="DeblurAdjuster"/>.
        /// </summary>
        public DeblurAdjuster() : base(Editor.Effects.EffectName.Deblur) { }

        /// <summary>
        /// Converts the byte array to a float one.
        /// </summary>
        /// <param name="array">Byte array.</param>
        /// <returns>Converted array.</returns>
        public float[] ToFloatArray(byte[] array)
        {
            // Widens each 0..255 channel byte to a float so the filter can hold negatives, values
            // above 255 and fractions until ApplyEffectStrengthSafe clamps them back.
            float[] floatArray = new float[array.Length];
            for (int i = 0; i < array.Length; i++)
            {
                floatArray[i] = (float)array[i];
            }

            return floatArray;
        }

        /// <summary>
        /// Applies the effect after processing.
        /// </summary>
        /// <param name="strength">Strength of effect.</param>
        /// <param name="originalData">original data.</param>
        /// <param name="adjustedData">adjusted data.</param>
        /// <returns>Byte array of applied image.</returns>
        public byte[] ApplyEffectStrengthSafe(float strength, byte[] originalData, float[] adjustedData)
        {
            // Linear blend where strength 1 keeps only the filtered value and 0 keeps only the
            // original. For example, strength 0.25 with adjusted 180 and original 100 gives 45 +
            // 75 = 120. ApplyFilter passes settings.Change as the strength.
            float reverseStrength = 1 - strength;

            // A new array is built, so neither input is modified. Math.Round on the double
            // overload rounds halves to even, so 120.5 becomes 120.
            byte[] returnData = new byte[adjustedData.Length];
            for (int i = 0; i < adjustedData.Length; i++)
            {
                // Filtered values can leave 0..255, so they are clamped, and then rounded, so float
                // noise doesn't cost a level (254.9 becomes 255). originalData must be at least as
                // long as adjustedData.
                returnData[i] = (byte)Math.Round(Math.Min(255, Math.Max(0, adjustedData[i] * strength + (float)originalData[i] * reverseStrength)));
            }

            return returnData;
        }

        /// <summary>
        /// Multiplies two arrays together.
        /// </summary>
        /// <param name="firstArray">Array 1.</param>
        /// <param name="secondArray">Array 2.</param>
        /// <returns>Multiplied Array.</returns>
        public float[] Multiply(float[] firstArray, float[] secondArray)
        {
            // Unequal lengths throw before anything is allocated. PerformWienarFilter uses this
            // product to square the local mean and to scale each pixel's deviation by its gain.
            if (firstArray.Length != secondArray.Length)
            {
                throw new InvalidOperationException("Arrays for multiplication must have identical length.");
            }

            float[] tempArray = new float[firstArray.Length];

            for (int i = 0; i < firstArray.Length; i++)
            {
                tempArray[i] = firstArray[i] * secondArray[i];
            }

            return tempArray;
        }

        /// <summary>
        /// Divides two arrays together.
        /// </summary>
        /// <param name="firstArray">Array 1.</param>
        /// <param name="secondArray">Array 2.</param>
        /// <returns>Divided Array.</returns>
        public float[] Division(float[] firstArray, float[] secondArray)
        {
            // Same length rule as Multiply. In PerformWienarFilter this quotient turns excess
            // variance into a per-pixel gain.
            if (firstArray.Length != secondArray.Length)
            {
                throw new InvalidOperationException("Arrays for subtraction must have identical length.");
            }

            float[] tempArray = new float[firstArray.Length];

            for (int i = 0; i < firstArray.Length; i++)
            {
                // A zero divisor (a flat patch) gives 0, not infinity or NaN, which would turn the
                // pixel black.
                tempArray[i] = secondArray[i] == 0 ? 0 : firstArray[i] / secondArray[i];
            }

            return tempArray;
        }

        /// <summary>
        /// Add two arrays together.
        /// </summary>
        /// <param name="firstArray">Array 1.</param>
        /// <param name="secondArray">Array 2.</param>
        /// <returns>Summed Array.</returns>
        public float[] Add(float[] firstArray, float[] secondArray)
        {
            // In PerformWienarFilter this sum adds the local mean back to the scaled deviation.
            if (firstArray.Length != secondArray.Length)
            {
                throw new InvalidOperationException("Arrays for subtraction must have identical length.");
            }

            float[] tempArray = new float[firstArray.Length];

            for (int i = 0; i < firstArray.Length; i++)
            {
                tempArray[i] = firstArray[i] + secondArray[i];
            }

            return tempArray;
        }

        /// <summary>
        /// Calculates average of the array.
        /// </summary>
        /// <param name="firstArray">Array.</param>
        /// <returns>Average value.</returns>
        public float Avg(float[] firstArray)
        {
            // Averages over every element of the array, including any row-padding entries past
            // numberOfColums that the convolution leaves at 0. An empty array gives 0 / 0, which
            // is NaN for float.
            return firstArray.Sum() / firstArray.Length;
        }

        /// <summary>
        /// Subtracts an array from a different one.
        /// </summary>
        /// <param name="firstArray">Array from which the other is substracted from.</param>
        /// <param name="secondArray">Array to be substracted.</param>
        /// <returns>Substracted array.</returns>
        public float[] Substract(float[] firstArray, float[] secondArray)
        {
            // Computes firstArray minus secondArray element by element. PerformWienarFilter uses
            // it for local variance (mean of squares minus squared mean) and for each pixel's
            // deviation from its local mean.
            if (firstArray.Length != secondArray.Length)
            {
                throw new InvalidOperationException("Arrays for subtraction must have identical length.");
            }

            float[] tempArray = new float[firstArray.Length];

            for (int i = 0; i < firstArray.Length; i++)
            {
                tempArray[i] = firstArray[i] - secondArray[i];
            }

            return tempArray;
        }

        /// <summary>
        /// Adds a float value to an array.
        /// </summary>
        /// <param name="firstArray">Array to which the float is added.</param>
        /// <param name="floatToAdd">Float value.</param>
        /// <returns>Array with sums.</returns>
        public float[] AddFloat(float[] firstArray, float floatToAdd)
        {
            // Shifts every element by the same amount; a negative value subtracts, as
            // PerformWienarFilter does with the noise level.
            float[] tempArray = new float[firstArray.Length];

            for (int i = 0; i < firstArray.Length; i++)
            {
                tempArray[i] = firstArray[i] + floatToAdd;
            }

            return tempArray;
        }

        /// <summary>
        /// Finds the minimum between an array and a the provided float value.
        /// </summary>
        /// <param name="firstArray">Array.</param>
        /// <param name="possibleMinimum">Float Value.</param>
        /// <returns>Array with minimum values.</returns>
        public float[] FindMinimum(float[] firstArray, float possibleMinimum)
        {
            // Caps each element at possibleMinimum, taking min(element, value); for example [50,
            // 300] with 100 gives [50, 100].
            float[] tempArray = new float[firstArray.Length];

            for (int i = 0; i < firstArray.Length; i++)
            {
                tempArray[i] = Math.Min(firstArray[i], possibleMinimum);
            }

            return tempArray;
        }

        /// <summary>
        /// Finds the maximum between an array and a the provided float value.
        /// </summary>
        /// <param name="firstArray">Array.</param>
        /// <param name="possibleMaximum">Float Value.</param>
        /// <returns>Array with maximum values.</returns>
        public float[] FindMaximum(float[] firstArray, float possibleMaximum)
        {
            // Raises each element to at least possibleMaximum, taking max(element, value); with 0
            // it turns negative values into 0.
            float[] tempArray = new float[firstArray.Length];

            for (int i = 0; i < firstArray.Length; i++)
            {
                tempArray[i] = Math.Max(firstArray[i], possibleMaximum);
            }

            return tempArray;
        }


        /// <summary>
        /// Performs the convolution of an array.
        /// </summary>
        /// <param name="firstArray">Array with values.</param>
        /// <param name="numberOfColums">Width.</param>
        /// <param name="numberOfRows">Height.</param>
        /// <param name="stride">Stride.</param>
        /// <returns>Convoluted array.</returns>
        public float[] PerformConvolution(float[] firstArray, int numberOfColums, int numberOfRows, int stride)
        {
            // border is 2 for the 5x5 kernel. The row pitch in elements is stride / 4, so stride
            // 4000 gives 1000. Entries past numberOfColums in a row are never written and stay 0.
            int border = FilterMatrix.GetLength(0) / 2;
            float[] tempArray = new float[firstArray.Length];
            for (int row = 0; row < numberOfRows; row++)
            {
                for (int pixel = 0; pixel < numberOfColums; pixel++)
                {
                    // Only pixels at least border away from every edge get the weighted sum. The
                    // outer two rows and columns are copied unchanged, so a 4x4 image comes back
                    // as a plain copy.
                    if (row >= border && row < numberOfRows - border && pixel >= border && pixel < numberOfColums - border)
                    {
                        float localSum = 0;

                        for (int i1 = -border; i1 <= border; i1++)
                        {
                            for (int i2 = -border; i2 <= border; i2++)
                            {
                                // Reads the neighbour i1 rows and i2 columns away; the bounds test
                                // above keeps every index inside the image.
                                localSum += firstArray[((row + i1) * (stride / 4)) + pixel + i2] * FilterMatrix[i2 + border, i1 + border];
                            }
                        }
                        tempArray[(row * (stride / 4)) + pixel] = localSum;
                    }
                    else
                    {
                        tempArray[(row * (stride / 4)) + pixel] = firstArray[(row * (stride / 4)) + pixel];
                    }
                }
            }
            return tempArray;
        }

        /// <summary>
        /// Performs the convolution of an array.
        /// </summary>
        /// <param name="firstArray">Array with values.</param>
        /// <param name="numberOfColums">Width.</param>
        /// <param name="numberOfRows">Height.</param>
        /// <param name="stride">Stride.</param>
        /// <returns>Convoluted array.</returns>
        public float[] PerformWholeConvolution(float[] firstArray, int numberOfColums, int numberOfRows, int stride)
        {
            int border = FilterMatrix.GetLength(0) / 2;
            float[] tempArray = new float[firstArray.Length];
            for (int row = 0; row < numberOfRows; row++)
            {
                for (int pixel = 0; pixel < numberOfColums; pixel++)
                {
                    // Interior pixels are handled as in PerformConvolution, but edge pixels are
                    // filtered too instead of being copied.
                    if (row >= border && row < numberOfRows - border && pixel >= border && pixel < numberOfColums - border)
                    {
                        float localSum = 0;

                        for (int i1 = -border; i1 <= border; i1++)
                        {
                            for (int i2 = -border; i2 <= border; i2++)
                            {
                                localSum += firstArray[((row + i1) * (stride / 4)) + pixel + i2] * FilterMatrix[i2 + border, i1 + border];
                            }
                        }
                        tempArray[(row * (stride / 4)) + pixel] = localSum;
                    }
                    else
                    {
                        float localSum = 0;

                        for (int i1 = -border; i1 <= border; i1++)
                        {
                            for (int i2 = -border; i2 <= border; i2++)
                            {
                                // A neighbour outside the image is replaced by the centre pixel's
                                // own value. At (0,0), 8 weighted taps fall inside the image (the
                                // pixel itself included), so the result is (sum of those 8 values
                                // + 13 × its own value) / 21, and a flat image stays flat.
                                if (row + i1 >= 0 && row + i1 < numberOfRows && pixel + i2 >= 0 && pixel + i2 < numberOfColums)
                                {
                                    localSum += firstArray[((row + i1) * (stride / 4)) + pixel + i2] * FilterMatrix[i2 + border, i1 + border];
                                }
                                else
                                {
                                    localSum += firstArray[(row * (stride / 4)) + pixel] * FilterMatrix[i2 + border, i1 + border];
                                }
                            }
                        }
                        tempArray[(row * (stride / 4)) + pixel] = localSum;
                    }
                }
            }
            return tempArray;
        }

        /// <summary>
        /// Performs the convolution of an array.
        /// </summary>
        /// <param name="firstArray">Array with values.</param>
        /// <param name="numberOfColums">Width.</param>
        /// <param name="numberOfRows">Height.</param>
        /// <param name="stride">Stride.</param>
        /// <param name="localMean">Localmean array.</param>
        /// <param name="localBlurEstimation">LocalBlurEstimation array.</param>
        public void PerformDualWholeConvolution(float[] firstArray, int numberOfColums, int numberOfRows, int stride, out float[] localMean, out float[] localBlurEstimation, BackgroundWorker instance, bool firstImage, bool bothImgComputation, bool reportProgress = false)
        {
            // One pass fills both outputs with kernel weights w. localMean gets the sum of w·x,
            // and localBlurEstimation gets the sum of w·x², the weighted mean of squares.
            // PerformWienarFilter derives variance as the latter minus the square of the former.
            // Edge handling matches PerformWholeConvolution.
            int border = FilterMatrix.GetLength(0) / 2;
            localMean = new float[firstArray.Length];
            localBlurEstimation = new float[firstArray.Length];
            // Progress starts at 10 and grows by 5 per report, and reports come every rows / 5
            // rows (at least 1). So 1000 rows report at rows 0, 200, 400, 600 and 800, while 1003
            // rows add a sixth report at row 1000.
            int subTaskStartingPercentage = 10;
            int rowsTaskResolution = Math.Max(1, numberOfRows / 5);

            for (int row = 0; row < numberOfRows; row++)
            {
                // Checked once per row. On cancellation both outputs come back partly filled, with
                // unvisited rows left at 0; PerformWienarFilter checks CancellationPending right
                // after this call and returns its input instead.
                if (instance.CancellationPending == true)
                {
                    // Indicate that the task was cancelled.
                    return;
                }

                if (row % rowsTaskResolution == 0 & reportProgress)
                {
                    // With both images, the first reports 10, 15, 20… and the second the same
                    // values plus 50, keeping each image in its half of the range. A single image
                    // doubles the value, giving 20, 30, 40… up to 60 for five reports.
                    if (bothImgComputation)
                    {
                        instance.ReportProgress(firstImage ? subTaskStartingPercentage : (subTaskStartingPercentage + 50));
                    }
                    else
                    {
                        instance.ReportProgress(subTaskStartingPercentage * 2);
                    }

                    subTaskStartingPercentage = subTaskStartingPercentage + 5;
                }

                // Computed once per row because it does not depend on the column.
                bool isInRow = row >= border && row < numberOfRows - border;
                for (int pixel = 0; pixel < numberOfColums; pixel++)
                {
                    if (isInRow && pixel >= border && pixel < numberOfColums - border)
                    {
                        float localSumForMean = 0;
                        float localSumForBE = 0;

                        for (int i1 = -border; i1 <= border; i1++)
                        {
                            for (int i2 = -border; i2 <= border; i2++)
                            {
                                float tempMean = firstArray[((row + i1) * (stride / 4)) + pixel + i2] * FilterMatrix[i2 + border, i1 + border];
                                localSumForMean += tempMean;
                                // tempMean already holds w·x, so multiplying by x again adds w·x²
                                // without a second kernel lookup.
                                localSumForBE += firstArray[((row + i1) * (stride / 4)) + pixel + i2] * tempMean;
                            }
                        }
                        localMean[(row * (stride / 4)) + pixel] = localSumForMean;
                        localBlurEstimation[(row * (stride / 4)) + pixel] = localSumForBE;
                    }
                    else
                    {
                        float localSumForMean = 0;
                        float localSumForBE = 0;

                        for (int i1 = -border; i1 <= border; i1++)
                        {
                            for (int i2 = -border; i2 <= border; i2++)
                            {
                                if (row + i1 >= 0 && row + i1 < numberOfRows && pixel + i2 >= 0 && pixel + i2 < numberOfColums)
                                {
                                    float tempMean = firstArray[((row + i1) * (stride / 4)) + pixel + i2] * FilterMatrix[i2 + border, i1 + border];
                                    localSumForMean += tempMean;
                                    localSumForBE += firstArray[((row + i1) * (stride / 4)) + pixel + i2] * tempMean;
                                }
                                else
                                {
                                    // An out-of-image neighbour uses the centre value c, adding
                                    // w·c to the mean and w·c² to the square sum.
                                    float tempMean = firstArray[(row * (stride / 4)) + pixel] * FilterMatrix[i2 + border, i1 + border];
                                    localSumForMean += tempMean;
                                    localSumForBE += firstArray[(row * (stride / 4)) + pixel] * tempMean;
                                }
                            }
                        }
                        localMean[(row * (stride / 4)) + pixel] = localSumForMean;
                        localBlurEstimation[(row * (stride / 4)) + pixel] = localSumForBE;
                    }
                }
            }
        }

        /// <summary>
        /// Allows the blurring and deblurring of images.
        /// Is adjusted according to the code provided by the writer of the image. Thus the large variable names.
        /// </summary>
        /// <param name="imgData">Image data as float.</param>
        /// <param name="stride">Stride.</param>
        /// <returns>Wienarfiltered array.</returns>
        public float[] PerformWienarFilter(float[] imgData, int numberOfColums, int numberOfRows,
            int stride, BackgroundWorker instance, bool firstImage, bool bothImgComputation, bool reportProgress = false)
        {
            // Define local variables.
            float[] blurKernel_2 = Multiply(imgData, imgData);

            // Every cancellation check returns the unfiltered input. ApplyEffectStrengthSafe then
            // blends the channel with itself, so the channel comes back as it was.
            if (instance.CancellationPending == true)
            {
                // Indicate that the task was cancelled.
                return imgData;
            }

            float[] tempLocalMeanArray;
            float[] testArray;
            // testArray receives the weighted local mean of squares here and is reused below to
            // hold the gain.
            PerformDualWholeConvolution(imgData, numberOfColums, numberOfRows, stride, out tempLocalMeanArray, out testArray, instance, firstImage, bothImgComputation, reportProgress);

            if (instance.CancellationPending == true)
            {
                // Indicate that the task was cancelled.
                return imgData;
            }

            var localMean_2 = tempLocalMeanArray;
            float[] imgLocalMeanSqr = Multiply(localMean_2, localMean_2);

            // Local variance per pixel is the weighted mean of squares minus the squared weighted
            // mean.
            float[] localVar = Substract(testArray, imgLocalMeanSqr);
            // The average local variance over the whole channel acts as the noise level that each
            // pixel's variance is compared against.
            float localVarMean = Avg(localVar);
            float[] blurKernel_1 = Substract(imgData, tempLocalMeanArray);
            // The gain's divisor is min(localVar, noise level); this assignment replaces the
            // earlier value of blurKernel_2.
            blurKernel_2 = FindMinimum(localVar, localVarMean);

            if (instance.CancellationPending == true)
            {
                // Indicate that the task was cancelled.
                return imgData;
            }

            // 35 or 85 marks the end of the variance stage; only the channel called with
            // reportProgress true reports.
            if (reportProgress)
            {
                if (bothImgComputation)
                {
                    instance.ReportProgress(firstImage ? 35 : 85);
                }
                else
                {
                    instance.ReportProgress(70);
                }
            }

            // gain = max(localVar − noise, 0) / min(localVar, noise), and result = localMean +
            // gain · (x − localMean). With noise 100, localVar 300 gives gain 2, so x 120 with
            // mean 100 becomes 140 and detail is amplified. localVar 80 gives gain 0, so the pixel
            // becomes its mean 100 and is smoothed. A zero divisor yields gain 0 through Division.
            testArray = AddFloat(localVar, localVarMean * -1);
            testArray = FindMaximum(testArray, 0);
            testArray = Division(testArray, blurKernel_2);
            blurKernel_1 = Multiply(testArray, blurKernel_1);
            blurKernel_1 = Add(blurKernel_1, localMean_2);

            if (instance.CancellationPending == true)
            {
                // Indicate that the task was cancelled.
                return imgData;
            }

            // 40 or 90 after the gain is applied; the single-image path reports 90 here and again
            // in ApplyFilter.
            if (reportProgress)
            {
                if (bothImgComputation)
                {
                    instance.ReportProgress(firstImage ? 40 : 90);
                }
                else
                {
                    instance.ReportProgress(90);
                }
            }

            return blurKernel_1;
        }

        /// <summary>
        /// Applies blur filter on Image Data.
        /// </summary>
        /// <param name="imageData">Image to be filtered.</param>
        /// <param name="settings">Settings.</param>
        /// <returns>Filtered image.</returns>
        public RawImageData ApplyFilter(RawImageData imageData, FilterSettings settings, BackgroundWorker instance, bool firstImage, bool bothImgComputation)
        {
            // These start as the original channel arrays. Each parallel action replaces only its
            // own variable with a new blended array, so no two actions write the same variable and
            // the input arrays are not modified.
            byte[] adjustedRedData = imageData.Red;
            byte[] adjustedGreenData = imageData.Green;
            byte[] adjustedBlueData = imageData.Blue;

            // BackgroundWorker.ReportProgress throws unless WorkerReportsProgress is set, so
            // instance must allow progress reports.
            if (bothImgComputation)
            {
                instance.ReportProgress(firstImage ? 5 : 55);

            }
            else
            {
                instance.ReportProgress(10);
            }

            // Parallel.Invoke returns only after all three actions finish, so the construction
            // below sees every result. Only the red channel passes reportProgress true, so the
            // sub-step percentages come from one channel instead of three interleaved.
            Parallel.Invoke(
            () =>
            {
                float[] adjustedDataArray = PerformWienarFilter(ToFloatArray(imageData.Red), imageData.NumberOfColums, imageData.NumberOfRows, imageData.Stride, instance, firstImage, bothImgComputation, true);

                adjustedRedData = ApplyEffectStrengthSafe(settings.Change, imageData.Red, adjustedDataArray);
            },
            () =>
            {
                float[] adjustedDataArray = PerformWienarFilter(ToFloatArray(imageData.Green), imageData.NumberOfColums, imageData.NumberOfRows, imageData.Stride, instance, firstImage, bothImgComputation, false);

                adjustedGreenData = ApplyEffectStrengthSafe(settings.Change, imageData.Green, adjustedDataArray);
            },
            () =>
            {
                float[] adjustedDataArray = PerformWienarFilter(ToFloatArray(imageData.Blue), imageData.NumberOfColums, imageData.NumberOfRows, imageData.Stride, instance, firstImage, bothImgComputation, false);

                adjustedBlueData = ApplyEffectStrengthSafe(settings.Change, imageData.Blue, adjustedDataArray);
            }
            ); // close parallel.invoke

            if (bothImgComputation)
            {
                instance.ReportProgress(firstImage ? 45 : 95);
            }
            else
            {
                instance.ReportProgress(90);

            }

            // The result keeps the input's bytes per pixel, row count and column count, paired
            // with the three new channel arrays.
            return new RawImageData(imageData.BytesPerPixel, imageData.NumberOfRows, imageData.NumberOfColums, adjustedRedData,
                adjustedGreenData, adjustedBlueData);
        }
    }
}
