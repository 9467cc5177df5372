using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using MPO_Editor.Model.StereoImages;
using MPO_Editor.Model.Editor.Settings;
using MPO_Editor.Model.Editor.Settings.FilterEffects;
using MPO_Editor.Model.Settings;


namespace MPO_Editor.Model.Editor.Effects.FilterEffects
{
    /// <summary>
    /// Base class for convolution effects. A subclass supplies only its EffectName, and the kernel,
    /// strength and target halves come from FilterSettings.
    /// </summary>
    public abstract class FilterEffect : INonSelectionEffect
    {
        /// <summary>
        /// Name of effect.
        /// </summary>
        public EffectName EffectName { get; private set; }

        /// <summary>
        /// Protected constructor to avoid usage without specifying a filter name.
        /// </summary>
        protected FilterEffect(EffectName name)
        {
            this.EffectName = name;
        }

        /// <summary>
        /// Applies a filter to the specified image data based on a given filter matrix
        /// </summary>
        /// <param name="image">the image to which a filter shall be applied</param>
        /// <param name="settings">the settings indicating the filter to be applied</param>
        /// <param name="instance">the background worker enabling parallel computations</param>
        /// <returns>a filtered image data</returns>
        private RawImageData ApplyFilter(RawImageData image, FilterSettings settings, BackgroundWorker instance, bool firstImage = true, bool simpleProgress = false)
        {
            // For the summed area table approach the memory consumption exceeds the maximum allowed size of an array therefore I will stick to the conventional approach.
            if (settings.AreaTable != null)
            {
                // The area table algorithm gets the progress flags and does its own work division,
                // so the band splitting below is bypassed.
                return settings.AreaTable.AreaTableAlgorithm.ApplyFilter(image, settings, instance, firstImage, simpleProgress);
            }
            else
            {
                // simpleProgress is not passed on along this path.
                return ProcessFilter(image, settings, instance, firstImage);
            }

        }


        /// <summary>
        /// Applies the effect of the filter to the images indicated by the settings
        /// </summary>
        public RawStereoImage ApplyEffect(RawStereoImage image, IEffectSettings settings, BackgroundWorker instance)
        {
            // Settings that are not FilterSettings leave the stereo image unchanged.
            FilterSettings filterSettings = settings as FilterSettings;
            if (filterSettings == null)
            {
                return image;
            }
            else
            {
                // An ApplyOptions value other than these three leaves both halves untouched.
                switch (filterSettings.ApplyOptions)
                {
                    case ApplyOptions.LeftOnly:
                        // The stereo image is changed in place and is also returned.
                        image.LeftImageData = ApplyFilter(image.LeftImageData, filterSettings, instance);
                        break;
                    case ApplyOptions.RightOnly:
                        image.RightImageData = ApplyFilter(image.RightImageData, filterSettings, instance);
                        break;
                    case ApplyOptions.Both:
                        // The left half is filtered first with firstImage true, so its progress
                        // covers 0–50. The right half passes false and covers 50–100.
                        var leftFiltered = ApplyFilter(image.LeftImageData, filterSettings, instance, true,
                                                       true);
                        // After a cancellation during the left half, neither half is replaced and
                        // the right half is never started.
                        if (instance.CancellationPending)
                        {
                            return image;
                        }
                        image.LeftImageData = leftFiltered;
                        image.RightImageData = ApplyFilter(image.RightImageData, filterSettings, instance, false, true);
                        break;
                }
                return image;
            }
        }


        /// <summary>
        /// A method applying the filter.
        /// </summary>
        /// <param name="image">the:image to which the filter shall be applied</param>
        /// <param name="settings">the:settings of the filter</param>
        /// <returns>filtered image data</returns>
        protected RawImageData ProcessFilter(RawImageData image, FilterSettings settings, BackgroundWorker instance, bool firstImage = true)
        {

            int nbProcs = Environment.ProcessorCount;

            // For small images the filtering does not take much time but it indicates the progress over consecutive images rather then over the parallel tasks being ran simultaneously.
            byte[] result0 = new byte[image.Red.Length]; // allocates the memory beforhand to make the following array.copies more efficient
            byte[] result1 = new byte[image.Green.Length]; // allocates the memory beforhand to make the following array.copies more efficient
            byte[] result2 = new byte[image.Blue.Length]; // allocates the memory beforhand to make the following array.copies more efficient


            // Fewer than 4 cores gives two bands, 4 to 7 cores gives four bands, and 8 or more
            // gives eight bands.
            if (nbProcs < 4)
            {
                return ProcessFilterQuadCore(image, settings, result0, result1, result2, instance, firstImage);
            }
            else if (nbProcs < 8)
            {
                return ProcessFilterOctaCore(image, settings, result0, result1, result2, instance, firstImage);
            }
            else
            {
                return ProcessFilterHexaDecaCore(image, settings, result0, result1, result2, instance, firstImage);
            }
        }



