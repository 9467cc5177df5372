/*
 * A history of clone-tool strokes on a stereo image that can be listed and reverted to one entry.
 */
using System;
using System.Collections.Generic;
using MPO_Editor.Model.Editor.Effects.FilterEffects;
using MPO_Editor.Model.Editor.History;
using MPO_Editor.Model.StereoImages;

namespace MPO_Editor.Services.Effects.EffectsHistory
{
    public interface ICloneHistoryService
    {
        ApplyOptions ApplyOptions { get; set; }

        StereoImage GetCurrentImage();

        /// <summary>
        /// RepairType.Original marks the starting image at the bottom of this history; later
        /// strokes are added with RepairType.Clone.
        /// </summary>
        void InitializeHistory(StereoImage img, Action<StereoImage, ApplyOptions> displayImgAction, Action updateImageEffectsHistoryAction);

        void DisplayImg(StereoImage img);

        void AddRepair(StereoImage img, RepairType type);

        List<AppliedRepair> ListAllAppliedEffects();

        void RevertChangesToEffect(int effectIndex);
    }
}
