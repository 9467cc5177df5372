/*
 * Passes the view's cursor-position function and mouse-move callback straight to the base view
 * model's setup, adding no state of its own.
 */
using System;
using System.Windows;

namespace MPO_Editor.ViewModels.About
{
    public class AboutViewModel : BaseViewModel
    {
        public void InitAboutViewModel(Func<System.Windows.Input.MouseEventArgs, Point> getCursorPositionFunc, Action<Point> mouseMoveAction)
        {
            InitBaseViewModel(getCursorPositionFunc, mouseMoveAction);
        }    
    }
}
