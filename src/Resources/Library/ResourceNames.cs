namespace MPO_Editor.Resources.Library
{
    /// <summary>
    /// Keys of the resources that the windows define and the code looks up by name.
    /// </summary>
    public static class ResourceNames
    {
        public const string ARROW_CURSOR_PNG = "ARROW_CURSOR_PNG";
        public const string ARROW_CURSOR_BMP = "ARROW_CURSOR_BMP";
        public const string BUTTON_HEADER_1 = "BUTTON_HEADER_1";
        public const string BUTTON_HEADER_HOVER_1 = "BUTTON_HEADER_HOVER_1";
        public const string BUTTON_HEADER_1a = "BUTTON_HEADER_1a";
        public const string BUTTON_HEADER_2a = "BUTTON_HEADER_2a";
    }
}
