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

        int CurrentlyDisplayedRepairIndex { get; set; }

        StereoImage GetCurrentImage();

        StereoImage GetOriginalImage();

        void UpdateCurrentImgName(string imgPath);

        void InitializeHistory(StereoImage img, Action<StereoImage, ApplyOptions> displayImgAction, Action updateImageEffectsHistoryAction);

        void DisplayImg(StereoImage img);

        void AddRepair(StereoImage img, RepairType type);

        void AddRepair(AppliedRepair appliedRepair);

        List<AppliedRepair> ListAllAppliedEffects();

        void RevertChangesToEffect(int effectIndex);
    }
}
