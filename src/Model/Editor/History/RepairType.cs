namespace MPO_Editor.Model.Editor.History
{
    /// <summary>
    /// Original marks the unrepaired image at the bottom of the clone history; Clone marks a
    /// stroke of the clone tool.
    /// </summary>
    public enum RepairType
    {
        Original,
        Clone
    }
}