        /// <summary>
        /// A method making use of 8 parallel tasks.
        /// </summary>
        /// <param name="image">The image on which the filter will be applied</param>
        /// <param name="settings">The settings indicating the filter strength, its matrix and its overall impact.</param>
        /// <param name="result0">Parallel channel for the red component of the image data</param>
        /// <param name="result1">Parallel channel for the green component of the image data</param>
        /// <param name="result2">Parallel channel for the blue component of the image data</param>
        /// <returns>A filtered version of the image</returns>
        private static RawImageData ProcessFilterHexaDecaCore(RawImageData image, FilterSettings settings,
                                                               byte[] result0, byte[] result1, byte[] result2, BackgroundWorker instance, bool firstImage)
        {
            // The source image is returned unchanged if cancellation was requested before any work
            // began.
            if (instance.CancellationPending)
            {
                return image;
            }

            // These placeholders are replaced by the band results when Parallel.Invoke returns.
            RawImageData band0 = new RawImageData(image, false);
            RawImageData band1 = new RawImageData(image, false);
            RawImageData band2 = new RawImageData(image, false);
            RawImageData band6 = new RawImageData(image, false);
            RawImageData band3 = new RawImageData(image, false);
            RawImageData band4 = new RawImageData(image, false);
            RawImageData band5 = new RawImageData(image, false);
            RawImageData band7 = new RawImageData(image, false);




            // Band k covers rows k*N/8 up to (k+1)*N/8 using integer division, and the last band
            // ends exactly at NumberOfRows, so every row is covered. For example, N = 1003 gives
            // the boundaries 0, 125, 250, 376, 501, 626, 752, 877, 1003. Only the first band
            // reports progress.
            Parallel.Invoke(
                () =>
                {
                    band0 = FilterPart(image, settings, 0, (image.NumberOfRows / 8), instance, firstImage, true);
                },
                () =>
                {

                    band1 = FilterPart(image, settings, (image.NumberOfRows / 8), (image.NumberOfRows / 4), instance, firstImage);
                },
                () =>
                {

                    band2 = FilterPart(image, settings, (image.NumberOfRows / 4), (3 * image.NumberOfRows / 8), instance, firstImage);
                },
                () =>
                {

                    band3 = FilterPart(image, settings, (3 * image.NumberOfRows / 8), (image.NumberOfRows / 2), instance, firstImage);
                },
                () =>
                {
                    band4 = FilterPart(image, settings, (image.NumberOfRows / 2), (5 * image.NumberOfRows / 8), instance, firstImage);
                },
                () =>
                {

                    band5 = FilterPart(image, settings, (5 * image.NumberOfRows / 8), (3 * image.NumberOfRows / 4), instance, firstImage);
                },
                () =>
                {

                    band6 = FilterPart(image, settings, (3 * image.NumberOfRows / 4), (7 * image.NumberOfRows / 8), instance, firstImage);

                },
                () =>
                {
                    band7 = FilterPart(image, settings, (7 * image.NumberOfRows / 8), image.NumberOfRows, instance, firstImage);
                });

            // Some bands may have returned the unfiltered source after a cancellation, so they are
            // not stitched together.
            if (instance.CancellationPending)
            {
                return image;
            }



            // Each band result keeps pixels at their full-image offsets, so the source offset
            // equals the destination offset. Each task writes only its own channel array, so the
            // three tasks share no output.
            // Band k starts at row k * NumberOfRows / 8, so the bands are copied back by whole rows.
            Parallel.Invoke(
                () =>
                {
                    Array.Copy(band0.Red, result0, image.NumberOfRows / 8 * (image.Stride / 4));
                    Array.Copy(band1.Red, image.NumberOfRows / 8 * (image.Stride / 4), result0, image.NumberOfRows / 8 * (image.Stride / 4), (image.NumberOfRows / 4 - image.NumberOfRows / 8) * (image.Stride / 4));
                    Array.Copy(band2.Red, image.NumberOfRows / 4 * (image.Stride / 4), result0, image.NumberOfRows / 4 * (image.Stride / 4), (3 * image.NumberOfRows / 8 - image.NumberOfRows / 4) * (image.Stride / 4));
                    Array.Copy(band3.Red, 3 * image.NumberOfRows / 8 * (image.Stride / 4), result0, 3 * image.NumberOfRows / 8 * (image.Stride / 4), (image.NumberOfRows / 2 - 3 * image.NumberOfRows / 8) * (image.Stride / 4));
                    Array.Copy(band4.Red, image.NumberOfRows / 2 * (image.Stride / 4), result0, image.NumberOfRows / 2 * (image.Stride / 4), (5 * image.NumberOfRows / 8 - image.NumberOfRows / 2) * (image.Stride / 4));
                    Array.Copy(band5.Red, 5 * image.NumberOfRows / 8 * (image.Stride / 4), result0, 5 * image.NumberOfRows / 8 * (image.Stride / 4), (3 * image.NumberOfRows / 4 - 5 * image.NumberOfRows / 8) * (image.Stride / 4));
                    Array.Copy(band6.Red, 3 * image.NumberOfRows / 4 * (image.Stride / 4), result0, 3 * image.NumberOfRows / 4 * (image.Stride / 4), (7 * image.NumberOfRows / 8 - 3 * image.NumberOfRows / 4) * (image.Stride / 4));
                    Array.Copy(band7.Red, 7 * image.NumberOfRows / 8 * (image.Stride / 4), result0, 7 * image.NumberOfRows / 8 * (image.Stride / 4), (image.NumberOfRows - 7 * image.NumberOfRows / 8) * (image.Stride / 4));


                },
                () =>
                {
                    Array.Copy(band0.Green, result1, image.NumberOfRows / 8 * (image.Stride / 4));
                    Array.Copy(band1.Green, image.NumberOfRows / 8 * (image.Stride / 4), result1, image.NumberOfRows / 8 * (image.Stride / 4), (image.NumberOfRows / 4 - image.NumberOfRows / 8) * (image.Stride / 4));
                    Array.Copy(band2.Green, image.NumberOfRows / 4 * (image.Stride / 4), result1, image.NumberOfRows / 4 * (image.Stride / 4), (3 * image.NumberOfRows / 8 - image.NumberOfRows / 4) * (image.Stride / 4));
                    Array.Copy(band3.Green, 3 * image.NumberOfRows / 8 * (image.Stride / 4), result1, 3 * image.NumberOfRows / 8 * (image.Stride / 4), (image.NumberOfRows / 2 - 3 * image.NumberOfRows / 8) * (image.Stride / 4));
                    Array.Copy(band4.Green, image.NumberOfRows / 2 * (image.Stride / 4), result1, image.NumberOfRows / 2 * (image.Stride / 4), (5 * image.NumberOfRows / 8 - image.NumberOfRows / 2) * (image.Stride / 4));
                    Array.Copy(band5.Green, 5 * image.NumberOfRows / 8 * (image.Stride / 4), result1, 5 * image.NumberOfRows / 8 * (image.Stride / 4), (3 * image.NumberOfRows / 4 - 5 * image.NumberOfRows / 8) * (image.Stride / 4));
                    Array.Copy(band6.Green, 3 * image.NumberOfRows / 4 * (image.Stride / 4), result1, 3 * image.NumberOfRows / 4 * (image.Stride / 4), (7 * image.NumberOfRows / 8 - 3 * image.NumberOfRows / 4) * (image.Stride / 4));
                    Array.Copy(band7.Green, 7 * image.NumberOfRows / 8 * (image.Stride / 4), result1, 7 * image.NumberOfRows / 8 * (image.Stride / 4), (image.NumberOfRows - 7 * image.NumberOfRows / 8) * (image.Stride / 4));

                },
                () =>
                {
                    Array.Copy(band0.Blue, result2, image.NumberOfRows / 8 * (image.Stride / 4));
                    Array.Copy(band1.Blue, image.NumberOfRows / 8 * (image.Stride / 4), result2, image.NumberOfRows / 8 * (image.Stride / 4), (image.NumberOfRows / 4 - image.NumberOfRows / 8) * (image.Stride / 4));
                    Array.Copy(band2.Blue, image.NumberOfRows / 4 * (image.Stride / 4), result2, image.NumberOfRows / 4 * (image.Stride / 4), (3 * image.NumberOfRows / 8 - image.NumberOfRows / 4) * (image.Stride / 4));
                    Array.Copy(band3.Blue, 3 * image.NumberOfRows / 8 * (image.Stride / 4), result2, 3 * image.NumberOfRows / 8 * (image.Stride / 4), (image.NumberOfRows / 2 - 3 * image.NumberOfRows / 8) * (image.Stride / 4));
                    Array.Copy(band4.Blue, image.NumberOfRows / 2 * (image.Stride / 4), result2, image.NumberOfRows / 2 * (image.Stride / 4), (5 * image.NumberOfRows / 8 - image.NumberOfRows / 2) * (image.Stride / 4));
                    Array.Copy(band5.Blue, 5 * image.NumberOfRows / 8 * (image.Stride / 4), result2, 5 * image.NumberOfRows / 8 * (image.Stride / 4), (3 * image.NumberOfRows / 4 - 5 * image.NumberOfRows / 8) * (image.Stride / 4));
                    Array.Copy(band6.Blue, 3 * image.NumberOfRows / 4 * (image.Stride / 4), result2, 3 * image.NumberOfRows / 4 * (image.Stride / 4), (7 * image.NumberOfRows / 8 - 3 * image.NumberOfRows / 4) * (image.Stride / 4));
                    Array.Copy(band7.Blue, 7 * image.NumberOfRows / 8 * (image.Stride / 4), result2, 7 * image.NumberOfRows / 8 * (image.Stride / 4), (image.NumberOfRows - 7 * image.NumberOfRows / 8) * (image.Stride / 4));
                });

            // The stitched channels are wrapped with the source image's pixel size and dimensions.
            return new RawImageData(image.BytesPerPixel, image.NumberOfRows, image.NumberOfColums, result0, result1,
                                    result2);
        }

