/*
 * Identifies the Swap effect by name only: it implements IEffect rather than ISelectionEffect and
 * holds just an EffectName fixed at construction.
 */
using MPO_Editor.Model.StereoImages;

namespace MPO_Editor.Model.Editor.Effects.SelectionEffects
{
    public class SwapEffect : IEffect
    {
        private readonly EffectName _effectName;

        public SwapEffect()
        {
            _effectName = EffectName.Swap;
        }

        public EffectName EffectName => _effectName;
    }
}
