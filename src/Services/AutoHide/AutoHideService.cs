using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using MPO_Editor.Services.ServiceManager;
using MPO_Editor.Services.Settings;

namespace MPO_Editor.Services.AutoHide
{
    /// <summary>
    /// Hides the registered panels when the mouse has not moved for
    /// EnviromentSettings.AutoHideDuration seconds while AutoHideEnabled is on, and shows them
    /// again when the views report a move (Show). The views report every move, so each Show
    /// restarts the wait.
    /// </summary>
    public class AutoHideService : IAutoHideService, IService
    {
        private readonly List<GridPair> _pairs = new List<GridPair>();

        /// <summary>
        /// Each Hide handler with the view that was registered last when it was added: the views
        /// register their pair and subscribe right after, so UnRegister can drop that view's
        /// handlers.
        /// </summary>
        private readonly List<KeyValuePair<ViewType?, EventHandler>> _hideHandlers = new List<KeyValuePair<ViewType?, EventHandler>>();

        private readonly DispatcherTimer _timer;

        private ViewType? _lastRegistered;

        private bool _hidden;

        public AutoHideService()
        {
            _timer = new DispatcherTimer(DispatcherPriority.Normal, Application.Current.Dispatcher);
            _timer.Tick += (sender, args) =>
            {
                _timer.Stop();
                if (ServiceManager.ServiceManager.Resolve<ISettingsService>().Settings.EnviromentSettings.AutoHideEnabled)
                {
                    // The handlers run first, while the panels are still up: they store the mouse
                    // position and hide the cursors.
                    foreach (var handler in _hideHandlers.Select(h => h.Value).ToList())
                        handler(this, EventArgs.Empty);
                    RequestGridHide();
                }
            };
        }

        public event EventHandler Hide
        {
            add { _hideHandlers.Add(new KeyValuePair<ViewType?, EventHandler>(_lastRegistered, value)); }
            remove
            {
                var index = _hideHandlers.FindLastIndex(h => h.Value == value);
                if (index >= 0)
                    _hideHandlers.RemoveAt(index);
            }
        }

        /// <summary>
        /// Set by the views to where the mouse was when the panels were hidden.
        /// </summary>
        public Point? PreviousMousePosition { get; set; }

        /// <summary>
        /// One-shot request to the editor to draw its cursor again; the editor clears it.
        /// </summary>
        public bool ForceCursorRedraw { get; set; }

        /// <summary>
        /// A view registered again (a new window of the same kind) replaces the old pair and its
        /// handlers.
        /// </summary>
        public void Register(GridPair pair)
        {
            UnRegister(pair.Type);
            _pairs.Add(pair);
            _lastRegistered = pair.Type;
            RestartTimer();
        }

        public void UnRegister(ViewType type)
        {
            _pairs.RemoveAll(p => p.Type == type);
            _hideHandlers.RemoveAll(h => h.Key == type);
            if (_lastRegistered == type)
                _lastRegistered = null;
            if (_pairs.Count == 0)
            {
                _timer.Stop();
                _hidden = false;
            }
        }

        /// <summary>
        /// Called on every mouse move. Returns true when the panels were hidden and are shown
        /// again; a point equal to PreviousMousePosition is no move (WPF reports one when the
        /// panels vanish under a resting mouse).
        /// </summary>
        public bool Show(Point position)
        {
            if (_hidden && PreviousMousePosition.HasValue && PreviousMousePosition.Value == position)
                return false;

            RestartTimer();
            if (!_hidden)
                return false;

            _hidden = false;
            foreach (var pair in _pairs)
                SetVisibility(pair, Visibility.Visible);
            return true;
        }

        public void RequestGridHide()
        {
            _timer.Stop();
            _hidden = true;
            foreach (var pair in _pairs)
                SetVisibility(pair, Visibility.Hidden);
        }

        private void RestartTimer()
        {
            _timer.Stop();
            if (_pairs.Count == 0)
                return;

            _timer.Interval = TimeSpan.FromSeconds(
                ServiceManager.ServiceManager.Resolve<ISettingsService>().Settings.EnviromentSettings.AutoHideDuration);
            _timer.Start();
        }

        private static void SetVisibility(GridPair pair, Visibility visibility)
        {
            pair.First.Visibility = visibility;
            pair.Second.Visibility = visibility;
        }
    }
}
