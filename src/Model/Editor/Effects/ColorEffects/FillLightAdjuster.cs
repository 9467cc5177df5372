/*
 * Brightens or darkens pixels by an amount chosen from each pixel's brightest channel, on the
 * left, right or both images of a stereo pair. ApplyEffect picks the sides from
 * FillLightSettings.Option and passes ApplyPrecomputedIncrement, with a table from
 * PrecomputeValues, to the inherited ResolveComputationType. The returned data replaces that
 * side's image data, and ApplyPrecomputedIncrement edits one row of the channel arrays in place.
 */
using MPO_Editor.Model.Editor.Effects.FilterEffects;
using MPO_Editor.Model.Editor.Settings;
using MPO_Editor.Model.Editor.Settings.ColorEffects;
using MPO_Editor.Model.StereoImages;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace MPO_Editor.Model.Editor.Effects.ColorEffects
{
    public class FillLightAdjuster : ColorEffect
    {
        public FillLightAdjuster()
            : base(EffectName.FillLight)
        {
        }

        public override RawStereoImage ApplyEffect(RawStereoImage currentImage, IEffectSettings settings, BackgroundWorker instance)
        {
            // Null or non-FillLight settings, and any Option outside the three cases, return the
            // image unchanged.
            FillLightSettings fillLightSettings = settings as FillLightSettings;
            if (fillLightSettings == null)
            {
                return currentImage;
            }

            switch (fillLightSettings.Option)
            {
                case ApplyOptions.Both:
                    currentImage.LeftImageData = ResolveComputationType(currentImage.LeftImageData, fillLightSettings, ApplyPrecomputedIncrement, instance, fillLightSettings.PrecomputeValues(), true);
                    currentImage.RightImageData = ResolveComputationType(currentImage.RightImageData, fillLightSettings, ApplyPrecomputedIncrement, instance, fillLightSettings.PrecomputeValues(), false);
                    break;
                case ApplyOptions.LeftOnly:
                    currentImage.LeftImageData = ResolveComputationType(currentImage.LeftImageData, fillLightSettings, ApplyPrecomputedIncrement, instance, fillLightSettings.PrecomputeValues(), true);
                    break;
                case ApplyOptions.RightOnly:
                    currentImage.RightImageData = ResolveComputationType(currentImage.RightImageData, fillLightSettings, ApplyPrecomputedIncrement, instance, fillLightSettings.PrecomputeValues(), false);
                    break;
            }

            return currentImage;
        }

        /// <summary>
        /// Adds the table entry keyed by the pixel's maximum channel value (0 to 255) to all three
        /// channels of each pixel in row rowIndex. The table must hold a key for every maximum that
        /// occurs, or the lookup throws KeyNotFoundException, and with no table the row is returned
        /// as is.
        /// </summary>
        private RawImageData ApplyPrecomputedIncrement(RawImageData inputData, int rowIndex, Dictionary<int, int> precomputedValues = null)
        {
            if (precomputedValues == null)
            {
                return inputData;
            }

            for (int column = 0; column < inputData.NumberOfColums; ++column)
            {
                // Channels are separate per-pixel arrays, and Stride / 4 turns the byte stride of
                // a four-byte-per-pixel row into pixels per row, so with Stride 4000 pixel (row 2,
                // column 5) sits at 2 * 1000 + 5 = 2005.
                var maxValue = Math.Max(inputData.Red[rowIndex * (inputData.Stride / 4) + column], Math.Max(inputData.Green[rowIndex * (inputData.Stride / 4) + column], inputData.Blue[rowIndex * (inputData.Stride / 4) + column]));
                // The sign picks which bound to clamp, since a negative increment can only go
                // below 0 and a non-negative one only above 255. For example, R=100, G=60, B=30
                // with table[100] = 20 becomes 120, 80, 50, while table[100] = -70 gives 30, 0, 0.
                if (precomputedValues[maxValue] < 0)
                {
                    inputData.Red[rowIndex * (inputData.Stride / 4) + column] = (byte)Math.Max(0, inputData.Red[rowIndex * (inputData.Stride / 4) + column] + precomputedValues[maxValue]);
                    inputData.Green[rowIndex * (inputData.Stride / 4) + column] = (byte)Math.Max(0, inputData.Green[rowIndex * (inputData.Stride / 4) + column] + precomputedValues[maxValue]);
                    inputData.Blue[rowIndex * (inputData.Stride / 4) + column] = (byte)Math.Max(0, inputData.Blue[rowIndex * (inputData.Stride / 4) + column] + precomputedValues[maxValue]);

                }
                else
                {
                    inputData.Red[rowIndex * (inputData.Stride / 4) + column] = (byte)Math.Min(255, inputData.Red[rowIndex * (inputData.Stride / 4) + column] + precomputedValues[maxValue]);
                    inputData.Green[rowIndex * (inputData.Stride / 4) + column] = (byte)Math.Min(255, inputData.Green[rowIndex * (inputData.Stride / 4) + column] + precomputedValues[maxValue]);
                    inputData.Blue[rowIndex * (inputData.Stride / 4) + column] = (byte)Math.Min(255, inputData.Blue[rowIndex * (inputData.Stride / 4) + column] + precomputedValues[maxValue]);
                }
            }

            return inputData;
        }
    }
}
