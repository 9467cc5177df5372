namespace MPO_Editor.Model.Editor.Effects.FilterEffects
{
    /// <summary>
    /// Adds no behaviour to FilterEffect; it only fixes the effect name.
    /// </summary>
    public class NoiseCancelingAdjuster : FilterEffect
    {
        /// <summary>
        /// Creates an instance of <see cref="NoiseCancelingAdjuster"/>.
        /// </summary>
        public NoiseCancelingAdjuster() : base(Effects.EffectName.NoiseCancelation) { }
    }
}
