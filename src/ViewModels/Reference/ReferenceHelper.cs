using MPO_Editor.Views.Reference;

namespace MPO_Editor.ViewModels.Reference
{
    public static class ReferenceHelper
    {
        /// <summary>
        /// Opens the reference window at the first page of the section and returns when it closes.
        /// </summary>
        public static void NavigateTo(ReferenceSection section)
        {
            new ReferenceView(section).ShowDialog();
        }
    }
}
