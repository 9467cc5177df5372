using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MPO_Editor.Services.ServiceManager;
using MPO_Editor.Services.Settings;

namespace MPO_Editor.Services.StereoCursor
{
    /// <summary>
    /// The windows cover the primary screen, left half for the left eye and right half for the
    /// right eye. The system cursor shows in the half the mouse is in; the views draw the cursor
    /// image in the other half, at the place this service gives, so the cursor is seen in both
    /// eyes. The right-eye cursor stands further right by EnviromentSettings.CursorParalax, which
    /// sets its depth.
    /// </summary>
    public class StereoCursorService : IStereoCursorService, IService
    {
        public static readonly ImageSource ArrowCursor = LoadCursor("ArrowCursor");
        public static readonly ImageSource HandCursor = LoadCursor("HandCursor");
        public static readonly ImageSource CrossCursor = LoadCursor("CrossCursor");
        public static readonly ImageSource DragCursor = LoadCursor("DragCursor");
        public static readonly ImageSource NSCursor = LoadCursor("NSCursor");
        public static readonly ImageSource WECursor = LoadCursor("WECursor");
        public static readonly ImageSource AllCursor = LoadCursor("AllCursor");

        public Point ManageStereoCursor(Point position)
        {
            var half = SystemParameters.PrimaryScreenWidth / 2;
            var cursorParalax = ServiceManager.ServiceManager.Resolve<ISettingsService>().Settings.EnviromentSettings.CursorParalax;

            if (position.X < half)
                return new Point(position.X + half + cursorParalax, position.Y);

            return new Point(position.X - half - cursorParalax, position.Y);
        }

        /// <summary>
        /// Frozen, so any thread may use the image.
        /// </summary>
        private static ImageSource LoadCursor(string name)
        {
            var image = new BitmapImage(new Uri("pack://application:,,,/Resources/Cursors/" + name + ".png"));
            image.Freeze();
            return image;
        }
    }
}
