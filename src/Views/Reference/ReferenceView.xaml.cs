/*
 * Code-behind for a reference window that builds its ReferenceViewModel and hands it two
 * callbacks: one reads the mouse position relative to RootGrid, the other sets the system cursor
 * and moves the drawn CursorImage. The view model can close the window through CloseView, and
 * every mouse move in the window is forwarded to its MouseMoveCommand. The constructor also
 * applies the parallax service to RootGrid and opens the requested section and subpage. Hover
 * handlers swap the close button templates and the drawn cursor image, and recolor matching tab
 * headers in SectionTabs and SecondarySectionTabs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using MPO_Editor.Services.Paralax;
using MPO_Editor.Services.ServiceManager;
using MPO_Editor.Services.StereoCursor;
using MPO_Editor.ViewModels.Reference;

namespace MPO_Editor.Views.Reference
{
    /// <summary>
    /// Логика взаимодействия для ReferenceView.xaml
    /// </summary>
    public partial class ReferenceView
    {
        /// <summary>
        /// The section is cast to int and used as the SectionTabs index, so the enum order must
        /// match the tab order; subIndex selects a page in that section's inner tab control.
        /// </summary>
        public ReferenceView(ReferenceSection section, int subIndex = 0)
        {
            InitializeComponent();

            var refvm = new ReferenceViewModel();

            refvm.InitReferenceViewModel(
                e => e.GetPosition(RootGrid), // Инициализируем методы для дочерних окон получения позиции курсора и позиции курсора управлять курсором
                p =>
                {
                    // Cursors wider than 32 pixels get WinCursor2, otherwise WinCursor1; this is
                    // checked again on every call, so the choice follows changes in system cursor
                    // size.
                    if (SystemParameters.CursorWidth <= 32) // Пользовательская нормаль курсора
                        Cursor = ((FrameworkElement)Resources["WinCursor1"]).Cursor;
                    else // Пользовательская крупная версия курсора
                        Cursor = ((FrameworkElement)Resources["WinCursor2"]).Cursor;

                    // The drawn cursor is placed at the point supplied by the view model, in
                    // canvas coordinates.
                    Canvas.SetLeft(CursorImage, p.X);
                    Canvas.SetTop(CursorImage, p.Y);
                }
                );

            refvm.CloseView += (sender, args) => Close(); // Инициализируем закрытие окна по запросу из вьюмодели

            // ReferenceView_OnMouseMove casts DataContext back to ReferenceViewModel, so it must
            // stay that type.
            DataContext = refvm;

            var wps = ServiceManager.Resolve<IParalaxService>();
            // RootGrid is passed by ref, so the service may replace the field itself, not only
            // adjust it.
            wps.AdjustWindowParalax(ref RootGrid); // настраиваем параллакс для внешнего грида

            // Определяем каким курсором будем отображать окно
            if (SystemParameters.CursorWidth <= 32)
                Cursor = ((FrameworkElement)Resources["WinCursor1"]).Cursor;
            else
                Cursor = ((FrameworkElement)Resources["WinCursor2"]).Cursor;

            // The drawn cursor starts as an arrow; the close button hover handlers switch it
            // between hand and arrow.
            CursorImage.Source = StereoCursorService.ArrowCursor; // начальное значение курсора для нарисованного

            SelectPage(section, subIndex); // перход к секции вьювера
        }


        // Функция выбора секции вьювера и субстраницы в секции
        private void SelectPage(ReferenceSection section, int subIndex = 0)
        {
            SectionTabs.SelectedIndex = (int) section;

            // A section with no case here only switches the outer tab and leaves its subpage as it
            // was.
            switch (section)
            {
                case ReferenceSection.Browser:
                    BrowserTabs.SelectedIndex = subIndex;
                    break;
                case ReferenceSection.Editor:
                    EditorTabs.SelectedIndex = subIndex;
                    break;
                case ReferenceSection.Menu:
                    MenuTabs.SelectedIndex = subIndex;
                    break;
                case ReferenceSection.Merger:
                    MergerTabs.SelectedIndex = subIndex;
                    break;
                case ReferenceSection.Settings:
                    SettingsTabs.SelectedIndex = subIndex;
                    break;
                case ReferenceSection.Viewer:
                    ViewerTabs.SelectedIndex = subIndex;
                    break;
                case ReferenceSection.FAQ:
                    FaqTabs.SelectedIndex = subIndex;
                    break;
            }
        }


        // Вспомогательные процедуры изменения эффекта для курсора при наведении мыши на кнопку

        private void ExitButton_OnMouseEnter(object sender, MouseEventArgs e)
        {
            ExitButton.ContentTemplate = (DataTemplate)Resources["CloseButtonContentTemplateMouseOver"];
            ExitButtonAlt.ContentTemplate = (DataTemplate)Resources["CloseButtonContentTemplateMouseOver"];

            if (CursorImage != null)
                CursorImage.Source = StereoCursorService.HandCursor;
        }

        private void ExitButton_OnMouseLeave(object sender, MouseEventArgs e)
        {
            ExitButton.ContentTemplate = (DataTemplate)Resources["CloseButtonContentTemplateMouseOut"];
            ExitButtonAlt.ContentTemplate = (DataTemplate)Resources["CloseButtonContentTemplateMouseOut"];

            if (CursorImage != null)
                CursorImage.Source = StereoCursorService.ArrowCursor;
        }


        // Процедуры изменения цвета текста вкладок при наведении и уходе курсора с них
        private void TabControl_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // The sender must itself be an item of SectionTabs; anything else gives -1 and is
            // ignored.
            int nTab = SectionTabs.Items.IndexOf(sender);
            if (nTab == -1)
                return;
            // The selected tab keeps its own color on hover.
            if (nTab == SectionTabs.SelectedIndex)
                return;

            var item = SectionTabs.Items.GetItemAt(nTab);
            var it = SectionTabs.ItemContainerGenerator.ContainerFromItem(item) as TabItem;
            if (it != null)
            {
                var tabItem = it;
                // Opaque highlight color with red 255, green 230 and blue 0.
                Color color = new Color();
                color.A = 255;
                color.R = 255;
                color.G = 230;
                color.B = 000;
                tabItem.Foreground = new SolidColorBrush(color);
            }

            // The same index is used in SecondarySectionTabs, so both controls must list their
            // tabs in the same order.
            var item1 = SecondarySectionTabs.Items.GetItemAt(nTab);
            var it1 = SecondarySectionTabs.ItemContainerGenerator.ContainerFromItem(item1) as TabItem;
            if (it1 != null)
            {
                var tabItem1 = it1;
                Color color = new Color();
                color.A = 255;
                color.R = 255;
                color.G = 230;
                color.B = 0;
                tabItem1.Foreground = new SolidColorBrush(color);
            }
        }


        /// <summary>
        /// Unlike the enter handler, this does not skip the selected tab, so leaving it also resets
        /// it to opaque black.
        /// </summary>
        private void TabControl_OnMouseLeave(object sender, MouseEventArgs e)
        {
            int nTab = SectionTabs.Items.IndexOf(sender);
            if (nTab == -1)
                return;

            var item = SectionTabs.Items.GetItemAt(nTab);
            var it = SectionTabs.ItemContainerGenerator.ContainerFromItem(item) as TabItem;
            if (it != null)
            {
                var tabItem = it;
                var color = new Color();
                color.A = 255;
                color.R = 0;
                color.G = 0;
                color.B = 0;
                tabItem.Foreground = new SolidColorBrush(color);
            }

            var item1 = SecondarySectionTabs.Items.GetItemAt(nTab);
            var it1 = SecondarySectionTabs.ItemContainerGenerator.ContainerFromItem(item1) as TabItem;
            if (it1 != null)
            {
                var tabItem1 = it1;
                var color = new Color();
                color.A = 255;
                color.R = 0;
                color.G = 0;
                color.B = 0;
                tabItem1.Foreground = new SolidColorBrush(color);
            }
        }


        private void ReferenceView_OnMouseMove(object sender, MouseEventArgs e)
        {
            var refvm = (ReferenceViewModel)DataContext;
            refvm.MouseMoveCommand.Execute(e);
        }
    }
}
