/*
 * Runs a sharpness analysis inside the given worker and returns its result.
 */
using System.ComponentModel;

namespace MPO_Editor.Services.Analysis
{
    public interface ISharpnesAnalysis
    {
        SharpnessAnalysisResult Analyze(BackgroundWorker worker);
    }
}
