/*
 * Signed counterpart of LocationResult, so Laplacian responses can be summed with their signs and
 * made absolute later.
 */
using System;

namespace MPO_Editor.Services.Analysis
{
    public class SignedLocationResult
    {
        public int RedSubpixels { get; private set; }
        public int GreenSubpixels { get; private set; }
        public int BlueSubpixels { get; private set; }
        public int Average { get; private set; }

        public SignedLocationResult(int red, int green, int blue)
        {
            RedSubpixels = red;
            GreenSubpixels = green;
            BlueSubpixels = blue;
            Average = (int)Math.Round((RedSubpixels + GreenSubpixels + BlueSubpixels) / 3.0, 0);
        }

        public static SignedLocationResult operator +(SignedLocationResult firstResult, SignedLocationResult secondResult)
        {
            return new SignedLocationResult(firstResult.RedSubpixels + secondResult.RedSubpixels,
                firstResult.GreenSubpixels + secondResult.GreenSubpixels,
                firstResult.BlueSubpixels + secondResult.BlueSubpixels);
        }

        /// <summary>
        /// Returns a new instance with a recomputed Average: (-3, 0, 3), which averages 0, becomes
        /// (3, 0, 3), which averages 2.
        /// </summary>
        public SignedLocationResult Abs()
        {
            return new SignedLocationResult(Math.Abs(RedSubpixels), Math.Abs(GreenSubpixels), Math.Abs(BlueSubpixels));
        }
    }
}
