using System;
using System.ComponentModel;
using MPO_Editor.Model.Editor.Effects.FilterEffects;
using MPO_Editor.Model.Editor.Settings;
using MPO_Editor.Services.Effects.EffectsProvider;
using MPO_Editor.Services.ServiceManager;

namespace MPO_Editor.ViewModels.Editor.Effects
{
    /// <summary>
    /// Base of the panels whose effect can be applied to one half or both. The effect is computed
    /// on a background worker, and its result is shown for the halves chosen last.
    /// </summary>
    public class ApplyOptionsEffectViewModel : EffectViewModel
    {
        protected ApplyOptions applyOptions;

        private readonly Action<ApplyOptions> _displayImageAction;
        private readonly IEffectsProviderService _effectsProviderService;
        private readonly BackgroundWorker _worker;

        /// <summary>
        /// Settings that came while the worker was busy. Only the newest are kept; they run once
        /// the worker has stopped.
        /// </summary>
        private IEffectSettings _waitingSettings;

        public ApplyOptionsEffectViewModel(Action<ApplyOptions> displayImageAction, Action resetEffectAction)
            : base(null, resetEffectAction)
        {
            _displayImageAction = displayImageAction;
            _effectsProviderService = ServiceManager.Resolve<IEffectsProviderService>();

            // The effects report progress unconditionally, which throws unless the worker allows it.
            _worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            _worker.DoWork += ComputeEffect;
            _worker.ProgressChanged += (sender, e) => _effectsProviderService.UpdateProgress(e.ProgressPercentage);
            _worker.RunWorkerCompleted += EffectComputed;
        }

        /// <summary>
        /// Stops the computation that is running, and drops settings still waiting for it.
        /// </summary>
        public void CancelImageProcessing()
        {
            _waitingSettings = null;
            _worker.CancelAsync();
        }

        /// <summary>
        /// Computes the current effect with the given settings, and shows the result.
        /// </summary>
        protected void ApplyEffect(IEffectSettings settings)
        {
            if (_worker.IsBusy)
            {
                _waitingSettings = settings;
                _worker.CancelAsync();
                return;
            }

            _worker.RunWorkerAsync(settings);
        }

        protected void DisplayImage(ApplyOptions options)
        {
            _displayImageAction(options);
        }

        private void ComputeEffect(object sender, DoWorkEventArgs e)
        {
            var worker = (BackgroundWorker)sender;
            _effectsProviderService.ApplyCurrentEffectOnBackground((IEffectSettings)e.Argument, worker);
            e.Cancel = worker.CancellationPending;
        }

        private void EffectComputed(object sender, RunWorkerCompletedEventArgs e)
        {
            if (_waitingSettings != null)
            {
                var settings = _waitingSettings;
                _waitingSettings = null;
                _worker.RunWorkerAsync(settings);
                return;
            }

            // A stopped or failed computation leaves the image as it was shown.
            if (!e.Cancelled && e.Error == null)
            {
                DisplayImage(applyOptions);
            }
        }
    }
}
