namespace BusinessSystemControlsLibrary.Implementation
{
    /// <summary>The marks that a news page must hold to be shown.</summary>
    public static class NoahNewsIdentifierConstants
    {
        public const string PRIVEVEX_NEWS_IDENTIFIER = "PrivevexNoahNews";
    }
}
