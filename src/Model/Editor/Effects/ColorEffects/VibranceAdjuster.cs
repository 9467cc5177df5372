/*
 * Adjusts saturation per pixel with a strength that grows the more red leads the other two
 * channels, on the left, right or both images of a stereo pair. ApplyEffect chooses the sides from
 * VibranceSettings.Option and passes ApplyVibrance with a PrecomputeValues table to the inherited
 * ResolveComputationType, storing each returned result on the image.
 */
using MPO_Editor.Model.Editor.Effects;
using MPO_Editor.Model.Editor.Effects.ColorEffects;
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
    class VibranceAdjuster : ColorEffect
    {
        public VibranceAdjuster()
            : base(EffectName.Vibrance)
        {

        }

        public override RawStereoImage ApplyEffect(RawStereoImage currentImage, IEffectSettings settings, BackgroundWorker instance)
        {
            var vibranceSettings = settings as VibranceSettings;
            // Null or other settings types, and unmatched Option values, return the image as
            // given.
            if (vibranceSettings == null) return currentImage;

            switch (vibranceSettings.Option)
            {
                case ApplyOptions.Both:
                    currentImage.LeftImageData = ResolveComputationType(currentImage.LeftImageData, vibranceSettings, ApplyVibrance, instance, vibranceSettings.PrecomputeValues(), true);
                    currentImage.RightImageData = ResolveComputationType(currentImage.RightImageData, vibranceSettings, ApplyVibrance, instance, vibranceSettings.PrecomputeValues(), false);
                    break;
                case ApplyOptions.LeftOnly:
                    currentImage.LeftImageData = ResolveComputationType(currentImage.LeftImageData, vibranceSettings, ApplyVibrance, instance, vibranceSettings.PrecomputeValues(), true);
                    break;
                case ApplyOptions.RightOnly:
                    currentImage.RightImageData = ResolveComputationType(currentImage.RightImageData, vibranceSettings, ApplyVibrance, instance, vibranceSettings.PrecomputeValues(), false);
                    break;
            }

            return currentImage;
        }

        private RawImageData ApplyVibrance(RawImageData inputData, int rowIndex, Dictionary<int, int> precomputedValues = null)
        {
            if (precomputedValues == null || !precomputedValues.ContainsKey(0))
            {
                return inputData;
            }

            // Key 0 holds a percentage, and limitedVariation keeps it as a fraction outside the
            // loop, because variation is overwritten for every pixel and each pixel must start
            // from the same base.
            double variation = (precomputedValues[0] / 100.0) + 1;
            double limitedVariation = variation - 1;
            for (int column = 0; column < inputData.NumberOfColums; ++column)
            {
                byte oldRed = inputData.Red[rowIndex * (inputData.Stride / 4) + column];
                int oldGreen = inputData.Green[rowIndex * (inputData.Stride / 4) + column];
                int oldBlue = inputData.Blue[rowIndex * (inputData.Stride / 4) + column];

                // Red minus the larger of green and blue, over 256, lies roughly between -1 and 1,
                // and the logistic step maps it to a factor between 1 and 1 + limitedVariation.
                // For example, percentage 40 with a neutral pixel gives 0.4 / 2 + 1 = 1.2, while a
                // strongly red pixel nears 1.38.
                double clampedValue = (double)(oldRed - Math.Max(oldGreen, oldBlue)) / 256;
                variation = limitedVariation / (1 + Math.Exp(-clampedValue * 3)) + 1;

                double inverseVariation = (1 - variation);
                // The next lines form a saturation matrix: each output is variation times its own
                // channel plus (1 - variation) times the perception-weighted sum of all three, so
                // a factor above 1 pushes channels away from that sum.
                double redC = SaturationSettings.RedPerception * inverseVariation;
                double greenC = SaturationSettings.GreenPerception * inverseVariation;
                double blueC = SaturationSettings.BluePerception * inverseVariation;

                double newRed = oldRed * (redC + variation) + oldGreen * greenC + oldBlue * blueC;
                double newGreen = oldRed * redC + oldGreen * (greenC + variation) + oldBlue * blueC;
                double newBlue = oldRed * redC + oldGreen * greenC + oldBlue * (blueC + variation);

                // Results are clamped to 0..255 before the byte cast, which truncates any
                // fraction.
                inputData.Red[rowIndex * (inputData.Stride / 4) + column] = (byte)Math.Max(0, Math.Min(255, newRed));
                inputData.Green[rowIndex * (inputData.Stride / 4) + column] = (byte)Math.Max(0, Math.Min(255, newGreen));
                inputData.Blue[rowIndex * (inputData.Stride / 4) + column] = (byte)Math.Max(0, Math.Min(255, newBlue));
            }

            return inputData;
        }
    }
}
