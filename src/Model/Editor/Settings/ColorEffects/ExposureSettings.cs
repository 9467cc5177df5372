using System;
using System.Collections.Generic;
using MPO_Editor.Model.Editor.Effects.FilterEffects;

namespace MPO_Editor.Model.Editor.Settings.ColorEffects
{
    /// <summary>
    /// Scales every level by two raised to the change divided by 100, so each 100% is one doubling
    /// or halving. A change of 100 gives a factor of 2 and level 100 becomes 200. A change of -100
    /// gives 0.5 and level 101 becomes 50. A change of 50 gives about 1.414 and level 100 becomes
    /// 141. The factor is always positive, so every result stays between 0 and 255 after the clamp.
    /// </summary>
    public class ExposureSettings : ColorEffectSettings
    {
        //--------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Construction of exposure settings with the color change and the selection option for either 
        /// both images or the selected image only.
        /// </summary>
        /// <param name="colorChange">
        /// The int value which will be used to create the effect with.
        /// </param>
        /// <param name="options">
        /// The selected options which determine which images will be used to apply the effect to.
        /// Both options means that the effect will be applied to both images in the model and the selected
        /// image option means that it will be applied to only one image.
        /// </param>
        //--------------------------------------------------------------------------------------------------------------
        public ExposureSettings(int colorChange, ApplyOptions options)
            : base(colorChange, options)
        {
        }
        //--------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// The method which precomputes the pixel values for the effect.
        /// This will be done with a power of two. The values will be calculated in advance for performance boosts.
        /// </summary>
        /// <returns>
        /// The method will return a dictionary with the original pixel value and the new pixel value.
        /// </returns>
        //--------------------------------------------------------------------------------------------------------------
        public Dictionary<int, int> PrecomputeValues()
        {
            //Initialize the dictionary which will hold the precalculated values.
            Dictionary<int, int> _precalculatedValues = new Dictionary<int,int>();

            //Converts the percentage to a correct value which will be used to multiply.
            //For 100% the result will be 1 for multiplying.
            double _newValue = (double)this.ColorEffectChange / 100;

            //A for loop is used to iteratate over the 256 possible pixel values.
            for (int _possiblePixelValue = 0; _possiblePixelValue < 256; _possiblePixelValue++)
            {
                //The byte _newExposureValue contains a value which will be the new pixel value.
                //This value is calculated using the exponental funtion.
                //pow(2, argument) = 2^argument.
                byte _newExposureValue = (byte)(Math.Min(255, _possiblePixelValue * Math.Pow(2, _newValue)));

                //A new key entry is added to the dictionary.
                _precalculatedValues.Add(_possiblePixelValue, _newExposureValue);
            }

            // The table gives 256 entries with keys 0 to 255; a zero change gives the identity.
            return _precalculatedValues; //Return the _precalculatedValues dictionary with the new key entry.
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
            return String.Format("{0} exposure by {1}%", _changeState, this.ColorEffectChange);
        }
    }
}
