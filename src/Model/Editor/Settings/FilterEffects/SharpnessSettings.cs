/*
 * Sharpening filter settings using a 3x3 kernel whose weights sum to 1, so flat regions keep their
 * level while edges are boosted. They apply to ApplyOptions.Both unless told otherwise.
 */
using MPO_Editor.Model.Editor.Effects.FilterEffects;

namespace MPO_Editor.Model.Editor.Settings.FilterEffects
{
    public class SharpnessSettings : FilterSettings
    {
        public SharpnessSettings(double sharpnessChange, ApplyOptions applyOptions = ApplyOptions.Both) : base(sharpnessChange, applyOptions)
        {
            FilterMatrix = new float[,]
                {
                    {0, -1, 0},
                    {-1, 5, -1},
                    {0, -1, 0}
                };
        }
    }
}
