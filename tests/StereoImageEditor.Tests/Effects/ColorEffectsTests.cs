/*
 * Checks the colour adjusters on small flat or grey stereo pairs built by EffectImages, each run
 * through ApplyEffect with its settings and a BackgroundWorker. The asserts read single pixels or
 * whole channel arrays from both halves, so they cover the level each adjuster reaches and whether
 * ApplyOptions limits it to one half. Brightness and fill light tests first call Settings() so the
 * settings service is registered with its defaults.
 */
using System;
using System.Collections.Generic;
using MPO_Editor.Model.Editor.Effects;
using MPO_Editor.Model.Editor.Effects.ColorEffects;
using MPO_Editor.Model.Editor.Effects.FilterEffects;
using MPO_Editor.Model.Editor.Settings;
using MPO_Editor.Model.Editor.Settings.ColorEffects;
using MPO_Editor.Model.Editor.Settings.ColorEffects.Brightness;
using MPO_Editor.Model.Editor.Settings.ColorEffects.RGBY;
using Xunit;
using static StereoImageEditor.Tests.Effects.EffectImages;

namespace StereoImageEditor.Tests.Effects
{
    public class ColorEffectsTests
    {
        /// <summary>
        /// Reads one pixel from the separate channel arrays as a tuple, so an expected colour
        /// compares in a single assert.
        /// </summary>
        private static (byte, byte, byte) Pixel(MPO_Editor.Model.StereoImages.RawImageData image, int index)
        {
            return (image.Red[index], image.Green[index], image.Blue[index]);
        }

        [Fact]
        public void Contrast_ScalesBothHalves()
        {
            var image = new ContrastAdjuster().ApplyEffect(Pair(Flat(4, 4, 100, 100, 100), Flat(4, 4, 200, 10, 100)),
                new ContrastSettings(25, ApplyOptions.Both), Worker());

            // The expected levels fit a factor of 1.5 at setting 25: 100 becomes 150 and 10
            // becomes 15, while 200 would reach 300 and is held at 255.
            Assert.Equal((150, 150, 150), Pixel(image.LeftImageData, 5));
            Assert.Equal((255, 15, 150), Pixel(image.RightImageData, 5));
            // Setting 0 leaves every level, the extremes 0 and 255 included, as it was.
            Assert.Equal((100, 0, 255), Pixel(new ContrastAdjuster().ApplyEffect(Pair(Flat(4, 4, 100, 0, 255), Flat(4, 4, 1, 2, 3)),
                new ContrastSettings(0, ApplyOptions.Both), Worker()).LeftImageData, 15));
            // A small decrease raises no level.
            Assert.Equal((100, 0, 255), Pixel(new ContrastAdjuster().ApplyEffect(Pair(Flat(4, 4, 100, 0, 255), Flat(4, 4, 1, 2, 3)),
                new ContrastSettings(-2, ApplyOptions.Both), Worker()).LeftImageData, 15));
        }

        [Fact]
        public void Exposure_HundredPercent_DoublesTheLevels()
        {
            var image = new ExposureAdjuster().ApplyEffect(Pair(Flat(4, 4, 100, 20, 200), Flat(4, 4, 100, 20, 200)),
                new ExposureSettings(100, ApplyOptions.RightOnly), Worker());

            // Under RightOnly the left half keeps its levels; on the right 100 becomes 200, 20
            // becomes 40 and 200 would reach 400, held at 255.
            Assert.Equal((100, 20, 200), Pixel(image.LeftImageData, 3));
            Assert.Equal((200, 40, 255), Pixel(image.RightImageData, 3));
            Assert.Equal((100, 20, 200), Pixel(new ExposureAdjuster().ApplyEffect(Pair(Flat(4, 4, 100, 20, 200), Flat(4, 4, 7, 8, 9)),
                new ExposureSettings(0, ApplyOptions.Both), Worker()).LeftImageData, 0));
        }

        [Fact]
        public void Gamma_Brighten_RaisesTheLevelsOfTheChosenHalf()
        {
            // Gamma +100 stores -100 and raises each level, taken as 0-1, to the power 0.8: 16
            // becomes 27.
            var image = new GammaAdjuster().ApplyEffect(Pair(Flat(4, 4, 16, 16, 16), Flat(4, 4, 16, 16, 16)),
                new GammaSettings(100, ApplyOptions.LeftOnly), Worker());

            Assert.Equal((27, 27, 27), Pixel(image.LeftImageData, 10));
            Assert.Equal((16, 16, 16), Pixel(image.RightImageData, 10));
        }

        [Fact]
        public void Saturation_MovesTheChannelsAwayFromTheIntensity()
        {
            var image = new SaturationAdjuster().ApplyEffect(Pair(Flat(4, 4, 200, 100, 50), Flat(4, 4, 200, 100, 50)),
                new SaturationSettings(50, ApplyOptions.Both), Worker());

            // Each channel moves half its distance further from a common level of 134: 200 lies 66
            // above and rises to 233, 100 lies 34 below and drops to 83, 50 lies 84 below and
            // drops to 8.
            Assert.Equal((233, 83, 8), Pixel(image.LeftImageData, 7));
            Assert.Equal((233, 83, 8), Pixel(image.RightImageData, 7));
        }

