using System.ComponentModel;
using MPO_Editor.Model.Editor.Settings;
using MPO_Editor.Model.StereoImages;

namespace MPO_Editor.Model.Editor.Effects
{
    /// <summary>
    /// An effect computed on the raw pixel data, in a background worker that reports its progress.
    /// </summary>
    public interface INonSelectionEffect : IEffect
    {
        RawStereoImage ApplyEffect(RawStereoImage image, IEffectSettings settings, BackgroundWorker instance);
    }
}
