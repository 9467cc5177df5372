/*
 * Applies a vertical parallax offset. The initiate command activates a VerticalParalaxFixEffect
 * and flags it active. Each applied offset is rounded to a whole number and passed to the
 * provider's ApplyCurrentEffect before the image is redisplayed. Change notifications go to a
 * caller action.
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
    public class VerticalParalaxFixViewModel : EffectViewModel
    {
        /// <summary>
        /// Holds the constructor's hfixChangedAction, which runs as the body of
        /// VerticalParalaxChangedCommand.
        /// </summary>
        private readonly Action _increaseUpperImageOffset;
        private readonly IEffectsProviderService _effectsProviderService;
        private ICommand _initiateVerticalParalaxFixCommand;
        private ICommand _verticalParalaxChangedCommand;
        private ICommand _applyCommand;

        public VerticalParalaxFixViewModel(Action hfixChangedAction
            , Action displayImageAction, Action resetEffectAction) : base(displayImageAction, resetEffectAction)
        {
            _increaseUpperImageOffset = hfixChangedAction;
            // Resolved once here and shared by initiation and application.
            _effectsProviderService = ServiceManager.Resolve<IEffectsProviderService>();
        }

        #region Public Properties
        public ICommand InitiateVerticalParalaxFixCommand
        {
            get
            {
                return _initiateVerticalParalaxFixCommand ??
                       (_initiateVerticalParalaxFixCommand = new RelayCommand(InitiateVerticalParalaxFix));
            }
        }

        public ICommand VerticalParalaxChangedCommand
        {
            get
            {
                return _verticalParalaxChangedCommand ??
                       (_verticalParalaxChangedCommand = new RelayCommand(_increaseUpperImageOffset));
            }
        }

        public ICommand ApplyCommand
        {
            get
            {
                return _applyCommand ?? (_applyCommand = new RelayCommand<double>(ApplyVerticalParalaxFix));
            }
        }
        #endregion

        #region Private methods
        private void InitiateVerticalParalaxFix()
        {
            // Unlike the other tools here, no init callback runs after activation.
            _effectsProviderService.ActivateEffect<VerticalParalaxFixEffect>();
            IsEffectActive = true;
        }

        private void ApplyVerticalParalaxFix(double offset)
        {
            // Math.Round uses banker's rounding by default, so 2.5 becomes 2, 3.5 becomes 4 and
            // -1.6 becomes -2. Each call applies directly, with no repeat check and no revert.
            _effectsProviderService.ApplyCurrentEffect(new VerticalParalaxFixSettings((int)Math.Round(offset, 0)), false);
            DisplayImage();
        }
        #endregion
    }
}
