namespace NoahDataInterfaces
{
    /// <summary>
    /// A module that the business server offers for download. UpdateAction first holds the choices,
    /// separated by ':', and after the user's choice (actionSelectedIndex) the chosen action.
    /// </summary>
    public class InstallModule
    {
        public string ModuleName { get; set; }
        public string Version { get; set; }
        public string UpdateAction { get; set; }
        public int actionSelectedIndex { get; set; }
    }
}
