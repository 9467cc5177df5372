using MPO_Editor.Model.Editor.Effects.FilterEffects;
using MPO_Editor.Model.Editor.Settings.ColorEffects.RGBY;
using Xunit;

namespace StereoImageEditor.Tests.Effects
{
    /// <summary>
    /// The history shows each entry's settings through ToString (AppliedEffect).
    /// </summary>
    public class EffectSettingsTests
    {
        [Fact]
        public void CumulativeRgby_HistoryText_ListsTheSetColoursWhole()
        {
            var settings = new CumulativeRGBYSettings(ApplyOptions.Both);
            settings.AddValue(20, ColorType.Red);
            settings.AddValue(0, ColorType.Green);
            settings.AddValue(-5, ColorType.Blue);

            Assert.Equal("Red (-): 20, Blue (+): -5", settings.ToString());
        }
    }
}
