using MPO_Editor.Model.Editor.Effects;
using MPO_Editor.Model.Editor.Effects.ColorEffects;

namespace App.Casting
{
    // Plain 'as' casts: each gives null when the current effect is of another type.

    static class BrightnessAdjusterAs
    {
        public static BrightnesAdjuster AsBrightnessAdjuster(IEffect effect) => effect as BrightnesAdjuster;
    }

    static class GammaAdjusterAs
    {
        public static GammaAdjuster AsGammaAdjuster(IEffect effect) => effect as GammaAdjuster;
    }

    static class ContrastAdjusterCaster
    {
        public static ContrastAdjuster AsContrastAdjuster(IEffect effect) => effect as ContrastAdjuster;
    }

    static class FillLightAdjusterCaster
    {
        public static FillLightAdjuster AsFillLightAdjuster(IEffect effect) => effect as FillLightAdjuster;
    }

    static class ExposureAdjusterAs
    {
        public static ExposureAdjuster AsExposureAdjuster(IEffect effect) => effect as ExposureAdjuster;
    }

    static class SaturationAdjusterCaster
    {
        public static SaturationAdjuster AsSaturationAdjuster(IEffect effect) => effect as SaturationAdjuster;
    }

    /// <summary>
    /// The vibrance reset's cast: its target is the VibranceAdjuster of this namespace.
    /// </summary>
    static class CastTargetAsCaster
    {
        public static VibranceAdjuster AsCastTarget(IEffect effect) => effect as VibranceAdjuster;
    }
}
