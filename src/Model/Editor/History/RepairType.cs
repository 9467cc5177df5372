namespace MPO_Editor.Model.Editor.History
{
    /// <summary>
    /// Original marks the unrepaired image at the bottom of the clone history; the others are the
    /// clone and heal tools.
    /// </summary>
    public enum RepairType
    {
        Original,
        Clone,
        Heal
    }
}
