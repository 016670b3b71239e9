namespace CommonControlsLibrary.Model
{
    /// <summary>
    /// How a wizard ended.
    /// </summary>
    public enum NoahWizardResult
    {
        Finish,
        Cancel
    }
}
