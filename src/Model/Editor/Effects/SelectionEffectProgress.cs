/*
 * Carries a single settable integer, NamedInt, and has no other state or behavior.
 */
namespace MPO_Editor.Model.Editor.Effects
{
    public class SelectionEffectProgress
    {
        public int NamedInt { get; set; }
    }
}
