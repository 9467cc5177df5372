namespace MPO_Editor.ViewModels
{
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using MPO_Editor.Services.ServiceManager;
    using MPO_Editor.Services.Settings;
    using MPO_Editor.Services.StereoCursor;
    using System;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Represents a BaseViewModel to provide functionalities like CloseView, KeyPressedCommand, MouseMoveCommand, UseLargerCursor for views.
    /// </summary>
    public class BaseViewModel : ViewModelBase
    {
        /// <summary>
        /// The Function to Get CursorPosition
        /// </summary>
        private Func<MouseEventArgs, Point> getCursorPositionFunc;

        /// <summary>
        /// The Action to provide Mouse Move Information
        /// </summary>
        private Action<Point> mouseMoveAction;

        /// <summary>
        /// The ICommand to handle the User keyboard action
        /// </summary>
        private ICommand keyPressedCommand;

        /// <summary>
        /// The ICommand to close the current view
        /// </summary>
        private ICommand closeCommand;

        /// <summary>
        /// The event to close the view
        /// </summary>
        public event EventHandler CloseView;

        /// <summary>
        /// The ICommand to handle the user mouse move action
        /// </summary>
        private ICommand mouseMoveCommand;

        /// <summary>
        /// The reference to the <see cref="StereoCursorService"/>
        /// </summary>
        public readonly IStereoCursorService StereoCursorService = ServiceManager.Resolve<IStereoCursorService>();

        /// <summary>
        /// The showReference
        /// </summary>
        protected bool showReference = ServiceManager.Resolve<ISettingsService>().Settings.AdvancedSettings.ShowReference;

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseViewModel"/> class.
        /// </summary>
        public BaseViewModel()
        {
        }

        /// <summary>
        /// Gets a value indicating whether the CursorWidth is more than 32, in which case a larger cursor should be used.
        /// </summary>
        public bool UseLargerCursor
        {
            get
            {
                // Strictly greater than 32, so a width of 32 keeps the normal cursor and 48
                // switches to the larger one.
                return 32d < SystemParameters.CursorWidth;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the reference should be shown or not.
        /// </summary>
        public bool ShowReference
        {
            get
            {
                return showReference;
            }
        }

        /// <summary>
        /// Initializes the BaseViewModel
        /// </summary>
        /// <param name="getCursorPositionFunc">The Function to Get CursorPosition</param>
        /// <param name="mouseMoveAction">The Action to provide Mouse Move Information</param>
        public void InitBaseViewModel(Func<MouseEventArgs, Point> getCursorPositionFunc, Action<Point> mouseMoveAction)
        {
            // Call this before the MouseMoveCommand can run. Both delegates are used unguarded
            // there.
            this.getCursorPositionFunc = getCursorPositionFunc;
            this.mouseMoveAction = mouseMoveAction;

            // get the showReference Settings
            showReference = ServiceManager.Resolve<ISettingsService>().Settings.AdvancedSettings.ShowReference;
        }

        /// <summary>
        /// Gets a command to handle pressed events
        /// </summary>
        public ICommand KeyPressedCommand
        {
            get
            {
                if (keyPressedCommand == null)
                {
                    // Created once on first access, so every binding gets the same command
                    // instance.
                    keyPressedCommand = new RelayCommand<object>(CloseViewAction);
                }

                return keyPressedCommand;
            }
        }

        /// <summary>
        /// Gets a command to close the current view
        /// </summary>
        public ICommand CloseCommand
        {
            get
            {
                if (closeCommand == null)
                {
                    // Created once on first access. Executing it closes the view whatever key or
                    // state is current.
                    closeCommand = new RelayCommand(OnClosingView);
                }

                return closeCommand;
            }
        }

        /// <summary>
        /// Gets a command to handle mouse move events
        /// </summary>
        public ICommand MouseMoveCommand
        {
            get
            {
                if (mouseMoveCommand == null)
                {
                    // Created once on first access. The parameter must be MouseEventArgs for the
                    // relay to invoke the handler.
                    mouseMoveCommand = new RelayCommand<MouseEventArgs>(MouseMoveAction);
                }

                return mouseMoveCommand;
            }
        }

        /// <summary>
        /// Method to handle the OnCurrentViewClosing
        /// </summary>
        protected internal void OnClosingView()
        {
            // With no subscriber the close request has no effect.
            if (this.CloseView != null)
            {
                // The sender is always null, not this view model, so handlers must not rely on it.
                this.CloseView(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Manages the keyboard actions (keypressed) in the current view. 
        /// Escape button will be allowed to close the view.
        /// </summary>
        /// <param name="param">The object parameter</param>
        private void CloseViewAction(object param)
        {
            // Any parameter that is not KeyEventArgs, including null, is ignored, and only Escape
            // closes the view.
            if ((param as KeyEventArgs) != null)
            {
                KeyEventArgs args = param as KeyEventArgs;
                if (args.Key == Key.Escape)
                {
                    OnClosingView();
                }
            }
        }

        /// <summary>
        /// Manages the mouse move action. The action provided by the views in the constructors are invoked with Mouse Event
        /// </summary>
        /// <param name="param">The event args containing the mouse event data</param>
        private void MouseMoveAction(MouseEventArgs param)
        {
            // Both delegates come from InitBaseViewModel and are called without a null check, so a
            // mouse move before that call throws. The view's raw position goes through the stereo
            // cursor service first, and only the adjusted point reaches the view.
            Point currentStereoCursorPositionTl = this.StereoCursorService.ManageStereoCursor(this.getCursorPositionFunc(param));
            this.mouseMoveAction(currentStereoCursorPositionTl);
        }
    }
}
