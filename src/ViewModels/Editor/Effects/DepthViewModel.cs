/*
 * Activating installs a DepthEffect in the effects provider and marks the panel active, with no
 * view action of its own. Slider moves run only the caller's depth action. The apply command
 * rounds the slider value to a whole depth change and applies it through the provider's
 * ApplyCurrentEffect, without the background worker the filter panels use. It then redraws through
 * the base display action. Commands are created on first read.
 */
using System;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using MPO_Editor.Model.Editor.Effects.SelectionEffects;
using MPO_Editor.Model.Editor.Settings.SelectionEffects;
using MPO_Editor.Services.Effects.EffectsProvider;
using MPO_Editor.Services.ServiceManager;

namespace MPO_Editor.ViewModels.Editor.Effects
{
    /// <summary>
    /// Depth panel, built the same way as the vertical parallax fix. It also aligns each image on
    /// loading. Slider moves only run the caller's action; the change reaches the effect service
    /// only through ApplyCommand.
    /// </summary>
    public class DepthViewModel : EffectViewModel
    {
        private readonly Action _depthChangedAction;
        private readonly IEffectsProviderService _effectsProviderService;
        private ICommand _initiateDepthCommand;
        private ICommand _depthChangedCommand;
        private ICommand _applyCommand;

        public DepthViewModel(Action depthChangedAction
            , Action displayImageAction, Action resetEffectAction) : base(displayImageAction, resetEffectAction)
        {
            _depthChangedAction = depthChangedAction;
            _effectsProviderService = ServiceManager.Resolve<IEffectsProviderService>();
        }

        #region Public Properties
        public ICommand InitiateDepthCommand
        {
            get
            {
                return _initiateDepthCommand ??
                       (_initiateDepthCommand = new RelayCommand(InitiateDepth));
            }
        }

        public ICommand DepthChangedCommand
        {
            get
            {
                return _depthChangedCommand ??
                       (_depthChangedCommand = new RelayCommand(_depthChangedAction));
            }
        }

        public ICommand ApplyCommand
        {
            get
            {
                return _applyCommand ?? (_applyCommand = new RelayCommand<double>(ApplyDepth));
            }
        }
        #endregion

        #region Private methods
        private void InitiateDepth()
        {
            _effectsProviderService.ActivateEffect<DepthEffect>();
            // Set after activation, because activating deactivates the previous effect, and that
            // event clears this flag on every subscribed panel.
            IsEffectActive = true;
        }

        private void ApplyDepth(double depthChange)
        {
            // Math.Round to zero digits sends halves to the even neighbour: 2.5 becomes 2, 3.5
            // becomes 4 and 2.6 becomes 3.
            _effectsProviderService.ApplyCurrentEffect(new DepthSettings((int)Math.Round(depthChange, 0)), false);
            DisplayImage();
        }
        #endregion
    }
}
