/*
 * Settings of the swap effect: no values, only fixed history text.
 */
namespace MPO_Editor.Model.Editor.Settings.SelectionEffects
{
    public class SwapSettings : IEffectSettings
    {
        public override string ToString()
        {
            return "Left and right swapped";
        }
    }
}
