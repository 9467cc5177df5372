using System;
using MPO_Editor.Model.Editor.Effects.FilterEffects;

namespace MPO_Editor.Utils.UserControls
{
    /// <summary>
    /// Carries the halves an effect is to be applied to when the user changes them.
    /// </summary>
    public class ApplyOptionsEventArgs : EventArgs
    {
        public ApplyOptions Option { get; set; }
    }
}
