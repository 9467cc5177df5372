namespace MPO_Editor.Services.AutoHide
{
    /// <summary>
    /// The views whose panels hide after the mouse has rested; each registers one pair.
    /// </summary>
    public enum ViewType
    {
        Editor,
        Examine,
        Repair,
        SmartCrop,
        Viewer
    }
}
