/*
 * Describes a brightness change and turns it into a 256-entry table that maps each input level to
 * the amount added to it. One constructor covers a whole spectrum. The other also stores a
 * Gaussian centre and inclusive level bounds, which the cumulative range settings use. Whether the
 * table tapers off near white is fixed at construction from the overburn setting.
 */
using System;
using System.Collections.Generic;
using MPO_Editor.Model.Editor.Effects.FilterEffects;
using MPO_Editor.Services.ServiceManager;
using MPO_Editor.Services.Settings;

namespace MPO_Editor.Model.Editor.Settings.ColorEffects.Brightness
{
    public class BrightnesSettings : ColorEffectSettings
    {
        public BrightnesSettings(int brightnessChange, ApplyOptions options, SelectedSpectrum selectedSpectrum = SelectedSpectrum.All)
            : base(brightnessChange, options)
        {
            SelectedSpectrum = selectedSpectrum;
            // The overburn flag is read only once, here, so later changes to the setting do not
            // affect objects already built.
            CheckOverburnIsEnabled = ServiceManager.Resolve<ISettingsService>().Settings.EffectSettings.PreventOverburn;
        }

        public BrightnesSettings(int brightnessChange, ApplyOptions options, SelectedSpectrum selectedSpectrum,
            byte offset, byte lowerBound, byte higherBound)
            : base(brightnessChange, options)
        {
            SelectedSpectrum = selectedSpectrum;
            GaussianFunctionOffset = offset;
            LowerBound = lowerBound;
            HigherBound = higherBound;
            CheckOverburnIsEnabled = ServiceManager.Resolve<ISettingsService>().Settings.EffectSettings.PreventOverburn;
        }

        public bool CheckOverburnIsEnabled { get; private set; }
        public byte? LowerBound { get; set; }
        public byte? HigherBound { get; set; }
        public byte? GaussianFunctionOffset { get; set; }

        public SelectedSpectrum SelectedSpectrum { get; private set; }

        public Dictionary<int, int> PrecomputeValues()
        {
            var curve = new Dictionary<int, int>();
            // With overburn prevention, levels below 150 get the full change, 150 to 250 get a
            // linearly shrinking share, and 251 to 255 get none. For a change of 50, level 200
            // gets (1 - 0.44) * 50 = 28 after truncation.
            if (CheckOverburnIsEnabled)
            {
                for (var i = 0; i < 150; i++)
                {
                    curve.Add(i, ColorEffectChange);
                }

                for (var i = 150;
                    i < 251;
                    i++)
                {
                    var temp = (int)(Math.Min(255, (1 - ((i - 156) / 100.0)) * ColorEffectChange));
                    curve.Add(i, temp);
                }

                for (var i = 251; i < 256; i++)
                {
                    curve.Add(i, 0);
                }
            }
            else
            {
                for (var i = 0; i < 256; i++)
                {
                    curve.Add(i, ColorEffectChange);
                }
            }
            return curve;
        }

        public override string ToString()
        {
            string correctionDirection;
            // Zero counts as +. The change is printed again after the marker with its own sign.
            if (ColorEffectChange >= 0)
            {
                correctionDirection = "+";
            }
            else
            {
                correctionDirection = "-";
            }
            return string.Format("Brightness ({0}): {1}\n - Change: {2}", correctionDirection, SelectedSpectrum, ColorEffectChange);
        }
    }
}
