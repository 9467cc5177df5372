namespace MPO_Editor.Model.Editor.Settings.ColorEffects.Brightness
{
    /// <summary>
    /// The tonal range a brightness change is applied to, from the brightest to the darkest.
    /// </summary>
    public enum SelectedSpectrum
    {
        All,
        HighLights,
        DarkHighLights,
        LightMidtones,
        Midtones,
        DarkMidtones,
        LightShadows,
        Shadows
    }
}
