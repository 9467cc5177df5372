/*
 * Keeps the effects applied to the edited image, starting from the unedited original, and reverts
 * to an earlier entry.
 */
using System.Collections.Generic;
using MPO_Editor.Model.Editor.History;
using MPO_Editor.Model.StereoImages;

namespace MPO_Editor.Services.Effects.EffectsHistory
{
    public interface IEffectsHistoryService
    {
        AppliedEffect AppliedEffect { get; set; }

        int CurrentlyDisplayedEffectIndex { get; set; }

        StereoImage GetCurrentImage();

        StereoImage GetOriginalImage();

        void UpdateCurrentImgName(string imgPath);

        void InitializeHistory(StereoImage img);

        void AddEffect();

        List<AppliedEffect> ListAllAppliedEffects();

        /// <summary>
        /// Unlike the clone history, this revert returns the image of the chosen entry.
        /// </summary>
        StereoImage RevertChangesToEffect(int effectIndex);

        void RevertCurrentEffect();
    }
}
