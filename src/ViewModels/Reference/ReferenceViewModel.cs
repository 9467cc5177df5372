/*
 * Provides a view model with no state of its own; construction sets nothing up, and a separate
 * initialization call later hands mouse-handling delegates to the base class.
 */
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Windows.Input;
using MPO_Editor.Views.Reference;
using GalaSoft.MvvmLight.Command;

namespace MPO_Editor.ViewModels.Reference
{
    public class ReferenceViewModel : BaseViewModel
    {
        public ReferenceViewModel()
        { }

        public void InitReferenceViewModel(
            Func<MouseEventArgs, Point> getCursorPositionFunc, Action<Point> mouseMoveAction)
        {
            // Both delegates are passed to the base class unchanged.
            InitBaseViewModel(getCursorPositionFunc, mouseMoveAction);
        }

    }
}
