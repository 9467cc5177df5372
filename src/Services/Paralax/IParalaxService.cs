using System.Windows.Controls;

namespace MPO_Editor.Services.Paralax
{
    public interface IParalaxService
    {
        /// <summary>
        /// Sets the depth of a window: the content of the left-eye column and of the right-eye
        /// column is moved apart by the parallax setting.
        /// </summary>
        void AdjustWindowParalax(ref Grid grid, int leftColumn = 0, int rightColumn = 1);

        int CurrentParalax { get; }

        double MinimalParalax { get; }

        double MaximalParalax { get; }

        double MinimalCursorParalax { get; }

        double MaximalCursorParalax { get; }
    }
}
