/*
 * Wraps one LoadingOverlay instance. Start can lower its opacity and replace its text before
 * showing it, and Stop hides it only if it is visible, then sets opacity back to 0.25 for the next
 * Start.
 */
using MPO_Editor.Services.ServiceManager;
using MPO_Editor.Utils.LoadingOverlay;

namespace MPO_Editor.Services.Loading
{
    public class LoadingOverlayService : ILoadingOverlayService, IService {
        private readonly LoadingOverlay _loadingOverlay = new LoadingOverlay();

        public LoadingOverlayService() {
        }


        public void Start(string info = "Loading ...", bool disableOpacity = false) {
            if (disableOpacity) {
                _loadingOverlay.DisableOpacity();
            }
            // Text is set only when it differs from the default, so a call with the default keeps
            // whatever text an earlier call set.
            if (!info.Equals("Loading ...")) {
                _loadingOverlay.SetText(info);
            }
            _loadingOverlay.Show();
        }

        public void Stop() {
            if (_loadingOverlay != null) {
                if (_loadingOverlay.Visibility == System.Windows.Visibility.Visible) {
                    _loadingOverlay.Hide();
                    _loadingOverlay.Opacity = 0.25;
                }
            }
        }
    }
}
