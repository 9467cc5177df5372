using MPO_Editor.Model.Editor.Effects.FilterEffects;

namespace MPO_Editor.Model.Editor.Settings.FilterEffects
{
    public class NoiseCancelingSettings : FilterSettings
    {
        public NoiseCancelingSettings(double noiseCancelingChange, ApplyOptions applyOptions = ApplyOptions.Both) : base(noiseCancelingChange, applyOptions)
        {
            // The 3x3 mean: FilterEffect divides by the weights' sum (9), so flat areas keep
            // their level and noise is smoothed out.
            FilterMatrix = new float[,]
                {
                    {1, 1, 1},
                    {1, 1, 1},
                    {1, 1, 1}
                };
        }
    }
}
