namespace CommonControlsLibrary.Model
{
    /// <summary>
    /// A user level (role) offered for choice, with its translated name.
    /// </summary>
    public class UserLevel
    {
        public int ID { get; set; }

        public string TranslatedName { get; set; }
    }
}
