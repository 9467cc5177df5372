namespace MPO_Editor.Model.Settings
{
    /// <summary>
    /// Size of the browser thumbnails (AdvancedSettings.ThumbnailSize).
    /// </summary>
    public enum ThumbnailSize
    {
        SMALL,
        MEDIUM,
        LARGE
    }
}
