using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Threading;
using MPO_Editor.ViewModels.Editor;
using System.Windows.Interop;
using MPO_Editor.Services.ServiceManager;
using MPO_Editor.Services.StereoCursor;                     //for cursor changes
using System.Runtime;
using MPO_Editor.Services.Effects.EffectsProvider;
using MPO_Editor.Model.Editor.Effects.SelectionEffects;
using System.Windows.Controls.Primitives;

namespace MPO_Editor.Views.Editor
{
    /// <summary>
    /// Interaction logic for EditorView.xaml
    /// </summary>
    public partial class EditorView : Window
    {
        /// <summary>
        /// handles the mouse move and its changes needed
        /// </summary>
        /// <param name="sender">the mouse event arguments</param>
        private void OnEditorMouseMove(object sender)
        {
            // sender must be the MouseEventArgs itself, and the current effect must be a
            // CropEffect or null. Otherwise either direct cast throws InvalidCastException, unlike
            // the other handlers, which skip non-crop effects.
            MouseEventArgs e = (MouseEventArgs)sender;
            //get the current effect as a cropEffect object so you can manipulate it
            CropEffect MIpointer = (CropEffect)ServiceManager.Resolve<IEffectsProviderService>().CurrentEffect;
            //Point of the current mouse position
            Point canvasPoint = e.GetPosition(this.RootGrid);
            
            //Activate the canvas in the case that it isn't
            BackgroundCanvas.Visibility = Visibility.Visible;

            //set movement based off of these points
            if (MIpointer != null)
            {
                // This position is taken relative to RootGrid on every move, while MouseMove below
                // gets a point relative to FirstImage, so the two values are in different
                // coordinate spaces.
                MIpointer.leftSidePreviousPosition = canvasPoint;
            }
            //if user wants to make selection but hasn't done it
            if (MIpointer != null)
            {
                if(MIpointer.MakeSelection)
                {
                    //use the large cursor when the system cursor is big, the small one otherwise
                    if (SystemParameters.CursorWidth > 32)
                    {
                        this.Cursor = ((FrameworkElement)Resources["Selection2"]).Cursor;
                    }
                    else
                    {
                        this.Cursor = ((FrameworkElement)Resources["Selection1"]).Cursor;
                    }

                    //change the stereo cursor if the mouse isn't over the preset list
                    if (!PresetListBox.IsMouseOver)
                    {
                        cursorImage.Source = StereoCursorService.CrossCursor;
                    }
                }
            }
            //check the state of the right and left mouse buttons
            if (MIpointer != null)
            {
                // Hit-testing runs whenever the right button is up, including while the left
                // button is held.
                if (e.RightButton == MouseButtonState.Released)
                {
                    if (!MIpointer.MakeSelection)
                    {
                        UpdateCursorForPoint(e.GetPosition(this.FirstImage));
                    }
                }

                // With both buttons up and neither MakeSelection nor AdjustSelection set, the
                // method stops at the drawing cursor. It skips MouseMove and the border and
                // second-rectangle sync; every other state falls through to them.
                if (e.LeftButton == MouseButtonState.Released)
                {
                    if (e.RightButton == MouseButtonState.Released)
                    {
                        if (!MIpointer.MakeSelection)
                        {
                            if (MIpointer.AdjustSelection == false)
                            {
                                //use the large cursor when the system cursor is big, the small one otherwise
                                if (SystemParameters.CursorWidth > 32)
                                {
                                    this.Cursor = ((FrameworkElement)Resources["Drawing2"]).Cursor;
                                }
                                else
                                {
                                    this.Cursor = ((FrameworkElement)Resources["Drawing1"]).Cursor;
                                }

                                cursorImage.Source = StereoCursorService.ArrowCursor;
                                return;
                            }
                        }
                    }
                }

                //points of the selected mouse point and the selection rectangle
                Point imagePoint = e.GetPosition(this.FirstImage);
                Rectangle Except = (Rectangle)MIpointer.selectionRectangle;

                //Run the move command to resize the given rectangle
                bool? Co = MIpointer.MouseMove(imagePoint, ref Except, GetSelectedRatio());
                // MouseMove takes the rectangle by ref and may hand back a different one, so it is
                // stored before any width is read. A non-null result gets the drag cursor, and
                // false alone also resets the preset.
                MIpointer.selectionRectangle = Except;
                // The border width is derived from the rectangle width MouseMove just produced, so
                // this step must stay after that call.
                if (MIpointer.Border != null && MIpointer.selectionRectangle != null)
                {
                    // This keeps the border's right edge at half the primary screen width. When
                    // initial X plus width passes that line, the width works out to half the
                    // screen width minus X. For example, with a 1920-wide screen, X 700 and width
                    // 400 give 1100 > 960, so the border becomes 960 - 700 = 260 wide.
                    if (MIpointer.GetInitialPosition('X') + MIpointer.selectionRectangle.Width > SystemParameters.PrimaryScreenWidth / 2)
                    {
                        MIpointer.Border.Width = MIpointer.selectionRectangle.Width + SystemParameters.PrimaryScreenWidth / 2 - (MIpointer.GetInitialPosition('X') + MIpointer.selectionRectangle.Width);
                    }
                    else
                    {
                        MIpointer.Border.Width = MIpointer.selectionRectangle.Width;
                    }
                }

                //if theres a point (so the mouse is being dragged)
                if (Co != null)
                {
                    //use the large cursor when the system cursor is big, the small one otherwise
                    if (SystemParameters.CursorWidth > 32)
                    {
                        this.Cursor = ((FrameworkElement)Resources["Drag2"]).Cursor;
                    }
                    else
                    {
                        this.Cursor = ((FrameworkElement)Resources["Drag1"]).Cursor;
                    }

                    //change the stereo cursor if the mouse isn't over the preset list
                    if (!PresetListBox.IsMouseOver)
                    {
                        cursorImage.Source = StereoCursorService.DragCursor;
                    }

                    if (Co == false)                //the initial mouse drag
                    {
                        PresetListBox.SelectedIndex = 1;  //is free
                    }
                }

                if (MIpointer.selectionRectangle2 != null && MIpointer.selectionRectangle != null)
                {
                    // The second rectangle is docked to the first one's right edge only while both
                    // sizes are positive; otherwise it keeps its last position.
                    if(MIpointer.selectionRectangle.Height > 0 && MIpointer.selectionRectangle.Width > 0)
                    {
                        Canvas.SetLeft(MIpointer.selectionRectangle2, Canvas.GetLeft(MIpointer.selectionRectangle) + MIpointer.selectionRectangle.Width);
                    }
                }
            }
    }

