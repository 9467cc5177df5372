/*
 * Runs the sharpen, noise-canceling and deblur adjusters on small grey or flat stereo pairs built
 * from byte arrays, then checks chosen pixel levels. Each test passes a pair, its settings and a
 * fresh BackgroundWorker from EffectImages. It reads the returned image's channels at index row *
 * columns + column.
 */
using MPO_Editor.Model.Editor.Effects.FilterEffects;
using MPO_Editor.Model.Editor.Settings.FilterEffects;
using Xunit;
using static StereoImageEditor.Tests.Effects.EffectImages;

namespace StereoImageEditor.Tests.Effects
{
    public class FilterEffectsTests
    {
        /// <summary>
        /// An 8 x 8 grey image at the level given, with one other level at row 4, column 4.
        /// </summary>
        private static byte[] Spot(byte background, byte spot)
        {
            var levels = new byte[64];
            for (var i = 0; i < levels.Length; i++)
            {
                levels[i] = background;
            }
            // Index 4 * 8 + 4 = 36 is row 4, column 4, so the rows and columns around the spot lie
            // inside the 8 x 8 image.
            levels[4 * 8 + 4] = spot;
            return levels;
        }

        [Fact]
        public void Sharpen_RaisesAPeakAndLowersItsNeighbours()
        {
            var image = new SharpnessAdjuster().ApplyEffect(Pair(Grey(8, 8, Spot(100, 150)), Grey(8, 8, Spot(100, 150))),
                new SharpnessSettings(1.0, ApplyOptions.LeftOnly), Worker());

            // The 150 peak reaches 255, the top of the byte range. The pixel right above it drops
            // from 100 to 50, and the pixel two rows up stays at 100. LeftOnly leaves the right
            // image's peak at 150.
            Assert.Equal(255, image.LeftImageData.Red[4 * 8 + 4]);
            Assert.Equal(50, image.LeftImageData.Green[3 * 8 + 4]);
            Assert.Equal(100, image.LeftImageData.Blue[2 * 8 + 4]);
            Assert.Equal(150, image.RightImageData.Red[4 * 8 + 4]);
        }

        [Fact]
        public void NoiseCanceling_SpreadsASpikeOverItsNeighbourhood()
        {
            var image = new NoiseCancelingAdjuster().ApplyEffect(Pair(Grey(8, 8, Spot(0, 90)), Grey(8, 8, Spot(0, 90))),
                new NoiseCancelingSettings(1.0, ApplyOptions.Both), Worker());

            foreach (var data in new[] { image.LeftImageData, image.RightImageData })
            {
                // A spike of 90 shared evenly over the 3 x 3 block around it gives 10 each. That
                // is what the centre and the diagonal neighbour at row 3, column 5 expect. Row 2
                // lies outside that block and stays 0.
                Assert.Equal(10, data.Red[4 * 8 + 4]);
                Assert.Equal(10, data.Green[3 * 8 + 5]);
                Assert.Equal(0, data.Blue[2 * 8 + 4]);
            }
        }

        [Fact]
        public void Filter_RowCountNotAMultipleOfTheBands_KeepsEveryRow()
        {
            // 15 rows can't be cut into 2, 4 or 8 equal bands; a flat image stays flat under a
            // kernel whose weights sum to 1.
            var image = new SharpnessAdjuster().ApplyEffect(Pair(Flat(15, 16, 90, 90, 90), Flat(15, 16, 90, 90, 90)),
                new SharpnessSettings(0.5, ApplyOptions.Both), Worker());

            Assert.All(image.LeftImageData.Red, level => Assert.Equal(90, level));
            Assert.All(image.RightImageData.Blue, level => Assert.Equal(90, level));
        }

        [Fact]
        public void Deblur_SteepensABlurredEdge()
        {
            // Each row ramps from 50 to 200 over columns 8 to 11.
            var levels = new byte[10 * 20];
            var ramp = new byte[] { 80, 110, 140, 170 };
            for (var i = 0; i < levels.Length; i++)
            {
                var column = i % 20;
                levels[i] = column < 8 ? (byte)50 : column > 11 ? (byte)200 : ramp[column - 8];
            }

            var image = new DeblurAdjuster().ApplyEffect(Pair(Grey(10, 20, levels), Grey(10, 20, levels)),
                new DeblurSettings(1.0, ApplyOptions.Both), Worker());

            // Row 5 sits in the middle of the ten rows, away from the top and bottom edges.
            // Columns 1 and 18 lie well away from the ramp and keep 50 and 200.
            var row = 5 * 20;
            Assert.True(image.LeftImageData.Red[row + 8] < 80);
            Assert.True(image.RightImageData.Green[row + 11] > 170);
            Assert.Equal(50, image.LeftImageData.Blue[row + 1]);
            Assert.Equal(200, image.LeftImageData.Red[row + 18]);
        }

        [Fact]
        public void Deblur_FlatImage_KeepsItsLevels()
        {
            var image = new DeblurAdjuster().ApplyEffect(Pair(Flat(10, 20, 64, 128, 255), Flat(10, 20, 64, 128, 255)),
                new DeblurSettings(0.5, ApplyOptions.Both), Worker());

            // Each channel has its own level, 64, 128 and 255, the last at the top of the byte
            // range. Each level must come through unchanged in both images.
            Assert.All(image.LeftImageData.Red, level => Assert.Equal(64, level));
            Assert.All(image.RightImageData.Green, level => Assert.Equal(128, level));
            Assert.All(image.RightImageData.Blue, level => Assert.Equal(255, level));
        }
    }
}
