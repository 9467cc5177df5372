using System.Windows;
using MPO_Editor.Utils.VMLocator;
using MPO_Editor.Views.Home;

namespace MPO_Editor
{
    /// <summary>
    /// Starts the program: registers the services and view models once, then opens the Home window,
    /// which runs the start gates and shuts the application down when it closes.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            new ViewModelLocator();

            var homeView = new HomeView();
            // The gates in HomeView's constructor may already have closed it.
            foreach (Window window in Windows)
            {
                if (window == homeView)
                {
                    homeView.Show();
                    break;
                }
            }
        }
    }
}
