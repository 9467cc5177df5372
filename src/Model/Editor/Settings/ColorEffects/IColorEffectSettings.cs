/*
 * Settings of a colour effect that also name the stereo halves it changes.
 */
using MPO_Editor.Model.Editor.Effects.FilterEffects;

namespace MPO_Editor.Model.Editor.Settings.ColorEffects
{
    public interface IColorEffectSettings : IEffectSettings
    {
        ApplyOptions Option { get; }
    }
}
