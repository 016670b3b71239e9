namespace NOAHErrorLib
{
    /// <summary>
    /// The errors that the Noah data interfaces report.
    /// </summary>
    public enum NOAHErrorType
    {
        NOAHError_NullArgumentPassed = 1
    }
}
