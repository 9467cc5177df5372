/*
 * Registers the SmartCrop selection effect; ApplyEffect returns the same StereoImage instance it
 * receives, ignoring the settings argument and leaving the caller's reference unchanged.
 */
using System.Windows.Threading;
using MPO_Editor.Model.Editor.Settings;
using MPO_Editor.Model.StereoImages;
using MPO_Editor.Model.Editor.Settings.SelectionEffects;

namespace MPO_Editor.Model.Editor.Effects.SelectionEffects
{
    public class SmartCropEffect : ISelectionEffect
    {
        public SmartCropEffect()
        {
            EffectName = EffectName.SmartCrop;
        }

        public EffectName EffectName { get; private set; }

        public StereoImage ApplyEffect(StereoImage image, ref IEffectSettings settings)
        {
            return image;
        }
    }
}
