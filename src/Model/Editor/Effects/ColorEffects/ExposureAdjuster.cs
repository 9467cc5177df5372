/*
 * Applies the exposure adjustment to one or both halves of a stereo image. Each chosen half goes
 * to the inherited ResolveComputationType together with the inherited per-row routine
 * ApplyPrecomputedValues, the background worker and a table from
 * ExposureSettings.PrecomputeValues, and the returned data is stored back on the image.
 */
using MPO_Editor.Model.Editor.Effects.FilterEffects;
using MPO_Editor.Model.Editor.Settings;
using MPO_Editor.Model.Editor.Settings.ColorEffects;
using MPO_Editor.Model.StereoImages;
using System.ComponentModel;

namespace MPO_Editor.Model.Editor.Effects.ColorEffects
{
    public class ExposureAdjuster : ColorEffect
    {
        public ExposureAdjuster()
            : base(EffectName.Exposure)
        {
        }

        public override RawStereoImage ApplyEffect(RawStereoImage currentImage, IEffectSettings settings, BackgroundWorker instance)
        {
            // Null settings or settings of any other type leave the image untouched, and an Option
            // value outside the three cases below falls through and returns the image as given.
            ExposureSettings exposureSettings = settings as ExposureSettings;
            if (exposureSettings == null)
            {
                return currentImage;
            }

            switch (exposureSettings.Option)
            {
                case ApplyOptions.Both:
                    // Each side gets its own PrecomputeValues call, and the last argument is true
                    // for the left image and false for the right.
                    currentImage.LeftImageData = ResolveComputationType(currentImage.LeftImageData, exposureSettings, ApplyPrecomputedValues, instance, exposureSettings.PrecomputeValues(), true);
                    currentImage.RightImageData = ResolveComputationType(currentImage.RightImageData, exposureSettings, ApplyPrecomputedValues, instance, exposureSettings.PrecomputeValues(), false);
                    break;
                case ApplyOptions.LeftOnly:
                    currentImage.LeftImageData = ResolveComputationType(currentImage.LeftImageData, exposureSettings, ApplyPrecomputedValues, instance, exposureSettings.PrecomputeValues(), true);
                    break;
                case ApplyOptions.RightOnly:
                    currentImage.RightImageData = ResolveComputationType(currentImage.RightImageData, exposureSettings, ApplyPrecomputedValues, instance, exposureSettings.PrecomputeValues(), false);
                    break;
            }

            return currentImage;
        }
    }
}
