using System;
using System.Windows;
using System.Windows.Media;

namespace MPO_Editor.Utils.ViewSideUtils
{
    /// <summary>
    /// Puts a single visual (the histogram's HostVisual, drawn on its own thread) into the
    /// element tree of a window.
    /// </summary>
    public class VisualWrapper : FrameworkElement
    {
        private Visual _child;

        public Visual Child
        {
            get { return _child; }
            set
            {
                if (_child != null)
                    RemoveVisualChild(_child);
                _child = value;
                if (_child != null)
                    AddVisualChild(_child);
            }
        }

        protected override int VisualChildrenCount
        {
            get { return _child != null ? 1 : 0; }
        }

        protected override Visual GetVisualChild(int index)
        {
            if (_child == null || index != 0)
                throw new ArgumentOutOfRangeException(nameof(index));
            return _child;
        }
    }
}
