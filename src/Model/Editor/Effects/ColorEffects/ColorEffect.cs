/*
 * Base for effects that change pixel colours one row at a time. ResolveComputationType turns the
 * effect settings into progress figures. It then splits the image rows into two chunks on machines
 * with fewer than four processors, or into four chunks otherwise. The chunks run in parallel
 * through ComputeRows, which calls a ComputeValues delegate for each row. Every chunk works on the
 * same RawImageData and checks the BackgroundWorker for cancellation before each row. Only the
 * first chunk reports progress. ApplyPrecomputedValues is a ready-made delegate that remaps every
 * channel value through a lookup table.
 */
using MPO_Editor.Model.Editor.Effects.FilterEffects;
using MPO_Editor.Model.Editor.Settings;
using MPO_Editor.Model.Editor.Settings.ColorEffects;
using MPO_Editor.Model.StereoImages;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

namespace MPO_Editor.Model.Editor.Effects.ColorEffects
{
    public abstract class ColorEffect : INonSelectionEffect, IEffect
    {
        public EffectName EffectName { get; private set; } 
        /// <summary>
        /// Subclasses produce the changed stereo image and report progress and cancellation through
        /// the given worker.
        /// </summary>
        public abstract RawStereoImage ApplyEffect( RawStereoImage currentImage, IEffectSettings settings, BackgroundWorker instance );

        /// <summary>
        /// Processes row i of imageData and returns the image, optionally using a value-to-value
        /// table built beforehand.
        /// </summary>
        public delegate RawImageData ComputeValues(RawImageData imageData, int i, Dictionary<int, int> precomputedValues = null);

        protected ColorEffect( EffectName name )
        {
            EffectName = name;
        }

        /*
         * Method for computing the selectively applied effects asynchronously
         */
        public RawImageData ResolveComputationType(RawImageData imageData, IColorEffectSettings settings, ComputeValues func, BackgroundWorker instance, Dictionary<int, int> precomputedValues = null, bool firstImg = false)
        {
            // A missing settings object means there is nothing to apply, so the image comes back
            // unchanged.
            if (settings == null)
            {
                return imageData;
            }

            // When both images are processed, each pass covers half the progress bar. The first
            // image fills 0 to 50 and the second fills 50 to 100. A single image uses portion 1
            // and base 0, so it fills the whole bar.
            double portion = 1;
            int baseProgress = 0;
            if (settings.Option == ApplyOptions.Both)
            {
                portion = 2;
                if (!firstImg)
                {
                    baseProgress = 50;
                }
            }

            if (instance.CancellationPending)
            {
                return imageData;
            }

            // On machines with fewer than four cores the rows go into two parallel chunks instead
            // of four.
            if (Environment.ProcessorCount < 4)
            {
                return ExecuteSingleCore(imageData, instance, baseProgress, portion, func, precomputedValues);
            }

            return ExecuteQuadCore(imageData, instance, baseProgress, portion, func, precomputedValues);
        }

        private static RawImageData ExecuteSingleCore(RawImageData imageData, BackgroundWorker instance, int baseProgress, double portion, ComputeValues func , Dictionary<int, int> precomputedValues = null)
        {
            // ComputeRows writes into the imageData it is given and returns that same object, so
            // these placeholders are replaced by its results.
            RawImageData temp1 = new RawImageData(imageData, false);
            RawImageData temp2 = new RawImageData(imageData, false);

            //parallelize computation process
            Parallel.Invoke(
                () => { temp1 = ComputeRows(imageData, 0, imageData.NumberOfRows / 2, instance, baseProgress, portion, func, precomputedValues, true); },
                () => { temp2 = ComputeRows(imageData, imageData.NumberOfRows / 2, imageData.NumberOfRows, instance, baseProgress, portion, func, precomputedValues); });

            //combine both halfs
            Parallel.Invoke(
                () => {
                    // The first half of each channel array comes from the chunk that covered the
                    // first half of the rows, and the second half comes from the other chunk.
                    Array.Copy(temp1.Red, 0, imageData.Red, 0, imageData.Red.GetLength(0) / 2);
                    Array.Copy(temp2.Red, imageData.Red.GetLength(0) / 2, imageData.Red, imageData.Red.GetLength(0) / 2, imageData.Red.GetLength(0) / 2);
                },
                () => {
                    Array.Copy(temp1.Green, 0, imageData.Green, 0, imageData.Green.GetLength(0) / 2);
                    Array.Copy(temp2.Green, imageData.Green.GetLength(0) / 2, imageData.Green, imageData.Green.GetLength(0) / 2, imageData.Green.GetLength(0) / 2);
                },
                () => {
                    Array.Copy(temp1.Blue, 0, imageData.Blue, 0, imageData.Blue.GetLength(0) / 2);
                    Array.Copy(temp2.Blue, imageData.Blue.GetLength(0) / 2, imageData.Blue, imageData.Blue.GetLength(0) / 2, imageData.Blue.GetLength(0) / 2);
                });

            return imageData;
        }

