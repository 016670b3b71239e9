namespace BusinessSystemControlsLibrary.Implementation
{
    /// <summary>The file names of the news pages, one for each language (culture name).</summary>
    public static class NoahNewsFileNameConstants
    {
        public const string FILE_NAME_FORMAT = "NoahNews_{0}.htm";

        public const string ENGLISH_UNITED_STATES = "NoahNews_en-US.htm";
    }
}
