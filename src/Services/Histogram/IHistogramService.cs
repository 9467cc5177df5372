/*
 * Draws an image's histogram into the panel it is given.
 */
using System.Windows;
using MPO_Editor.Model.StereoImages;

namespace MPO_Editor.Services.Histogram
{
    public interface IHistogramService
    {
        void GenerateHistogram(UIElement panel, StereoImage img = null);
    }
}
