namespace MPO_Editor.Model.Editor.Settings.SelectionEffects
{
    public class SmartCropSettings : IEffectSettings
    {
        /// <summary>
        /// The crop's size as the smart crop view gives it, for example "1200 x 800".
        /// </summary>
        public SmartCropSettings(string cropSize)
        {
            CropSize = cropSize;
        }

        public string CropSize { get; private set; }

        public override string ToString()
        {
            return string.Format("Smart crop: {0}", CropSize);
        }
    }
}
