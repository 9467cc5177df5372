using System.Windows;

namespace MPO_Editor.Services.StereoCursor
{
    public interface IStereoCursorService
    {
        /// <summary>
        /// Where the drawn cursor goes for a mouse position: the same spot in the other eye's half.
        /// </summary>
        Point ManageStereoCursor(Point position);
    }
}
