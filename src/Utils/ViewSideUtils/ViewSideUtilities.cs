using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MPO_Editor.Utils.ViewSideUtils
{
    /// <summary>
    /// Finds parts of the left and right lists of a view, so the views can keep the two halves
    /// in step.
    /// </summary>
    public static class ViewSideUtilities
    {
        /// <summary>
        /// The scroll viewer inside a list, or null while the list has no template applied.
        /// </summary>
        public static ScrollViewer GetScrollViewer(DependencyObject listBox)
        {
            return FindDescendant<ScrollViewer>(listBox, null);
        }

        /// <summary>
        /// Brings the target to the vertical offset of the scroll that raised the event.
        /// </summary>
        public static void ScrollIntoView(ScrollChangedEventArgs e, ScrollViewer target)
        {
            target.ScrollToVerticalOffset(e.VerticalOffset);
        }

        /// <summary>
        /// The button of that name inside the container (a list item's template), or null.
        /// </summary>
        public static Button GetButton(string name, DependencyObject container)
        {
            return FindDescendant<Button>(container, name);
        }

        public static Image GetImg(string name, ListBoxItem container)
        {
            return FindDescendant<Image>(container, name);
        }

        /// <summary>
        /// Sizes the image for one half of a side-by-side view: when the parent grid's
        /// height-to-width ratio is at least the picture's, the width decides (half of it, with a
        /// height of the full width times the ratio); otherwise the height does. Then the picture
        /// is shown.
        /// </summary>
        public static void ImageBrush(this Image image, BitmapSource source, double heightOverWidth)
        {
            var parent = (Grid)image.Parent;
            if (parent.Height / parent.Width >= heightOverWidth)
            {
                image.Height = parent.Width * heightOverWidth;
                image.Width = parent.Width / 2;
            }
            else
            {
                image.Width = parent.Height * (1d / heightOverWidth) / 2;
                image.Height = parent.Height;
            }

            image.Source = source;
        }

        private static T FindDescendant<T>(DependencyObject parent, string name) where T : FrameworkElement
        {
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T found && (name == null || found.Name == name))
                    return found;

                var inner = FindDescendant<T>(child, name);
                if (inner != null)
                    return inner;
            }

            return null;
        }
    }
}
