/*
 * Holds the advanced-options group of user settings as bindable properties. Each setter stores a
 * new value and reports it through OnPropertyChanged from BaseSettings, and does neither when the
 * value is unchanged. Default values come from LoadDefaultSettings, which only the constructor
 * given true calls. The parameterless constructor leaves every field at its language default:
 * false for the booleans and the zero value for the two enums. Clone builds a separate instance
 * holding the same ten values, so a copy can be edited and then kept or dropped without touching
 * the original or its subscribers.
 */
using MPO_Editor.ViewModels.Editor;

namespace MPO_Editor.Model.Settings
{
    public class AdvancedSettings : BaseSettings
    {
        bool performBackup;
        bool performAnalysis;
        bool confirmDeletion;
        bool enableAutosave;
        StereoImagetype imageType;
        ThumbnailSize thumbnailSize;
        bool maximizeImages;
        bool fix4KResolution;

        bool showReference;
        bool useOpenCV;

        /// <summary>
        /// Leaves all fields at their language defaults. Clone uses this overload, because a call
        /// with no arguments prefers the constructor that needs no optional parameter filled in.
        /// </summary>
        public AdvancedSettings() { }

        /// <summary>
        /// Passing true fills in the defaults. The events raised while doing so reach nobody,
        /// because no handler can be attached before the constructor returns.
        /// </summary>
        public AdvancedSettings(bool shouldLoadDefaultSettings = false)
        {
            if (shouldLoadDefaultSettings)
                LoadDefaultSettings();
        }

        public bool PerformBackup
        {
            get { return performBackup; }
            set
            {
                // The equality check keeps a repeated assignment, such as a binding writing back
                // the same value, from raising a second PropertyChanged.
                if (performBackup != value)
                {
                    performBackup = value;
                    OnPropertyChanged(nameof(PerformBackup));
                }
            }
        }

        public bool PerformAnalysis
        {
            get { return performAnalysis; }
            set
            {
                if (performAnalysis != value)
                {
                    performAnalysis = value;
                    OnPropertyChanged(nameof(PerformAnalysis));
                }
            }
        }

        public bool ConfirmDeletion
        {
            get { return confirmDeletion; }
            set
            {
                if (confirmDeletion != value)
                {
                    confirmDeletion = value;
                    OnPropertyChanged(nameof(ConfirmDeletion));
                }
            }
        }

        public bool EnableAutosave
        {
            get { return enableAutosave; }
            set
            {
                if (enableAutosave != value)
                {
                    enableAutosave = value;
                    OnPropertyChanged(nameof(EnableAutosave));
                }
            }
        }

        public StereoImagetype SelectedImageType
        {
            get { return imageType; }
            set
            {
                if (imageType != value)
                {
                    imageType = value;
                    OnPropertyChanged(nameof(SelectedImageType));
                }
            }
        }

        public ThumbnailSize ThumbnailSize
        {
            get { return thumbnailSize; }
            set
            {
                if (thumbnailSize != value)
                {
                    thumbnailSize = value;
                    OnPropertyChanged(nameof(ThumbnailSize));
                }
            }
        }

        public bool MaximizeImages
        {
            get { return maximizeImages; }
            set
            {
                if (maximizeImages != value)
                {
                    maximizeImages = value;
                    OnPropertyChanged(nameof(MaximizeImages));
                }
            }
        }

        public bool Fix4KResolution
        {
            get { return fix4KResolution; }
            set
            {
                if (fix4KResolution != value)
                {
                    fix4KResolution = value;
                    OnPropertyChanged(nameof(Fix4KResolution));
                }
            }
        }

        public bool ShowReference
        {
            get { return showReference; }
            set
            {
                if (showReference != value)
                {
                    showReference = value;
                    OnPropertyChanged(nameof(ShowReference));
                }
            }
        }

        public bool UseOpenCV
        {
            get { return useOpenCV; }
            set
            {
                if (useOpenCV != value)
                {
                    useOpenCV = value;
                    OnPropertyChanged(nameof(UseOpenCV));
                }
            }
        }

        /// <summary>
        /// Writes through the properties rather than the fields, so each value passes the same
        /// change check. On a fresh instance only values that differ from the language default are
        /// actually stored and announced: PerformBackup true is, PerformAnalysis false is not.
        /// </summary>
        void LoadDefaultSettings()
        {
            PerformBackup = true;
            PerformAnalysis = false;
            ConfirmDeletion = true;
            EnableAutosave = false;
            SelectedImageType = StereoImagetype.MultiplePictureObject;
            ThumbnailSize = ThumbnailSize.MEDIUM;
            this.MaximizeImages = false;
            Fix4KResolution = false;
            ShowReference = true;
            this.UseOpenCV = false;
        }


        /// <summary>
        /// Copies value by value through an object initializer: the parameterless constructor runs
        /// first, then each setter. All ten members are booleans or enums, so the copy shares no
        /// state with this instance, and handlers attached here are not carried over.
        /// </summary>
        public AdvancedSettings Clone()
        {
            return new AdvancedSettings()
            {
                PerformBackup = this.PerformBackup,
                PerformAnalysis = this.PerformAnalysis,
                ConfirmDeletion = this.ConfirmDeletion,
                EnableAutosave = this.EnableAutosave,
                SelectedImageType = this.SelectedImageType,
                ThumbnailSize = this.ThumbnailSize,
                MaximizeImages = this.MaximizeImages,
                Fix4KResolution= this.Fix4KResolution,
                ShowReference = this.ShowReference,
                UseOpenCV = this.UseOpenCV
            };
        }
    }
}
