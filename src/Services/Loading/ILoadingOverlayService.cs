/*
 * Start covers the window with an info text; Stop removes it.
 */
namespace MPO_Editor.Services.Loading
{
    public interface ILoadingOverlayService
    {
        void Start(string info = "Loading ...", bool disableOpacity = false);

        void Stop();
    }
}
