using MPO_Editor.Model.Editor.Settings;
using MPO_Editor.Model.Editor.Settings.ColorEffects.RGBY;

namespace App.Casting
{
    // Plain 'as' casts: each gives null when the settings are of another type.

    static class CumulativeRGBYSettingsCaster
    {
        public static CumulativeRGBYSettings CastToCumulativeRGBYSettings(IEffectSettings settings) => settings as CumulativeRGBYSettings;
    }

    static class RgbySettingsCaster
    {
        public static RGBYSettings CastToRgbySettings(IEffectSettings settings) => settings as RGBYSettings;
    }
}