        /// <summary>
        /// Getting the selected ratio
        /// </summary>
        /// <returns></returns>
        private string GetSelectedRatio()
        {
            // This is returned unchanged when nothing is selected in the preset list.
            string BtnContent = "Free Hand";

            //determine which box was selected
            if (PresetListBox.SelectedValue != null)
            {
                BtnContent = PresetListBox.SelectedValue.ToString();                  //list item text
                // ComboBoxItem.ToString gives the type name, a colon and the content. Only the
                // last space-separated word is kept, so the content "A B" yields "B", while a
                // plain string value passes through whole.
                if (BtnContent.Contains("System.Windows.Controls.ComboBoxItem:"))      //either "System.Windows..." or just text
                {
                    BtnContent = BtnContent.Split(' ').Last();                  //Ex: System.Windows.Controls.ComboBoxItem number - get only number
                }
            }

            return BtnContent;
        }

        /// <summary>
        /// checks to see if the selection was good after cropping
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void SelectionCheck(object sender, MouseButtonEventArgs e)
        {
            CropEffect MIpointer = null;
            // The as test makes this handler ignore effects other than CropEffect instead of
            // throwing.
            if (ServiceManager.Resolve<IEffectsProviderService>().CurrentEffect as CropEffect != null)
            {
                MIpointer = (CropEffect)ServiceManager.Resolve<IEffectsProviderService>().CurrentEffect;
            }

            if (MIpointer != null)
            {
                if (MIpointer.selectionRectangle != null)
                {
                    // WPF layout never renders the box below MinWidth, but the Width property
                    // itself is left unchanged, so the check below still sees a user-drawn width
                    // under 100.
                    MIpointer.selectionRectangle.MinWidth = 100;                //the selection box shouldn't be smaller than 100

                    if (MIpointer.selectionRectangle.Width < 100)           //if user made a box that is too small
                    {
                        PresetListBox.SelectedIndex = 1;
                    }

                    MIpointer.selectionRectangle.MinHeight = 100;

                    // MouseUp runs only after the minimum sizes are set. The apply button is
                    // turned on below whether or not this returns null.
                    if (MIpointer.MouseUp(e.GetPosition(this.FirstImage)) != null)      //not null - mouse was down and dragged
                    {
                        //use the large cursor when the system cursor is big, the small one otherwise
                        if (SystemParameters.CursorWidth > 32)
                        {
                            this.Cursor = ((FrameworkElement)Resources["Drawing2"]).Cursor;
                        }
                        else
                        {
                            this.Cursor = ((FrameworkElement)Resources["Drawing1"]).Cursor;
                        }

                        cursorImage.Source = StereoCursorService.ArrowCursor;
                    }
                    //turn on the apply button because the selection tool has been used
                    viewModel.ShowApplyBtn = true;
                }
            }
        }
        /// <summary>
        /// mouse is down and moved - adjust the selection area
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectionToolPressedDown(object sender, MouseEventArgs e)
        {
            CropEffect MIpointer = null;
            if (ServiceManager.Resolve<IEffectsProviderService>().CurrentEffect as CropEffect != null)
            {
                MIpointer = (CropEffect)ServiceManager.Resolve<IEffectsProviderService>().CurrentEffect;
            }
            if (MIpointer != null)
            {
                if (MIpointer.selectionRectangle != null)
                {
                    // Either button starts an adjustment; with both released the box is left
                    // alone.
                    if (e.LeftButton == MouseButtonState.Pressed || e.RightButton == MouseButtonState.Pressed)
                    {
                        HandleSelectionDrag(e);
                    }
                }
            }
        }

