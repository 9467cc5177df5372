namespace MPO_Editor.Model.Editor.Settings.SelectionEffects
{
    public class RepairSettings : IEffectSettings
    {
        /// <summary>
        /// The repair has no values of its own; the history shows the text given.
        /// </summary>
        public RepairSettings(string description)
        {
            Description = description;
        }

        public string Description { get; private set; }

        public override string ToString()
        {
            return Description;
        }
    }
}
