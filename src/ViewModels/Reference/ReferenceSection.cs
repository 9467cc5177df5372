namespace MPO_Editor.ViewModels.Reference
{
    /// <summary>
    /// The sections of the reference window; each value is the index of its tab in ReferenceView.
    /// </summary>
    public enum ReferenceSection
    {
        Browser,
        Editor,
        Menu,
        Merger,
        Settings,
        Viewer,
        FAQ
    }
}