        /// <summary>
        /// A method making use of 4 parallel tasks.
        /// </summary>
        /// <param name="image">The image on which the filter will be applied</param>
        /// <param name="settings">The settings indicating the filter strength, its matrix and its overall impact.</param>
        /// <param name="result0">Parallel channel for the red component of the image data</param>
        /// <param name="result1">Parallel channel for the green component of the image data</param>
        /// <param name="result2">Parallel channel for the blue component of the image data</param>
        /// <returns>A filtered version of the image</returns>
        private static RawImageData ProcessFilterOctaCore(RawImageData image, FilterSettings settings,
                                                               byte[] result0, byte[] result1, byte[] result2,
                                                               BackgroundWorker instance, bool firstImage)
        {
            if (instance.CancellationPending)
            {
                return image;
            }

            // These placeholders are replaced by the band results when Parallel.Invoke returns.
            RawImageData band0 = new RawImageData(image, false);
            RawImageData band1 = new RawImageData(image, false);
            RawImageData band2 = new RawImageData(image, false);
            RawImageData band3 = new RawImageData(image, false);

            // Band k covers rows k*N/4 up to (k+1)*N/4, and the last band ends at NumberOfRows.
            // Only the first band reports progress.
            Parallel.Invoke(
                () =>
                {
                    band0 = FilterPart(image, settings, 0, (image.NumberOfRows / 4), instance, firstImage, true);
                },
                () =>
                {
                    band1 = FilterPart(image, settings, (image.NumberOfRows / 4), (image.NumberOfRows / 2), instance, firstImage);
                },
                () =>
                {
                    band2 = FilterPart(image, settings, (image.NumberOfRows / 2), (3 * image.NumberOfRows / 4), instance, firstImage);
                },
                () =>
                {
                    band3 = FilterPart(image, settings, (3 * image.NumberOfRows / 4), image.NumberOfRows, instance, firstImage);
                });

            // Some bands may have returned the unfiltered source after a cancellation, so they are
            // not stitched together.
            if (instance.CancellationPending)
            {
                return image;
            }



            // The offsets match on both sides because each band result is laid out like the full
            // image. There is one task per output channel array.
            // Band k starts at row k * NumberOfRows / 4, so the bands are copied back by whole rows.
            Parallel.Invoke(
                () =>
                {
                    Array.Copy(band0.Red, result0, image.NumberOfRows / 4 * (image.Stride / 4));
                    Array.Copy(band1.Red, image.NumberOfRows / 4 * (image.Stride / 4), result0, image.NumberOfRows / 4 * (image.Stride / 4), (image.NumberOfRows / 2 - image.NumberOfRows / 4) * (image.Stride / 4));
                    Array.Copy(band2.Red, image.NumberOfRows / 2 * (image.Stride / 4), result0, image.NumberOfRows / 2 * (image.Stride / 4), (3 * image.NumberOfRows / 4 - image.NumberOfRows / 2) * (image.Stride / 4));
                    Array.Copy(band3.Red, 3 * image.NumberOfRows / 4 * (image.Stride / 4), result0, 3 * image.NumberOfRows / 4 * (image.Stride / 4), (image.NumberOfRows - 3 * image.NumberOfRows / 4) * (image.Stride / 4));
                },
                () =>
                {
                    Array.Copy(band0.Green, result1, image.NumberOfRows / 4 * (image.Stride / 4));
                    Array.Copy(band1.Green, image.NumberOfRows / 4 * (image.Stride / 4), result1, image.NumberOfRows / 4 * (image.Stride / 4), (image.NumberOfRows / 2 - image.NumberOfRows / 4) * (image.Stride / 4));
                    Array.Copy(band2.Green, image.NumberOfRows / 2 * (image.Stride / 4), result1, image.NumberOfRows / 2 * (image.Stride / 4), (3 * image.NumberOfRows / 4 - image.NumberOfRows / 2) * (image.Stride / 4));
                    Array.Copy(band3.Green, 3 * image.NumberOfRows / 4 * (image.Stride / 4), result1, 3 * image.NumberOfRows / 4 * (image.Stride / 4), (image.NumberOfRows - 3 * image.NumberOfRows / 4) * (image.Stride / 4));

                },
                () =>
                {
                    Array.Copy(band0.Blue, result2, image.NumberOfRows / 4 * (image.Stride / 4));
                    Array.Copy(band1.Blue, image.NumberOfRows / 4 * (image.Stride / 4), result2, image.NumberOfRows / 4 * (image.Stride / 4), (image.NumberOfRows / 2 - image.NumberOfRows / 4) * (image.Stride / 4));
                    Array.Copy(band2.Blue, image.NumberOfRows / 2 * (image.Stride / 4), result2, image.NumberOfRows / 2 * (image.Stride / 4), (3 * image.NumberOfRows / 4 - image.NumberOfRows / 2) * (image.Stride / 4));
                    Array.Copy(band3.Blue, 3 * image.NumberOfRows / 4 * (image.Stride / 4), result2, 3 * image.NumberOfRows / 4 * (image.Stride / 4), (image.NumberOfRows - 3 * image.NumberOfRows / 4) * (image.Stride / 4));
                });

            return new RawImageData(image.BytesPerPixel, image.NumberOfRows, image.NumberOfColums, result0, result1,
                                    result2);
        }

