namespace MPO_Editor.Model.Editor.Effects.FilterEffects
{
    /// <summary>
    /// Adds no behaviour to FilterEffect; it only fixes the effect name.
    /// </summary>
    public class SharpnessAdjuster : FilterEffect
    {
        /// <summary>
        /// Creates an instance of <see cref="SharpnessAdjuster"/>.
        /// </summary>
        public SharpnessAdjuster() : base(Effects.EffectName.Sharpness) { }
    }
}
