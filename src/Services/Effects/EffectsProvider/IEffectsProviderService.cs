/*
 * Runs the editor's effects. An effect is activated by its type, applied either through a
 * background worker or directly, optionally added to the effects history, then deactivated, which
 * raises EffectDeactivated.
 */
using System;
using System.ComponentModel;
using MPO_Editor.Model.Editor.Effects;
using MPO_Editor.Model.Editor.Settings;
using MPO_Editor.Model.StereoImages;
using MPO_Editor.ViewModels.Editor;

namespace MPO_Editor.Services.Effects.EffectsProvider
{
    public interface IEffectsProviderService
    {
        EditorViewModel EditorViewModel { get; }

        IEffect CurrentEffect { get; }

        void InitializeVM(EditorViewModel vm);

        /// <summary>
        /// The new() constraint lets the service create the effect from its type alone.
        /// </summary>
        void ActivateEffect<T>() where T : IEffect, new();

        /// <summary>
        /// Takes the same kind of worker that INonSelectionEffect.ApplyEffect takes for progress
        /// reports.
        /// </summary>
        void ApplyCurrentEffectOnBackground(IEffectSettings settings, BackgroundWorker workerInstance);

        void ApplyEffect(IEffect effect, StereoImage editedImg, IEffectSettings settings);

        void ApplyCurrentEffect(IEffectSettings settings, bool saveToEffectsHistory = false);

        void AddCurrentEffect(IEffectSettings settings, StereoImage img, bool saveToEffectsHistory = false);

        void UpdateProgress(int value);

        void DeactivateCurrentEffect();

        event EventHandler EffectDeactivated;

        event EventHandler ProgressUpdated;
    }
}
