/*
 * Raises or lowers saturation by scaling how far each pixel's channels sit from a perceptual
 * intensity, on the left, right or both images of a stereo pair. ApplyEffect selects the sides
 * from SaturationSettings.Option and hands MapSaturation plus a PrecomputeValues table to the
 * inherited ResolveComputationType, storing each returned result on the image. MapSaturation
 * rewrites one row in place.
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
    public class SaturationAdjuster : ColorEffect
    {
        public SaturationAdjuster()
            : base(EffectName.Saturation)
        {
        }

        public override RawStereoImage ApplyEffect(RawStereoImage currentImage, IEffectSettings settings, BackgroundWorker instance)
        {
            // Wrong or null settings and unmatched Option values leave the image unchanged.
            SaturationSettings saturationSettings = settings as SaturationSettings;
            if (saturationSettings == null)
            {
                return currentImage;
            }

            switch (saturationSettings.Option)
            {
                case ApplyOptions.Both:
                    currentImage.LeftImageData = ResolveComputationType(currentImage.LeftImageData, saturationSettings, MapSaturation, instance, saturationSettings.PrecomputeValues(), true);
                    currentImage.RightImageData = ResolveComputationType(currentImage.RightImageData, saturationSettings, MapSaturation, instance, saturationSettings.PrecomputeValues(), false);
                    break;
                case ApplyOptions.LeftOnly:
                    currentImage.LeftImageData = ResolveComputationType(currentImage.LeftImageData, saturationSettings, MapSaturation, instance, saturationSettings.PrecomputeValues(), true);
                    break;
                case ApplyOptions.RightOnly:
                    currentImage.RightImageData = ResolveComputationType(currentImage.RightImageData, saturationSettings, MapSaturation, instance, saturationSettings.PrecomputeValues(), false);
                    break;
            }

            return currentImage;
        }

        private RawImageData MapSaturation(RawImageData inputData, int rowIndex, Dictionary<int, int> precomputedValues = null)
        {
            // Only key 0 of the table is read, as a percentage, and without it the row is returned
            // untouched.
            if (precomputedValues == null || !precomputedValues.ContainsKey(0))
            {
                return inputData;
            }

            // Percentage to factor: 50 gives 1.5, 0 gives 1 (no change) and -100 gives 0, which
            // sets every channel to the intensity.
            double variation = (precomputedValues[0] / 100.0) + 1;
            for (int column = 0; column < inputData.NumberOfColums; ++column)
            {
                int oldRed = inputData.Red[rowIndex * (inputData.Stride / 4) + column];
                int oldGreen = inputData.Green[rowIndex * (inputData.Stride / 4) + column];
                int oldBlue = inputData.Blue[rowIndex * (inputData.Stride / 4) + column];

                // Intensity is the square root of the perception-weighted sum of squared channels,
                // truncated to int.
                int intensity = (int)Math.Sqrt(oldRed * oldRed * SaturationSettings.RedPerception + oldGreen * oldGreen * SaturationSettings.GreenPerception + oldBlue * oldBlue * SaturationSettings.BluePerception);

                // Each channel moves away from the intensity when the factor is above 1 and toward
                // it when below, e.g. intensity 100, red 140 and factor 1.5 give 160. The result
                // is clamped to 0..255 before the byte cast, which drops the fraction.
                inputData.Red[rowIndex * (inputData.Stride / 4) + column] = (byte)Math.Max(0, Math.Min(255, (intensity + (oldRed - intensity) * variation)));
                inputData.Green[rowIndex * (inputData.Stride / 4) + column] = (byte)Math.Max(0, Math.Min(255, (intensity + (oldGreen - intensity) * variation)));
                inputData.Blue[rowIndex * (inputData.Stride / 4) + column] = (byte)Math.Max(0, Math.Min(255, (intensity + (oldBlue - intensity) * variation)));
            }

            return inputData;
        }
    }
}
