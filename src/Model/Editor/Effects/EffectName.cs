namespace MPO_Editor.Model.Editor.Effects
{
    /// <summary>
    /// Names every effect that can stand in the effects history; Original marks the unedited image.
    /// </summary>
    public enum EffectName
    {
        Original,
        Brightness,
        Contrast,
        Exposure,
        FillLight,
        Gamma,
        Saturation,
        Vibrance,
        ColorAdjustment,
        Sharpness,
        NoiseCancelation,
        Deblur,
        Crop,
        SmartCrop,
        Rotation,
        Depth,
        Vertical_Fix,
        Swap,
        Clone
    }
}