        /// <summary>
        /// A method making use of 2 parallel tasks.
        /// </summary>
        /// <param name="image">The image on which the filter will be applied</param>
        /// <param name="settings">The settings indicating the filter strength, its matrix and its overall impact.</param>
        /// <param name="result0">Parallel channel for the red component of the image data</param>
        /// <param name="result1">Parallel channel for the green component of the image data</param>
        /// <param name="result2">Parallel channel for the blue component of the image data</param>
        /// <returns>A filtered version of the image</returns>
        private static RawImageData ProcessFilterQuadCore(RawImageData image, FilterSettings settings,
                                                               byte[] result0, byte[] result1, byte[] result2,
                                                               BackgroundWorker instance, bool firstImage)
        {
            RawImageData band0 = new RawImageData(image, false);
            RawImageData band1 = new RawImageData(image, false);

            if (instance.CancellationPending)
            {
                return image;
            }

            // Rows are split at NumberOfRows / 2, and the second band runs to the last row. Only
            // the first band reports progress.
            Parallel.Invoke(
                () =>
                {
                    band0 = FilterPart(image, settings, 0, (image.NumberOfRows / 2), instance, firstImage, true);
                },
                () =>
                {
                    band1 = FilterPart(image, settings, (image.NumberOfRows / 2), image.NumberOfRows, instance, firstImage);
                });

            // A band cancelled part way returned the unfiltered source, so the halves are not
            // combined.
            if (instance.CancellationPending)
            {
                return image;
            }

            // Source and destination offsets are equal because each half result is laid out like
            // the full image.
            // Band k starts at row k * NumberOfRows / 2, so the bands are copied back by whole rows.
            Parallel.Invoke(
                () =>
                {
                    Array.Copy(band0.Red, result0, image.NumberOfRows / 2 * (image.Stride / 4));
                    Array.Copy(band1.Red, image.NumberOfRows / 2 * (image.Stride / 4), result0, image.NumberOfRows / 2 * (image.Stride / 4), (image.NumberOfRows - image.NumberOfRows / 2) * (image.Stride / 4));
                },
                () =>
                {
                    Array.Copy(band0.Green, result1, image.NumberOfRows / 2 * (image.Stride / 4));
                    Array.Copy(band1.Green, image.NumberOfRows / 2 * (image.Stride / 4), result1, image.NumberOfRows / 2 * (image.Stride / 4), (image.NumberOfRows - image.NumberOfRows / 2) * (image.Stride / 4));

                },
                () =>
                {
                    Array.Copy(band0.Blue, result2, image.NumberOfRows / 2 * (image.Stride / 4));
                    Array.Copy(band1.Blue, image.NumberOfRows / 2 * (image.Stride / 4), result2, image.NumberOfRows / 2 * (image.Stride / 4), (image.NumberOfRows - image.NumberOfRows / 2) * (image.Stride / 4));
                });

            return new RawImageData(image.BytesPerPixel, image.NumberOfRows, image.NumberOfColums, result0, result1,
                                    result2);
        }