        private static RawImageData ExecuteQuadCore(RawImageData imageData, BackgroundWorker instance, int baseProgress, double portion, ComputeValues func, Dictionary<int, int> precomputedValues = null)
        {
            // The row bounds chain into each other, so integer division leaves no gaps. For
            // example, 10 rows split into 0–2, 2–5, 5–7 and 7–10.
            RawImageData temp1 = new RawImageData(imageData, false);
            RawImageData temp2 = new RawImageData(imageData, false);
            RawImageData temp3 = new RawImageData(imageData, false);
            RawImageData temp4 = new RawImageData(imageData, false);

            //parallelize computation process
            Parallel.Invoke(
                () => { temp1 = ComputeRows(imageData, 0, imageData.NumberOfRows / 4, instance, baseProgress, portion, func, precomputedValues, true); },
                () => { temp2 = ComputeRows(imageData, imageData.NumberOfRows / 4, imageData.NumberOfRows / 2, instance, baseProgress, portion, func, precomputedValues); },
                () => { temp3 = ComputeRows(imageData, imageData.NumberOfRows / 2, 3 * imageData.NumberOfRows / 4, instance, baseProgress, portion, func, precomputedValues); },
                () => { temp4 = ComputeRows(imageData, 3 * imageData.NumberOfRows / 4, imageData.NumberOfRows, instance, baseProgress, portion, func, precomputedValues); });

            //combine differend parts
            Parallel.Invoke(
                () => {
                    // Each channel array is rebuilt in quarters, taking each quarter from the
                    // chunk that computed the matching range of rows.
                    Array.Copy(temp1.Red, 0, imageData.Red, 0, imageData.Red.GetLength(0) / 4);
                    Array.Copy(temp2.Red, imageData.Red.GetLength(0) / 4, imageData.Red, imageData.Red.GetLength(0) / 4, imageData.Red.GetLength(0) / 4);
                    Array.Copy(temp3.Red, imageData.Red.GetLength(0) / 2, imageData.Red, imageData.Red.GetLength(0) / 2, imageData.Red.GetLength(0) / 4);
                    Array.Copy(temp4.Red, 3 * imageData.Red.GetLength(0) / 4, imageData.Red, 3 * imageData.Red.GetLength(0) / 4, imageData.Red.GetLength(0) / 4);
                },
                () => {
                    Array.Copy(temp1.Green, 0, imageData.Green, 0, imageData.Green.GetLength(0) / 4);
                    Array.Copy(temp2.Green, imageData.Green.GetLength(0) / 4, imageData.Green, imageData.Green.GetLength(0) / 4, imageData.Green.GetLength(0) / 4);
                    Array.Copy(temp3.Green, imageData.Green.GetLength(0) / 2, imageData.Green, imageData.Green.GetLength(0) / 2, imageData.Green.GetLength(0) / 4);
                    Array.Copy(temp4.Green, 3 * imageData.Green.GetLength(0) / 4, imageData.Green, 3 * imageData.Green.GetLength(0) / 4, imageData.Green.GetLength(0) / 4);
                },
                () => {
                    Array.Copy(temp1.Blue, 0, imageData.Blue, 0, imageData.Blue.GetLength(0) / 4);
                    Array.Copy(temp2.Blue, imageData.Blue.GetLength(0) / 4, imageData.Blue, imageData.Blue.GetLength(0) / 4, imageData.Blue.GetLength(0) / 4);
                    Array.Copy(temp3.Blue, imageData.Blue.GetLength(0) / 2, imageData.Blue, imageData.Blue.GetLength(0) / 2, imageData.Blue.GetLength(0) / 4);
                    Array.Copy(temp4.Blue, 3 * imageData.Blue.GetLength(0) / 4, imageData.Blue, 3 * imageData.Blue.GetLength(0) / 4, imageData.Blue.GetLength(0) / 4);
                });
            return imageData;
        }

        private static RawImageData ComputeRows(RawImageData imageData, int rowStartIndex, int rowEndIndex, BackgroundWorker instance, int baseProgress, double portion, ComputeValues computingFunction, Dictionary<int, int> precomputedValues = null, bool reportProgress = false)
        {
            for (int i = rowStartIndex; i < rowEndIndex; i++)
            {

                // Cancellation stops the chunk at a row boundary and leaves the rows already
                // processed in their changed state.
                if (instance.CancellationPending)
                {
                    return imageData;
                }

                // Only the chunk created with reportProgress true reports, and it does so every
                // 100 rows. It measures progress against its own end row, so that one chunk's
                // advance stands for the whole image.
                if (((i % 100) == 0) & reportProgress)
                {
                    // Example: the first quarter chunk of 800 rows ends at row 200. At i = 100
                    // with portion 2 and base 50, this gives 50 + 0.5 × 50 = 75.
                    int progressValue = baseProgress + (int)((double)i / (double)rowEndIndex * (100 / portion));
                    instance.ReportProgress(progressValue);
                }

                // The delegate's return value is ignored because the row is expected to be changed
                // in place.
                computingFunction(imageData, i, precomputedValues);
            }

            
            return imageData;
        }

        public static RawImageData ApplyPrecomputedValues(RawImageData imageData, int i, Dictionary<int, int> precomputedValues = null)
        {
            // Without a table there is nothing to map, so the row is left as it is.
            if(precomputedValues == null)
            {
                return imageData;
            }
            for (int j = 0; j < imageData.NumberOfColums; j++)
            {
                // Row i starts at index i × (Stride / 4) in each channel array. For example, with
                // Stride 400, row 3, column 5 is index 305. A channel value missing from the table
                // makes the Dictionary lookup throw KeyNotFoundException.
                imageData.Red[i * (imageData.Stride / 4) + j] = (byte) precomputedValues[imageData.Red[i * (imageData.Stride / 4) + j] ];
                imageData.Green[i * (imageData.Stride / 4) + j] = (byte) precomputedValues[imageData.Green[i * (imageData.Stride / 4) + j] ];
                imageData.Blue[i * (imageData.Stride / 4) + j] = (byte) precomputedValues[imageData.Blue[i * (imageData.Stride / 4) + j] ];
            }

            return imageData;
        }
    }
}
