using System.Windows.Controls;

namespace MPO_Editor.Services.AutoHide
{
    /// <summary>
    /// The two panels of a view (one for each eye) that hide and show together.
    /// </summary>
    public class GridPair
    {
        public GridPair(ViewType type, ref Grid first, ref Grid second)
        {
            Type = type;
            First = first;
            Second = second;
        }

        public ViewType Type { get; private set; }

        public Grid First { get; private set; }

        public Grid Second { get; private set; }
    }
}
