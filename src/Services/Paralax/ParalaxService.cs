using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MPO_Editor.Services.ServiceManager;
using MPO_Editor.Services.Settings;

namespace MPO_Editor.Services.Paralax
{
    /// <summary>
    /// Places the windows in depth. A window shows the same content twice, side by side: the left
    /// half for the left eye and the right half for the right eye. The left-eye content moves left
    /// by half the parallax and the right-eye content right by the other half, as the histogram
    /// markers do.
    /// </summary>
    public class ParalaxService : IParalaxService, IService
    {
        public int CurrentParalax
        {
            get { return ServiceManager.ServiceManager.Resolve<ISettingsService>().Settings.EnviromentSettings.Paralax; }
        }

        public double MinimalParalax { get { return 0; } }

        public double MaximalParalax { get { return 60; } }

        public double MinimalCursorParalax { get { return 0; } }

        public double MaximalCursorParalax { get { return 60; } }

        /// <summary>
        /// Only children that stand in one of the two columns alone are moved; a child spanning
        /// columns (such as the cursor canvas) stays. The shift replaces the previous one, so
        /// calling this again after the settings change gives the new depth. A grid with fewer
        /// columns than the indexes is left as it is.
        /// </summary>
        public void AdjustWindowParalax(ref Grid grid, int leftColumn = 0, int rightColumn = 1)
        {
            if (grid.ColumnDefinitions.Count <= System.Math.Max(leftColumn, rightColumn))
                return;

            var paralax = CurrentParalax;
            foreach (UIElement child in grid.Children)
            {
                if (Grid.GetColumnSpan(child) != 1)
                    continue;

                var column = Grid.GetColumn(child);
                if (column == leftColumn)
                    child.RenderTransform = new TranslateTransform(-paralax / 2.0, 0);
                else if (column == rightColumn)
                    child.RenderTransform = new TranslateTransform(paralax / 2.0, 0);
            }
        }
    }
}
