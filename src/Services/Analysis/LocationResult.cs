/*
 * Holds non-negative per-channel totals and their rounded mean, with absolute and summed forms
 * built from two results.
 */
using System;

namespace MPO_Editor.Services.Analysis
{
    public class LocationResult
    {
        public int RedSubpixels { get; private set; }
        public int GreenSubpixels { get; private set; }
        public int BlueSubpixels { get; private set; }
        public int Average { get; private set; }

        /// <summary>
        /// Dividing a non-negative integer sum by 3.0 leaves only .0, .333 or .667, so Math.Round
        /// never meets a midpoint. Example: (1, 2, 4) gives 2.33, which rounds to 2.
        /// </summary>
        public LocationResult(int red, int green, int blue)
        {
            RedSubpixels = Math.Abs(red);
            GreenSubpixels = Math.Abs(green);
            BlueSubpixels = Math.Abs(blue);
            Average = (int)Math.Round((RedSubpixels + GreenSubpixels + BlueSubpixels) / 3.0, 0);
        }

        public static LocationResult calculateDifference(LocationResult firstResult, LocationResult secondResult)
        {
            return new LocationResult(Math.Abs(firstResult.RedSubpixels - secondResult.RedSubpixels),
                Math.Abs(firstResult.GreenSubpixels - secondResult.GreenSubpixels),
                Math.Abs(firstResult.BlueSubpixels - secondResult.BlueSubpixels));
        }

        /// <summary>
        /// The Average is recomputed from the summed channels. (1, 1, 2) has average 1, but doubled
        /// to (2, 2, 4) it has average 3, not 2.
        /// </summary>
        public static LocationResult operator +(LocationResult firstResult, LocationResult secondResult)
        {
            return new LocationResult(firstResult.RedSubpixels + secondResult.RedSubpixels,
                firstResult.GreenSubpixels + secondResult.GreenSubpixels,
                firstResult.BlueSubpixels + secondResult.BlueSubpixels);
        }
    }
}
