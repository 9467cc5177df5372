using System;
using System.ComponentModel;
using MPO_Editor.Model.Editor.Effects;
using MPO_Editor.Model.Editor.History;
using MPO_Editor.Model.Editor.Settings;
using MPO_Editor.Model.StereoImages;
using MPO_Editor.Services.Effects.EffectsHistory;
using MPO_Editor.Services.ServiceManager;
using MPO_Editor.ViewModels.Editor;

namespace MPO_Editor.Services.Effects.EffectsProvider
{
    /// <summary>
    /// Drives the selected effect: renders or reuses its result as the pending effect in the
    /// history service, commits it on request, and raises progress events.
    /// </summary>
    public class EffectsProviderService : IEffectsProviderService, IService
    {
        #region Init

        private readonly IEffectsHistoryService _effectsHistoryManager;
        /// <summary>
        /// Gets or sets the view model, which is needed for the VM to properly subscribe to service events
        /// </summary>
        /// <value>The view model.</value>
        private EditorViewModel _editorViewModel;
        
        /// <summary>
        /// Currently selected effect.
        /// </summary>
        private IEffect _currentEffect;

        /// <summary>
        /// Initializes a new instance of the <see cref="EffectsProviderService"/> class.
        /// </summary>
        public EffectsProviderService()
        {
            // The history service is resolved once here and kept for the lifetime of this
            // instance, so every call works on the same history.
            _effectsHistoryManager = ServiceManager.ServiceManager.Resolve<IEffectsHistoryService>();
        }

        #endregion

        #region Accessors

        public int CurrentProgress
        {
            get { return 50; }
        }
        /// <summary>
        /// Gets or sets the view model, which is needed for the VM to properly subscribe to service events
        /// </summary>
        /// <value>The view model.</value>
        // ReSharper disable once MemberCanBePrivate.Global
        public EditorViewModel EditorViewModel
        {
            get { return _editorViewModel; }
            private set { _editorViewModel = value; }
        }

        /// <summary>
        /// Gets the current selected effect.
        /// </summary>
        /// <value>The current effect.</value>
        // ReSharper disable once MemberCanBePrivate.Global
        public IEffect CurrentEffect
        {
            get { return _currentEffect; }
            private set { _currentEffect = value; }
        }

        /// <summary>
        /// Initializes the VM. Stores the editor view model that uses this service.
        /// </summary>
        /// <param name="vm"></param>
        public void InitializeVM(EditorViewModel vm)
        {
            EditorViewModel = vm;
        }

        #endregion

        #region Effect manipulation

        /// <summary>
        /// Activates a chosen effect.
        /// </summary>
        /// <typeparam name="T">type of effect to activate</typeparam>
        public void ActivateEffect<T>() where T : IEffect, new()
        {
            // Activating a new effect first drops the pending result of the previous one. It also
            // drops every committed entry above the displayed one. RevertChangesToEffect(n) pops
            // entries n and up. Example: entries 0..3 with index 1 displayed gives n = 2, so 3 and
            // 2 are popped and 0 and 1 remain. With the latest entry displayed nothing is popped.
            if (_effectsHistoryManager.AppliedEffect != null)
            {
                _effectsHistoryManager.RevertChangesToEffect(_effectsHistoryManager.CurrentlyDisplayedEffectIndex + 1);
                _effectsHistoryManager.RevertCurrentEffect();
            }
            // The replaced effect ends as on DeactivateCurrentEffect, so its panel goes inactive.
            if (CurrentEffect != null)
                OnEffectDeactivated();
            // Listeners see the progress reset to 0 before the new effect exists.
            OnProgressUpdated(0);
            //create a new instance of the current effect
            CurrentEffect = new T();
        }

        /// <summary>
        /// Applies the current effect if the effect is a nonselection effect and runs on a background thread.
        /// Nonselection effects are effects that do not change the image as the user drags the cursor, but later on
        /// as user finishes setting up the effect.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <param name="workerInstance">The worker instance.</param>
        public void ApplyCurrentEffectOnBackground(IEffectSettings settings, BackgroundWorker workerInstance)
        {
            // Nothing is reported when there is no settings object or no active effect.
            if (settings == null || CurrentEffect == null) return;
            OnProgressUpdated(0);
            //first check and apply nonselection effect, if it is such
            var nonSelectionEffect = CurrentEffect as INonSelectionEffect;
            // Only non-selection effects are rendered here. Any other effect goes straight to
            // reporting 100.
            if (nonSelectionEffect != null)
            {
                if (_effectsHistoryManager.AppliedEffect != null)
                {
                    // When the same settings are already pending, the cached image is reused
                    // instead of running the effect again.
                    if (_effectsHistoryManager.AppliedEffect.EffectSettings.Equals(settings))
                    {
                        SaveEffectToCache(settings, _effectsHistoryManager.AppliedEffect.AlteredMpoImage, false);
                        return;
                    }
                }
                // The effect always starts from the top committed image, not the pending one, so
                // repeated previews do not stack on each other.
                var imgUnderRender = new RawStereoImage(_effectsHistoryManager.GetCurrentImage(), false);
                var alteredMpoImage = nonSelectionEffect.ApplyEffect(imgUnderRender, settings, workerInstance);
                // The result stays pending and is not added to the history until AddEffect is
                // called.
                SaveEffectToCache(settings, alteredMpoImage.GetStereoImage(), false);
            }
            OnProgressUpdated(100);
        }

