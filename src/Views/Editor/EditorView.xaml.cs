using System.Threading;
using MPO_Editor.ViewModels.Editor;

namespace MPO_Editor.Views.Editor
{
    public partial class EditorView : System.Windows.Window
    {
        /// <summary>
        /// Readonly, so it can only be set in a constructor or a field initializer. Every handler
        /// in the window therefore works with the same view model for the whole life of the window.
        /// </summary>
        private readonly EditorViewModel viewModel;

        /// <summary>
        /// WPF elements belong to the thread that created them. Code running on this thread must
        /// not read or set any of the window's controls directly. It has to go through the window's
        /// Dispatcher, or WPF throws InvalidOperationException. The field is not readonly, so it
        /// can be pointed at a new Thread. A Thread that has already run cannot be started again;
        /// Start then throws ThreadStateException.
        /// </summary>
        private Thread histogramThread;
    }
}
