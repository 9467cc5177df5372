using System.Collections.Generic;
using System.Linq;
using MPO_Editor.Model.Editor.Effects;
using MPO_Editor.Model.Editor.History;
using MPO_Editor.Model.StereoImages;
using MPO_Editor.Services.ServiceManager;

namespace MPO_Editor.Services.Effects.EffectsHistory
{
    /// <summary>
    /// Holds the committed effects as a stack, original at the bottom. It also holds one pending
    /// AppliedEffect, which is not on the stack until AddEffect pushes it.
    /// </summary>
    public class EffectsHistoryService : IEffectsHistoryService, IService
    {
        #region Init

        /// <summary>
        /// A stack that stores all activities that has been done to the img from the beginning.
        /// Thanks to this we can go back to any action from the beginning of editing
        /// just by replacing current image with image from the desired point of time.
        /// Each node represents an action which has been taken on current image. It can be normal
        /// effects edition, but also a restoration, rotation, modification of histograms, etc.
        /// </summary>
        private readonly Stack<AppliedEffect> _appliedEffectsToCurrentImage = new Stack<AppliedEffect>();

        /// <summary>
        /// The _applied effect. This class represents an effect that can be applied on current
        /// image. It holds information about the image after the effect, name of the effect
        /// and the settings that has been applied.
        /// </summary>
        private AppliedEffect _appliedEffect;

        /// <summary>
        /// Contains index of the effect that is currently displayed on the main screen.
        /// </summary>
        private int _currentlyDisplayed;

        /// <summary>
        /// Initializes a new instance of the <see cref="EffectsHistoryService"/> class.
        /// </summary>
        public EffectsHistoryService()
        {
        }

        #endregion

        #region Accessors

        /// <summary>
        /// Gets/sets the applied effect that is currently waiting for confirmation from the user.
        /// User is able to see result of the effect before an effect is finalized.
        /// In other words that effect will not appear in the effects history until
        /// an object is returned to the default state.
        /// </summary>
        /// <value>The applied effect.</value>
        public AppliedEffect AppliedEffect
        {
            get { return _appliedEffect; }
            set
            {
                // The stored value is replaced even when it is null. Only a non-null image gets
                // frozen. Whatever is set, the latest entry counts as displayed until a caller
                // previewing an older one sets CurrentlyDisplayedEffectIndex after this.
                _appliedEffect = value;
                _currentlyDisplayed = _appliedEffectsToCurrentImage.Count - 1;
                if (_appliedEffect != null)
                {
                    if (_appliedEffect.AlteredMpoImage != null)
                    {
                        // Freezing makes both views read-only and readable from other threads. Any
                        // later attempt to modify them throws. Committed entries come from this
                        // property, so they are frozen. The root pushed in InitializeHistory is
                        // not frozen.
                        _appliedEffect.AlteredMpoImage.LeftImage.Freeze();
                        _appliedEffect.AlteredMpoImage.RightImage.Freeze();
                    }
                }
            }
        }

        /// <summary>
        /// Set back to the latest entry whenever AppliedEffect is set.
        /// </summary>
        public int CurrentlyDisplayedEffectIndex
        {
            get { return _currentlyDisplayed; }
            set { _currentlyDisplayed = value; }
        }

        #endregion

        #region IEffectsHistoryService implementation

        /// <summary>
        /// Gets the current image.
        /// </summary>
        /// <returns></returns>
        public StereoImage GetCurrentImage()
        {
            //check if image is null otherwise even empty img will be marked as node of the history
            return _appliedEffectsToCurrentImage.Count == 0 ? null : _appliedEffectsToCurrentImage.Peek().AlteredMpoImage;
        }

        /// <summary>
        /// Gets the original image.
        /// </summary>
        /// <returns></returns>
        public StereoImage GetOriginalImage()
        {
            //check if image is null otherwise even empty img will be marked as node of the history
            return _appliedEffectsToCurrentImage.Count == 0 ? null : _appliedEffectsToCurrentImage.ToArray().Last().AlteredMpoImage;
        }

        public void UpdateCurrentImgName(string imgPath)
        {
            // Peek throws InvalidOperationException on an empty stack. The new name is set on the
            // top image object itself.
            _appliedEffectsToCurrentImage.Peek().AlteredMpoImage.ImageName = imgPath;
        }

        /// <summary>
        /// If most recently opened img is put inside viewport service is notified.
        /// It saves img as the root of our stack.
        /// </summary>
        /// <param name="img"></param>
        public void InitializeHistory(StereoImage img)
        {
            _appliedEffectsToCurrentImage.Clear(); //delete all history
            // A pending effect from the previous image must not carry over to the new one.
            AppliedEffect = null; //there is no applied edition at that time
            // The root entry has null settings, so code reading EffectSettings from history
            // entries must allow for null.
            _appliedEffectsToCurrentImage.Push(new AppliedEffect(img, EffectName.Original, null));
        }

        /// <summary>
        /// Pushes the set up effect on top of the proper stack.
        /// </summary>
        public void AddEffect()
        {
            // Calling this with nothing pending is a no-op.
            if (AppliedEffect != null)
            {
                _appliedEffectsToCurrentImage.Push(AppliedEffect);
                // Clearing the pending slot stops the same entry from being pushed twice.
                AppliedEffect = null; //because it has been pushed on the stack, it has become a permanent node
            }
        }

        /// <summary>
        /// Lists all applied effects.
        /// </summary>
        /// <returns></returns>
        public List<AppliedEffect> ListAllAppliedEffects()
        {
            // Reversed so index 0 is the original, matching the index taken by
            // RevertChangesToEffect.
            var list = _appliedEffectsToCurrentImage.ToList();
            list.Reverse();
            return list;
        }

        /// <summary>
        /// Reverts the changes to effect. Causes normal effects history to rollback to the given index.
        /// Repeatedly pops effects off the stack until it reaches that index.
        /// </summary>
        /// <param name="effectIndex">Index of the effect.</param>
        public StereoImage RevertChangesToEffect(int effectIndex)
        {
            //if user wants to back earlier or later lets say than from LIFO structure.
            if (effectIndex >= _appliedEffectsToCurrentImage.Count || effectIndex < 0)
            {
                // An out-of-range index returns null and leaves the pending effect untouched.
                return null;
            }
            //pop all the effects until we reach correct index (we start iterating 
            //1 from above because we want to display effect 1 when user clicks orginal img, eg.)
            for (int i = _appliedEffectsToCurrentImage.Count - 1; i >= effectIndex && i > 0; i--)
            {
                // Pops entries at index effectIndex and above, stopping at 1, so the original
                // always remains. Example: 3 entries and effectIndex 1 leaves only the original.
                _appliedEffectsToCurrentImage.Pop();
            }
            AppliedEffect = null; //effect that is waiting to confirmation should be called off
            // The caller must display the returned image. This service has no display callback.
            return GetCurrentImage();
        }

        /// <summary>
        /// Discards the pending result without touching the committed stack.
        /// </summary>
        public void RevertCurrentEffect()
        {
            AppliedEffect = null;
        }

        /// <summary>
        /// Resets the stack to a single root for the given image. Unlike InitializeHistory, it does
        /// not clear the pending effect.
        /// </summary>
        public void SetCurrentlyProcessedImage(StereoImage image)
        {
            _appliedEffectsToCurrentImage.Clear(); //delete all history
            _appliedEffectsToCurrentImage.Push(new AppliedEffect(image, EffectName.Original, null));
        }

        #endregion
    }
}