        /// <summary>
        /// Applies the given effect on the image.
        /// </summary>
        /// <param name="effect">The effect.</param>
        /// <param name="editedImg">The edited img.</param>
        /// <param name="settings">The settings.</param>
        public void ApplyEffect(IEffect effect, StereoImage editedImg, IEffectSettings settings)
        {
            if (settings == null || editedImg == null || effect == null) return;
            // This uses the given effect's name, not CurrentEffect's. It commits at once and
            // replaces any pending result.
            _effectsHistoryManager.AppliedEffect = new AppliedEffect(editedImg, effect.EffectName, settings);
            _effectsHistoryManager.AddEffect();
        }

        /// <summary>
        /// Applies the currently selected effect on the main image displayed in the editor screen.
        /// If the effect is a nonselection one, we check whether the settings that are stored in the
        /// AppliedEffect are equal to the one given. If they are, there is no need to recalculate effect's modification,
        /// because the image is stored in the history. 
        /// </summary>
        /// <param name="settings">object that stores applied settings</param>
        /// <param name="saveToEffectsHistory">True if default method AddEffect should be invoked</param>
        public void ApplyCurrentEffect(IEffectSettings settings, bool saveToEffectsHistory = false)
        {
            if (settings == null || CurrentEffect == null) return;
            OnProgressUpdated(0);
            //first check and apply nonselection effect, if it is such
            if (CurrentEffect as INonSelectionEffect != null)
            {
                if (_effectsHistoryManager.AppliedEffect != null)
                {
                    if (_effectsHistoryManager.AppliedEffect.EffectSettings.Equals(settings))
                    {
                        SaveEffectToCache(settings, _effectsHistoryManager.AppliedEffect.AlteredMpoImage, saveToEffectsHistory);
                        return;
                    }
                }
                var imgUnderRender = new RawStereoImage(_effectsHistoryManager.GetCurrentImage(), false);
                var alteredMpoImage = ((INonSelectionEffect)CurrentEffect).ApplyEffect(imgUnderRender, settings, new BackgroundWorker { WorkerReportsProgress = true });
                SaveEffectToCache(settings, alteredMpoImage.GetStereoImage(), saveToEffectsHistory);
            }
            else
            {
                // Any effect that is neither non-selection nor ISelectionEffect throws
                // InvalidCastException here. The settings go by ref, so the effect may replace
                // them, and the replaced object is what gets stored.
                StereoImage altered = ((ISelectionEffect)CurrentEffect).ApplyEffect(_effectsHistoryManager.GetCurrentImage(), ref settings);
                SaveEffectToCache(settings, altered, saveToEffectsHistory);
            }
            OnProgressUpdated(100);
        }

        /// <summary>
        /// Adds given image to the history stack
        /// </summary>
        /// <param name="settings">effect's settings</param>
        /// <param name="img">image to add to the stack</param>
        /// <param name="saveToEffectsHistory">True if default method AddEffect should be invoked</param>
        public void AddCurrentEffect(IEffectSettings settings, StereoImage img, bool saveToEffectsHistory = false)
        {
            if (settings == null || CurrentEffect == null || img == null) return;
            SaveEffectToCache(settings, img, saveToEffectsHistory);
        }

        /// <summary>
        /// Replaces the pending effect and commits it only when saveToEffectsHistory is true. The
        /// history service freezes the image on assignment.
        /// </summary>
        private void SaveEffectToCache(IEffectSettings effectSettings, StereoImage alteredImage, bool saveToEffectsHistory = false)
        {
            // A null image leaves the previous pending effect in place.
            if (CurrentEffect == null || alteredImage == null) return;
            _effectsHistoryManager.AppliedEffect = new AppliedEffect(alteredImage, CurrentEffect.EffectName, effectSettings);
            if (saveToEffectsHistory)
            {
                _effectsHistoryManager.AddEffect();
            }
        }

        public void UpdateProgress(int value)
        {
            OnProgressUpdated(value);
        }

        /// <summary>
        /// Deactivates the current effect.
        /// </summary>
        public void DeactivateCurrentEffect()
        {
            //display image since last effect does not apply and discard the effect edition
            _effectsHistoryManager.AppliedEffect = null;
            // The event is raised after the pending result is cleared but before CurrentEffect is
            // nulled, so handlers can still read the effect being deactivated.
            OnEffectDeactivated();
            CurrentEffect = null;
        }

        /// <summary>
        /// Occurs when current effect is deactivated.
        /// </summary>
        public event EventHandler EffectDeactivated;

        /// <summary>
        /// Occurs when effect is deactivated.
        /// </summary>
        protected void OnEffectDeactivated()
        {
            if (EffectDeactivated != null)
            {
                EffectDeactivated(null, EventArgs.Empty);
            }
        }

        #endregion

        public event EventHandler ProgressUpdated;

        protected void OnProgressUpdated(int progress)
        {
            if (ProgressUpdated != null)
            {
                // Handlers run on whichever thread called the method, and the sender is always
                // null.
                ProgressUpdated(null, new ProgressUpdatedArgs(progress));
            }
        }
    }
}
