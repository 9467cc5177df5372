using MPO_Editor.Model.Editor.Settings;
using MPO_Editor.Model.StereoImages;

namespace MPO_Editor.Model.Editor.Effects
{
    /// <summary>
    /// An effect computed on the bitmaps themselves, on the UI thread.
    /// </summary>
    public interface ISelectionEffect : IEffect
    {
        StereoImage ApplyEffect(StereoImage image, ref IEffectSettings settings);
    }
}
