/*
 * Holds the environment group of user settings: parallax amounts, histogram and auto-hide options,
 * message and slideshow timings, and viewer navigation flags. Each setter raises PropertyChanged
 * through BaseSettings only when the value changes, and the three duration setters also drop any
 * value that is not positive. LoadDeaultSettings, run only by the constructor given true, supplies
 * the starting values; the parameterless constructor leaves the booleans false and the integers
 * zero. Clone copies all fourteen values into a new instance without carrying over any handlers.
 */
using System.Windows.Threading;

namespace MPO_Editor.Model.Settings
{
    public class EnviromentSettings : BaseSettings
    {
        int paralax;
        int cursorParalax;
        bool showhistogram;
        bool preferColorHistogram;
        bool autoHideEnabled;
        bool autoHideEffects;
        int autoHideDuration;
        int messageVisibilityDuration;
        bool animateMessages;
        bool smartViewerHideActive;
        bool smartEditorHideActive;
        int slideShowDuration;
        bool animateTransitionsInViewer;
        bool enableBoundlessNavigation;

        /// <summary>
        /// Leaves AutoHideDuration, MessageVisibilityDuration and SlideShowDuration at 0, a value
        /// their setters would refuse. They stay 0 until a positive value is assigned.
        /// </summary>
        public EnviromentSettings() { }

        public EnviromentSettings(bool shouldLoadDefaultSettings)
        {
            if (shouldLoadDefaultSettings)
                LoadDeaultSettings();
        }

        /// <summary>
        /// No bounds are checked, so any int, negative ones included, is stored and reported.
        /// </summary>
        public int Paralax
        {
            get { return paralax; }
            set
            {
                if (paralax != value)
                {
                    paralax = value;
                    OnPropertyChanged(nameof(Paralax));
                }
            }
        }

        public int CursorParalax
        {
            get { return cursorParalax; }
            set
            {
                if (cursorParalax != value)
                {
                    cursorParalax = value;
                    OnPropertyChanged(nameof(CursorParalax));
                }
            }
        }

        public bool ShowHistogram
        {
            get { return showhistogram; }
            set
            {
                if (showhistogram != value)
                {
                    showhistogram = value;
                    OnPropertyChanged(nameof(ShowHistogram));
                }
            }
        }

        public bool PreferColorHistogram
        {
            get { return preferColorHistogram; }
            set
            {
                if (preferColorHistogram != value)
                {
                    preferColorHistogram = value;
                    OnPropertyChanged(nameof(PreferColorHistogram));
                }
            }
        }

        /// <summary>
        /// Independent of AutoHideEffectGroups: neither setter changes the other, and both default
        /// to true.
        /// </summary>
        public bool AutoHideEnabled
        {
            get { return autoHideEnabled; }
            set
            {
                if (autoHideEnabled != value)
                {
                    autoHideEnabled = value;
                    OnPropertyChanged(nameof(AutoHideEnabled));
                }
            }
        }

        public bool AutoHideEffectGroups
        {
            get { return autoHideEffects; }
            set
            {
                if (autoHideEffects != value)
                {
                    autoHideEffects = value;
                    OnPropertyChanged(nameof(AutoHideEffectGroups));
                }
            }
        }

        /// <summary>
        /// Zero and negative values are ignored, with no error and no event. With a current value
        /// of 3, setting 0 or -2 leaves 3 in place and raises nothing, while setting 5 stores 5 and
        /// notifies.
        /// </summary>
        public int AutoHideDuration
        {
            get { return autoHideDuration; }
            set
            {
                if (value > 0 )
                {
                    if (autoHideDuration != value)
                    {
                        autoHideDuration = value;
                        OnPropertyChanged(nameof(AutoHideDuration));
                    }
                }
            }
        }

        public bool AnimateMessages
        {
            get { return animateMessages; }
            set
            {
                if (animateMessages != value)
                {
                    animateMessages = value;
                    OnPropertyChanged(nameof(AnimateMessages));
                }
            }
        }

