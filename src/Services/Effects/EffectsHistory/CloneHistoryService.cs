using System;
using System.Collections.Generic;
using System.Linq;
using MPO_Editor.Model.Editor.Effects.FilterEffects;
using MPO_Editor.Model.Editor.History;
using MPO_Editor.Model.StereoImages;
using MPO_Editor.Services.ServiceManager;

namespace MPO_Editor.Services.Effects.EffectsHistory
{
    /// <summary>
    /// Keeps clone and heal repairs as a stack. The bottom entry is the original image and the top
    /// entry is the current one.
    /// </summary>
    public class CloneHistoryService : ICloneHistoryService, IService
    {
        #region Init

        /// <summary>
        /// Displays the img action. Delegate that is called when we need to display an image on the veiwport.
        /// </summary>
        private Action<StereoImage, ApplyOptions> _displayImgAction;
        /// <summary>
        /// The update image effects history action. Delegate is called when current image changes.
        /// </summary>
        private Action _updateImageEffectsHistoryAction;

        /// <summary>
        /// Passed along with every image handed to the display callback.
        /// </summary>
        private ApplyOptions _applyOptions;

        /// <summary>
        /// A stack that stores all editions that has been done to the img from the beginning.
        /// Thanks to this we can go back to any action from the beginning of editing
        /// just by replacing current image with image from the desired point of time.
        /// </summary>
        private readonly Stack<AppliedRepair> _appliedRepairsToCurrentImage = new Stack<AppliedRepair>(); 
        
        /// <summary>
        /// Contains index of the effect that is currently displayed on the main screen.
        /// </summary>
        private int _currentlyDisplayed;

        public CloneHistoryService()
        {
        }
        #endregion

        #region Accessors

        public ApplyOptions ApplyOptions
        {
            get { return _applyOptions; }
            set { _applyOptions = value; }
        }

        /// <summary>
        /// Only stored here. This class never reads it when choosing an image.
        /// </summary>
        public int CurrentlyDisplayedRepairIndex
        {
            get { return _currentlyDisplayed; }
            set { _currentlyDisplayed = value; }
        }

        #endregion

        #region ICloneHistoryService implementation
        /// <summary>
        /// Gets the current image.
        /// </summary>
        /// <returns></returns>
        public StereoImage GetCurrentImage()
        {
            //check if image is null otherwise even empty img will be marked as node of the history
            return _appliedRepairsToCurrentImage.Count == 0 ? null : _appliedRepairsToCurrentImage.Peek().AlteredMpoImage;
        }

        /// <summary>
        /// Gets the original image.
        /// </summary>
        /// <returns></returns>
        public StereoImage GetOriginalImage()
        {
            //check if image is null otherwise even empty img will be marked as node of the history
            return _appliedRepairsToCurrentImage.Count == 0 ? null : _appliedRepairsToCurrentImage.ToArray().Last().AlteredMpoImage;
        }

        /// <summary>
        /// Peek throws InvalidOperationException if InitializeHistory has not pushed a root yet.
        /// </summary>
        public void UpdateCurrentImgName(string imgPath)
        {
            _appliedRepairsToCurrentImage.Peek().AlteredMpoImage.ImageName = imgPath;
        }

        /// <summary>
        /// If most recently opened img is put inside viewport service is notified.
        /// It saves img as the root of our stack.
        /// </summary>
        /// <param name="img"></param>
        /// <param name="displayImgAction">The display img action.</param>
        /// <param name="updateImageEffectsHistoryAction">The update image effects history action.</param>
        public void InitializeHistory(StereoImage img, Action<StereoImage, ApplyOptions> displayImgAction, Action updateImageEffectsHistoryAction)
        {
            _displayImgAction = displayImgAction;
            _updateImageEffectsHistoryAction = updateImageEffectsHistoryAction;
            // Clearing before the push leaves exactly one entry, the original, as the root. The
            // callbacks given here replace earlier ones.
            _appliedRepairsToCurrentImage.Clear(); //delete all history
            _appliedRepairsToCurrentImage.Push(new AppliedRepair(img, RepairType.Original));
        }

        /// <summary>
        /// Tells the editor viewmodel to display new image.
        /// </summary>
        /// <param name="img">img to show</param>
        public void DisplayImg(StereoImage img)
        {
            if (_displayImgAction != null)
            {
                // A null image is ignored, so the viewport keeps its last image.
                if(img != null)
                    _displayImgAction.Invoke(img, ApplyOptions);
            }
        }

        /// <summary>
        /// Saves current image into the effects history. The operation is stored as an
        /// <code>AppliedRepair</code> which holds the clone and heal tools.
        /// </summary>
        /// <param name="img">img to save</param>
        /// <param name="type"> </param>
        public void AddRepair(StereoImage img, RepairType type)
        {
            AddRepair(new AppliedRepair(img, type));
        }

        /// <summary>
        /// Pushed as given, with no checks. Duplicates and null images become history entries.
        /// </summary>
        public void AddRepair(AppliedRepair appliedRepair)
        {
            _appliedRepairsToCurrentImage.Push(appliedRepair);
        }

        /// <summary>
        /// Lists all applied effects.
        /// </summary>
        /// <returns></returns>
        public List<AppliedRepair> ListAllAppliedEffects()
        {
            // Stack enumeration yields the top entry first, so the list is reversed to put the
            // original at index 0. Example: pushes Original, A, B give [Original, A, B]. This
            // matches the index taken by RevertChangesToEffect.
            var list = _appliedRepairsToCurrentImage.ToList();
            list.Reverse();
            return list;
        }

        /// <summary>
        /// Reverts the changes to effect. Causes normal effects history to rollback to the given index.
        /// Repeatedly pops effects off the stack until it reaches that index.
        /// </summary>
        /// <param name="effectIndex">Index of the effect.</param>
        public void RevertChangesToEffect(int effectIndex)
        {
            //if user wants to back earlier or later lets say than from LIFO structure.
            if (effectIndex >= _appliedRepairsToCurrentImage.Count || effectIndex < 0)
            {
                // An out-of-range index does nothing: no callback and no redraw.
                return;
            }
            //pop all the effects until we reach correct index (we start iterating 
            //1 from above because we want to display effect 1 when user clicks orginal img, eg.)
            for (int i = _appliedRepairsToCurrentImage.Count - 1; i >= effectIndex && i > 0; i--)
            {
                // Pops every entry at index effectIndex and above, but stops at index 1, so the
                // original is never removed. Example: 4 entries and effectIndex 2 pops 3 and 2. An
                // effectIndex of 0 acts like 1.
                _appliedRepairsToCurrentImage.Pop();
            }
            
            // The history listener runs before the redraw, so it sees the shortened stack.
            if (_updateImageEffectsHistoryAction != null)
            {
                _updateImageEffectsHistoryAction();
            }
            // Shows the new top of the stack with the current ApplyOptions.
            _displayImgAction?.Invoke(GetCurrentImage(), ApplyOptions);
        }
        #endregion
    }
}
