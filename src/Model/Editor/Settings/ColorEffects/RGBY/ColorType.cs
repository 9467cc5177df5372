namespace MPO_Editor.Model.Editor.Settings.ColorEffects.RGBY
{
    /// <summary>
    /// The names are shown in the effects history (RGBYSettings.ToString).
    /// </summary>
    public enum ColorType
    {
        Red,
        Green,
        Blue,
        Yellow
    }
}
