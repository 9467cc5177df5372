/*
 * Lets the filter panels take their target halves from an apply-options event. The stored value
 * goes into the next settings a subclass builds, and it also picks the halves displayed when that
 * computation completes.
 */
using System;
using MPO_Editor.Model.Editor.Effects.FilterEffects;
using MPO_Editor.Utils.UserControls;

namespace MPO_Editor.ViewModels.Editor.Effects
{
    /// <summary>
    /// Base of the filter panels: sharpening, noise reduction and deblurring.
    /// </summary>
    public class FilterEffectViewModel : ApplyOptionsEffectViewModel
    {
        public FilterEffectViewModel(Action<ApplyOptions> displayImageAction, Action resetEffectAction)
            : base(displayImageAction, resetEffectAction)
        {
        }

        public void ChangeApplyOptions(object sender, ApplyOptionsEventArgs args)
        {
            applyOptions = args.Option;
        }
    }
}
