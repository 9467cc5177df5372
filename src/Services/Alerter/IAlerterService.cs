/*
 * Shows message boxes and returns the button the user pressed.
 */
using System.Windows;
using MPO_Editor.Model.StereoImages;

namespace MPO_Editor.Services.Alerter
{
    public interface IAlerterService
    {
        bool CancelSelected { get; set; }

        MessageBoxResult ShowAlert(string message, string caption = "", MessageBoxButton buttons = MessageBoxButton.OK, bool useInfoIcon = false, StereoImage bgImg = null);

        /// <summary>
        /// This overload has no defaults, so its callers choose caption, buttons, icon flag and
        /// MessageBoxImage every time.
        /// </summary>
        MessageBoxResult ShowAlert(string message, string caption, MessageBoxButton buttons, bool useInfoIcon, MessageBoxImage image);

        MessageBoxResult ShowSaveAlert(StereoImage imgToSave, string message, string caption = "");
    }
}
