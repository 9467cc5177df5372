using MPO_Editor.Model.Editor.Effects.FilterEffects;

namespace MPO_Editor.Model.Editor.Settings.FilterEffects
{
    /// <summary>
    /// Hands FilterEffect an algorithm that filters a whole image itself instead of the band-wise
    /// convolution.
    /// </summary>
    public class AreaTable
    {
        public DeblurAdjuster AreaTableAlgorithm { get; set; }
    }
}
