namespace App.Casting
{
    /// <summary>
    /// The first commit hides some of its strings behind numeric ids read through this class; the
    /// table behind the ids is not part of it. Nothing is decoded and no text stands in for an
    /// id: every id gives an empty string (a number formatted with it shows plainly, and a
    /// resource looked up by it is not found).
    /// </summary>
    static class ResourceStrings
    {
        public static string ReadResourceString(int id) => string.Empty;
    }
}
