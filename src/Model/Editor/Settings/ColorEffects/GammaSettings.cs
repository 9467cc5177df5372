using System;
using System.Collections.Generic;
using MPO_Editor.Model.Editor.Effects.FilterEffects;

namespace MPO_Editor.Model.Editor.Settings.ColorEffects
{
    public class GammaSettings : ColorEffectSettings
    {
        /// <summary>
        /// The change is stored negated, so a positive gammaChange becomes a negative
        /// ColorEffectChange and reads as "Brighten"; ToString negates it back for display.
        /// </summary>
        public GammaSettings(int gammaChange, ApplyOptions options) : base(gammaChange * -1, options)
        {
        }

        public Dictionary<int, int> PrecomputeValues()
        {
            var curve = new Dictionary<int, int>();
            double filterValue;

            // Values above 100 are shifted down by 100 first. For example, -100 gives exponent
            // 0.8 and 100 gives 1.2.
            if (ColorEffectChange > 100)
            {
                filterValue = 1 / (((ColorEffectChange - 100) / 500.0) + 1);
            }
            else
            {
                filterValue = 1 / ((ColorEffectChange / 500.0) + 1);
            }

            for (var i = 0; i < 256; i++)
            {
                // The exponent 1/filterValue applies to the level taken as 0-1, so 0 and 255 stay
                // fixed and a positive slider value lifts the levels between. The result is capped
                // at 255 before the byte cast, which drops the fraction.
                var temp = (byte)Math.Min(255, 255 * Math.Pow(i / 255.0, 1 / filterValue));
                curve.Add(i, temp);
            }

            return curve;
        }

        public override string ToString()
        {
            string correctionDirection;
            if (ColorEffectChange < 0)
            {
                correctionDirection = "Brighten";
            }
            else
            {
                correctionDirection = "Darken";
            }
            return string.Format("Gamma: {0}\n - Change: {1}", correctionDirection, ColorEffectChange * -1);
        }
    }
}
