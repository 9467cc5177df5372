/*
 * Carries two flags from CompareSharpness: whether sharpness differs beyond the threshold, and
 * whether the right image scored higher.
 */
namespace MPO_Editor.Services.Analysis
{
    public class SharpnessAnalysisResult
    {
        public bool ImagesAreNotEqualySharp { get; private set; }
        public bool LeftImageIsBlured { get; private set; }

        public SharpnessAnalysisResult(bool imagesAreNotEqualySharp, bool leftImageIsBlured)
        {
            ImagesAreNotEqualySharp = imagesAreNotEqualySharp;
            LeftImageIsBlured = leftImageIsBlured;
        }
    }
}
