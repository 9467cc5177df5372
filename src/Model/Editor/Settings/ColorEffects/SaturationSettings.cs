using System;
using System.Collections.Generic;
using MPO_Editor.Model.Editor.Effects.FilterEffects;

namespace MPO_Editor.Model.Editor.Settings.ColorEffects
{
    /// <summary>
    /// Holds only the signed percentage and the apply option. Its lookup table carries the raw
    /// change rather than mapped pixel levels.
    /// </summary>
    public class SaturationSettings : ColorEffectSettings
    {
        //Constants for perceiving the red, green and blue color component.
        public const double RedPerception = 0.299;
        /// <summary>
        /// The three weights sum to exactly 1.0, so a grey pixel with all components at 128 weighs
        /// to 128. Changing one weight without rebalancing the others breaks that sum.
        /// </summary>
        public const double GreenPerception = 0.587;
        public const double BluePerception = 0.114;
        //--------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Constructs the saturation settings.
        /// </summary>
        /// <param name="colorChange">
        /// The color change to influence the saturation.
        /// </param>
        /// <param name="options">
        /// The application option for the settings.
        /// </param>
        //--------------------------------------------------------------------------------------------------------------
        public SaturationSettings(int colorChange, ApplyOptions options)
            : base(colorChange, options)
        {
        }
        //--------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// The method which precomputes the values which will be passed into the dictionary.
        /// However because the saturation effect works through a matrix operation it cannot work through a pixel
        /// to pixel by pixel operation. This means that this method is obsolete and serves only to provide backwards
        /// compatibility with the adjuster interface.
        /// </summary>
        /// <returns>
        /// A dictionary with the original and new pixel value for backwards compatibility.
        /// </returns>
        //--------------------------------------------------------------------------------------------------------------
        public Dictionary<int, int> PrecomputeValues()
        {
            // The table has a single entry: key 0 holding the change itself, not 256 mapped
            // levels. Looking up any other key with the indexer throws KeyNotFoundException.
            Dictionary<int, int> _precomputedValues = new Dictionary<int, int>();

            //Only one is needed this is only for interface backwards compatibility this does not serve any
            //purpose for the saturation effect.
            _precomputedValues.Add(0, this.ColorEffectChange);

            return _precomputedValues; //Return the dictionary for backwards compatibility.
        }
        //--------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// A display function for the settings which displays either Incrase for positive number or Decrease
        /// when the ColorEffectChange value is negative. 
        /// </summary>
        /// <returns>
        /// A formatted string with the state (Increase or Decrease) and the change value.
        /// </returns>
        //--------------------------------------------------------------------------------------------------------------
        public override string ToString()
        {
            //Make's a standard var which will be used to format the one of the states i.e. Increase or Decrease.
            string _changeState;

            //When the change state is positive than the _changeState will be used as increase and if negative it is
            //Decrease.
            if (this.ColorEffectChange >= 0)
            {
                // Zero falls in this branch and reads as an increase of 0%.
                _changeState = "Increase";
            }
            else
            {
                _changeState = "Decrease";
            }

            //Uses the string format method to format the _changeState and the ColorEffectChange filled in into
            //the string.
            return String.Format("{0} saturation by {1}%", _changeState, this.ColorEffectChange);
        }
    }
}
