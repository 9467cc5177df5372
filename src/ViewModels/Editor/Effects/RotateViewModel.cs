/*
 * Drives the rotate tool. Starting it activates a RotateEffect, resets the tracked angle and runs
 * the init and grid-line callbacks. Applying an angle rounds it and skips repeats. For a new angle
 * it reverts the history's current effect, applies a new RotateSettings and redisplays the image.
 * _currentDegree is the state shared between starting and applying, and ChangeApplyOptions can
 * swap the apply options used by later rotations.
 */
using System;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using MPO_Editor.Model.Editor.Effects.FilterEffects;
using MPO_Editor.Model.Editor.Effects.SelectionEffects;
using MPO_Editor.Model.Editor.Settings.FilterEffects;
using MPO_Editor.Model.Editor.Settings.SelectionEffects;
using MPO_Editor.Services.Effects.EffectsHistory;
using MPO_Editor.Utils.UserControls;
using MPO_Editor.Services.Effects.EffectsProvider;
using MPO_Editor.Services.Notification;
using MPO_Editor.Services.ServiceManager;

namespace MPO_Editor.ViewModels.Editor.Effects
{
    public class RotateViewModel : ApplyOptionsEffectViewModel
    {
        /// <summary>
        /// Holds the last applied angle, rounded to one decimal, and is compared with each new
        /// value so repeats can be skipped.
        /// </summary>
        private double _currentDegree;
        private readonly Action _rotationChangedAction;
        private readonly Action _initRotateEffectAction;
        /// <summary>
        /// It is public so other code can invoke it, and it also runs every time the effect is
        /// initiated.
        /// </summary>
        public readonly Action UncheckHelperGridLinesAction;
        private ICommand _initiateRotateEffectCommand;
        private ICommand _rotationChangedCommand;
        private ICommand _applyRotateEffectCommand;

        public RotateViewModel(Action<ApplyOptions> displayImageAction, Action initRotateEffectAction
            , Action rotationChangedAction, Action resetRotationAction, Action uncheckHelperGridLinesAction)
            : base(displayImageAction, resetRotationAction)
        {
            _rotationChangedAction = rotationChangedAction;
            _initRotateEffectAction = initRotateEffectAction;
            UncheckHelperGridLinesAction = uncheckHelperGridLinesAction;

            _currentDegree = 0;
        }

        #region Public Properties
        /// <summary>
        /// Has an event-handler signature; the new option is used by every later ApplyRotateEffect,
        /// both for the rotation and for the redisplay.
        /// </summary>
        public void ChangeApplyOptions(object sender, ApplyOptionsEventArgs args)
        {
            applyOptions = args.Option;
        }

        public ICommand InitiateRotateEffectCommand
        {
            get
            {
                return _initiateRotateEffectCommand ??
                       (_initiateRotateEffectCommand = new RelayCommand(InitiateRotateEffect));
            }
        }

        public ICommand RotationChangedCommand
        {
            get { return _rotationChangedCommand ?? (_rotationChangedCommand = new RelayCommand(_rotationChangedAction)); }
        }

        public ICommand ApplyRotateEffectCommand
        {
            get { return _applyRotateEffectCommand ?? (_applyRotateEffectCommand = new RelayCommand<double>(ApplyRotateEffect)); }
        }
        #endregion

        #region Private methods
        private void InitiateRotateEffect()
        {
            ServiceManager.Resolve<IEffectsProviderService>().ActivateEffect<RotateEffect>();
            // Each opening starts from the unrotated image, so any angle applies again.
            _currentDegree = 0;
            IsEffectActive = true;
            _initRotateEffectAction();
            UncheckHelperGridLinesAction();
        }

        private void ApplyRotateEffect(double value)
        {
            // Example: 12.34 and 12.27 both round to 12.3. If 12.3 was the last angle applied, the
            // second call returns early and leaves the image untouched.
            double roundedValue = Math.Round(value, 1);

            if(Math.Abs(roundedValue - _currentDegree) < 0.001)
                return;

            _currentDegree = roundedValue;

            // The changed action runs before any image work, and only when the angle really
            // changed.
            _rotationChangedAction();

            try
            {
                // The angle passed on is the absolute slider value, not a difference from
                // _currentDegree, and the history's current effect is reverted before that angle
                // is applied.
                ServiceManager.Resolve<IEffectsHistoryService>().RevertCurrentEffect();
                ServiceManager.Resolve<IEffectsProviderService>().ApplyCurrentEffect(new RotateSettings(roundedValue, applyOptions), false);
            }
            catch (OutOfMemoryException)
            {
                // An out-of-memory failure during rotation is reported through the notification
                // service under the editor source instead of propagating.
                ServiceManager.Resolve<INotificationService>().ShowNotification(NotifierSource.EDITOR, "Za velka rozliseni a vysoke tvare nelze otacet in place. Zkuste to z MPO_Editoru nebo vypiste tvare");
            }
            catch (Exception)
            {
            }

            // The image is redisplayed whether or not the rotation succeeded, using the same apply
            // options as the rotation.
            DisplayImage(applyOptions);
        }
        #endregion
    }
}
