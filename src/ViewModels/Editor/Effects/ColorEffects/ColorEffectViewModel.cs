namespace MPO_Editor.ViewModels.Editor.Effects.ColorEffects
{
    using Model;
    using Model.Editor.Effects.FilterEffects;
    using Utils.UserControls;
    using System;

    /// <summary>Generic view model for color effect logic.</summary>
    public class ColorEffectViewModel : ApplyOptionsEffectViewModel
    {
        /// <summary>Constructor to initializes the color effect logic.</summary>
        /// <param name="displayImageAction">Function to apply an effect and display the image.</param>
        /// <param name="resetEffectAction">Function to reset the effect.</param>
        public ColorEffectViewModel(Action<ApplyOptions> displayImageAction, Action resetEffectAction)
            : base(displayImageAction, resetEffectAction)
        {
        }

        /// <summary>Changes the apply effect to other image or both when the effect is applied.</summary>
        /// <param name="sender">Sender of the command.</param>
        /// <param name="args">Arguments supplied with the change of apply option event.</param>
        public void ChangeApplyOptions(object sender, ApplyOptionsEventArgs args)
        {
            // Remember the apply option for actually applying it.
            applyOptions = args.Option;
        }
    }
}
