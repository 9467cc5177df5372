/*
 * Applies colour adjustments to the left image, the right image or both of a stereo image,
 * changing the pixel channel arrays in place. ApplyEffect accepts only CumulativeRGBYSettings and
 * passes each chosen side to the inherited ResolveComputationType, along with
 * PrecomputedColorValues and the result of PrecomputeValues(). PrecomputedColorValues adjusts one
 * pixel row using four signed offsets: red, green, blue, and a yellow offset that moves red and
 * green together. Every result is clamped to 0–255. The private methods marked Obsolete each
 * adjust whole channels in parallel from a single RGBYSettings value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using MPO_Editor.Model.Editor.Effects.FilterEffects;
using MPO_Editor.Model.Editor.Settings;
using MPO_Editor.Model.Editor.Settings.ColorEffects.RGBY;
using MPO_Editor.Model.StereoImages;
using System.Threading.Tasks;

namespace MPO_Editor.Model.Editor.Effects.ColorEffects
{
    public class RGBYAdjuster : ColorEffect
    {
        /// <summary>
        /// Text that is reported back to the user to see what is happening.
        /// </summary>
        public String CumulativeMessage { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public RGBYAdjuster() : base(EffectName.ColorAdjustment)
        {
        }

        /// <summary>
        /// Apply the color values to the given image
        /// </summary>
        /// <param name="currentImage">The given image</param>
        /// <param name="settings">The settings of how to apply the effect</param>
        /// <param name="instance">The background worker</param>
        /// <returns>A image with the color adjustments</returns>
        public override RawStereoImage ApplyEffect(RawStereoImage currentImage, IEffectSettings settings, BackgroundWorker instance)
        {
            // Any other settings type makes the cast yield null, and the image comes back
            // untouched without any effect being applied.
            var rgbSettings = settings as CumulativeRGBYSettings;
            if (rgbSettings == null) return currentImage;

            // Only the three listed options do anything; any other Option value falls through, and
            // both sides stay unchanged.
            switch (rgbSettings.Option)
            {
                // PrecomputeValues() is called separately for each side, so the left and right
                // images each get their own freshly computed offsets.
                case ApplyOptions.Both:
                    // The trailing true marks the left image and false marks the right;
                    // PrecomputedColorValues, which takes a single row index, is handed over
                    // together with the offsets it reads.
                    currentImage.LeftImageData = ResolveComputationType(currentImage.LeftImageData,
                        rgbSettings, PrecomputedColorValues, instance, rgbSettings.PrecomputeValues(), true);
                    currentImage.RightImageData = ResolveComputationType(currentImage.RightImageData,
                        rgbSettings, PrecomputedColorValues, instance, rgbSettings.PrecomputeValues(), false);
                    break;
                case ApplyOptions.LeftOnly:
                    currentImage.LeftImageData = ResolveComputationType(currentImage.LeftImageData,
                        rgbSettings, PrecomputedColorValues, instance, rgbSettings.PrecomputeValues(), true);
                    break;
                case ApplyOptions.RightOnly:
                    currentImage.RightImageData = ResolveComputationType(currentImage.RightImageData,
                        rgbSettings, PrecomputedColorValues, instance, rgbSettings.PrecomputeValues(), false);
                    break;
            }

            // The same RawStereoImage instance is returned, with the data of the chosen sides
            // replaced by the adjusted results.
            return currentImage;
        }

        /// <summary>
        /// Adjusts one row in place using keys 0 (red), 1 (green), 2 (blue) and 3 (red and green
        /// together), then returns the same RawImageData. An offset of zero skips its channel
        /// entirely.
        /// </summary>
        private RawImageData PrecomputedColorValues(RawImageData imageData, int rowsIndex, Dictionary<int, int> precomputedValues = null)
        {
            // A null dictionary or one with fewer than four entries leaves the row unchanged.
            // Beyond that, the indexer still needs keys 0 through 3 to be present.
            if (precomputedValues == null || precomputedValues.Count < 4)
                return imageData;

            // Each channel array holds Stride/4 entries per row, so the pixel index is row *
            // (Stride/4) + column; with Stride 400, row 2 and column 5 give 2*100+5 = 205.
            for (int columnIndex = 0; columnIndex < imageData.NumberOfColums; columnIndex++)
            {
                // A positive offset is capped with Math.Min at 255 and a negative one floored with
                // Math.Max at 0 before the byte cast. For example, red 250 + 10 stores 255, and
                // red 3 - 10 stores 0.
                if (precomputedValues[0] != 0)
                {
                    if (precomputedValues[0] > 0)
                        imageData.Red[rowsIndex * (imageData.Stride / 4) + columnIndex] =
                            (byte)Math.Min(255, imageData.Red[rowsIndex * (imageData.Stride / 4) + columnIndex] + precomputedValues[0]);
                    else
                        imageData.Red[rowsIndex * (imageData.Stride / 4) + columnIndex] = 
                            (byte)Math.Max(0, imageData.Red[rowsIndex * (imageData.Stride / 4) + columnIndex] + precomputedValues[0]);
                }

                // Same clamped adjustment as red, applied to the green array with key 1.
                if (precomputedValues[1] != 0)
                {
                    if (precomputedValues[1] > 0)
                        imageData.Green[rowsIndex * (imageData.Stride / 4) + columnIndex] =
                            (byte)Math.Min(255, imageData.Green[rowsIndex * (imageData.Stride / 4) + columnIndex] + precomputedValues[1]);
                    else
                        imageData.Green[rowsIndex * (imageData.Stride / 4) + columnIndex] = 
                            (byte)Math.Max(0, imageData.Green[rowsIndex * (imageData.Stride / 4) + columnIndex] + precomputedValues[1]);
                }

                // Same clamped adjustment, applied to the blue array with key 2.
                if (precomputedValues[2] != 0)
                {
                    if (precomputedValues[2] > 0)
                        imageData.Blue[rowsIndex * (imageData.Stride / 4) + columnIndex] =
                            (byte)Math.Min(255, imageData.Blue[rowsIndex * (imageData.Stride / 4) + columnIndex] + precomputedValues[2]);
                    else
                        imageData.Blue[rowsIndex * (imageData.Stride / 4) + columnIndex] = 
                            (byte)Math.Max(0, imageData.Blue[rowsIndex * (imageData.Stride / 4) + columnIndex] + precomputedValues[2]);
                }

                // Key 3 runs after keys 0 and 1, so red and green are clamped twice rather than
                // once on a summed offset. For example, red 10 with key 0 = -20 becomes 0, then
                // key 3 = +15 gives 15, not the 5 that a combined -5 would give.
                if (precomputedValues[3] != 0)
                {
                    if (precomputedValues[3] > 0)
                    {
                        imageData.Red[rowsIndex * (imageData.Stride / 4) + columnIndex] =
                            (byte)Math.Min(255, imageData.Red[rowsIndex * (imageData.Stride / 4) + columnIndex] + precomputedValues[3]);
                        imageData.Green[rowsIndex * (imageData.Stride / 4) + columnIndex] =
                            (byte)Math.Min(255, imageData.Green[rowsIndex * (imageData.Stride / 4) + columnIndex] + precomputedValues[3]);
                    }
                    else
                    {
                        imageData.Red[rowsIndex * (imageData.Stride / 4) + columnIndex] =
                            (byte)Math.Max(0, imageData.Red[rowsIndex * (imageData.Stride / 4) + columnIndex] + precomputedValues[3]);
                        imageData.Green[rowsIndex * (imageData.Stride / 4) + columnIndex] =
                            (byte)Math.Max(0, imageData.Green[rowsIndex * (imageData.Stride / 4) + columnIndex] + precomputedValues[3]);
                    }
                }
            }

            // The row has been modified in the array it arrived in; no copy is made.
            return imageData;
        }

        [Obsolete]
        private RawImageData OtherAdditiveColorLeft(RawImageData imageData, IEffectSettings settings)
        {
            var rgbSettings = settings as CumulativeRGBYSettings;
            if (rgbSettings == null) return imageData;

            rgbSettings.PrecomputeValues();

            return imageData;
        }

        /// <summary>
        /// Adds ColorEffectChange to the red channel of every pixel, clamped to 0–255.
        /// </summary>
        [Obsolete]
        private RawImageData ResolveAdditiveColor(RawImageData imageData, IEffectSettings settings)
        {
            var rgbSettigs = settings as RGBYSettings;
            if (rgbSettigs == null)
                return imageData;

            if (rgbSettigs.ColorEffectChange > 0)
            {
                // Rows run in parallel, and each iteration writes only the indices of its own row.
                Parallel.For(0, imageData.NumberOfRows, rowsIndex =>
                {
                    for (int columnIndex = 0; columnIndex < imageData.NumberOfColums; columnIndex++)
                    {
                        imageData.Red[rowsIndex * (imageData.Stride / 4) + columnIndex] =
                            (byte)Math.Min(255, imageData.Red[rowsIndex * (imageData.Stride / 4) + columnIndex] + rgbSettigs.ColorEffectChange);
                    }
                });
            }
            else
            {
                // This branch also runs when ColorEffectChange is zero, which leaves every value
                // as it was.
                Parallel.For(0, imageData.NumberOfRows, rowsIndex =>
                {
                    for (int columnIndex = 0; columnIndex < imageData.NumberOfColums; columnIndex++)
                    {
                        imageData.Red[rowsIndex * (imageData.Stride / 4) + columnIndex] =
                            (byte)Math.Max(0, imageData.Red[rowsIndex * (imageData.Stride / 4) + columnIndex] + rgbSettigs.ColorEffectChange);
                    }
                });
            }
            return imageData;
        }

        [Obsolete]
        private RawImageData ResolveMultiplicativeColor(RawImageData imageData, IEffectSettings settings)
        {
            var rgbSettigs = settings as RGBYSettings;
            if (rgbSettigs == null)
                return imageData;

            if (rgbSettigs.ColorEffectChange > 0)
            {
                Parallel.For(0, imageData.NumberOfRows, rowsIndex =>
                {
                    for (int columnIndex = 0; columnIndex < imageData.NumberOfColums; columnIndex++)
                    {
                        imageData.Green[rowsIndex * (imageData.Stride / 4) + columnIndex] =
                            (byte)Math.Min(255, imageData.Green[rowsIndex * (imageData.Stride / 4) + columnIndex] + rgbSettigs.ColorEffectChange);
                    }
                });
            }
            else
            {
                Parallel.For(0, imageData.NumberOfRows, rowsIndex =>
                {
                    for (int columnIndex = 0; columnIndex < imageData.NumberOfColums; columnIndex++)
                    {
                        imageData.Green[rowsIndex * (imageData.Stride / 4) + columnIndex] =
                            (byte)Math.Max(0, imageData.Green[rowsIndex * (imageData.Stride / 4) + columnIndex] + rgbSettigs.ColorEffectChange);
                    }
                });
            }
            return imageData;
        }

        [Obsolete]
        private RawImageData FinalResolution(RawImageData imageData, IEffectSettings settings)
        {
            var rgbSettigs = settings as RGBYSettings;
            if (rgbSettigs == null)
                return imageData;

            if (rgbSettigs.ColorEffectChange > 0)
            {
                Parallel.For(0, imageData.NumberOfRows, rowsIndex =>
                {
                    for (int columnIndex = 0; columnIndex < imageData.NumberOfColums; columnIndex++)
                    {
                        imageData.Blue[rowsIndex * (imageData.Stride / 4) + columnIndex] =
                            (byte)Math.Min(255, imageData.Blue[rowsIndex * (imageData.Stride / 4) + columnIndex] + rgbSettigs.ColorEffectChange);
                    }
                });
            }
            else
            {
                Parallel.For(0, imageData.NumberOfRows, rowsIndex =>
                {
                    for (int columnIndex = 0; columnIndex < imageData.NumberOfColums; columnIndex++)
                    {
                        imageData.Blue[rowsIndex * (imageData.Stride / 4) + columnIndex] =
                            (byte)Math.Max(0, imageData.Blue[rowsIndex * (imageData.Stride / 4) + columnIndex] + rgbSettigs.ColorEffectChange);
                    }
                });
            }
            return imageData;
        }

        [Obsolete]
        private RawImageData ResolveYellow(RawImageData imageData, IEffectSettings settings)
        {
            var rgbSettings = settings as RGBYSettings;
            if (rgbSettings == null)
                return imageData;

            if (rgbSettings.ColorEffectChange > 0)
            {
                Parallel.For(0, imageData.NumberOfRows, rowsIndex =>
                {
                    for (int columnIndex = 0; columnIndex < imageData.NumberOfColums; columnIndex++)
                    {
                        imageData.Red[rowsIndex * (imageData.Stride / 4) + columnIndex] =
                            (byte)Math.Min(255, imageData.Red[rowsIndex * (imageData.Stride / 4) + columnIndex] + rgbSettings.ColorEffectChange);
                        imageData.Green[rowsIndex * (imageData.Stride / 4) + columnIndex] =
                            (byte)Math.Min(255, imageData.Green[rowsIndex * (imageData.Stride / 4) + columnIndex] + rgbSettings.ColorEffectChange);
                    }
                });
            }
            else
            {
                Parallel.For(0, imageData.NumberOfRows, rowsIndex =>
                {
                    for (int columnIndex = 0; columnIndex < imageData.NumberOfColums; columnIndex++)
                    {
                        imageData.Red[rowsIndex * (imageData.Stride / 4) + columnIndex] =
                            (byte)Math.Max(0, imageData.Red[rowsIndex * (imageData.Stride / 4) + columnIndex] + rgbSettings.ColorEffectChange);
                        imageData.Green[rowsIndex * (imageData.Stride / 4) + columnIndex] =
                            (byte)Math.Max(0, imageData.Green[rowsIndex * (imageData.Stride / 4) + columnIndex] + rgbSettings.ColorEffectChange);
                    }
                });
            }
            return imageData;
        }
    }
}