        [Fact]
        public void Vibrance_BoostsReddishPixelsMoreThanBluishOnes()
        {
            // The adjuster is internal to the program; it is created the way the provider creates
            // it, by its parameterless constructor, and used through the public interface.
            var type = typeof(ColorEffect).Assembly.GetType("MPO_Editor.Model.Editor.Effects.ColorEffects.VibranceAdjuster");
            var vibrance = (INonSelectionEffect)Activator.CreateInstance(type, true);
            var image = vibrance.ApplyEffect(Pair(Flat(1, 2, 200, 100, 50), Flat(1, 2, 50, 100, 200)),
                new VibranceSettings(40, ApplyOptions.Both), Worker());

            // The reddish left pixel gains 23 in red and loses 23 in blue, while the bluish right
            // one gains only 6 in blue.
            Assert.Equal((223, 92, 27), Pixel(image.LeftImageData, 0));
            Assert.Equal((47, 100, 206), Pixel(image.RightImageData, 0));
        }

        [Fact]
        public void Rgby_AddsEachColoursOffset_YellowToRedAndGreen()
        {
            var settings = new CumulativeRGBYSettings(ApplyOptions.LeftOnly);
            settings.AddValue(20, ColorType.Red);
            settings.AddValue(-30, ColorType.Blue);
            settings.AddValue(30, ColorType.Yellow);

            var image = new RGBYAdjuster().ApplyEffect(Pair(Flat(2, 2, 100, 100, 100), Flat(2, 2, 100, 100, 100)), settings, Worker());

            // Red gets its own 20 and yellow's 30, reaching 150; green gets only yellow's 30,
            // reaching 130; blue loses 30, reaching 70.
            Assert.Equal((150, 130, 70), Pixel(image.LeftImageData, 2));
            Assert.Equal((100, 100, 100), Pixel(image.RightImageData, 2));
        }

        [Fact]
        public void Progress_OnlyTheFirstRowBlockReports_SoItNeverRunsBackwards()
        {
            var progress = new List<int>();
            // 800 rows of one column, so the rows divide evenly into the blocks.
            new ContrastAdjuster().ApplyEffect(Pair(Flat(800, 1, 10, 10, 10), Flat(800, 1, 10, 10, 10)),
                new ContrastSettings(10, ApplyOptions.LeftOnly), Worker(progress));

            // Four row blocks (two below four cores); the first reports every 100th row against
            // its own end row.
            var expected = Environment.ProcessorCount < 4 ? new[] { 0, 25, 50, 75 } : new[] { 0, 50 };
            // With four blocks the first covers rows 0 to 199 and reports rows 0 and 100 as 0 and
            // 50; with two it covers 0 to 399 and reports 0, 25, 50 and 75.
            Assert.Equal(expected, progress);
        }

        [Fact]
        public void Brightness_WholeRange_AddsTheChangeAndSparesTheBrightestLevels()
        {
            Settings();
            var image = new BrightnesAdjuster().ApplyEffect(Pair(Grey(1, 4, new byte[] { 20, 100, 200, 250 }), Flat(1, 4, 100, 50, 20)),
                new BrightnesSettings(30, ApplyOptions.Both), Worker());

            // Adding 30 moves 20 to 50 and 100 to 130, but the brightest levels rise less: 200
            // only to 216 and 250 to 251.
            Assert.Equal(new byte[] { 50, 130, 216, 251 }, image.LeftImageData.Red);
            Assert.Equal((130, 80, 50), Pixel(image.RightImageData, 2));
        }

        [Fact]
        public void Brightness_OneToneRange_ChangesOnlyThatRange()
        {
            Settings();
            var range = new CumulativeRangeBrightnesSettings(ApplyOptions.LeftOnly);
            range.AddValue(50, SelectedSpectrum.Midtones);

            var image = new BrightnesAdjuster().ApplyEffect(Pair(Grey(1, 4, new byte[] { 20, 127, 200, 250 }), Flat(1, 4, 127, 127, 127)),
                range, Worker());

            // Only the midtone 127 rises, by 24 to 151; 20, 200 and 250 keep their levels.
            Assert.Equal(new byte[] { 20, 151, 200, 250 }, image.LeftImageData.Green);
            Assert.Equal((127, 127, 127), Pixel(image.RightImageData, 1));
        }

        [Fact]
        public void FillLight_LiftsTheLevelsAroundItsPeak()
        {
            Settings();
            var image = new FillLightAdjuster().ApplyEffect(Pair(Grey(1, 4, new byte[] { 20, 144, 200, 250 }), Flat(1, 4, 100, 50, 20)),
                new FillLightSettings(50, ApplyOptions.Both), Worker());

            // The lift is largest at 144, which gains 24, and smaller away from it: 20 gains 1,
            // 200 gains 13 and 250 gains 2.
            Assert.Equal(new byte[] { 21, 168, 213, 252 }, image.LeftImageData.Blue);
            // Each channel of the right pixel gains 17.
            Assert.Equal((117, 67, 37), Pixel(image.RightImageData, 0));
            Assert.Equal((144, 20, 200), Pixel(new FillLightAdjuster().ApplyEffect(Pair(Flat(2, 2, 144, 20, 200), Flat(2, 2, 1, 2, 3)),
                new FillLightSettings(0, ApplyOptions.Both), Worker()).LeftImageData, 3));
        }
    }
}
