using MPO_Editor.Model.Editor.Effects.FilterEffects;

namespace MPO_Editor.Model.Editor.Settings.FilterEffects
{
    public class NoiseCancelingSettings : FilterSettings
    {
        public NoiseCancelingSettings(double noiseCancelingChange, ApplyOptions applyOptions = ApplyOptions.Both) : base(noiseCancelingChange, applyOptions)
        {
            // No kernel is given anywhere: the plainest smoothing one, the 3x3 mean, is used.
            // FilterEffect divides by the weights' sum, so flat areas keep their level.
            FilterMatrix = new float[,]
                {
                    {1, 1, 1},
                    {1, 1, 1},
                    {1, 1, 1}
                };
        }
    }
}
