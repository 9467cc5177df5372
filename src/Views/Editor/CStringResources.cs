namespace MPO_Editor.Views.Editor
{
    /// <summary>
    /// Fixed strings of the editor's labels.
    /// </summary>
    public static class CStringResources
    {
        /// <summary>
        /// Put before a positive value, so it reads "+12".
        /// </summary>
        public const string SignMathPositive = "+";
    }
}
