using System;
using System.Windows;

namespace MPO_Editor.Services.AutoHide
{
    public interface IAutoHideService
    {
        void Register(GridPair pair);

        void UnRegister(ViewType type);

        /// <summary>
        /// Raised when the registered panels are hidden because the mouse has rested.
        /// </summary>
        event EventHandler Hide;

        Point? PreviousMousePosition { get; set; }

        bool Show(Point position);

        void RequestGridHide();

        bool ForceCursorRedraw { get; set; }
    }
}
