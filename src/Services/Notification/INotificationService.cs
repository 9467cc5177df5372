/*
 * Shows notifications, some with an action button, in a window's page grid once its notifiers are
 * set up.
 */
using System;
using System.Windows.Controls;

namespace MPO_Editor.Services.Notification
{
    public interface INotificationService
    {
        void InitNotifiers(NotifierSource source, ref Grid pageGrid, int zIndex = 3);

        void ShowNotification(NotifierSource source, string notification);

        void ShowNotificationWithAction(NotifierSource source, string notification, Action action, string btnContent = "check &gt;");
    }
}
