/*
 * Code-behind for a window that shows the same list of DisplayedItem objects twice, in a left and
 * a right ListBox, and keeps the two columns in step. The constructor hands the view model a set
 * of callbacks for reading selections, handling input, moving the drawn cursor and editing the
 * columns. The view model raises ItemsChanged to make ShowItems rebuild both lists, and CloseView
 * to close the window. Every other handler relies on both lists holding the same items in the same
 * order: hover colours, button templates and scroll offsets found in one column are copied to the
 * row at the same index in the other. A custom cursor image is drawn, and its picture is swapped
 * between arrow and hand as the mouse enters or leaves buttons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using CommonServiceLocator;
using MPO_Editor.Model.Browser;
using MPO_Editor.Services.Loading;
using MPO_Editor.Services.Paralax;
using MPO_Editor.Services.ServiceManager;
using MPO_Editor.Services.StereoCursor;
using MPO_Editor.Utils.ViewSideUtils;
using MPO_Editor.ViewModels.Browser;

namespace MPO_Editor.Views.Browser
{
    /// <summary>
    /// Interaction logic for BrowserView.xaml
    /// </summary>
    public partial class BrowserView
    {
        /// <summary>
        /// Shared view model from the service locator; the callbacks passed to it in the
        /// constructor are how it reaches back into this view.
        /// </summary>
        private readonly BrowserViewModel vm;
        /// <summary>
        /// Refresh deferral on the left list's items, begun in the constructor and ended by
        /// disposing it in ShowItems.
        /// </summary>
        private readonly IDisposable refreshLbo;
        /// <summary>
        /// Same as refreshLbo, for the right list; the two are always disposed together.
        /// </summary>
        private readonly IDisposable refreshLbt;

        #region Constructors

        /// <summary>
        /// An empty path is passed to Init as true through string.IsNullOrEmpty, and is also stored
        /// as the view model's CurrentPath.
        /// </summary>
        public BrowserView(string path = "")
        {


            // InitializeComponent must run first, because CursorImage, ContentGrid and both lists
            // are created by it and are used on the following lines.
            InitializeComponent();
            CursorImage.Source = StereoCursorService.ArrowCursor;            


            // ContentGrid is passed by reference, so the paralax service may replace the field
            // itself and not only change the grid.
            ServiceManager.Resolve<IParalaxService>().AdjustWindowParalax(ref ContentGrid);
            vm = ServiceLocator.Current.GetInstance<BrowserViewModel>();
            DataContext = vm;
            // Init receives the view's callbacks before any path is set, so the view model can
            // already call back into the columns, cursor and input handlers when it starts
            // resolving.
            vm.Init(GetCurrentBtnPressed, KeyDownHandle, MouseClickHandle, RemoveItemFromColumns, AddNewItemToColumns,
                UpdateRightColumnItems, GetMousePosition, SetMousePosition, string.IsNullOrEmpty(path));
            // Subscribed here and detached in CloseWindow; while attached, each ItemsChanged
            // clears and refills both columns.
            vm.ItemsChanged += ShowItems;
            vm.CloseView += CloseWindow;
            // Only stored here; the path is resolved in OnActivated once the window is shown.
            vm.CurrentPath = path;

            // Both deferrals are begun after the view model is wired, so list refreshes are held
            // back until ShowItems first fills the columns.
            refreshLbo = LeftList.Items.DeferRefresh();
            refreshLbt = RightList.Items.DeferRefresh();

        }

        #endregion

        #region EventHandlers

        /// <summary>
        /// Runs on every activation of the window, so the current path is resolved again each time
        /// the window regains focus, not only on first show.
        /// </summary>
        protected override async void OnActivated(EventArgs eventArgs)
        {            
            
            base.OnActivated(eventArgs);

            // wait for the graphics to appear before resolving the path

            await Task.Delay(25);

            // Reads CurrentPath at this point, so a path changed by the view model between
            // activations is the one resolved.
            vm.ResolvePath(vm.CurrentPath);            
            
        }       

        /// <summary>
        /// Rebuilds both columns from vm.ItemsToShow: it hides the cursor and shows the loading
        /// overlay, clears both lists, ends the refresh deferrals, then adds the items in name
        /// order and restores the cursor when the last one is in.
        /// </summary>
        private void ShowItems(object sender, EventArgs eventArgs)
        {
          
            // Dispatcher.Invoke puts the cursor and overlay changes on the UI thread even when
            // ItemsChanged is raised from another thread. The system cursor is hidden together
            // with the drawn cursor image.
            Dispatcher.Invoke(() =>
            {
                Cursor = Cursors.None;
                CursorImage.Visibility = Visibility.Hidden;                
                ServiceManager.Resolve<ILoadingOverlayService>().Start("", true);
            });
            // Both lists are cleared together so their indexes start aligned; the check only skips
            // the Clear calls when both lists are already empty.
            if (LeftList.Items.Count > 0 || RightList.Items.Count > 0)
            {
                LeftList.Items.Clear();
                RightList.Items.Clear();
            }

            // Disposing the deferrals lets the ItemCollections refresh their views. The same two
            // objects from the constructor are disposed on every call, because the fields are
            // readonly.
            if (refreshLbo != null && refreshLbt != null)
            {
                refreshLbo.Dispose();
                refreshLbt.Dispose();
            }
                        

            // sort displayed items by name                
            List<DisplayedItem> sorted = vm.ItemsToShow.OrderBy(s => s.NameToShow).ToList();

            // The async lambda runs on the UI thread. Each await Task.Delay(5) hands control back
            // to the dispatcher, so rows show up one by one and the window stays responsive while
            // a long list fills.
            Dispatcher.Invoke(async () =>
            {                
                foreach (DisplayedItem displayedItem in sorted)
                {
                    // Skips an item already in the left list, so duplicates in ItemsToShow appear
                    // once. Because each item is added to both lists, the right list skips it too
                    // and indexes stay aligned.
                    if (LeftList.Items.Contains(displayedItem))
                        continue;                   

                    LeftList.Items.Add(displayedItem);
                    RightList.Items.Add(displayedItem);
                    await Task.Delay(5);
                }              

                // The overlay is stopped and the cursor restored only after the last item is
                // added. An exception in the loop would leave the overlay running and the cursor
                // hidden.
                ServiceManager.Resolve<ILoadingOverlayService>().Stop();
                CursorImage.Visibility = Visibility.Visible;
                Cursor = Cursors.Arrow;
                
                
            });

        }       

        /// <summary>
        /// Callback for the view model: returns the ListBox's selected value as a DisplayedItem, or
        /// null when obj is not a ListBox, nothing is selected, or the selection is another type.
        /// </summary>
        private DisplayedItem GetCurrentBtnPressed(object obj)
        {
            ListBox lb = obj as ListBox;

            return lb?.SelectedValue as DisplayedItem;
        }

        /// <summary>
        /// Callback for the view model: mouse position relative to ContentGrid. MouseClickHandle
        /// uses the same reference when it decides which column was clicked.
        /// </summary>
        private Point GetMousePosition(MouseEventArgs obj)
        {
            return obj.GetPosition(ContentGrid);
        }

        /// <summary>
        /// Moves the drawn cursor by setting its Canvas.Left and Canvas.Top attached properties, so
        /// CursorImage only moves while it sits in a Canvas.
        /// </summary>
        private void SetMousePosition(Point pos)
        {
            Canvas.SetLeft(CursorImage, pos.X);
            Canvas.SetTop(CursorImage, pos.Y);
        }

        // this is here for events that can't be resolved using wpf binding - we are calling view model commands to execute our needed action
        private void KeyDownHandle(EventArgs e)
        {
            // Only KeyEventArgs are handled; other event args are ignored silently.
            if (!(e is KeyEventArgs keyArgs))
                return;

            // Escape is the only key handled here; it closes the view through the view model's
            // CloseCommand, which ends in CloseWindow.
            if (keyArgs.Key == Key.Escape)
            {
                vm.CloseCommand.Execute(null);
            }
        }

        /// <summary>
        /// Callback for the view model on a mouse click: the clicked column's selection is copied
        /// to the other column, then AnalyzeItemCommand runs with the clicked ListBox.
        /// </summary>
        private void MouseClickHandle(EventArgs e)
        {
            if (!(e is MouseButtonEventArgs mouseArgs))
                return;

            // Picks the column by comparing X within ContentGrid to half the primary screen width.
            // For example, with a 1920-pixel screen, X = 1200 is over 960, so the right column is
            // used; X = 500 picks the left. Nothing happens when the chosen column has no
            // selection.
            if (mouseArgs.GetPosition(ContentGrid).X > SystemParameters.PrimaryScreenWidth/2)
            {
                if (RightList.SelectedItem != null)
                {
                    // Selection is mirrored before the command runs, so both columns already show
                    // the same item when the analysis starts.
                    LeftList.SelectedItem = RightList.SelectedItem;
                    vm.AnalyzeItemCommand.Execute(RightList);
                }
            }
            else
            {
                if (LeftList.SelectedItem != null)
                {
                    RightList.SelectedItem = LeftList.SelectedItem;
                    vm.AnalyzeItemCommand.Execute(LeftList);
                }
            }
        }

        /// <summary>
        /// Removes the item only if it is in both lists, so the two columns never differ in length
        /// or order. An item present in only one of them is left where it is.
        /// </summary>
        private void RemoveItemFromColumns(DisplayedItem item)
        {
            if (LeftList.Items.Contains(item))
            {
                if (RightList.Items.Contains(item))
                {
                    LeftList.Items.Remove(item);
                    RightList.Items.Remove(item);
                }
            }
        }

        /// <summary>
        /// Inserts the item into both lists at its sorted place, using DisplayedItem.CompareTo. The
        /// item is added only if it is in neither list, so a repeat call does nothing.
        /// </summary>
        private void AddNewItemToColumns(DisplayedItem item)
        {
            if (!LeftList.Items.Contains(item))
            {
                if (!RightList.Items.Contains(item))
                {
                    // Linear scan for the first existing item that sorts after the new one.
                    // Example: the left list holds A, C and the new item is B. At i = 0, B vs A is
                    // positive; at i = 1, B vs C is negative, so B goes in at index 1 in both
                    // lists.
                    for (int i = 0; i < LeftList.Items.Count; ++i)
                    {
                        if (item.CompareTo((DisplayedItem)LeftList.Items[i]) < 0)
                        {
                            // The same index is used for both lists, which keeps row i of the left
                            // column and row i of the right column the same item.
                            LeftList.Items.Insert(i, item);
                            RightList.Items.Insert(i, item);
                            return;
                        }
                    }

                    // No existing item sorts after the new one, or the list is empty, so it goes
                    // at the end of both lists.
                    LeftList.Items.Add(item);
                    RightList.Items.Add(item);
                }
            }
        }

        /// <summary>
        /// Callback for the view model: takes the item out and puts it back so it lands at its
        /// sorted place in both columns, then refreshes its thumbnails once it is back in the
        /// lists.
        /// </summary>
        private void UpdateRightColumnItems(DisplayedItem item)
        {
            RemoveItemFromColumns(item);

            AddNewItemToColumns(item);

            item.RefreshThumbs();
        }

        /// <summary>
        /// ItemsChanged is detached before the load is aborted, so ShowItems no longer runs for
        /// this view from here on. The view model outlives the window, so CloseView is detached
        /// too, or a later browser's close would close this one again.
        /// </summary>
        private void CloseWindow(object sender, EventArgs eventArgs)
        {
            vm.ItemsChanged -= ShowItems;
            vm.CloseView -= CloseWindow;

            vm.AbortLoading();

            Close();      
        }

        /// <summary>
        /// Highlights a drive entry: the hovered Grid's DataContext is located in DriveList, and
        /// the entry at the same index in DriveItemsList has its text set to yellow.
        /// </summary>
        private void DriveBox_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // Getting change item for this control, setting it to yellow            
            int index = DriveList.Items.IndexOf(((Grid) sender).DataContext);
            if (index == -1)
                return;

            // Relies on DriveList and DriveItemsList holding entries at matching indexes;
            // GetItemAt throws if DriveItemsList is shorter.
            object obj = DriveItemsList.Items.GetItemAt(index);

            // ContainerFromItem returns null when no container has been generated for the entry
            // yet, so that case only skips the colour change.
            ListBoxItem item = (ListBoxItem)DriveItemsList.
                ItemContainerGenerator.ContainerFromItem(obj);

            if (item != null)
            {
                Color color = new Color {A = 255, R = 255, G = 230, B = 0};

                item.Foreground = new SolidColorBrush(color);
            }
        }

        /// <summary>
        /// Mirror of DriveBox_OnMouseEnter: the entry at the same index in DriveItemsList goes back
        /// to white.
        /// </summary>
        private void DriveBox_OnMouseLeave(object sender, MouseEventArgs e)
        {
            // Getting change item for this control, setting it to white            
            int index = DriveList.Items.IndexOf(((Grid)sender).DataContext);
            if (index == -1)
                return;

            object obj = DriveItemsList.Items.GetItemAt(index);

            ListBoxItem item = (ListBoxItem)DriveItemsList.
                ItemContainerGenerator.ContainerFromItem(obj);

            if (item != null)
            {
                Color color = new Color { A = 255, R = 255, G = 255, B = 255 };

                item.Foreground = new SolidColorBrush(color);
            }
        }

        /// <summary>
        /// Wheel over the left list: that list has already scrolled, so the right list copies its
        /// offset. Anywhere else, both lists are moved together by a fixed step from the left
        /// list's offset.
        /// </summary>
        private void Window_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Linking scrolling between two box collection - whenever we scroll in one, the other is aligning
            // both are same size collections

            ScrollViewer sLeft = ViewSideUtilities.GetScrollViewer(LeftList);
            ScrollViewer sRight = ViewSideUtilities.GetScrollViewer(RightList);

            // Either ScrollViewer may be missing, for example before the templates are applied; in
            // that case the wheel is not linked.
            if (sLeft == null)
                return;

            if (sRight == null)
                return;

            if (LeftList.IsMouseOver)
            {
                sRight.ScrollToVerticalOffset(sLeft.VerticalOffset);                
            }
            else
            {
                // Step of 48 per wheel event, whatever the size of e.Delta. A positive Delta moves
                // up: from offset 100 the new offset is 52; a negative Delta gives 148.
                const int offset = 48;

                double shift = sLeft.VerticalOffset + (e.Delta > 0 ? -offset : offset);                

                sLeft.ScrollToVerticalOffset(shift);
                sRight.ScrollToVerticalOffset(shift);                
            }
        }

        /// <summary>
        /// Sets both lists to the offset in the event, the source list included, so whichever list
        /// raised it, the two end on the same vertical offset.
        /// </summary>
        private void Browser_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Linking scrolling between two box collection - whenever we scroll in one, the other is aligning
            // both are same size collections            
            if(e == null)
                return;

            ScrollViewer sLeft = ViewSideUtilities.GetScrollViewer(LeftList);
            if (sLeft != null)
                sLeft.ScrollToVerticalOffset(e.VerticalOffset);

            ScrollViewer sRight = ViewSideUtilities.GetScrollViewer(RightList);
            if (sRight != null)
                sRight.ScrollToVerticalOffset(e.VerticalOffset);
        }

        /// <summary>
        /// The hovered row's Content is the DisplayedItem itself, so its index in LeftList gives
        /// the matching row in RightList, which is coloured yellow. A row hovered in either column
        /// highlights the right column's copy.
        /// </summary>
        private void ListBoxItem_MouseEnter(object sender, MouseEventArgs e)
        {            
            // Getting change item for this control, setting it to yellow
            int index = LeftList.Items.IndexOf(((ListBoxItem)sender).Content);
            if (index == -1)
                return;

            // GetItemAt would throw if RightList were shorter than LeftList; the Add and Remove
            // helpers keep the two the same length.
            object obj = RightList.Items.GetItemAt(index);

            ListBoxItem item = (ListBoxItem) RightList.
                ItemContainerGenerator.ContainerFromItem(obj);

            if (item != null)
            {
                Color color = new Color {A = 255, R = 255, G = 230, B = 0};

                item.Foreground = new SolidColorBrush(color);
            }          
        }

        /// <summary>
        /// Mirror of ListBoxItem_MouseEnter: the matching right-column row goes back to white.
        /// </summary>
        private void ListBoxItem_MouseLeave(object sender, MouseEventArgs e)
        {            
            // Getting change item for this control, setting it to white
            int index = LeftList.Items.IndexOf(((ListBoxItem)sender).Content);
            if (index == -1)
                return;

            object obj = RightList.Items.GetItemAt(index);

            ListBoxItem item = (ListBoxItem)RightList.
                ItemContainerGenerator.ContainerFromItem(obj);

            if (item != null)
            {
                Color color = new Color { A = 255, R = 255, G = 255, B = 255 };

                item.Foreground = new SolidColorBrush(color);
            }
        }

        /// <summary>
        /// Back button hover: both the left and right copies switch to the highlighted template,
        /// and the drawn cursor shows a hand. The same pattern repeats for the Refresh, ToUpper,
        /// AddAll and RemoveAll buttons below.
        /// </summary>
        private void Back_OnMouseEnter(object sender, MouseEventArgs e)
        {
            LeftBackButton.ContentTemplate = ((DataTemplate)Resources["BtnTemplateBack"]);
            RightBackButton.ContentTemplate = ((DataTemplate)Resources["BtnTemplateBack"]);

            // The null check allows these handlers to run when CursorImage does not exist yet, for
            // example if XAML raises an event during InitializeComponent.
            if (CursorImage != null) 
                CursorImage.Source = StereoCursorService.HandCursor;
            
        }

        /// <summary>
        /// Restores the plain "Ground" template on both copies of the Back button and the arrow
        /// cursor image.
        /// </summary>
        private void Back_OnMouseLeave(object sender, MouseEventArgs e)
        {
            LeftBackButton.ContentTemplate = ((DataTemplate)Resources["BtnTemplateBackGround"]);
            RightBackButton.ContentTemplate = ((DataTemplate)Resources["BtnTemplateBackGround"]);


            if (CursorImage != null) 
                CursorImage.Source = StereoCursorService.ArrowCursor;
            
        }

        /// <summary>
        /// Same pairing as Back_OnMouseEnter, for the Refresh buttons.
        /// </summary>
        private void Refresh_OnMouseEnter(object sender, MouseEventArgs e)
        {
            LeftRefreshButton.ContentTemplate = ((DataTemplate)Resources["BtnTemplateRefresh"]);
            RightRefreshButton.ContentTemplate = ((DataTemplate)Resources["BtnTemplateRefresh"]);

            if (CursorImage != null) 
                CursorImage.Source = StereoCursorService.HandCursor;
            
        }

        /// <summary>
        /// Same as Back_OnMouseLeave, for the Refresh buttons.
        /// </summary>
        private void Refresh_OnMouseLeave(object sender, MouseEventArgs e)
        {
            LeftRefreshButton.ContentTemplate = ((DataTemplate)Resources["BtnTemplateRefreshGround"]);
            RightRefreshButton.ContentTemplate = ((DataTemplate)Resources["BtnTemplateRefreshGround"]);

            if (CursorImage != null) 
                CursorImage.Source = StereoCursorService.ArrowCursor;
            
        }

        /// <summary>
        /// Same pairing as Back_OnMouseEnter, for the ToUpper buttons.
        /// </summary>
        private void ToUpper_OnMouseEnter(object sender, MouseEventArgs e)
        {
            LeftToUpperButton.ContentTemplate = ((DataTemplate)Resources["BtnTemplateUp"]);
            RightToUpperButton.ContentTemplate = ((DataTemplate)Resources["BtnTemplateUp"]);

            if (CursorImage != null) 
                CursorImage.Source = StereoCursorService.HandCursor;
            
        }

        /// <summary>
        /// Same as Back_OnMouseLeave, for the ToUpper buttons.
        /// </summary>
        private void ToUpper_OnMouseLeave(object sender, MouseEventArgs e)
        {
            LeftToUpperButton.ContentTemplate = ((DataTemplate)Resources["BtnTemplateUpGround"]);
            RightToUpperButton.ContentTemplate = ((DataTemplate)Resources["BtnTemplateUpGround"]);

            if (CursorImage != null) 
                CursorImage.Source = StereoCursorService.ArrowCursor;
            
        }

        /// <summary>
        /// Same pairing as Back_OnMouseEnter, for the AddAll buttons.
        /// </summary>
        private void AddAll_OnMouseEnter(object sender, MouseEventArgs e)
        {
            LeftAddAllButton.ContentTemplate = ((DataTemplate)Resources["BtnTemplateAddAll"]);
            RightAddAllButton.ContentTemplate = ((DataTemplate)Resources["BtnTemplateAddAll"]);

            if (CursorImage != null) 
                CursorImage.Source = StereoCursorService.HandCursor;
            
        }

        /// <summary>
        /// Same as Back_OnMouseLeave, for the AddAll buttons.
        /// </summary>
        private void AddAll_OnMouseLeave(object sender, MouseEventArgs e)
        {
            LeftAddAllButton.ContentTemplate = ((DataTemplate)Resources["BtnTemplateAddAllGround"]);
            RightAddAllButton.ContentTemplate = ((DataTemplate)Resources["BtnTemplateAddAllGround"]);

            if (CursorImage != null) 
                CursorImage.Source = StereoCursorService.ArrowCursor;
            
        }

        /// <summary>
        /// Same pairing as Back_OnMouseEnter, for the RemoveAll buttons.
        /// </summary>
        private void RemoveAll_OnMouseEnter(object sender, MouseEventArgs e)
        {
            LeftRemoveAllButton.ContentTemplate = ((DataTemplate)Resources["BtnTemplateRemoveAll"]);
            RightRemoveAllButton.ContentTemplate = ((DataTemplate)Resources["BtnTemplateRemoveAll"]);

            if (CursorImage != null) 
                CursorImage.Source = StereoCursorService.HandCursor;
            
        }

        /// <summary>
        /// Same as Back_OnMouseLeave, for the RemoveAll buttons.
        /// </summary>
        private void RemoveAll_OnMouseLeave(object sender, MouseEventArgs e)
        {
            LeftRemoveAllButton.ContentTemplate = ((DataTemplate)Resources["BtnTemplateRemoveAllGround"]);
            RightRemoveAllButton.ContentTemplate = ((DataTemplate)Resources["BtnTemplateRemoveAllGround"]);

            if (CursorImage != null) 
                CursorImage.Source = StereoCursorService.ArrowCursor;
            
        }

        /// <summary>
        /// Returns the index of the left-list row under the mouse, or -1 if there is none. Only
        /// LeftList rows are checked, so hovering a right-column row gives -1.
        /// </summary>
        private int LookForMouseOver()
        {
            int itemIndex = -1;

            foreach (var item in LeftList.Items)
            {
                ListBoxItem listBoxItem = (ListBoxItem)LeftList.
                    ItemContainerGenerator.ContainerFromItem(item);

                // Rows with no generated container are skipped, since they cannot be under the
                // mouse.
                if (listBoxItem == null) continue;
                if (listBoxItem.IsMouseOver)
                {
                    // The loop does not stop on a match, so if several rows report IsMouseOver,
                    // the last one wins. IndexOf also returns the first position of that item.
                    itemIndex = LeftList.Items.IndexOf(item);
                }
            }

            return itemIndex;
        }

        /// <summary>
        /// Puts the hover template on the hovered Edit button and on the EditBtn of the same row in
        /// the right column, found through the hovered left row's index.
        /// </summary>
        private void EditBtn_OnMouseEnter(object sender, MouseEventArgs e)
        {
            if (sender != null)
            {
                ((Button)sender).ContentTemplate = ((DataTemplate)Resources["EditBtnContentTemplateImg"]);

                int index = LookForMouseOver();
                // Without a hovered left row, the method returns here before the cursor change
                // below, so the cursor image stays as it was.
                if (index == -1)
                    return;

                object obj = RightList.Items.GetItemAt(index);
                ListBoxItem listBoxItem = (ListBoxItem) RightList.ItemContainerGenerator.ContainerFromItem(obj);
                if (listBoxItem != null)
                {
                    // The button is found by its name inside the right row's container; if the
                    // template has no button with that name, only the sender changes.
                    Button rightBtn =
                        ViewSideUtilities.GetButton("EditBtn", listBoxItem);

                    if (rightBtn != null)
                        rightBtn.ContentTemplate = ((DataTemplate)Resources["EditBtnContentTemplateImg"]);
                }
            }
          
            if (CursorImage != null)
            {
                CursorImage.Source = StereoCursorService.HandCursor;
            }
        }

        /// <summary>
        /// Resets the templates through the leave handler before the command runs. The null
        /// MouseEventArgs is allowed because the leave handler never reads it.
        /// </summary>
        private void EditBtn_OnClick(object sender, RoutedEventArgs e)
        {
            EditBtn_OnMouseLeave(sender, null);

            // The button's DataContext, the row's item, is the command parameter.
            vm.EditCommand.Execute(((Button)sender).DataContext);
        }

        /// <summary>
        /// Reverse of EditBtn_OnMouseEnter: the plain Edit template on the sender and on the
        /// matching right-row EditBtn, and the arrow cursor image.
        /// </summary>
        private void EditBtn_OnMouseLeave(object sender, MouseEventArgs e)
        {
            if (sender != null)
            {
                ((Button)sender).ContentTemplate = ((DataTemplate)Resources["EditBtnContentTemplate"]);

                int index = LookForMouseOver();
                if (index == -1)
                    return;

                object obj = RightList.Items.GetItemAt(index);
                ListBoxItem listBoxItem = (ListBoxItem)RightList.ItemContainerGenerator.ContainerFromItem(obj);
                if (listBoxItem != null)
                {
                    Button rightBtn =
                        ViewSideUtilities.GetButton("EditBtn", listBoxItem);

                    if (rightBtn != null)
                        rightBtn.ContentTemplate = ((DataTemplate)Resources["EditBtnContentTemplate"]);
                }
            }

            if (CursorImage != null)
            {
                CursorImage.Source = StereoCursorService.ArrowCursor;
            }

        }

        /// <summary>
        /// Same mirroring as EditBtn_OnMouseEnter, for the buttons named ViewBtn.
        /// </summary>
        private void ViewerBtn_OnMouseEnter(object sender, MouseEventArgs e)
        {
            if (sender != null)
            {
                ((Button)sender).ContentTemplate = ((DataTemplate)Resources["ViewBtnContentTemplateImg"]);

                int index = LookForMouseOver();
                if (index == -1)
                    return;

                object obj = RightList.Items.GetItemAt(index);
                ListBoxItem listBoxItem = (ListBoxItem)RightList.ItemContainerGenerator.ContainerFromItem(obj);
                if (listBoxItem != null)
                {
                    Button rightBtn =
                        ViewSideUtilities.GetButton("ViewBtn", listBoxItem);

                    if (rightBtn != null)
                        rightBtn.ContentTemplate = ((DataTemplate)Resources["ViewBtnContentTemplateImg"]);
                }
            }

            if (CursorImage != null)
            {
                CursorImage.Source = StereoCursorService.HandCursor;
            }
        }

        /// <summary>
        /// Same order as EditBtn_OnClick: reset the templates, then run ViewCommand with the row's
        /// item.
        /// </summary>
        private void ViewerBtn_OnClick(object sender, RoutedEventArgs e)
        {
            ViewerBtn_OnMouseLeave(sender, null);

            vm.ViewCommand.Execute(((Button)sender).DataContext);
        }

        /// <summary>
        /// Reverse of ViewerBtn_OnMouseEnter, with the plain View template.
        /// </summary>
        private void ViewerBtn_OnMouseLeave(object sender, MouseEventArgs e)
        {
            if (sender != null)
            {
                ((Button)sender).ContentTemplate = ((DataTemplate)Resources["ViewBtnContentTemplate"]);

                int index = LookForMouseOver();
                if (index == -1)
                    return;

                object obj = RightList.Items.GetItemAt(index);
                ListBoxItem listBoxItem = (ListBoxItem)RightList.ItemContainerGenerator.ContainerFromItem(obj);
                if (listBoxItem != null)
                {
                    Button rightBtn =
                        ViewSideUtilities.GetButton(
                            "ViewBtn", listBoxItem);

                    if (rightBtn != null)
                        rightBtn.ContentTemplate = ((DataTemplate)Resources["ViewBtnContentTemplate"]);
                }
            }

            if (CursorImage != null)
            {
                CursorImage.Source = StereoCursorService.ArrowCursor;
            }
        }

        /// <summary>
        /// Same mirroring as EditBtn_OnMouseEnter, for the buttons named DeleteBtn.
        /// </summary>
        private void DeleteBtn_OnMouseEnter(object sender, MouseEventArgs e)
        {
            if (sender != null)
            {
                ((Button)sender).ContentTemplate = ((DataTemplate)Resources["DeleteBtnContentTemplateImg"]);

                int index = LookForMouseOver();
                if (index == -1)
                    return;

                object obj = RightList.Items.GetItemAt(index);
                ListBoxItem listBoxItem = (ListBoxItem)RightList.ItemContainerGenerator.ContainerFromItem(obj);
                if (listBoxItem != null)
                {
                    Button rightBtn =
                        ViewSideUtilities.GetButton(
                            "DeleteBtn", listBoxItem);

                    if (rightBtn != null)
                        rightBtn.ContentTemplate = ((DataTemplate)Resources["DeleteBtnContentTemplateImg"]);
                }
            }

            if (CursorImage != null)
            {
                CursorImage.Source = StereoCursorService.HandCursor;
            }
        }

        /// <summary>
        /// The templates are reset before DeleteCommand runs, while the row and its containers
        /// still exist to be looked up.
        /// </summary>
        private void DeleteBtn_OnClick(object sender, RoutedEventArgs e)
        {
            DeleteBtn_OnMouseLeave(sender, null);

            vm.DeleteCommand.Execute(((Button)sender).DataContext);
        }

        /// <summary>
        /// Reverse of DeleteBtn_OnMouseEnter, with the plain Delete template.
        /// </summary>
        private void DeleteBtn_OnMouseLeave(object sender, MouseEventArgs e)
        {
            if (sender != null)
            {
                ((Button)sender).ContentTemplate = ((DataTemplate)Resources["DeleteBtnContentTemplate"]);

                int index = LookForMouseOver();
                if (index == -1)
                    return;

                object obj = RightList.Items.GetItemAt(index);
                ListBoxItem listBoxItem = (ListBoxItem)RightList.ItemContainerGenerator.ContainerFromItem(obj);
                if (listBoxItem != null)
                {
                    Button rightBtn =
                        ViewSideUtilities.GetButton(
                            "DeleteBtn", listBoxItem);

                    if (rightBtn != null)
                        rightBtn.ContentTemplate = ((DataTemplate)Resources["DeleteBtnContentTemplate"]);
                }
            }

            if (CursorImage != null)
            {
                CursorImage.Source = StereoCursorService.ArrowCursor;
            }
        }

        /// <summary>
        /// The sender takes the Fav hover template, and the matching right-row button is looked up
        /// by the name RemoveFromFavsBtn. ListBoxItem_OnMouseLeave uses the same name-to-template
        /// pairing when it resets the row.
        /// </summary>
        private void AddToFavorites_OnMouseEnter(object sender, MouseEventArgs e)
        {
            if (sender != null)
            {
                ((Button)sender).ContentTemplate = ((DataTemplate)Resources["FavBtnContentTemplateImg"]);

                int index = LookForMouseOver();
                if (index == -1)
                    return;

                object obj = RightList.Items.GetItemAt(index);
                ListBoxItem listBoxItem = (ListBoxItem)RightList.ItemContainerGenerator.ContainerFromItem(obj);
                if (listBoxItem != null)
                {
                    Button rightBtn =
                        ViewSideUtilities.GetButton(
                            "RemoveFromFavsBtn", listBoxItem);

                    if (rightBtn != null)
                        rightBtn.ContentTemplate = ((DataTemplate)Resources["FavBtnContentTemplateImg"]);
                }
            }

            if (CursorImage != null)
            {
                CursorImage.Source = StereoCursorService.HandCursor;
            }
        }

        /// <summary>
        /// Reverse of AddToFavorites_OnMouseEnter: FavBtnContentTemplate on the sender and on the
        /// right row's RemoveFromFavsBtn.
        /// </summary>
        private void AddToFavorites_OnMouseLeave(object sender, MouseEventArgs e)
        {
            if (sender != null)
            {
                ((Button)sender).ContentTemplate = ((DataTemplate)Resources["FavBtnContentTemplate"]);

                int index = LookForMouseOver();
                if (index == -1)
                    return;

                object obj = RightList.Items.GetItemAt(index);
                ListBoxItem listBoxItem = (ListBoxItem)RightList.ItemContainerGenerator.ContainerFromItem(obj);
                if (listBoxItem != null)
                {
                    Button rightBtn =
                        ViewSideUtilities.GetButton(
                            "RemoveFromFavsBtn", listBoxItem);

                    if (rightBtn != null)
                        rightBtn.ContentTemplate = ((DataTemplate)Resources["FavBtnContentTemplate"]);
                }
            }

            if (CursorImage != null)
            {
                CursorImage.Source = StereoCursorService.ArrowCursor;
            }
        }

        /// <summary>
        /// The sender takes the RemoveFav hover template, and the matching right-row button is
        /// looked up by the name AddToFavsBtn, as in ListBoxItem_OnMouseLeave.
        /// </summary>
        private void RemoveFromFavorites_OnMouseEnter(object sender, MouseEventArgs e)
        {
            if (sender != null)
            {
                ((Button)sender).ContentTemplate = ((DataTemplate)Resources["RemoveFavBtnContentTemplateImg"]);

                int index = LookForMouseOver();
                if (index == -1)
                    return;

                object obj = RightList.Items.GetItemAt(index);
                ListBoxItem listBoxItem = (ListBoxItem)RightList.ItemContainerGenerator.ContainerFromItem(obj);
                if (listBoxItem != null)
                {
                    Button rightBtn =
                        ViewSideUtilities.GetButton(
                            "AddToFavsBtn", listBoxItem);

                    if (rightBtn != null)
                        rightBtn.ContentTemplate = ((DataTemplate)Resources["RemoveFavBtnContentTemplateImg"]);
                }
            }

            if (CursorImage != null)
            {
                CursorImage.Source = StereoCursorService.HandCursor;
            }
        }

        /// <summary>
        /// Reverse of RemoveFromFavorites_OnMouseEnter: RemoveFavBtnContentTemplate on the sender
        /// and on the right row's AddToFavsBtn.
        /// </summary>
        private void RemoveFromFavorites_OnMouseLeave(object sender, MouseEventArgs e)
        {
            if (sender != null)
            {
                ((Button)sender).ContentTemplate = ((DataTemplate)Resources["RemoveFavBtnContentTemplate"]);

                int index = LookForMouseOver();
                if (index == -1)
                    return;

                object obj = RightList.Items.GetItemAt(index);
                ListBoxItem listBoxItem = (ListBoxItem)RightList.ItemContainerGenerator.ContainerFromItem(obj);
                if (listBoxItem != null)
                {
                    Button rightBtn =
                        ViewSideUtilities.GetButton(
                            "AddToFavsBtn", listBoxItem);

                    if (rightBtn != null)
                        rightBtn.ContentTemplate = ((DataTemplate)Resources["RemoveFavBtnContentTemplate"]);
                }
            }

            if (CursorImage != null)
            {
                CursorImage.Source = StereoCursorService.ArrowCursor;
            }
        }

        /// <summary>
        /// Leaving a row resets all five named buttons in the matching right-column row to their
        /// plain templates. A button left highlighted because its own leave handler found no
        /// hovered row is restored here.
        /// </summary>
        private void ListBoxItem_OnMouseLeave(object sender, MouseEventArgs e)
        {
            // Getting change item for this control, setting back the original symbols                      

            int index = LeftList.Items.IndexOf(((Grid) sender).DataContext);
            if (index == -1)
                return;

            object obj = RightList.Items.GetItemAt(index);
            ListBoxItem listBoxItem = (ListBoxItem)RightList.ItemContainerGenerator.ContainerFromItem(obj);
            if (listBoxItem != null)
            {
                Button rightBtn =
                    ViewSideUtilities.GetButton(
                        "EditBtn", listBoxItem);

                if (rightBtn != null)
                    rightBtn.ContentTemplate = ((DataTemplate)Resources["EditBtnContentTemplate"]);

                rightBtn =
                    ViewSideUtilities.GetButton(
                        "ViewBtn", listBoxItem);

                if (rightBtn != null)
                    rightBtn.ContentTemplate = ((DataTemplate)Resources["ViewBtnContentTemplate"]);

                rightBtn =
                    ViewSideUtilities.GetButton(
                        "DeleteBtn", listBoxItem);

                if (rightBtn != null)
                    rightBtn.ContentTemplate = ((DataTemplate)Resources["DeleteBtnContentTemplate"]);

                // AddToFavsBtn gets RemoveFavBtnContentTemplate and RemoveFromFavsBtn gets
                // FavBtnContentTemplate, the same pairing the two favorites hover handlers use.
                rightBtn =
                    ViewSideUtilities.GetButton(
                        "AddToFavsBtn", listBoxItem);

                if (rightBtn != null)
                    rightBtn.ContentTemplate = ((DataTemplate)Resources["RemoveFavBtnContentTemplate"]);

                rightBtn =
                    ViewSideUtilities.GetButton(
                        "RemoveFromFavsBtn", listBoxItem);

                if (rightBtn != null)
                    rightBtn.ContentTemplate = ((DataTemplate)Resources["FavBtnContentTemplate"]);

            }
        }
        #endregion
    }
}
