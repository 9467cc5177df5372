namespace MPO_Editor.Model.Editor.Effects.FilterEffects
{
    /// <summary>
    /// Which half of the stereo pair an effect is applied to.
    /// </summary>
    public enum ApplyOptions
    {
        Both,
        LeftOnly,
        RightOnly
    }
}
