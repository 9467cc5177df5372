/*
 * Brightens or darkens the left image, the right image or both images of a stereo pair by adding
 * an offset to each pixel. The offset is looked up in a table keyed by a 0–255 intensity derived
 * from the pixel's red, green and blue values. ApplyEffect chooses the path from the runtime type
 * of the settings. BrightnesSettings pairs CalculateLuminance with a table built by the settings
 * object, and CumulativeRangeBrightnesSettings pairs CalculateRGB with one; ApplyEffect hands that
 * callback, the table and the worker to the inherited ResolveComputationType. The callbacks take a
 * row index and change the passed image's channel arrays in place. The [Obsolete] methods walk
 * every row themselves with Parallel.For and build their tables with the static Gaussian
 * PrecomputeValues helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using MPO_Editor.Model.StereoImages;
using MPO_Editor.Model.Editor.Settings;
using MPO_Editor.Model.Editor.Settings.ColorEffects.Brightness;
using MPO_Editor.Model.Editor.Settings.ColorEffects;
using MPO_Editor.Model.Editor.Effects.FilterEffects;
using System.Threading.Tasks;


namespace MPO_Editor.Model.Editor.Effects.ColorEffects
{
    public class BrightnesAdjuster : ColorEffect
    {
        /// <summary>
        /// Registers the effect under EffectName.Brightness with the ColorEffect base; nothing else
        /// needs setting up because every lookup table is built during the call that uses it.
        /// </summary>
        public BrightnesAdjuster()
            : base(EffectName.Brightness)
        {

        }

        /// <summary>
        /// Multiplier on ColorEffectChange in the static PrecomputeValues: a change of 10 becomes a
        /// Gaussian scale of 200 before the normalising constant shrinks it.
        /// </summary>
        public static readonly int BrightnessCorrectionConstant = 20;
        public static readonly double GaussianFunctionWidth = 10.5;
        /// <summary>
        /// Serves as the Gaussian's standard deviation (sigma = 16) in the two derived constants
        /// below.
        /// </summary>
        public static readonly double GaussianFunctionIncline = 16;

        /// <summary>
        /// Normalising factor 1/(sigma*sqrt(2*pi)), about 0.02493 for sigma 16. Static initializers
        /// run in textual order, so this must stay below GaussianFunctionIncline; placed above it,
        /// the line would read 0 and yield infinity.
        /// </summary>
        public static readonly double GaussianConstantA = 1 / (GaussianFunctionIncline * Math.Sqrt(2 * Math.PI));
        /// <summary>
        /// Exponent divisor -2*sigma^2 = -512, so a table entry 16 levels from the phase falls to
        /// exp(-0.5), about 61% of the peak. The same ordering rule as the line above applies.
        /// </summary>
        public static readonly double GaussianExponentDenominator = -2 * Math.Pow(GaussianFunctionIncline, 2);
        
        private String _cumulativeMessage;

        public String CumulativeMessage
        {
            get { return _cumulativeMessage; }
            set
            {
                _cumulativeMessage = value;
            }
        }

        /// <summary>
        /// The two type checks are independent ifs; a settings object of neither type passes
        /// through both and the image comes back unchanged. The left side passes true and the right
        /// side false as the last argument, and the same callback and worker are forwarded for
        /// both.
        /// </summary>
        public override RawStereoImage ApplyEffect(RawStereoImage currentImage, IEffectSettings settings, BackgroundWorker instance)
        {
            if (settings as BrightnesSettings != null)
            {
                // This branch takes its table from the settings object's own PrecomputeValues, not
                // the static helper below, and rebuilds it for each side. The table is not
                // null-checked here; CalculateLuminance returns rows unchanged when it receives
                // null.
                BrightnesSettings brightnesSettings = settings as BrightnesSettings;
                switch ((settings as BrightnesSettings).Option)
                {
                    case ApplyOptions.Both:
                        currentImage.LeftImageData = ResolveComputationType(currentImage.LeftImageData, brightnesSettings, this.CalculateLuminance, instance, brightnesSettings.PrecomputeValues(), true);
                        currentImage.RightImageData = ResolveComputationType(currentImage.RightImageData, brightnesSettings, this.CalculateLuminance, instance, brightnesSettings.PrecomputeValues(), false);
                        break;
                    case ApplyOptions.LeftOnly:
                        currentImage.LeftImageData = ResolveComputationType(currentImage.LeftImageData, brightnesSettings, this.CalculateLuminance, instance, brightnesSettings.PrecomputeValues(), true);
                        break;
                    case ApplyOptions.RightOnly:
                        currentImage.RightImageData = ResolveComputationType(currentImage.RightImageData, brightnesSettings, this.CalculateLuminance, instance, brightnesSettings.PrecomputeValues(), false);
                        break;
                }
            }
            if (settings as CumulativeRangeBrightnesSettings != null)
            {
                CumulativeRangeBrightnesSettings cumBrightnesSettings = settings as CumulativeRangeBrightnesSettings;

                // Built once and shared by both sides. A null table returns the image before
                // either side is touched, and this guard is required: CalculateRGB indexes the
                // table without a null check and would throw.
                Dictionary<int, int> dictionary = cumBrightnesSettings.PrecomputeValues();
                if (dictionary == null)
                {
                    return currentImage;
                }
                switch (cumBrightnesSettings.Option)
                {
                    case ApplyOptions.Both:
                        currentImage.LeftImageData = ResolveComputationType(currentImage.LeftImageData, cumBrightnesSettings, this.CalculateRGB, instance, dictionary, true);
                        currentImage.RightImageData = ResolveComputationType(currentImage.RightImageData, cumBrightnesSettings, this.CalculateRGB, instance, dictionary, false);
                        break;
                    case ApplyOptions.LeftOnly:
                        currentImage.LeftImageData = ResolveComputationType(currentImage.LeftImageData, cumBrightnesSettings, this.CalculateRGB, instance, dictionary, true);
                        break;
                    case ApplyOptions.RightOnly:
                        currentImage.RightImageData = ResolveComputationType(currentImage.RightImageData, cumBrightnesSettings, this.CalculateRGB, instance, dictionary, false);
                        break;
                }
            }                
            return currentImage;
        }

        /// <summary>
        /// Row callback with the same shape as CalculateLuminance and CalculateRGB: index is the
        /// row, each pixel sits at index*(Stride/4)+j, and the three channel arrays change in
        /// place. A null table returns the row untouched; otherwise any key missing from the table
        /// makes the dictionary indexer throw KeyNotFoundException.
        /// </summary>
        RawImageData CalculateInc(RawImageData image, int index, Dictionary<int, int> dictionary = null)
        {
            if (dictionary == null)
            {
                return image;
            }

            int j = 0;
            while (j < image.NumberOfColums)
            {
                byte intensity;
                // Picks the key by brightness: an integer mean of 127 or more uses the darkest
                // channel, a lower mean uses the brightest. Example: R=200, G=100, B=50 gives
                // 350/3=116, below 127, so the key is 200.
                if ((byte)((image.Red[index * (image.Stride / 4) + j] + image.Green[index * (image.Stride / 4) + j]
                    + image.Blue[index * (image.Stride / 4) + j]) / 3) >= 127)
                {
                    intensity = Math.Min(image.Red[index * (image.Stride / 4) + j],
                        Math.Min(image.Green[index * (image.Stride / 4) + j], image.Blue[index * (image.Stride / 4) + j]));
                }
                else
                {
                    intensity = Math.Max(image.Red[index * (image.Stride / 4) + j],
                        Math.Max(image.Green[index * (image.Stride / 4) + j], image.Blue[index * (image.Stride / 4) + j]));
                }

                // The sign of the offset picks the clamp: a negative offset can only drop below 0
                // and a positive one can only exceed 255, so one bound per branch keeps each sum
                // in byte range before the cast. All three channels get the same offset.
                if (dictionary[intensity] < 0)
                {
                    image.Red[index * (image.Stride / 4) + j] = (byte)Math.Max(0, image.Red[index * (image.Stride / 4) + j] + dictionary[intensity]);
                    image.Green[index * (image.Stride / 4) + j] = (byte)Math.Max(0, image.Green[index * (image.Stride / 4) + j] + dictionary[intensity]);
                    image.Blue[index * (image.Stride / 4) + j] = (byte)Math.Max(0, image.Blue[index * (image.Stride / 4) + j] + dictionary[intensity]);
                }
                else
                {
                    image.Red[index * (image.Stride / 4) + j] = (byte)Math.Min(255, image.Red[index * (image.Stride / 4) + j] + dictionary[intensity]);
                    image.Green[index * (image.Stride / 4) + j] = (byte)Math.Min(255, image.Green[index * (image.Stride / 4) + j] + dictionary[intensity]);
                    image.Blue[index * (image.Stride / 4) + j] = (byte)Math.Min(255, image.Blue[index * (image.Stride / 4) + j] + dictionary[intensity]);
                }

                j++;
            }
            return image;
        }

        /// <summary>
        /// Row callback for CumulativeRangeBrightnesSettings. It has no null check of its own and
        /// relies on the guard in ApplyEffect; the table needs a key for every value from 0 to 255
        /// that the blend below can produce.
        /// </summary>
        RawImageData CalculateRGB(RawImageData image, int index, Dictionary<int, int> dictionary = null)
        {
            int j = 0;
            while (j < image.NumberOfColums)
            {
                // The mean is rounded, not truncated: a channel sum of 128 gives 42.67, stored as
                // 43.
                byte meanValue = (byte)Math.Round((image.Red[index * (image.Stride / 4) + j] + image.Green[index * (image.Stride / 4) + j]
                    + image.Blue[index * (image.Stride / 4) + j]) / 3.0);
                byte minValue = Math.Min(image.Red[index * (image.Stride / 4) + j],
                    Math.Min(image.Green[index * (image.Stride / 4) + j], image.Blue[index * (image.Stride / 4) + j]));
                byte maxValue = Math.Max(image.Red[index * (image.Stride / 4) + j],
                    Math.Max(image.Green[index * (image.Stride / 4) + j], image.Blue[index * (image.Stride / 4) + j]));

                // In dark bands the key moves toward the darkest channel and in bright bands
                // toward the brightest, in steps of about a sixth of 0–255. Every bound is
                // exclusive, so a mean of exactly 42, 85, 127, 170 or 213 matches no branch and
                // keeps the plain mean. Example: R=120, G=90, B=60 gives mean 90 and min 60, in
                // the 86–126 band, so the key becomes round((180+60)/3)=80.
                if (meanValue < 42)
                {

                    meanValue = minValue;
                }
                else if (meanValue > 42 && meanValue < 85)
                {
                    meanValue = (byte)Math.Round((meanValue + 2.0 * minValue) / 3);
                }
                else if (meanValue > 85 && meanValue < 127)
                {
                    meanValue = (byte)Math.Round((2.0 * meanValue + minValue) / 3);
                }
                else if (meanValue > 127 && meanValue < 170)
                {
                    meanValue = (byte)Math.Round((2.0 * meanValue + maxValue) / 3);
                }
                else if (meanValue > 170 && meanValue < 213)
                {
                    meanValue = (byte)Math.Round((meanValue + 2.0 * maxValue) / 3);
                }
                else if (meanValue > 213)
                {
                    meanValue = maxValue;
                }

                // Uses the same sign-dependent clamping as CalculateInc, with the blended key in
                // place of the min/max pick.
                if (dictionary[meanValue] < 0)
                {
                    image.Red[index * (image.Stride / 4) + j] = (byte)Math.Max(0, image.Red[index * (image.Stride / 4) + j] + dictionary[meanValue]);
                    image.Green[index * (image.Stride / 4) + j] = (byte)Math.Max(0, image.Green[index * (image.Stride / 4) + j] + dictionary[meanValue]);
                    image.Blue[index * (image.Stride / 4) + j] = (byte)Math.Max(0, image.Blue[index * (image.Stride / 4) + j] + dictionary[meanValue]);
                }
                else
                {
                    image.Red[index * (image.Stride / 4) + j] = (byte)Math.Min(255, image.Red[index * (image.Stride / 4) + j] + dictionary[meanValue]);
                    image.Green[index * (image.Stride / 4) + j] = (byte)Math.Min(255, image.Green[index * (image.Stride / 4) + j] + dictionary[meanValue]);
                    image.Blue[index * (image.Stride / 4) + j] = (byte)Math.Min(255, image.Blue[index * (image.Stride / 4) + j] + dictionary[meanValue]);
                }

                j++;
            }
            return image;
        }

        /// <summary>
        /// Row callback for BrightnesSettings, keyed by the brightest channel: R=10, G=200, B=50
        /// looks up 200, and all three channels get that entry's offset. A null table leaves the
        /// row as it was.
        /// </summary>
        RawImageData CalculateLuminance(RawImageData image, int index, Dictionary<int, int> dictionary = null)
        {
            if (dictionary == null)
            {
                return image;
            }

            int j = 0;
            while (j < image.NumberOfColums)
            {
                byte maxValue = Math.Max(image.Red[index * (image.Stride / 4) + j],
                    Math.Max(image.Green[index * (image.Stride / 4) + j], image.Blue[index * (image.Stride / 4) + j]));
                if (dictionary[maxValue] < 0)
                {
                    image.Red[index * (image.Stride / 4) + j] = (byte)Math.Max(0, image.Red[index * (image.Stride / 4) + j] + dictionary[maxValue]);
                    image.Green[index * (image.Stride / 4) + j] = (byte)Math.Max(0, image.Green[index * (image.Stride / 4) + j] + dictionary[maxValue]);
                    image.Blue[index * (image.Stride / 4) + j] = (byte)Math.Max(0, image.Blue[index * (image.Stride / 4) + j] + dictionary[maxValue]);
                }
                else
                {
                    image.Red[index * (image.Stride / 4) + j] = (byte)Math.Min(255, image.Red[index * (image.Stride / 4) + j] + dictionary[maxValue]);
                    image.Green[index * (image.Stride / 4) + j] = (byte)Math.Min(255, image.Green[index * (image.Stride / 4) + j] + dictionary[maxValue]);
                    image.Blue[index * (image.Stride / 4) + j] = (byte)Math.Min(255, image.Blue[index * (image.Stride / 4) + j] + dictionary[maxValue]);
                }
                j++;
            }
            return image;
        }

        /// <summary>
        /// Adds ColorEffectChange to every channel of every pixel with a ceiling at 255 only;
        /// Decrement below is the counterpart with a floor at 0. Any settings object that is not
        /// BrightnesSettings returns null instead of the image.
        /// </summary>
        [Obsolete]
        RawImageData Increment(RawImageData image, IEffectSettings settings)
        {
            BrightnesSettings brightnesSettings = settings as BrightnesSettings;
            if (brightnesSettings == null)
            {
                return null;
            }
            // Rows run as separate iterations; the settings are only read, and the image's channel
            // arrays are the only thing written.
            Parallel.For(0, image.NumberOfRows, (index) =>
                {
                    int j = 0;
                    while (j < image.NumberOfColums)
                    {
                        image.Red[index * (image.Stride / 4) + j] = (byte)Math.Min(255,
                            image.Red[index * (image.Stride / 4) + j] + brightnesSettings.ColorEffectChange);
                        image.Green[index * (image.Stride / 4) + j] = (byte)Math.Min(255,
                            image.Green[index * (image.Stride / 4) + j] + brightnesSettings.ColorEffectChange);
                        image.Blue[index * (image.Stride / 4) + j] = (byte)Math.Min(255,
                            image.Blue[index * (image.Stride / 4) + j] + brightnesSettings.ColorEffectChange);
                        j++;
                    }
                });
            return image;
        }

        /// <summary>
        /// Adds ColorEffectChange unchanged and clamps only at 0, so darkening depends on the
        /// change being negative. Any settings object that is not BrightnesSettings returns null.
        /// </summary>
        [Obsolete]
        RawImageData Decrement(RawImageData image, IEffectSettings settings)
        {
            BrightnesSettings brightnesSettings = settings as BrightnesSettings;
            if (brightnesSettings == null)
            {
                return null;
            }
            Parallel.For(0, image.NumberOfRows, (index) =>
            {
                int j = 0;
                while (j < image.NumberOfColums)
                {
                    image.Red[index * (image.Stride / 4) + j] = (byte)Math.Max(0,
                        image.Red[index * (image.Stride / 4) + j] + brightnesSettings.ColorEffectChange);
                    image.Green[index * (image.Stride / 4) + j] = (byte)Math.Max(0,
                        image.Green[index * (image.Stride / 4) + j] + brightnesSettings.ColorEffectChange);
                    image.Blue[index * (image.Stride / 4) + j] = (byte)Math.Max(0,
                        image.Blue[index * (image.Stride / 4) + j] + brightnesSettings.ColorEffectChange);
                    j++;
                }
            });
            return image;
        }

        /// <summary>
        /// Brightens every pixel but tapers the boost once the brightest channel reaches 180: the
        /// added amount drops by one per level above 180 and never goes below 0. Example: a change
        /// of 30 adds 30 below 180, 10 at 200 and nothing from 210 up.
        /// </summary>
        [Obsolete]
        RawImageData ShadedIncrement(RawImageData image, IEffectSettings settings)
        {
            BrightnesSettings brightnesSettings = settings as BrightnesSettings;
            if (brightnesSettings == null)
            {
                return null;
            }
            Parallel.For(0, image.NumberOfRows, (index) =>
            {
                int j = 0;
                while (j < image.NumberOfColums)
                {
                    int luma = (Math.Max(image.Red[index * (image.Stride / 4) + j],
                        Math.Max(image.Green[index * (image.Stride / 4) + j], image.Blue[index * (image.Stride / 4) + j])));
                    if (luma >= 180)
                    {
                        int increment = Math.Max(0, brightnesSettings.ColorEffectChange - (luma - 180));
                        image.Red[index * (image.Stride / 4) + j] = (byte)Math.Min(255,
                            image.Red[index * (image.Stride / 4) + j] + increment);
                        image.Green[index * (image.Stride / 4) + j] = (byte)Math.Min(255,
                            image.Green[index * (image.Stride / 4) + j] + increment);
                        image.Blue[index * (image.Stride / 4) + j] = (byte)Math.Min(255,
                            image.Blue[index * (image.Stride / 4) + j] + increment);
                    }
                    else
                    {
                        image.Red[index * (image.Stride / 4) + j] = (byte)Math.Min(255,
                            image.Red[index * (image.Stride / 4) + j] + brightnesSettings.ColorEffectChange);
                        image.Green[index * (image.Stride / 4) + j] = (byte)Math.Min(255,
                            image.Green[index * (image.Stride / 4) + j] + brightnesSettings.ColorEffectChange);
                        image.Blue[index * (image.Stride / 4) + j] = (byte)Math.Min(255,
                            image.Blue[index * (image.Stride / 4) + j] + brightnesSettings.ColorEffectChange);
                    }
                    j++;
                }
            });
            return image;
        }

        /// <summary>
        /// Acts only on dark pixels, keyed by the darkest channel, so a pixel qualifies when any
        /// channel is 42 or less. The table spans 0–42 with the Gaussian peak at 0, giving the
        /// darkest pixels the largest offset; the floor at 0 suits a negative change. Brighter
        /// channels of a qualifying pixel get the same offset.
        /// </summary>
        [Obsolete]
        RawImageData DarkExclusiveRange(RawImageData image, IEffectSettings settings)
        {
            BrightnesSettings brightnesSettings = settings as BrightnesSettings;
            if (brightnesSettings == null)
            {
                return null;
            }
            Dictionary<int, int> pixelRangeIncrement = PrecomputeValues(brightnesSettings, 0, 42, 0);
            Parallel.For(0, image.NumberOfRows, (index) =>
            {
                int j = 0;
                while (j < image.NumberOfColums)
                {
                    int luma = (Math.Min(image.Red[index * (image.Stride / 4) + j],
                        Math.Min(image.Green[index * (image.Stride / 4) + j], image.Blue[index * (image.Stride / 4) + j])));
                    if (luma <= 42)
                    {
                        image.Red[index * (image.Stride / 4) + j] = (byte)Math.Max(0,
                            image.Red[index * (image.Stride / 4) + j] + pixelRangeIncrement[luma]);
                        image.Green[index * (image.Stride / 4) + j] = (byte)Math.Max(0,
                            image.Green[index * (image.Stride / 4) + j] + pixelRangeIncrement[luma]);
                        image.Blue[index * (image.Stride / 4) + j] = (byte)Math.Max(0,
                            image.Blue[index * (image.Stride / 4) + j] + pixelRangeIncrement[luma]);
                    }
                    j++;
                }
            });
            return image;
        }

        /// <summary>
        /// Uses the same selection and table as DarkExclusiveRange but clamps at 255, so a positive
        /// change lifts shadows.
        /// </summary>
        [Obsolete]
        RawImageData DarkExclusiveRangePos(RawImageData image, IEffectSettings settings)
        {
            BrightnesSettings brightnesSettings = settings as BrightnesSettings;
            if (brightnesSettings == null)
            {
                return null;
            }
            Dictionary<int, int> pixelRangeIncrement = PrecomputeValues(brightnesSettings, 0, 42, 0);
            Parallel.For(0, image.NumberOfRows, (index) =>
            {
                int j = 0;
                while (j < image.NumberOfColums)
                {
                    int luma = (Math.Min(image.Red[index * (image.Stride / 4) + j],
                        Math.Min(image.Green[index * (image.Stride / 4) + j], image.Blue[index * (image.Stride / 4) + j])));
                    if (luma <= 42)
                    {
                        image.Red[index * (image.Stride / 4) + j] = (byte)Math.Min(255,
                            image.Red[index * (image.Stride / 4) + j] + pixelRangeIncrement[luma]);
                        image.Green[index * (image.Stride / 4) + j] = (byte)Math.Min(255,
                            image.Green[index * (image.Stride / 4) + j] + pixelRangeIncrement[luma]);
                        image.Blue[index * (image.Stride / 4) + j] = (byte)Math.Min(255,
                            image.Blue[index * (image.Stride / 4) + j] + pixelRangeIncrement[luma]);
                    }
                    j++;
                }
            });
            return image;
        }

        /// <summary>
        /// Mirrors DarkExclusiveRange for highlights: keyed by the brightest channel, acting when
        /// it is 213 or more, with the table over 213–255 peaked at 255. Example: a change of -10
        /// gives (int)(-200*0.02493) = -4 at 255 and (int)(-4.99*exp(-1764/512)) = 0 at 213.
        /// </summary>
        [Obsolete]
        RawImageData BrightExclusiveRange(RawImageData image, IEffectSettings settings)
        {
            BrightnesSettings brightnesSettings = settings as BrightnesSettings;
            if (brightnesSettings == null)
            {
                return null;
            }
            Dictionary<int, int> pixelRangeIncrement = PrecomputeValues(brightnesSettings, 213, 255, 255);
            Parallel.For(0, image.NumberOfRows, (index) =>
            {
                int j = 0;
                while (j < image.NumberOfColums)
                {
                    int luma = (Math.Max(image.Red[index * (image.Stride / 4) + j],
                        Math.Max(image.Green[index * (image.Stride / 4) + j], image.Blue[index * (image.Stride / 4) + j])));
                    if (luma >= 213)
                    {
                        image.Red[index * (image.Stride / 4) + j] = (byte)Math.Max(0,
                            image.Red[index * (image.Stride / 4) + j] + pixelRangeIncrement[luma]);
                        image.Green[index * (image.Stride / 4) + j] = (byte)Math.Max(0,
                            image.Green[index * (image.Stride / 4) + j] + pixelRangeIncrement[luma]);
                        image.Blue[index * (image.Stride / 4) + j] = (byte)Math.Max(0,
                            image.Blue[index * (image.Stride / 4) + j] + pixelRangeIncrement[luma]);
                    }
                    j++;
                }
            });
            return image;
        }

        /// <summary>
        /// Same as BrightExclusiveRange, with a ceiling at 255 instead of a floor at 0.
        /// </summary>
        [Obsolete]
        RawImageData BrightExclusiveRangePos(RawImageData image, IEffectSettings settings)
        {
            BrightnesSettings brightnesSettings = settings as BrightnesSettings;
            if (brightnesSettings == null)
            {
                return null;
            }
            Dictionary<int, int> pixelRangeIncrement = PrecomputeValues(brightnesSettings, 213, 255, 255);
            Parallel.For(0, image.NumberOfRows, (index) =>
            {
                int j = 0;
                while (j < image.NumberOfColums)
                {
                    int luma = (Math.Max(image.Red[index * (image.Stride / 4) + j],
                        Math.Max(image.Green[index * (image.Stride / 4) + j], image.Blue[index * (image.Stride / 4) + j])));
                    if (luma >= 213)
                    {
                        image.Red[index * (image.Stride / 4) + j] = (byte)Math.Min(255,
                            image.Red[index * (image.Stride / 4) + j] + pixelRangeIncrement[luma]);
                        image.Green[index * (image.Stride / 4) + j] = (byte)Math.Min(255,
                            image.Green[index * (image.Stride / 4) + j] + pixelRangeIncrement[luma]);
                        image.Blue[index * (image.Stride / 4) + j] = (byte)Math.Min(255,
                            image.Blue[index * (image.Stride / 4) + j] + pixelRangeIncrement[luma]);
                    }
                    j++;
                }
            });
            return image;
        }

        /// <summary>
        /// Applies a Gaussian table spanning LowerBound..HigherBound and peaked at
        /// GaussianFunctionOffset; if any of the three is missing, or the settings are another
        /// type, it returns null. The brightest channel is tried first as the key, and only when it
        /// falls outside the range is the darkest channel tried. A pixel with neither in range is
        /// left alone, and offsets are clamped at 255.
        /// </summary>
        [Obsolete]
        RawImageData ContainingValue(RawImageData image, IEffectSettings settings)
        {
            BrightnesSettings brightnesSettings = settings as BrightnesSettings;
            if (brightnesSettings == null ||
                brightnesSettings.LowerBound.HasValue == false ||
                brightnesSettings.HigherBound.HasValue == false ||
                brightnesSettings.GaussianFunctionOffset.HasValue == false)
            {
                return null;
            }
            Dictionary<int, int> pixelRangeIncrement = PrecomputeValues(brightnesSettings, brightnesSettings.LowerBound.Value, 
                brightnesSettings.HigherBound.Value, brightnesSettings.GaussianFunctionOffset.Value);
            Parallel.For(0, image.NumberOfRows, (index) =>
            {
                int j = 0;
                while (j < image.NumberOfColums)
                {
                    int luma = (Math.Max(image.Red[index * (image.Stride / 4) + j],
                        Math.Max(image.Green[index * (image.Stride / 4) + j], image.Blue[index * (image.Stride / 4) + j])));
                    // Both bounds were checked for values above, so these lifted nullable
                    // comparisons behave like plain int comparisons, and every key they admit lies
                    // inside the table's range.
                    if (luma >= brightnesSettings.LowerBound && luma <= brightnesSettings.HigherBound)
                    {
                        image.Red[index * (image.Stride / 4) + j] = (byte)Math.Min(255,
                            image.Red[index * (image.Stride / 4) + j] + pixelRangeIncrement[luma]);
                        image.Green[index * (image.Stride / 4) + j] = (byte)Math.Min(255,
                            image.Green[index * (image.Stride / 4) + j] + pixelRangeIncrement[luma]);
                        image.Blue[index * (image.Stride / 4) + j] = (byte)Math.Min(255,
                            image.Blue[index * (image.Stride / 4) + j] + pixelRangeIncrement[luma]);
                    }
                    else
                    {
                        int darkLuma = (Math.Min(image.Red[index * (image.Stride / 4) + j],
                            Math.Min(image.Green[index * (image.Stride / 4) + j], image.Blue[index * (image.Stride / 4) + j])));
                        if (darkLuma >= brightnesSettings.LowerBound && darkLuma <= brightnesSettings.HigherBound)
                        {
                            image.Red[index * (image.Stride / 4) + j] = (byte)Math.Min(255,
                                image.Red[index * (image.Stride / 4) + j] + pixelRangeIncrement[darkLuma]);
                            image.Green[index * (image.Stride / 4) + j] = (byte)Math.Min(255,
                                image.Green[index * (image.Stride / 4) + j] + pixelRangeIncrement[darkLuma]);
                            image.Blue[index * (image.Stride / 4) + j] = (byte)Math.Min(255,
                                image.Blue[index * (image.Stride / 4) + j] + pixelRangeIncrement[darkLuma]);
                        }
                    }
                    j++;
                }
            });
            return image;
        }

        /// <summary>
        /// Uses the same two-stage range selection and table as ContainingValue but floors at 0
        /// instead of capping at 255, for a negative change.
        /// </summary>
        [Obsolete]
        RawImageData NotContainingValue(RawImageData image, IEffectSettings settings)
        {
            BrightnesSettings brightnesSettings = settings as BrightnesSettings;
            if (brightnesSettings == null ||
                brightnesSettings.LowerBound.HasValue == false ||
                brightnesSettings.HigherBound.HasValue == false ||
                brightnesSettings.GaussianFunctionOffset.HasValue == false)
            {
                return null;
            }
            Dictionary<int, int> pixelRangeIncrement = PrecomputeValues(brightnesSettings,
                brightnesSettings.LowerBound.Value, brightnesSettings.HigherBound.Value, brightnesSettings.GaussianFunctionOffset.Value);
            Parallel.For(0, image.NumberOfRows, (index) =>
            {
                int j = 0;
                while (j < image.NumberOfColums)
                {
                    int luma = (Math.Max(image.Red[index * (image.Stride / 4) + j],
                        Math.Max(image.Green[index * (image.Stride / 4) + j], image.Blue[index * (image.Stride / 4) + j])));
                    if (luma >= brightnesSettings.LowerBound && luma <= brightnesSettings.HigherBound)
                    {
                        image.Red[index * (image.Stride / 4) + j] = (byte)Math.Max(0,
                             image.Red[index * (image.Stride / 4) + j] + pixelRangeIncrement[luma]);
                        image.Green[index * (image.Stride / 4) + j] = (byte)Math.Max(0,
                            image.Green[index * (image.Stride / 4) + j] + pixelRangeIncrement[luma]);
                        image.Blue[index * (image.Stride / 4) + j] = (byte)Math.Max(0,
                            image.Blue[index * (image.Stride / 4) + j] + pixelRangeIncrement[luma]);
                    }
                    else
                    {
                        int darkLuma = (Math.Min(image.Red[index * (image.Stride / 4) + j],
                            Math.Min(image.Green[index * (image.Stride / 4) + j], image.Blue[index * (image.Stride / 4) + j])));
                        if (darkLuma >= brightnesSettings.LowerBound && darkLuma <= brightnesSettings.HigherBound)
                        {
                            image.Red[index * (image.Stride / 4) + j] = (byte)Math.Max(0,
                                image.Red[index * (image.Stride / 4) + j] + pixelRangeIncrement[darkLuma]);
                            image.Green[index * (image.Stride / 4) + j] = (byte)Math.Max(0,
                                image.Green[index * (image.Stride / 4) + j] + pixelRangeIncrement[darkLuma]);
                            image.Blue[index * (image.Stride / 4) + j] = (byte)Math.Max(0,
                                image.Blue[index * (image.Stride / 4) + j] + pixelRangeIncrement[darkLuma]);
                        }
                    }
                    j++;
                }
            });
            return image;
        }

        /// <summary>
        /// Precoumpute all possible variations of pixel incremnt
        /// according to Gaussian funtion
        /// </summary>
        /// <param name="settings">Color change setting</param>
        /// <param name="lowBound">Lower bound of pixel intensity</param>
        /// <param name="highBound">Higher bound of pixel intensity</param>
        /// <param name="phase">Gaussian function phase</param>
        /// <returns>Dictionary of pixel keys and corresponding increment values</returns>
        [Obsolete]
        static Dictionary<int, int> PrecomputeValues(BrightnesSettings settings, int lowBound, int highBound, byte phase)
        {
            // Scale = change*20, and each key i from lowBound to highBound inclusive maps to
            // (int)(scale*A*exp((i-phase)^2/-512)). Example: a change of 10 gives a peak of
            // 200*0.02493 = 4.99, truncated to 4 at i = phase and to 3 sixteen levels away. The
            // cast truncates toward zero, so small negative values also become 0.
            int correction = (settings.ColorEffectChange) * BrightnessCorrectionConstant;
            Dictionary<int, int> pixelRangeIncrement = new Dictionary<int, int>();
            // Keys are distinct and ascending, so Add never meets a duplicate. A highBound below
            // lowBound yields an empty table, and any later lookup in it throws.
            for (int i = lowBound; i < highBound + 1; i++)
            {
                int increment = (int)(correction * GaussianConstantA * Math.Exp(Math.Pow(i - phase, 2) / GaussianExponentDenominator));
                pixelRangeIncrement.Add(i, increment);
            }
            return pixelRangeIncrement;
        }
    }
}