        /// <summary>
        /// A method used to filter a specified part of an image, usefull when making use of parallel computing.
        /// </summary>
        /// <param name="image">The:image to which the filter shall be applied</param>
        /// <param name="settings">The:settings of the filter</param>
        /// <param name="firstRowIndice">The:index of the first row to be filtered</param>
        /// <param name="lastRowIndice">The:index of the last row to be filtered</param>
        /// <returns>filtered image data</returns>
        private static RawImageData FilterPart(RawImageData image, FilterSettings settings,
                                               Int32 firstRowIndice, Int32 lastRowIndice, BackgroundWorker instance, bool firstImage, bool progress = false)
        {
            // With ApplyOptions.Both the progress range of one image is halved, and the second
            // image starts at 50.
            double maxConvoTimes = 1d;
            int firstStep = 0;
            if (settings.ApplyOptions == ApplyOptions.Both)
            {
                maxConvoTimes = 2d;
                if (firstImage == false)
                {
                    firstStep = 50;
                }
            }

            // Writes go to this separate buffer while reads come only from image. Bands running in
            // parallel therefore never see each other's filtered pixels.
            RawImageData result = new RawImageData(image, false);
            // The radius is taken from the first dimension only, so the matrix must be square with
            // an odd side length. A 3x3 matrix gives radius 1.
            int filterRadius = settings.FilterMatrix.GetLength(0) / 2;
            double filterSum = 0;
            for (int i = 0; i < settings.FilterMatrix.GetLength(0); i++)
            {
                for (int j = 0; j < settings.FilterMatrix.GetLength(1); j++)
                {
                    filterSum += settings.FilterMatrix[i, j];
                }
            }


            // This scales the kernel so its weights add up to Change. For example, with a 3x3
            // kernel of all ones (filterSum 9), Change 0.25, a neighbourhood red sum of 900 and an
            // original red of 120, the result is 900 * 0.25 / 9 + 120 * 0.75 = 25 + 90 = 115.
            double ConvolutionMultiplicator = settings.Change / filterSum;

            float previousWeight = 1 - settings.Change;
            double finalPictureValue00 ,
                   finalPictureValue01 ,
                   finalPictureValue02 ;


            for (Int32 i = firstRowIndice; i < lastRowIndice; ++i)
            {
                // Returns the unfiltered source. The callers check CancellationPending again and
                // discard every band, so a partly filtered band is never used.
                if (instance.CancellationPending)
                    return image;
                // Progress is reported every 50 rows and only by the call made with progress set
                // to true.
                if (i % 50 == 0 && progress)
                {
                    // Only the band that starts at row 0 reports progress, so i / lastRowIndice
                    // runs from 0 towards 1 across that band and stands for the whole image. When
                    // both halves are filtered, each half gets 50 points. For example, with the
                    // second half, 1000 rows and two bands, row 250 reports 50 + 250 / 500 * 50 =
                    // 75.
                    Int32 tempProgress = firstStep + (Int32)(((double)i / (double)lastRowIndice) * (100 / maxConvoTimes));
                    instance.ReportProgress(tempProgress);
                }
                for (Int32 j = 0; j < image.NumberOfColums; ++j)
                {
                    // Only pixels at least filterRadius away from every image edge are convolved,
                    // so the neighbour reads below never leave the arrays. The test uses the whole
                    // image's bounds, not the band's, so a row at a band edge still reads rows of
                    // the next band from the unfiltered source image.
                    if ((i >= filterRadius) &&
                        (i < (image.NumberOfRows - filterRadius)) &&
                        (j >= filterRadius) &&
                        (j < (image.NumberOfColums - filterRadius)))
                    {
                        finalPictureValue00 = 0;
                        finalPictureValue01 = 0;
                        finalPictureValue02 = 0;
                        for (Int32 k = -filterRadius; k <= filterRadius; ++k)
                        {
                            for (Int32 z = -filterRadius; z <= filterRadius; ++z)
                            {
                                // Weights with magnitude 0.01 or less add nothing to the sum here,
                                // but they are still counted in filterSum above.
                                if ((Math.Abs(settings.FilterMatrix[z + filterRadius, k + filterRadius]) > 0.01))
                                {
                                    // Each channel array has a row pitch of Stride / 4 elements.
                                    // The first matrix index follows the column offset z and the
                                    // second follows the row offset k.
                                    finalPictureValue00 +=
                                        image.Red[(i + k) * (image.Stride / 4) + (j + z)] *
                                        settings.FilterMatrix[z + filterRadius, k + filterRadius];
                                    finalPictureValue01 +=
                                        image.Green[(i + k) * (image.Stride / 4) + (j + z)] *
                                        settings.FilterMatrix[z + filterRadius, k + filterRadius];
                                    finalPictureValue02 +=
                                        image.Blue[(i + k) * (image.Stride / 4) + (j + z)] *
                                        settings.FilterMatrix[z + filterRadius, k + filterRadius];
                                }
                            }
                        }
                        finalPictureValue00 = finalPictureValue00 * ConvolutionMultiplicator +
                                              image.Red[i * (image.Stride / 4) + j] * previousWeight;

                        finalPictureValue01 = finalPictureValue01 * ConvolutionMultiplicator +
                                              image.Green[i * (image.Stride / 4) + j] * previousWeight;

                        finalPictureValue02 = finalPictureValue02 * ConvolutionMultiplicator +
                                              (double)image.Blue[i * (image.Stride / 4) + j] * previousWeight;

                        // The value is clamped to 0–255 before the byte cast so it cannot go out
                        // of range. For example, 300 becomes 255 and -12 becomes 0.
                        result.Red[i * (image.Stride / 4) + j] = (byte)Math.Min(Math.Max(finalPictureValue00, 0),
                                                              255);
                        result.Green[i * (image.Stride / 4) + j] = (byte)Math.Min(Math.Max(finalPictureValue01, 0),
                                                                255);
                        result.Blue[i * (image.Stride / 4) + j] = (byte)Math.Min(Math.Max(finalPictureValue02, 0),
                                                               255);
                    }
                    else
                    {
                        // Border pixels within filterRadius of any edge keep their original value.
                        result.Red[i * (image.Stride / 4) + j] = image.Red[i * (image.Stride / 4) + j];
                        result.Green[i * (image.Stride / 4) + j] = image.Green[i * (image.Stride / 4) + j];
                        result.Blue[i * (image.Stride / 4) + j] = image.Blue[i * (image.Stride / 4) + j];
                    }
                }
            }
            return result;
        }





    }
}
