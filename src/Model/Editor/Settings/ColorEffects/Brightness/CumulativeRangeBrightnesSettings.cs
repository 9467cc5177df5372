/*
 * Combines per-tone brightness changes, each centred on its own level, into one table of offsets
 * for all 256 levels. The constructor fills a slot for every SelectedSpectrum value with a zero
 * change and no bounds. AddValue replaces a tone's slot with one that carries a Gaussian centre
 * and bounds. PrecomputeValues gives a level a nonzero entry only when some tone with a nonzero
 * change covers it. It then sums the Gaussian terms of every tone that has a centre.
 */
using System;
using System.Collections.Generic;
using MPO_Editor.Model.Editor.Effects.ColorEffects;
using MPO_Editor.Model.Editor.Effects.FilterEffects;

namespace MPO_Editor.Model.Editor.Settings.ColorEffects.Brightness
{
    public class CumulativeRangeBrightnesSettings : IColorEffectSettings
    {
        /// <summary>
        /// Holds one entry per SelectedSpectrum value. Slots never set through AddValue keep null
        /// bounds and are skipped by both lookups.
        /// </summary>
        private readonly Dictionary<SelectedSpectrum, BrightnesSettings> _settings;
        public ApplyOptions Option { get; private set; }
        public int ProgressToSend { get; set; }

        public CumulativeRangeBrightnesSettings(ApplyOptions option)
        {
            Option = option;
            _settings = new Dictionary<SelectedSpectrum, BrightnesSettings>();

            var spectrums = Enum.GetValues(typeof(SelectedSpectrum));
            foreach (var spectrum in spectrums)
            {
                _settings.Add((SelectedSpectrum)spectrum, new BrightnesSettings(0, option));
            }
        }

        /// <summary>
        /// A later call for the same tone replaces the earlier one. Neighbouring ranges overlap:
        /// for example, Midtones (85-170) and LightMidtones (127-213) both cover 127 to 170.
        /// </summary>
        public void AddValue(int value, SelectedSpectrum spectrum)
        {
            switch (spectrum)
            {
                case SelectedSpectrum.HighLights:
                    _settings[spectrum] = new BrightnesSettings(value, Option, spectrum, 255,
                        213, 255);
                    break;
                case SelectedSpectrum.DarkHighLights:
                    _settings[spectrum] = new BrightnesSettings(value, Option, spectrum, 213,
                        170, 255);
                    break;
                case SelectedSpectrum.LightMidtones:
                    _settings[spectrum] = new BrightnesSettings(value, Option, spectrum, 170,
                        127, 213);
                    break;
                case SelectedSpectrum.Midtones:
                    _settings[spectrum] = new BrightnesSettings(value, Option, spectrum, 127,
                        85, 170);
                    break;
                case SelectedSpectrum.DarkMidtones:
                    _settings[spectrum] = new BrightnesSettings(value, Option, spectrum, 85,
                        42, 127);
                    break;
                case SelectedSpectrum.LightShadows:
                    _settings[spectrum] = new BrightnesSettings(value, Option, spectrum, 42,
                        0, 85);
                    break;
                case SelectedSpectrum.Shadows:
                    _settings[spectrum] = new BrightnesSettings(value, Option, spectrum,
                        0, 0,
                        42);
                    break;
                // Other values, such as the whole-spectrum one, leave the dictionary unchanged.
                default:
                    break;
            }
        }

        public Dictionary<int, int> PrecomputeValues()
        {
            var offsetPoints = new Dictionary<int, int>();

            for (int i = 0; i < 256; i++)
            {
                // Levels outside every active range get 0, even where a Gaussian term would be
                // nonzero. For example, after AddValue(10, Midtones) only levels 85 to 170 are
                // computed.
                if (CheckIfNeedsCalculatingOffset(i))
                {
                    var offset = GetOffsetPoint(i);

                    offsetPoints.Add(i, offset);
                }
                else
                {
                    offsetPoints.Add(i, 0);
                }
            }

            return offsetPoints;
        }

        private bool CheckIfNeedsCalculatingOffset(int pixelLevel)
        {
            foreach (var setting in _settings.Values)
            {
                if (setting.LowerBound == null || setting.HigherBound == null)
                {
                    continue;
                }
                if (setting.ColorEffectChange == 0)
                {
                    continue;
                }
                // Both bounds are inclusive.
                if (pixelLevel < setting.LowerBound.Value || pixelLevel > setting.HigherBound.Value)
                {
                    continue;
                }
                return true;
            }
            return false;
        }

        private int GetOffsetPoint(int pixelLevel)
        {
            int toReturn = 0;
            // Every tone with a centre contributes here. That includes tones whose change is zero,
            // which add a term of 0, and tones whose range does not contain the level.
            foreach (var setting in _settings.Values)
            {
                if (setting.LowerBound == null || setting.HigherBound == null)
                {
                    continue;
                }
                if (setting.GaussianFunctionOffset == null)
                {
                    continue;
                }
                var amplitude = setting.ColorEffectChange * BrightnesAdjuster.BrightnessCorrectionConstant;
                // Each term is truncated to int before it is added, so the sum can differ from
                // truncating the total.
                toReturn += (int)(amplitude * BrightnesAdjuster.GaussianConstantA *
                        Math.Exp(Math.Pow(pixelLevel - setting.GaussianFunctionOffset.Value, 2) /
                        BrightnesAdjuster.GaussianExponentDenominator));
            }
            return toReturn;
        }

        public override string ToString()
        {
            var toReturn = string.Empty;
            foreach (var setting in _settings.Values)
            {
                if (setting.ColorEffectChange != 0)
                {
                    toReturn = string.Concat(toReturn, string.Format("{0}, ", setting));
                }
            }

            // Drops the trailing separator. If no tone has a nonzero change, the result stays
            // empty.
            if (toReturn.Length > 2)
            {
                toReturn = toReturn.Remove(toReturn.Length - 2);
            }

            return toReturn;
        }
    }
}
