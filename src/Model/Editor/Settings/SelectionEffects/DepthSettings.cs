/*
 * Holds the depth change of a depth effect; ToString turns 4 into "Depth: 4".
 */
namespace MPO_Editor.Model.Editor.Settings.SelectionEffects
{
    public class DepthSettings : IEffectSettings
    {
        public DepthSettings(int depthChange)
        {
            DepthChange = depthChange;
        }

        public int DepthChange { get; private set; }

        public override string ToString()
        {
            return string.Format("Depth: {0}", DepthChange);
        }
    }
}
