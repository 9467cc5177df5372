/*
 * Holds the vertical shift of a vertical fix effect and gives its effects-history text.
 */
namespace MPO_Editor.Model.Editor.Settings.SelectionEffects
{
    public class VerticalParalaxFixSettings : IEffectSettings
    {
        public VerticalParalaxFixSettings(int verticalParalaxChange)
        {
            VerticalParalaxChange = verticalParalaxChange;
        }

        public int VerticalParalaxChange { get; private set; }

        public override string ToString()
        {
            // For example 3 gives "Vertical fix: 3", whatever halves the fix changed.
            return string.Format("Vertical fix: {0}", VerticalParalaxChange);
        }
    }
}
