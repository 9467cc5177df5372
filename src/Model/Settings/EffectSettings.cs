/*
 * Holds the effect-related user settings as bindable properties. Each setter stores a changed
 * value and raises PropertyChanged through BaseSettings, and does nothing when the value is the
 * same. The constructor given true loads the defaults; the parameterless one leaves every field at
 * false, zero or the zero EffectName value. Clone produces an independent copy of all eight
 * values, so it can be edited apart from the original.
 */
using MPO_Editor.Model.Editor.Effects;

namespace MPO_Editor.Model.Settings
{
    public class EffectSettings : BaseSettings
    {
        bool useBrightnessEqualizer;
        bool preventOverburn;
        bool performImageAlign;
        int alignAmount;
        bool showIndividualImages;

        bool performCloneParalaxEstimation;
        bool useFavoriteEffect;
        EffectName favoriteEffect;

        public EffectSettings() { }

        /// <summary>
        /// Unlike the AdvancedSettings constructor, the flag has no default value here, so callers
        /// must state whether defaults are wanted.
        /// </summary>
        public EffectSettings(bool shouldLoadDefaultSettings)
        {
            if (shouldLoadDefaultSettings)
                LoadDefaultSettings();
        }

        public bool UseBrightnesEqualizer
        {
            get { return useBrightnessEqualizer; }
            set
            {
                if (useBrightnessEqualizer != value)
                {
                    useBrightnessEqualizer = value;
                    OnPropertyChanged(nameof(UseBrightnesEqualizer));
                }
            }
        }

        public bool PreventOverburn
        {
            get { return preventOverburn; }
            set
            {
                if (preventOverburn != value)
                {
                    preventOverburn = value;
                    OnPropertyChanged(nameof(PreventOverburn));
                }
            }
        }

        public bool PerformImageAlign
        {
            get { return performImageAlign; }
            set
            {
                if (performImageAlign != value)
                {
                    performImageAlign = value;
                    OnPropertyChanged(nameof(PerformImageAlign));
                }
            }
        }

        /// <summary>
        /// Exposed as LoadIndividualImages but backed by the field showIndividualImages; bindings
        /// and Clone use the property name.
        /// </summary>
        public bool LoadIndividualImages
        {
            get { return showIndividualImages; }
            set
            {
                if (showIndividualImages != value)
                {
                    showIndividualImages = value;
                    OnPropertyChanged(nameof(LoadIndividualImages));
                }
            }
        }

        /// <summary>
        /// Accepts any int, including zero and negative values; nothing here limits the range.
        /// </summary>
        public int AlignAmount
        {
            get { return alignAmount; }
            set
            {
                if (alignAmount != value)
                {
                    alignAmount = value;
                    OnPropertyChanged(nameof(AlignAmount));
                }
            }
        }

        public bool PerformCloneParalaxEstimation
        {
            get { return performCloneParalaxEstimation; }
            set
            {
                if (performCloneParalaxEstimation != value)
                {
                    performCloneParalaxEstimation = value;
                    OnPropertyChanged(nameof(PerformCloneParalaxEstimation));
                }
            }
        }

        public bool UseFavoriteEffect
        {
            get { return useFavoriteEffect; }
            set
            {
                if (useFavoriteEffect != value)
                {
                    useFavoriteEffect = value;
                    OnPropertyChanged(nameof(UseFavoriteEffect));
                }
            }
        }

        public EffectName SelectedFavoriteEffect
        {
            get { return favoriteEffect; }
            set
            {
                if (favoriteEffect != value)
                {
                    favoriteEffect = value;
                    OnPropertyChanged(nameof(SelectedFavoriteEffect));
                }
            }
        }

        /// <summary>
        /// Sets preventOverburn through the field rather than the property, which skips the change
        /// check and the event. That makes no difference here, since no handler can exist yet
        /// during construction. AlignAmount starts at 100, and SmartCrop is preselected as the
        /// favourite effect while UseFavoriteEffect stays false.
        /// </summary>
        void LoadDefaultSettings()
        {
            UseBrightnesEqualizer = true;
            this.preventOverburn = true;
            this.PerformImageAlign = false;
            this.AlignAmount = 100;
            this.LoadIndividualImages = true;
            this.PerformCloneParalaxEstimation = true;
            this.UseFavoriteEffect = false;
            SelectedFavoriteEffect = EffectName.SmartCrop;
        }

        /// <summary>
        /// Copies through the setters after the parameterless constructor runs, so the clone starts
        /// without subscribers. The last two members read this instance's properties without
        /// writing this, which gives the same values as the explicit reads above them.
        /// </summary>
        public EffectSettings Clone()
        {
            return new EffectSettings()
            {
                UseBrightnesEqualizer= this.UseBrightnesEqualizer,
                PreventOverburn = this.PreventOverburn,
                PerformImageAlign = this.PerformImageAlign,
                AlignAmount = this.AlignAmount,
                LoadIndividualImages = this.LoadIndividualImages,
                PerformCloneParalaxEstimation = this.PerformCloneParalaxEstimation,
                UseFavoriteEffect = UseFavoriteEffect,
                SelectedFavoriteEffect = SelectedFavoriteEffect
            };
        }
    }
}
