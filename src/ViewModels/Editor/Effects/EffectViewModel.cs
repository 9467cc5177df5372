using System;
using MPO_Editor.Services.Effects.EffectsProvider;
using MPO_Editor.Services.ServiceManager;

namespace MPO_Editor.ViewModels.Editor.Effects
{
    /// <summary>
    /// Base of the effect panels. It tells the editor when its effect becomes active or inactive,
    /// redraws the image and resets the panel through the view's actions.
    /// </summary>
    public class EffectViewModel : BaseViewModel
    {
        private readonly Action _displayImageAction;
        private readonly Action _resetEffectAction;
        private bool _isEffectActive;

        /// <summary>
        /// The reset action may be null; resetting then does nothing.
        /// </summary>
        public EffectViewModel(Action displayImageAction, Action resetEffectAction)
        {
            _displayImageAction = displayImageAction;
            _resetEffectAction = resetEffectAction;

            // Applying, undoing or starting another effect deactivates it in the provider, which
            // ends it here too.
            ServiceManager.Resolve<IEffectsProviderService>().EffectDeactivated += OnEffectDeactivated;
        }

        /// <summary>
        /// Raised once each time IsEffectActive changes. The editor toggles its own flag on it.
        /// </summary>
        public event EventHandler EffectActiveChanged;

        public bool IsEffectActive
        {
            get { return _isEffectActive; }
            set
            {
                if (_isEffectActive != value)
                {
                    _isEffectActive = value;
                    // The editor window shows the effect's panel while this is true.
                    RaisePropertyChanged(() => IsEffectActive);
                    EffectActiveChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public void ResetEffect()
        {
            _resetEffectAction?.Invoke();
        }

        protected void DisplayImage()
        {
            _displayImageAction();
        }

        private void OnEffectDeactivated(object sender, EventArgs e)
        {
            IsEffectActive = false;
        }
    }
}