        /// <summary>
        /// SmartViewerHideActive and SmartEditorHideActive are separate flags; the defaults turn on
        /// only the viewer one.
        /// </summary>
        public bool SmartViewerHideActive
        {
            get { return smartViewerHideActive; }
            set
            {
                if (smartViewerHideActive != value)
                {
                    smartViewerHideActive = value;
                    OnPropertyChanged(nameof(SmartViewerHideActive));
                }
            }
        }

        public bool SmartEditorHideActive
        {
            get { return smartEditorHideActive; }
            set
            {
                if (smartEditorHideActive != value)
                {
                    smartEditorHideActive = value;
                    OnPropertyChanged(nameof(SmartEditorHideActive));
                }
            }
        }

        /// <summary>
        /// Follows the same rule as AutoHideDuration: only positive values are stored, and all
        /// others are dropped without notice.
        /// </summary>
        public int MessageVisibilityDuration
        {
            get { return messageVisibilityDuration; }
            set
            {
                if (value > 0)
                {
                    if (messageVisibilityDuration != value)
                    {
                        messageVisibilityDuration = value;
                        OnPropertyChanged(nameof(MessageVisibilityDuration));
                    }
                }
            }
        }

        /// <summary>
        /// Only a positive value replaces the current one; for example, the default 4 survives an
        /// attempt to set 0.
        /// </summary>
        public int SlideShowDuration
        {
            get { return slideShowDuration; }
            set
            {
                if (value > 0)
                {
                    if (slideShowDuration != value)
                    {
                        slideShowDuration = value;
                        OnPropertyChanged(nameof(SlideShowDuration));
                    }
                }
            }
        }

        public bool AnimateTransitionsInViewer
        {
            get { return animateTransitionsInViewer; }
            set
            {
                if (animateTransitionsInViewer != value)
                {
                    animateTransitionsInViewer = value;
                    OnPropertyChanged(nameof(AnimateTransitionsInViewer));
                }
            }
        }

        public bool EnableBoundlessNavigation
        {
            get { return enableBoundlessNavigation; }
            set
            {
                if (enableBoundlessNavigation != value)
                {
                    enableBoundlessNavigation = value;
                    OnPropertyChanged(nameof(EnableBoundlessNavigation));
                }
            }
        }


        /// <summary>
        /// Goes through the setters, so the positive-value rule applies to the three durations; the
        /// given 3, 3 and 4 are all positive and are stored. Paralax starts at 20 and CursorParalax
        /// at 14. The histogram starts hidden but with colour preferred, and auto-hide is on both
        /// in general and for effect groups.
        /// </summary>
        void LoadDeaultSettings()
        {
            Paralax = 20;
            CursorParalax = 14;
            ShowHistogram = false;
            PreferColorHistogram = true;
            AutoHideEnabled = true;
            AutoHideEffectGroups = true;
            AnimateMessages = false;
            SmartViewerHideActive = true;
            SmartEditorHideActive = false;
            AutoHideDuration = 3;
            MessageVisibilityDuration = 3;
            SlideShowDuration = 4;
            AnimateTransitionsInViewer = true;
            EnableBoundlessNavigation = true;
        }


        /// <summary>
        /// Each value goes through its setter on a fresh instance. If the source still holds 0 in a
        /// duration, the setter rejects it, but the clone's field is already 0, so the copy still
        /// matches. A positive source value is stored as is.
        /// </summary>
        public EnviromentSettings Clone()
        {
            return new EnviromentSettings()
            {
                Paralax = this.Paralax,
                CursorParalax = this.CursorParalax,
                ShowHistogram = this.ShowHistogram,
                PreferColorHistogram = this.PreferColorHistogram,
                AutoHideEnabled = this.AutoHideEnabled,
                AutoHideEffectGroups = this.AutoHideEffectGroups,
                AutoHideDuration = this.AutoHideDuration,
                MessageVisibilityDuration = this.MessageVisibilityDuration,
                AnimateMessages = this.AnimateMessages,
                SmartViewerHideActive = this.SmartViewerHideActive,
                SmartEditorHideActive = this.SmartEditorHideActive,
                SlideShowDuration = this.SlideShowDuration,
                AnimateTransitionsInViewer = this.AnimateTransitionsInViewer,
                EnableBoundlessNavigation = this.EnableBoundlessNavigation
            };
        }
    }
}
