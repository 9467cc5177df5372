namespace App.Casting
{
    /// <summary>
    /// Reads the strings that the program names by numeric ids. The table behind the ids is not
    /// part of the program, so every id gives an empty string: a number formatted with it shows
    /// plainly, and a resource looked up by it is not found.
    /// </summary>
    static class ResourceStrings
    {
        public static string ReadResourceString(int id) => string.Empty;
    }
}
