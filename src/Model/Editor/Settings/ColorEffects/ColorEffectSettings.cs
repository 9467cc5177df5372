/*
 * Base holder for an effect's integer change amount and the ApplyOptions it targets. Both are set
 * only by the constructor, while ProgressToSend stays writable.
 */
using MPO_Editor.Model.Editor.Effects.FilterEffects;

namespace MPO_Editor.Model.Editor.Settings.ColorEffects
{
    public class ColorEffectSettings : IColorEffectSettings
    {
        public ColorEffectSettings(int colorChange, ApplyOptions options)
        {
            ColorEffectChange = colorChange;
            Option = options;
        }
        public ApplyOptions Option { get; private set; }
        public int ColorEffectChange { get; private set; }
        public int ProgressToSend { get; set; }
    }
}
