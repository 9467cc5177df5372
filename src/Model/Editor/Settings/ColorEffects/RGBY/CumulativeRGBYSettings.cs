/*
 * Collects red, green, blue and yellow changes and reduces them to a five-entry table keyed by
 * channel index. AddValue only appends, so in PrecomputeValues the last entry for each colour
 * wins. ToString lists every nonzero entry in insertion order.
 */
using System.Collections.Generic;
using System.Linq;
using MPO_Editor.Model.Editor.Effects.FilterEffects;

namespace MPO_Editor.Model.Editor.Settings.ColorEffects.RGBY
{
    public class CumulativeRGBYSettings : IColorEffectSettings
    {
        private readonly List<RGBYSettings> _settings;
        public ApplyOptions Option { get; private set; }

        public CumulativeRGBYSettings(ApplyOptions option)
        {
            Option = option;
            _settings = new List<RGBYSettings>();
        }

        public void AddValue(int value, ColorType type)
        {
            _settings.Add(new RGBYSettings(value, type, Option));
        }

        public Dictionary<int, int> PrecomputeValues()
        {
            var rgbyOffsetValues = new Dictionary<int, int>();
            // All five keys start at 0. Key 4 is never written below, and a colour with no entry
            // keeps 0.
            for (int i = 0; i < 5; i++)
            {
                rgbyOffsetValues.Add(i, 0);
            }

            foreach (var setting in _settings)
            {
                // Index order is red 0, green 1, blue 2, yellow 3. ColorType values outside these
                // four are ignored.
                switch (setting.ColorType)
                {
                    case ColorType.Blue:
                        rgbyOffsetValues[2] = setting.ColorEffectChange;
                        break;
                    case ColorType.Green:
                        rgbyOffsetValues[1] = setting.ColorEffectChange;
                        break;
                    case ColorType.Red:
                        rgbyOffsetValues[0] = setting.ColorEffectChange;
                        break;
                    case ColorType.Yellow:
                        rgbyOffsetValues[3] = setting.ColorEffectChange;
                        break;
                }
            }
            return rgbyOffsetValues;
        }

        public override string ToString()
        {
            var toReturn = "";
            foreach (var setting in _settings)
            {
                if (setting.ColorEffectChange != 0)
                {
                    toReturn = string.Concat(toReturn, string.Format("{0}, ", setting));
                }
            }

            // Removes the last comma and space when at least one change was listed.
            if (toReturn.Length > 2)
            {
                toReturn = toReturn.Remove(toReturn.Length - 2);
            }

            return toReturn;
        }
    }
}
