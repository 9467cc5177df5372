/*
 * Holds the angle a rotation effect turns by and the stereo halves it turns.
 */
using MPO_Editor.Model.Editor.Effects.FilterEffects;

namespace MPO_Editor.Model.Editor.Settings.SelectionEffects
{
    public class RotateSettings : IEffectSettings
    {
        public RotateSettings(double rotationAngle, ApplyOptions applyOptions)
        {
            RotationAngle = rotationAngle;
            ApplyOptions = applyOptions;
        }

        public double RotationAngle { get; private set; }
        public ApplyOptions ApplyOptions { get; private set; }

        public override string ToString()
        {
            // Only the angle is shown, not ApplyOptions; for example 90 gives "Rotate by 90
            // degrees".
            return string.Format("Rotate by {0} degrees", RotationAngle);
        }
    }
}