        /// <summary>
        /// Handles the dragging of the selection area
        /// </summary>
        /// <param name="sender">the mouse event arguments</param>
        private void HandleSelectionDrag(object sender)
        {
            //if no mouse event - nothing to do
            if (sender as MouseEventArgs == null)
            {
                return;
            }
            MouseEventArgs e = (MouseEventArgs)sender;

            //get the current effect as a cropEffect object so you can manipulate it
            CropEffect MIpointer = null;
            if (ServiceManager.Resolve<IEffectsProviderService>().CurrentEffect as CropEffect != null)
            {
                MIpointer = (CropEffect)ServiceManager.Resolve<IEffectsProviderService>().CurrentEffect;
            }

            if (MIpointer != null)
            {
                // AdjustSelection results: 0 and 1 get the move cursor, -1 skips the
                // repositioning, and any other value repositions without a cursor change.
                if (MIpointer.AdjustSelection)
                {
                    //manipulating the selection box
                    int resize = viewModel.CropViewModel.AdjustSelection(e.GetPosition(this.FirstImage), GetSelectedRatio());

                    //nothing was changes or height/width was changes (not moved)
                    if (resize == 0 || resize == 1)
                    {
                        //use the large cursor when the system cursor is big, the small one otherwise
                        if (SystemParameters.CursorWidth > 32)
                        {
                            this.Cursor = ((FrameworkElement)Resources["Move2"]).Cursor;
                        }
                        else
                        {
                            this.Cursor = ((FrameworkElement)Resources["Move1"]).Cursor;
                        }

                        cursorImage.Source = StereoCursorService.AllCursor;
                    }

                    //if the selection area is too big
                    if (MIpointer.GetInitialPosition('Y') + MIpointer.GetDimensions("Height") > 10 + SystemParameters.PrimaryScreenHeight)
                    {
                        // This runs when the box bottom, initial Y plus height, passes 10 units
                        // below the primary screen height. For example, on a 1080-high screen, Y
                        // 900 with height 200 gives 1100 > 1090. It is the only call that passes
                        // true, and it runs before the repositioning below.
                        viewModel.CropViewModel.SetDimensions(GetSelectedRatio(), true);
                    }
                    //new selection area - but don't have to change because it hasn't been changed
                    if (resize != -1)           //the area has been adjusted
                    {
                        //put the real dimentions back in
                        Canvas.SetLeft(MIpointer.selectionRectangle, MIpointer.GetInitialPosition('X'));
                        // All three elements get the same top-left corner from GetInitialPosition;
                        // OnEditorMouseMove later shifts selectionRectangle2 to the first
                        // rectangle's right edge. Canvas.SetLeft and SetTop throw
                        // ArgumentNullException for a null element, so Border and
                        // selectionRectangle2 must exist whenever resize is not -1.
                        Canvas.SetLeft(MIpointer.Border, MIpointer.GetInitialPosition('X'));
                        Canvas.SetLeft(MIpointer.selectionRectangle2, MIpointer.GetInitialPosition('X'));
                        
                        Canvas.SetTop(MIpointer.selectionRectangle, MIpointer.GetInitialPosition('Y'));
                        Canvas.SetTop(MIpointer.Border, MIpointer.GetInitialPosition('Y'));
                        Canvas.SetTop(MIpointer.selectionRectangle2, MIpointer.GetInitialPosition('Y'));

                        //adjust the box so it fits accordingly so there is no empty space
                        viewModel.CropViewModel.SetDimensions(GetSelectedRatio(), false);
                    }
                }
            }
            if (MIpointer != null)
            {
                // This can run right after the adjust branch when both flags are set. It places
                // only the first rectangle and leaves Border and selectionRectangle2 where they
                // are.
                if (MIpointer.MakeSelection)
                {
                    //put the real dimentions back in
                    Canvas.SetLeft(MIpointer.selectionRectangle, MIpointer.GetInitialPosition('X'));
                    Canvas.SetTop(MIpointer.selectionRectangle, MIpointer.GetInitialPosition('Y'));

                    //adjust the box so it fits accordingly so there is no empty space
                    viewModel.CropViewModel.SetDimensions(GetSelectedRatio(), false);
                }
            }
        }
        /// <summary>
        /// sets the cursor and the selected side for the given point over the selection rectangle (so the user can move or resize it)
        /// </summary>
        /// <param name="pos"></param>
        private void UpdateCursorForPoint(Point pos)
        {
            //get the current effect as a cropEffect object so you can manipulate it
            CropEffect MIpointer = null;
            if (ServiceManager.Resolve<IEffectsProviderService>().CurrentEffect as CropEffect != null)
            {
                MIpointer = (CropEffect)ServiceManager.Resolve<IEffectsProviderService>().CurrentEffect;
            }
            //if user isn't choosing to make a selection and it's gone through the preivous rounds and now user wants to drag the selection
            if (MIpointer != null)
            {
                // pos must be in FirstImage coordinates, the same space as the rectangle's canvas
                // left and top. The band from 10% to 90% along both axes is the move zone; for
                // example, left 100 and width 200 give X 120 to 280. Outside it, the nearer
                // vertical and horizontal edges pick a corner quadrant, and the two edge distances
                // within that quadrant pick the side to resize.
                if (MIpointer.selectionRectangle != null)
                {
                    //moving the box
                    if (pos.X >= Canvas.GetLeft(MIpointer.selectionRectangle) + MIpointer.selectionRectangle.Width * (1 - .9) && pos.X <= Canvas.GetLeft(MIpointer.selectionRectangle) + MIpointer.selectionRectangle.Width * .9
                        && pos.Y >= Canvas.GetTop(MIpointer.selectionRectangle) + MIpointer.selectionRectangle.Height * (1 - .9) && pos.Y <= Canvas.GetTop(MIpointer.selectionRectangle) + MIpointer.selectionRectangle.Height * .9)
                    {
                        //use the large cursor when the system cursor is big, the small one otherwise
                        if (SystemParameters.CursorWidth > 32)
                        {
                            this.Cursor = ((FrameworkElement)Resources["Move2"]).Cursor;
                        }
                        else
                        {
                            this.Cursor = ((FrameworkElement)Resources["Move1"]).Cursor;
                        }

                        cursorImage.Source = StereoCursorService.AllCursor;
                        MIpointer.selectedSide = SelectedSide.MIDDLE;          //move time
                        return;
                    }

                    //both top and bottom: moving on the x access
                    if (Math.Abs(pos.X - Canvas.GetLeft(MIpointer.selectionRectangle)) <= Math.Abs(pos.X - (Canvas.GetLeft(MIpointer.selectionRectangle) + MIpointer.selectionRectangle.Width)))
                    {
                        // Top-left quadrant: the horizontal distance to the left edge is compared
                        // with the vertical distance to the top, and the smaller one wins, with
                        // ties going to LEFT. For example, left 100, top 50 and a point at (105,
                        // 70) give 5 <= 20, so the side is LEFT.
                        if (Math.Abs(pos.Y - Canvas.GetTop(MIpointer.selectionRectangle)) <= Math.Abs(pos.Y - (Canvas.GetTop(MIpointer.selectionRectangle) + MIpointer.selectionRectangle.Height)))      //closer to top
                        {
                            if ((pos.X - Canvas.GetLeft(MIpointer.selectionRectangle)) <= (pos.Y - Canvas.GetTop(MIpointer.selectionRectangle)))                         //below the line
                            {
                                //use the large cursor when the system cursor is big, the small one otherwise
                                if (SystemParameters.CursorWidth > 32)
                                {
                                    this.Cursor = ((FrameworkElement)Resources["Left2"]).Cursor;
                                }
                                else
                                {
                                    this.Cursor = ((FrameworkElement)Resources["Left1"]).Cursor;
                                }
                                cursorImage.Source = StereoCursorService.WECursor;
                                MIpointer.selectedSide = SelectedSide.LEFT;
                            }
                            else                                                                                                                                        //above the line
                            {
                                //use the large cursor when the system cursor is big, the small one otherwise
                                if (SystemParameters.CursorWidth > 32)
                                {
                                    this.Cursor = ((FrameworkElement)Resources["Up2"]).Cursor;
                                }
                                else
                                {
                                    this.Cursor = ((FrameworkElement)Resources["Up1"]).Cursor;
                                }

                                //change the stereo cursor if the mouse isn't over the preset list
                                if (!PresetListBox.IsMouseOver)
                                {
                                    cursorImage.Source = StereoCursorService.NSCursor;
                                }
                                MIpointer.selectedSide = SelectedSide.UPPER;
                            }
                        }
                        else
                        {
                            // Bottom-left quadrant: the distance to the left edge is compared with
                            // the distance up from the bottom edge, with ties going to LEFT.
                            if ((pos.X - Canvas.GetLeft(MIpointer.selectionRectangle)) <= (Canvas.GetTop(MIpointer.selectionRectangle) + MIpointer.selectionRectangle.Height - pos.Y))                         //below the line
                            {
                                //use the large cursor when the system cursor is big, the small one otherwise
                                if (SystemParameters.CursorWidth > 32)
                                {
                                    this.Cursor = ((FrameworkElement)Resources["Left2"]).Cursor;
                                }
                                else
                                {
                                    this.Cursor = ((FrameworkElement)Resources["Left1"]).Cursor;
                                }
                                cursorImage.Source = StereoCursorService.WECursor;
                                MIpointer.selectedSide = SelectedSide.LEFT;
                            }
                            else                                                                                                                                        //above the line
                            {
                                //use the large cursor when the system cursor is big, the small one otherwise
                                if (SystemParameters.CursorWidth > 32)
                                {
                                    this.Cursor = ((FrameworkElement)Resources["Up2"]).Cursor;
                                }
                                else
                                {
                                    this.Cursor = ((FrameworkElement)Resources["Up1"]).Cursor;
                                }

                                //change the stereo cursor if the mouse isn't over the preset list
                                if (!PresetListBox.IsMouseOver)
                                {
                                    cursorImage.Source = StereoCursorService.NSCursor;
                                }
                                MIpointer.selectedSide = SelectedSide.LOWER;
                            }
                        }
                    }
                    else            //both top and bottom: moving on the y access
                    {
                        // A point exactly halfway between the left and right edges never reaches
                        // here, because the <= above sends it to the left-side branch.
                        if (Math.Abs(pos.Y - Canvas.GetTop(MIpointer.selectionRectangle)) <= Math.Abs(pos.Y - (Canvas.GetTop(MIpointer.selectionRectangle) + MIpointer.selectionRectangle.Height)))      //closer to top
                        {
                            // Top-right quadrant: the distance to the right edge is compared with
                            // the distance down from the top, with ties going to RIGHT.
                            if ((Canvas.GetLeft(MIpointer.selectionRectangle) + MIpointer.selectionRectangle.Width - pos.X) <= (pos.Y - Canvas.GetTop(MIpointer.selectionRectangle)))                         //below the line
                            {
                                //use the large cursor when the system cursor is big, the small one otherwise
                                if (SystemParameters.CursorWidth > 32)
                                {
                                    // The Left and Up cursor resources serve both ends of their
                                    // axis; only selectedSide tells left from right and top from
                                    // bottom.
                                    this.Cursor = ((FrameworkElement)Resources["Left2"]).Cursor;
                                }
                                else
                                {
                                    this.Cursor = ((FrameworkElement)Resources["Left1"]).Cursor;
                                }
                                cursorImage.Source = StereoCursorService.WECursor;
                                MIpointer.selectedSide = SelectedSide.RIGHT;
                            }
                            else                                                                                                                                                    //above the line
                            {
                                //use the large cursor when the system cursor is big, the small one otherwise
                                if (SystemParameters.CursorWidth > 32)
                                {
                                    this.Cursor = ((FrameworkElement)Resources["Up2"]).Cursor;
                                }
                                else
                                {
                                    this.Cursor = ((FrameworkElement)Resources["Up1"]).Cursor;
                                }

                                //change the stereo cursor if the mouse isn't over the preset list
                                if (!PresetListBox.IsMouseOver)
                                {
                                    cursorImage.Source = StereoCursorService.NSCursor;
                                }
                                MIpointer.selectedSide = SelectedSide.UPPER;
                            }
                        }
                        else
                        {
                            // This corner is written with signed differences. Inside the box, X
                            // minus right <= Y minus bottom means the point is at least as far
                            // from the right edge as from the bottom. So the nearer bottom edge
                            // picks LOWER and a tie also goes to LOWER, whereas the other three
                            // corners give ties to the left or right side.
                            if ((pos.X - (Canvas.GetLeft(MIpointer.selectionRectangle) + MIpointer.selectionRectangle.Width)) <= (pos.Y - (Canvas.GetTop(MIpointer.selectionRectangle) + MIpointer.selectionRectangle.Height)))                         //below the line
                            {
                                //use the large cursor when the system cursor is big, the small one otherwise
                                if (SystemParameters.CursorWidth > 32)
                                {
                                    this.Cursor = ((FrameworkElement)Resources["Up2"]).Cursor;
                                }
                                else
                                {
                                    this.Cursor = ((FrameworkElement)Resources["Up1"]).Cursor;
                                }

                                //change the stereo cursor if the mouse isn't over the preset list
                                if (!PresetListBox.IsMouseOver)
                                {
                                    cursorImage.Source = StereoCursorService.NSCursor;
                                }
                                MIpointer.selectedSide = SelectedSide.LOWER;
                            }
                            else                                                                                                                                        //above the line
                            {
                                //use the large cursor when the system cursor is big, the small one otherwise
                                if (SystemParameters.CursorWidth > 32)
                                {
                                    this.Cursor = ((FrameworkElement)Resources["Left2"]).Cursor;
                                }
                                else
                                {
                                    this.Cursor = ((FrameworkElement)Resources["Left1"]).Cursor;
                                }
                                cursorImage.Source = StereoCursorService.WECursor;
                                MIpointer.selectedSide = SelectedSide.RIGHT;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tells the crop effect to SetMove when the pointer leaves the ratio box; other effects
        /// are ignored.
        /// </summary>
        private void RatioBox_MouseLeave(object sender, MouseEventArgs e)
        {
            //get the current effect as a cropEffect object so you can manipulate it
            CropEffect MIpointer = null;
            if (ServiceManager.Resolve<IEffectsProviderService>().CurrentEffect as CropEffect != null)
            {
                MIpointer = (CropEffect)ServiceManager.Resolve<IEffectsProviderService>().CurrentEffect;
            }
            if (MIpointer != null)
            {
                MIpointer.SetMove();
            }
        }
    }
}
