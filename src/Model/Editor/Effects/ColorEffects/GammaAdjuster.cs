/*
 * Applies a gamma change to one or both halves of a stereo image by remapping each red, green and
 * blue value through a lookup table built by GammaSettings.PrecomputeValues. ApplyEffect picks the
 * halves from the settings' Option. It passes each half, the table and applyGamma to the inherited
 * ResolveComputationType, and writes the result back into the same image object. Each call to
 * applyGamma rewrites a single row in place.
 */
using System.Collections.Generic;
using System.ComponentModel;
using GalaSoft.MvvmLight.Ioc;
using MPO_Editor.Model.Editor.Effects.FilterEffects;
using MPO_Editor.Model.Editor.Settings;
using MPO_Editor.Model.Editor.Settings.ColorEffects;
using MPO_Editor.Model.StereoImages;

namespace MPO_Editor.Model.Editor.Effects.ColorEffects
{
    /// <summary>
    /// Changes an image's gamma level
    /// </summary>
    public class GammaAdjuster : ColorEffect
    {
        /// <summary>
        /// Construct the gamma adjuster
        /// </summary>
        public GammaAdjuster() : base(EffectName.Gamma) { }

        /// <summary>
        /// Change the gamma using the precomputed values of the settings
        /// </summary>
        /// <param name="currentImage">Original Image</param>
        /// <param name="settings">Effect Settings</param>
        /// <param name="instance">Background worker running the effect</param>
        /// <returns>edited image</returns>
        public override RawStereoImage ApplyEffect(RawStereoImage currentImage, IEffectSettings settings, BackgroundWorker instance)
        {
            // Anything that is not GammaSettings, including null, returns the image unchanged; an
            // Option outside the three cases likewise changes nothing.
            if ((settings as GammaSettings) == null) return currentImage;
            var gammaSettings = (settings as GammaSettings);
            switch ((settings as GammaSettings).Option)
            {
                case ApplyOptions.LeftOnly:
                    currentImage.LeftImageData = ResolveComputationType(
                        currentImage.LeftImageData,
                        gammaSettings,
                        applyGamma,
                        instance,
                        gammaSettings.PrecomputeValues(),
                        true);
                    break;
                case ApplyOptions.RightOnly:
                    currentImage.RightImageData = ResolveComputationType(
                        currentImage.RightImageData,
                        gammaSettings,
                        applyGamma,
                        instance,
                        gammaSettings.PrecomputeValues(),
                        false);
                    break;
                // Each half gets its own PrecomputeValues call; the left call passes true as the
                // last argument and the right one false.
                case ApplyOptions.Both:
                    currentImage.LeftImageData = ResolveComputationType(
                        currentImage.LeftImageData,
                        gammaSettings,
                        applyGamma,
                        instance,
                        gammaSettings.PrecomputeValues(),
                        true);
                    currentImage.RightImageData = ResolveComputationType(
                        currentImage.RightImageData,
                        gammaSettings,
                        applyGamma,
                        instance,
                        gammaSettings.PrecomputeValues(),
                        false);
                    break;
            }
            return currentImage;
        }

        /// <summary>
        /// Apply Gamma
        /// </summary>
        /// <param name="imageData">Image data to change</param>
        /// <param name="row">Row in the image</param>
        /// <param name="precomputedValues">calculated values</param>
        /// <returns>Altered image</returns>
        private RawImageData applyGamma(RawImageData imageData, int row, Dictionary<int, int> precomputedValues = null)
        {
            // Without a table the row is left as is and the data returned unchanged.
            if (precomputedValues == null)
                return imageData;

            // Stride / 4 serves as the row width in the channel arrays, so a pixel sits at row *
            // (Stride / 4) + x; for example, Stride 400 gives 100 slots per row, and row 2, column
            // 5 maps to index 205. Only the first NumberOfColums slots of the row are touched.
            for (var x = 0; x < imageData.NumberOfColums; ++x)
            {
                // Each channel value is used as a key, so the table needs an entry for every value
                // present, or the Dictionary indexer throws KeyNotFoundException. In an unchecked
                // context the byte cast keeps only the low 8 bits of a mapped value outside 0 to
                // 255.
                imageData.Red[row * (imageData.Stride / 4) + x] = (byte)precomputedValues[imageData.Red[row * (imageData.Stride / 4) + x]];
                imageData.Green[row * (imageData.Stride / 4) + x] = (byte)precomputedValues[imageData.Green[row * (imageData.Stride / 4) + x]];
                imageData.Blue[row * (imageData.Stride / 4) + x] = (byte)precomputedValues[imageData.Blue[row * (imageData.Stride / 4) + x]];
            }
            return imageData;
        }
    }
}
