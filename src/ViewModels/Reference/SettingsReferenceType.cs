namespace MPO_Editor.ViewModels.Reference
{
    /// <summary>
    /// The pages of the reference's Settings section; each value is the index of its page.
    /// </summary>
    public enum SettingsReferenceType
    {
        Enviroment,
        Effects,
        Advanced,
        Overview
    }
}
