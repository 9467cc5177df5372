using System;
using System.Collections.Generic;
using MPO_Editor.Model.Editor.Effects.FilterEffects;

namespace MPO_Editor.Model.Editor.Settings.ColorEffects
{
    /// <summary>
    /// Maps every pixel level through one linear factor taken from the signed percentage. Positive
    /// changes and zero use 1 + change / 50, so 25 gives 1.5 and level 100 becomes 150, and 0 leaves
    /// every level as it is. Negative changes use 1.1 + change / 50, at most 1, so -25 gives 0.6 and
    /// level 101 becomes 60.6, which the cast truncates to 60, and -1 to -4 raise no level.
    /// </summary>
    public class ContrastSettings : ColorEffectSettings
    {
        //--------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Construction of contrast settings with the value of contrast and selection of either both or one image.
        /// </summary>
        /// <param name="contrastChange">The change which needs to be applied to the pixel values.</param>
        /// <param name="options">The options for the effect, being both or only one image.</param>
        //--------------------------------------------------------------------------------------------------------------
        public ContrastSettings(int contrastChange, ApplyOptions options)
            : base(contrastChange, options)
        {
        }
        //--------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Method which precomputes the values for the contrast effect.
        /// This method first checks if the change is positive or negative and than switches to a different
        /// calculation method.
        /// </summary>
        /// <returns>
        /// A dictionary with the pre computed values for the pixels.
        /// </returns>
        //--------------------------------------------------------------------------------------------------------------
        public Dictionary<int, int> PrecomputeValues()
        {
            //Create the dictionary.
            Dictionary<int, int> _precomputedValues = new Dictionary<int, int>();

            //When the contrastChange is positive than the change will result in higher contrast.
            if (this.ColorEffectChange >= 0)
            {
                //Computes a double which will be used to increase the contrast.
                double _newValue = (double)this.ColorEffectChange / 50 + 1;

                //A for loop is used to itterate over the 256 possible pixel values.
                for (int _pixelValue = 0; _pixelValue < 256; _pixelValue++)
                {
                    //A byte new contrast pixel value is made by multiplying the pixelvalue with the _newValue and
                    //using the math.min function to not exceed it from 255.
                    byte _newContrastPixelValue = (byte)(Math.Min(255, _pixelValue * _newValue));
                    //A new key value pair is entered in the dictionary.
                    _precomputedValues.Add(_pixelValue, _newContrastPixelValue);
                }

            }
            else
            {
                //Computes a double which will be used to decrease the contrast.
                double _newValue = Math.Min(1, 1.1 + (double)this.ColorEffectChange / 50);

                //A for loop is used to itterate over the 256 possible pixel values.
                for (int _pixelValue = 0; _pixelValue < 256; _pixelValue++)
                {
                    //A byte new contrast pixel value is made by multiplying the pixelvalue with the _newValue and
                    //using the math.min function to not exceed it from 255.
                    byte _newContrastPixelValue = (byte)(Math.Min(255, _pixelValue * _newValue));

                    //A new key value pair is entered in the dictionary.
                    _precomputedValues.Add(_pixelValue, _newContrastPixelValue);
                }
            }

            // The table always holds all 256 levels as keys 0 to 255. Each value passes through
            // Math.Min and a byte cast, so no value goes above 255 even though the dictionary
            // stores int. A factor of 1.5, for example, sends level 200 to 300, which is then
            // clamped to 255.
            return _precomputedValues; // Returns the dictionary with the precomputed values.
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
                // Zero falls in this branch, so an unchanged setting reads as "Increase contrast
                // by 0%".
                _changeState = "Increase";
            }
            else
            {
                _changeState = "Decrease";
            }

            //Uses the string format method to format the _changeState and the ColorEffectChange filled in into
            //the string.
            return String.Format("{0} contrast by {1}%", _changeState, this.ColorEffectChange);
        }
    }
}
