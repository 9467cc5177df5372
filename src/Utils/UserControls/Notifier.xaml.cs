using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using MPO_Editor.Services.ServiceManager;
using MPO_Editor.Services.Settings;

namespace MPO_Editor.Utils.UserControls
{
    /// <summary>
    /// One eye's notification banner. NotificationService sets the Command of ActionButton.
    /// </summary>
    public partial class Notifier : UserControl
    {
        private readonly DispatcherTimer _hideTimer = new DispatcherTimer();

        public Notifier()
        {
            InitializeComponent();
            _hideTimer.Tick += (s, e) =>
            {
                _hideTimer.Stop();
                Visibility = Visibility.Collapsed;
            };
        }

        /// <summary>
        /// Shows the text for EnviromentSettings.MessageVisibilityDuration seconds; a new message
        /// replaces the shown one and starts the time again.
        /// </summary>
        public void Show(string text, string buttonContent, bool showButton)
        {
            MessageText.Text = text;
            ActionButton.Content = buttonContent;
            ActionButton.Visibility = showButton ? Visibility.Visible : Visibility.Collapsed;
            Visibility = Visibility.Visible;

            _hideTimer.Stop();
            _hideTimer.Interval = TimeSpan.FromSeconds(ServiceManager.Resolve<ISettingsService>().Settings.EnviromentSettings.MessageVisibilityDuration);
            _hideTimer.Start();
        }
    }
}
