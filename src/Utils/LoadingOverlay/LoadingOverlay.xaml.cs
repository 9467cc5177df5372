/*
 * Shows a transition window that plays a looping wave animation over the rectangles in two side
 * panels, and lets other threads change its message text and opacity. The constructor loads the
 * markup, applies the parallax service to ContentGrid, builds and starts the animation, and hides
 * the cursor. InitializeAnimation pairs the left and right rectangles by index, and
 * ProcessAnimationPoint adds a fade-in and a fade-out for each one to the shared storyboard.
 */
using MPO_Editor.Services.ServiceManager;
using MPO_Editor.Services.Paralax;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace MPO_Editor.Utils.LoadingOverlay
{
    /// <summary>
    /// Интерчейное взаимодейтсвие на форму перехода
    /// </summary>
    public partial class LoadingOverlay : Window
    {
        /// <summary>
        /// Holds every fade animation, so one storyboard plays and repeats them together.
        /// </summary>
        private readonly Storyboard _storyboard = new();

        public LoadingOverlay()
        {
            this.InitializeComponent();
            this.ConfigureWindowParalax();
            this.InitializeAnimation();
            this.Cursor = Cursors.None;
        }

        /// <summary>
        /// Метод, предназначенный для установки текста на форме перехода между приложениями
        /// </summary>
        /// <param name="text">Применяемый текст</param>
        public void SetText(string text)
        {
            // BeginInvoke only queues the update, so it can be called from a non-UI thread, and
            // the method returns before the text is applied.
            _ = this.Dispatcher.BeginInvoke(() =>
            {
                PrimaryMessageText.Text = text;
                SecondaryMessageText.Text = text;
            });
        }

        /// <summary>
        /// Метод, отключающий подсветку на форме перехода между приложениями
        /// </summary>
        public void DisableOpacity()
        {
            _ = this.Dispatcher.BeginInvoke(() =>
            {
                this.Opacity = 1;
            });
        }

        /// <summary>
        /// Метод, настраивающий параллакс на формах в приложении
        /// </summary>
        private void ConfigureWindowParalax()
        {
            IParalaxService paralaxService = ServiceManager.Resolve<IParalaxService>();
            // The service is resolved from ServiceManager, so it must be registered before this
            // window is constructed.
            paralaxService.AdjustWindowParalax(ref ContentGrid);
        }

        /// <summary>
        /// Метод, отвечающий за инциализацию анимации в окне перехода
        /// </summary>
        private void InitializeAnimation()
        {
            UIElementCollection ctrs = LeftBarPanel.Children;
            // Each left rectangle at index i is paired with the right child at index i, so the
            // right panel needs at least as many children and all of them must be named
            // Rectangles.
            for (int i = 0; i < ctrs.Count; i++)
            {
                this.ProcessAnimationPoint(((Rectangle)ctrs[i]).Name, i);
                this.ProcessAnimationPoint(((Rectangle)RightBarPanel.Children[i]).Name, i);
            }

            // One cycle ends when its latest animation ends, which is (n−1)·150+675 ms for n
            // rectangles per side.
            this._storyboard.RepeatBehavior = RepeatBehavior.Forever;
            // Passing the window lets the target names resolve against its named elements.
            this._storyboard.Begin(this);
        }

        private void ProcessAnimationPoint(string uid, int counter)
        {
            var opacityBlockInterval = new DoubleAnimation()
            {
                From = 0,
                To = 1,
                Duration = new Duration(TimeSpan.FromMilliseconds(100)),
                BeginTime = TimeSpan.FromMilliseconds((counter * 150) + 50)
            };

            Timeline.SetDesiredFrameRate(opacityBlockInterval, 30);
            Storyboard.SetTargetName(opacityBlockInterval, uid);
            Storyboard.SetTargetProperty(opacityBlockInterval, new PropertyPath("(UIElement.Opacity)", [1]));

            var disableOpacityBlockInterval = new DoubleAnimation()
            {
                From = 1,
                To = 0,
                Duration = new Duration(TimeSpan.FromMilliseconds(175)),
                BeginTime = TimeSpan.FromMilliseconds((counter * 150) + 500)
            };

            Timeline.SetDesiredFrameRate(disableOpacityBlockInterval, 30);
            Storyboard.SetTargetName(disableOpacityBlockInterval, uid);
            Storyboard.SetTargetProperty(disableOpacityBlockInterval, new PropertyPath("(UIElement.Opacity)", [0]));

            this._storyboard.Children.Add(opacityBlockInterval);
            this._storyboard.Children.Add(disableOpacityBlockInterval);
        }
    }
}
