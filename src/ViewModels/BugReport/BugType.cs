namespace MPO_Editor.ViewModels.BugReport
{
    /// <summary>
    /// The part of the program a bug report is about; its name follows the report type in the mail
    /// subject.
    /// </summary>
    public enum BugType
    {
        General,
        Browser,
        Viewer,
        Editor,
        Merger,
        Settings
    }
}
