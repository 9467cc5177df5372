/*
 * Common base of the selection and non-selection effects, identified by EffectName.
 */
namespace MPO_Editor.Model.Editor.Effects
{
    public interface IEffect
    {
        EffectName EffectName { get; }
    }
}
