namespace MPO_Editor.Model.Editor.Effects.SelectionEffects
{
    /// <summary>
    /// The part of the crop selection the cursor is on; NONE when it is on none.
    /// </summary>
    public enum SelectedSide
    {
        NONE,
        MIDDLE,
        LEFT,
        RIGHT,
        UPPER,
        LOWER
    }
}
