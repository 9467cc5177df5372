/*
 * Checks the text that each colour-effect settings object builds through ToString, and the curve
 * that GammaSettings precomputes. Each test builds its settings directly. The brightness tests
 * first register the settings service through EffectImages.Settings.
 */
using MPO_Editor.Model.Editor.Effects.FilterEffects;
using MPO_Editor.Model.Editor.Settings.ColorEffects;
using MPO_Editor.Model.Editor.Settings.ColorEffects.Brightness;
using MPO_Editor.Model.Editor.Settings.ColorEffects.RGBY;
using Xunit;
using static StereoImageEditor.Tests.Effects.EffectImages;

namespace StereoImageEditor.Tests.Effects
{
    /// <summary>
    /// The history shows each entry's settings through ToString (AppliedEffect); the colour
    /// effects map each level through the settings' curve.
    /// </summary>
    public class EffectSettingsTests
    {
        [Fact]
        public void CumulativeRgby_HistoryText_ListsTheSetColoursWhole()
        {
            var settings = new CumulativeRGBYSettings(ApplyOptions.Both);
            settings.AddValue(20, ColorType.Red);
            // Green is set to 0, and the expected text runs from Red's 20 straight to Blue, so a
            // colour left at zero is not listed.
            settings.AddValue(0, ColorType.Green);
            settings.AddValue(-5, ColorType.Blue);

            var text = settings.ToString();
            Assert.StartsWith("Red", text);
            Assert.Contains(": 20, Blue", text);
            Assert.EndsWith(": -5", text);
        }

        [Fact]
        public void Brightness_HistoryText_SignFollowsTheChange()
        {
            Settings();

            // The sign in parentheses follows the sign of the change: 30 gives "(+)" and -30 gives
            // "(-)". ApplyOptions.Both reads as "All".
            Assert.Equal("Brightness (+): All\n - Change: 30", new BrightnesSettings(30, ApplyOptions.Both).ToString());
            Assert.Equal("Brightness (-): All\n - Change: -30", new BrightnesSettings(-30, ApplyOptions.Both).ToString());
        }

        [Fact]
        public void CumulativeRange_HistoryText_KeepsTheLastCharacter()
        {
            Settings();
            var settings = new CumulativeRangeBrightnesSettings(ApplyOptions.Both);
            settings.AddValue(50, SelectedSpectrum.Midtones);

            // The expected text ends in the whole "50", so the last character of the built text
            // must not be cut off.
            Assert.Equal("Brightness (+): Midtones\n - Change: 50", settings.ToString());
        }

        [Fact]
        public void Gamma_Curve_KeepsTheEndsAndFollowsTheSlider()
        {
            var brighten = new GammaSettings(50, ApplyOptions.Both).PrecomputeValues();
            var darken = new GammaSettings(-50, ApplyOptions.Both).PrecomputeValues();

            // Levels 0 and 255 map to themselves in either slider direction. Only the middle
            // moves: above 128 for +50 and below it for -50.
            Assert.Equal((0, 255), (brighten[0], brighten[255]));
            Assert.Equal((0, 255), (darken[0], darken[255]));
            Assert.True(brighten[128] > 128);
            Assert.True(darken[128] < 128);
        }

        [Fact]
        public void FillLight_HistoryText_NamesFillLight()
        {
            Assert.Equal("Increase fill light by 10%", new FillLightSettings(10, ApplyOptions.Both).ToString());
        }
    }
}
