/*
 * Holds the crop rectangle of a crop effect and gives its text for the effects history.
 */
using System.Windows;

namespace MPO_Editor.Model.Editor.Settings.SelectionEffects
{
    public class CropSettings : IEffectSettings
    {
        public CropSettings(Int32Rect dimensions)
        {
            Dimensions = dimensions;
        }

        public Int32Rect Dimensions { get; private set; }

        public override string ToString()
        {
            // Only the size is shown; X and Y of the rectangle are left out.
            return string.Format("Crop: {0} x {1}", Dimensions.Width, Dimensions.Height);
        }
    }
}
