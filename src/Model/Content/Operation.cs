namespace MPO_Editor.Model.Content
{
    /// <summary>
    /// What was done to a file of the working folder (AdjustedContentProvider.AddItem).
    /// </summary>
    public enum Operation
    {
        Add,
        Modify,
        Remove
    }
}
