using System;
using System.Collections.Generic;
using MPO_Editor.Model.Editor.Effects.FilterEffects;
using MPO_Editor.Model.Editor.Effects.ColorEffects;

namespace MPO_Editor.Model.Editor.Settings.ColorEffects
{
    /// <summary>
    /// Builds its table from a bell-shaped curve centred on level 144. At that level the exponent
    /// is zero and the value is the change times the two adjuster constants. The 0.1 is applied
    /// after the division, so the exponent is a tenth of the squared distance from 144 over
    /// GaussianExponentDenominator.
    /// </summary>
    public class FillLightSettings : ColorEffectSettings
    {
        //A constant which is used to determine the peak of the gaussian function.
        private const int Dark_Value_Perception = 144;
        //--------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Constructs a fill light settings object which will used to increase the dark areas in the image.
        /// </summary>
        /// <param name="colorChange">The value used to determine the amount of change that is needed.</param>
        /// <param name="options">
        /// The images that it will be applied to either all images in the model or only the selected image.
        /// </param>
        //--------------------------------------------------------------------------------------------------------------
        public FillLightSettings(int colorChange, ApplyOptions options)
            : base(colorChange, options)
        {
        }
        //--------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// The PrecomputeValues method will compute the values that is supplied to the pixel in the image.
        /// A bell curve formula is used to determine the change for each pixel value.
        /// </summary>
        /// <returns>
        /// The computer values in a dictionary with the old pixel value an the new pixel value.
        /// </returns>
        //--------------------------------------------------------------------------------------------------------------
        public Dictionary<int, int> PrecomputeValues()
        {
            //Make a new dictionary which will hold the new pixel values.
            Dictionary<int, int> _computedValues = new Dictionary<int, int>();

            //Do the computation for each pixel value.
            for (int _pixelValue = 0; _pixelValue < 256; _pixelValue++)
            {
                //Use the bellcurve formula to determine the new value.
                int _newValue = (int)(ColorEffectChange
                    * BrightnesAdjuster.BrightnessCorrectionConstant * BrightnesAdjuster.GaussianConstantA
                    * Math.Exp(Math.Pow(_pixelValue - Dark_Value_Perception, 2)
                    / BrightnesAdjuster.GaussianExponentDenominator * 0.1));

                //Add the new key value pair to the dictionary.
                _computedValues.Add(_pixelValue, _newValue);
            }

            // There are 256 entries, all 0 for a zero change. Unlike the
            // contrast and exposure tables, these values are neither clamped nor cast to byte. The
            // int cast truncates them toward zero, they carry the sign of the change, and they can
            // lie outside 0 to 255.
            return _computedValues; //Returns the computed values in a dictionary.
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
            return String.Format("{0} fill light by {1}%", _changeState, this.ColorEffectChange);
        }
    }
}
