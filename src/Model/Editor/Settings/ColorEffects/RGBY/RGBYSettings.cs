/*
 * Pairs one colour's change with its ColorType and formats the two for display.
 */
using MPO_Editor.Model.Editor.Effects.FilterEffects;

namespace MPO_Editor.Model.Editor.Settings.ColorEffects.RGBY
{
    public class RGBYSettings : ColorEffectSettings
    {
        public RGBYSettings(int colorChange, ColorType colorType, ApplyOptions options)
            : base(colorChange, options)
        {
            ColorType = colorType;
        }

        public ColorType ColorType { get; private set; }

        public override string ToString()
        {
            var correctionDirection = string.Empty;

            // The marker is the opposite of the value's sign. Red with 20 prints as Red (-): 20,
            // and zero also gets (-).
            if (ColorEffectChange >= 0)
            {
                correctionDirection = " (-)";
            }
            else
            {
                correctionDirection = " (+)";
            }
            return
                string.Format("{0}{1}: {2}",
                    ColorType,
                    correctionDirection,
                    ColorEffectChange);
        }
    }
}
