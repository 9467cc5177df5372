namespace MPO_Editor.Services.Notification
{
    /// <summary>
    /// The windows that show notifications; each initialises its own notifiers
    /// (INotificationService.InitNotifiers). The values must stay distinct: NotificationService keys
    /// a dictionary by them.
    /// </summary>
    public enum NotifierSource
    {
        EDITOR,
        HOME_PAGE,
        STEREO_IMAGE_CREATOR,
        VIEWER
    }
}
