/*
 * Keeps one pair of Notifier controls for each NotifierSource and places them at the bottom of a
 * page grid, so a message appears in both halves. The constructor builds every pair up front,
 * InitNotifiers moves a pair into new canvases on the given grid, and the Show methods drive both
 * controls together. Show before InitNotifiers updates controls that are not attached to any page.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Command;
using MPO_Editor.Services.Paralax;
using MPO_Editor.Services.ServiceManager;
using MPO_Editor.Utils.UserControls;



namespace MPO_Editor.Services.Notification
{
    public class NotificationService : INotificationService, IService {
        /// <summary>
        /// Holds an entry for every NotifierSource value, so indexing by any defined source finds a
        /// pair.
        /// </summary>
        private Dictionary<NotifierSource, NotifierTuple> _notifierCollection;
        private const int CONST_Paralax = 75;

        public NotificationService() {

            ConstructService();
        }

        private void ConstructService() {
            _notifierCollection = new Dictionary<NotifierSource, NotifierTuple>();
            foreach (NotifierSource source in Enum.GetValues(typeof(NotifierSource))) {
                _notifierCollection.Add(source, new NotifierTuple());
               
            }


        }

        /// <summary>
        /// Can be called again for the same source on another page; the notifiers are moved, not
        /// copied, because a WPF element has only one parent.
        /// </summary>
        public void InitNotifiers(NotifierSource source, ref Grid pageGrid, int zIndex = 3) {
            Grid gridNotificationContainer = new Grid {
                VerticalAlignment = VerticalAlignment.Bottom,
            };
            gridNotificationContainer.ColumnDefinitions.Add(new ColumnDefinition());
            gridNotificationContainer.ColumnDefinitions.Add(new ColumnDefinition());

            Canvas notifierFrameLeft = new Canvas {
                Height = 50,
                VerticalAlignment = VerticalAlignment.Bottom,
                HorizontalAlignment = HorizontalAlignment.Stretch
            };

            // An element that still has a parent cannot be added elsewhere, so it is detached
            // first; the cast matches the canvases this method creates.
            if (_notifierCollection[source].LeftNotifier.Parent != null)
                ((Canvas)_notifierCollection[source].LeftNotifier.Parent).Children.Remove(_notifierCollection[source].LeftNotifier);

            notifierFrameLeft.Children.Add(_notifierCollection[source].LeftNotifier);
            Canvas.SetLeft(_notifierCollection[source].LeftNotifier, CONST_Paralax);

            Canvas notifierFrameRight = new Canvas {
                Height = 50,
                VerticalAlignment = VerticalAlignment.Bottom,
                HorizontalAlignment = HorizontalAlignment.Stretch
            };

            if(_notifierCollection[source].RightNotifier.Parent !=null)
                ((Canvas)_notifierCollection[source].RightNotifier.Parent).Children.Remove(_notifierCollection[source].RightNotifier);

            notifierFrameRight.Children.Add(_notifierCollection[source].RightNotifier);
            // The paralax is read once here; with a value of 20 the right notifier sits at 95 and
            // does not follow later paralax changes.
            Canvas.SetLeft(_notifierCollection[source].RightNotifier, CONST_Paralax + ServiceManager.ServiceManager.Resolve<IParalaxService>().CurrentParalax);

            gridNotificationContainer.Children.Add(notifierFrameLeft);
            gridNotificationContainer.Children.Add(notifierFrameRight);

            Grid.SetColumn(notifierFrameLeft, 0);
            Grid.SetColumn(notifierFrameRight, 1);

            // The container spans columns 0 and 1 of pageGrid and draws above siblings with a
            // lower z-index, 3 by default.
            pageGrid.Children.Add(gridNotificationContainer);

            Grid.SetColumn(gridNotificationContainer, 0);
            Grid.SetColumnSpan(gridNotificationContainer, 2);

            Panel.SetZIndex(gridNotificationContainer, zIndex);
        }


        public void ShowNotification(NotifierSource source, string notification) {
            _notifierCollection[source].LeftNotifier.Show(notification, "", false);
            _notifierCollection[source].RightNotifier.Show(notification, "", false);
        }

        /// <summary>
        /// Each notifier gets its own RelayCommand over the same action, so either button runs it;
        /// a later call replaces both commands.
        /// </summary>
        public void ShowNotificationWithAction(NotifierSource source, string notification, Action action, string btnContent = "check &gt;") {
            _notifierCollection[source].LeftNotifier.Show(notification, btnContent, true);
            _notifierCollection[source].LeftNotifier.ActionButton.Command = new RelayCommand(action);
            _notifierCollection[source].RightNotifier.Show(notification, btnContent, true);
            _notifierCollection[source].RightNotifier.ActionButton.Command = new RelayCommand(action);
        }



    }


    /// <summary>
    /// Left and right Notifier for one source, created once and reused across pages.
    /// </summary>
    public class NotifierTuple {

        public readonly Notifier LeftNotifier;
        public readonly Notifier RightNotifier;

        public NotifierTuple() {
            LeftNotifier = new Notifier();
            RightNotifier = new Notifier();

        }


    }
}
