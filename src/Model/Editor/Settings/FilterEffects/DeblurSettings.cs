using MPO_Editor.Model.Editor.Effects.FilterEffects;

namespace MPO_Editor.Model.Editor.Settings.FilterEffects
{
    public class DeblurSettings : FilterSettings
    {
        /// <summary>
        /// The area table hands the filtering to DeblurAdjuster's Wiener filter, which uses its
        /// own kernel.
        /// </summary>
        public DeblurSettings(double deblurChange, ApplyOptions applyOptions = ApplyOptions.Both) : base(deblurChange, applyOptions)
        {
            AreaTable = new AreaTable { AreaTableAlgorithm = new DeblurAdjuster() };
        }
    }
}
