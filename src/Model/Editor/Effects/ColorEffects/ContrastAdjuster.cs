/*
 * Applies a contrast change to one or both halves of a stereo image, chosen by the settings'
 * Option. It builds a value table with ContrastSettings.PrecomputeValues. It hands that table, the
 * inherited ApplyPrecomputedValues routine and the background worker to the inherited
 * ResolveComputationType, and stores each result back into the left or right image data. The image
 * object passed in is modified, and that same object is returned.
 */
using System.ComponentModel;
using GalaSoft.MvvmLight.Ioc;
using MPO_Editor.Model.Editor.Effects.FilterEffects;
using MPO_Editor.Model.Editor.Settings;
using MPO_Editor.Model.Editor.Settings.ColorEffects;
using MPO_Editor.Model.StereoImages;

namespace MPO_Editor.Model.Editor.Effects.ColorEffects
{
    /// <summary>
    /// Changes the Contrast of on an image
    /// </summary>
    public class ContrastAdjuster : ColorEffect
    {
        /// <summary>
        /// Construct the adjuster
        /// </summary>
        public ContrastAdjuster() : base(EffectName.Contrast) { }

        /// <summary>
        /// Applies the contrast effect using the precomputed values of the settings
        /// </summary>
        /// <param name="currentImage">The image currently in use</param>
        /// <param name="settings">The Effect Settings </param>
        /// <param name="instance">Background worker running the effect</param>
        /// <returns>edited image</returns>
        public override RawStereoImage ApplyEffect(RawStereoImage currentImage, IEffectSettings settings, BackgroundWorker instance)
        {
            // Settings of any other type, or null, make the cast yield null, and the image comes
            // back untouched.
            var contrastSettings = settings as ContrastSettings;
            if (contrastSettings == null) return currentImage;
            // An Option outside the three cases falls through the switch and leaves both halves as
            // they were.
            switch (contrastSettings.Option)
            {
                case ApplyOptions.LeftOnly:
                    // The final argument is true when the left data is passed and false when the
                    // right data is.
                    currentImage.LeftImageData = ResolveComputationType(
                        currentImage.LeftImageData,
                        contrastSettings,
                        ApplyPrecomputedValues,
                        instance,
                        contrastSettings.PrecomputeValues(),
                        true);
                    break;
                case ApplyOptions.RightOnly:
                    currentImage.RightImageData = ResolveComputationType(
                        currentImage.RightImageData,
                        contrastSettings,
                        ApplyPrecomputedValues,
                        instance,
                        contrastSettings.PrecomputeValues(),
                        false);
                    break;
                // PrecomputeValues is invoked separately for each half, so Both builds the table
                // twice from the same settings.
                case ApplyOptions.Both:
                    currentImage.LeftImageData = ResolveComputationType(
                        currentImage.LeftImageData,
                        contrastSettings,
                        ApplyPrecomputedValues,
                        instance,
                        contrastSettings.PrecomputeValues(),
                        true);
                    currentImage.RightImageData = ResolveComputationType(
                        currentImage.RightImageData,
                        contrastSettings,
                        ApplyPrecomputedValues,
                        instance,
                        contrastSettings.PrecomputeValues(),
                        false);
                    break;
            }
            return currentImage;
        }
    }
}
