namespace MPO_Editor.ViewModels.BugReport
{
    /// <summary>
    /// What the report is; its name opens the mail subject, e.g. "[Bug]".
    /// </summary>
    public enum ReportType
    {
        Bug,
        FeatureRequest
    }
}
