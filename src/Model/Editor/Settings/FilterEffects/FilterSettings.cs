using System;
using MPO_Editor.Model.Editor.Effects.FilterEffects;

namespace MPO_Editor.Model.Editor.Settings.FilterEffects
{
    /// <summary>
    /// Settings of a filter effect: the strength (0 to 1, the weight of the filtered value against
    /// the original), the halves to filter, and either a convolution kernel or an area table
    /// algorithm that does its own filtering.
    /// </summary>
    public class FilterSettings : IEffectSettings
    {
        public FilterSettings(double change, ApplyOptions applyOptions)
        {
            Change = (float)change;
            ApplyOptions = applyOptions;
        }

        public float Change { get; private set; }
        public ApplyOptions ApplyOptions { get; private set; }
        public float[,] FilterMatrix { get; protected set; }

        /// <summary>
        /// Null for the convolution filters.
        /// </summary>
        public AreaTable AreaTable { get; protected set; }

        public override string ToString()
        {
            return string.Format("Strength: {0}%", Math.Round(Change * 100));
        }
    }
}
